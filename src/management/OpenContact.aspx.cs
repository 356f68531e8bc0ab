using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Web;

// Opens a contact for editing, as the contact master of the larger program does: sets the session
// keys Contact_Nominee.aspx reads for the contact ?id= (its cnt_internalId) and opens that page.
public partial class management_OpenContact : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        DataTable contact = new DataTable();
        using (SqlConnection con = new SqlConnection(ConfigurationManager.AppSettings["DBConnectionDefault"]))
        {
            SqlCommand cmd = new SqlCommand("select cnt_internalId, cnt_firstName, cnt_contactType from tbl_master_contact where cnt_internalId = @id", con);
            cmd.Parameters.AddWithValue("@id", Request.QueryString["id"] ?? "");
            new SqlDataAdapter(cmd).Fill(contact);
        }
        if (contact.Rows.Count == 0)
        {
            Response.Write("No contact " + HttpUtility.HtmlEncode(Request.QueryString["id"]));
            return;
        }
        Session["KeyVal_InternalID"] = contact.Rows[0]["cnt_internalId"].ToString();
        Session["ContactType"] = contact.Rows[0]["cnt_contactType"].ToString();
        // Contact_Nominee compares it with "Investors" and "Fund Managers": the contact type's plural.
        Session["requesttype"] = contact.Rows[0]["cnt_contactType"] + "s";
        Session["Name"] = contact.Rows[0]["cnt_firstName"].ToString();
        Response.Redirect("Contact_Nominee.aspx");
    }
}

/*
 * On first load, the segment list gets a blank "(last used)" item and then every row of the
 * segment master. On a click, the user is looked up by login id and password, and the chosen
 * segment, or the stored last one, is accepted only if the user has a last-segment row for it. The
 * session values are taken from that joined row, and "userid" is the key DBEngine's page check
 * looks for. The browser then goes to the return address or the default page.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Web.UI.WebControls;

// Checks the user id and password against the user row and fills the session keys the pages read
// (see DESIGN.md) for the segment chosen, or the user's last segment.
public partial class LoginPage : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        // Items are added only on first load, so they are not added again on each post back.
        if (!IsPostBack)
        {
            ddlSegment.Items.Add(new ListItem("(last used)", ""));
            foreach (DataRow row in Query("select seg_id, seg_name from tbl_master_segment order by seg_id").Rows)
                ddlSegment.Items.Add(new ListItem(row["seg_name"].ToString(), row["seg_id"].ToString()));
        }
    }

    protected void btnLogin_Click(object sender, EventArgs e)
    {
        DataTable user = Query("select user_id, user_lastsegement from tbl_master_user where user_loginId = @login and user_password = @password",
            "@login", txtUserId.Text.Trim(), "@password", txtPassword.Text);
        if (user.Rows.Count == 0)
        {
            lblMessage.Text = "Wrong user id or password.";
            return;
        }
        string userId = user.Rows[0]["user_id"].ToString();
        // The empty value is the "(last used)" item, which uses the stored user_lastsegement; a
        // DBNull there makes Convert.ToInt32 throw.
        int segment = Convert.ToInt32(ddlSegment.SelectedValue != "" ? ddlSegment.SelectedValue : user.Rows[0]["user_lastsegement"]);
        // The inner joins drop any last-segment row with no matching segment or company, so such a
        // segment cannot be chosen. The left join keeps segments that have no company-exchange
        // row, with their exch_ columns DBNull.
        DataTable segments = Query("select ls_lastSegment, ls_lastCompany, ls_lastFinYear, ls_lastSettlementNo, ls_lastSettlementType, seg_name, seg_ExchangeSegmentID,"
            + " cmp_ExpireDate, exch_internalId, exch_exchId, exch_TMCode from tbl_trans_LastSegment"
            + " join tbl_master_segment on seg_id = ls_lastSegment join tbl_master_company on cmp_internalId = ls_lastCompany"
            + " left join tbl_master_companyExchange on exch_compId = ls_lastCompany and exch_membershipType = seg_name"
            + " where ls_userId = @user order by ls_lastSegment", "@user", Convert.ToInt32(userId));
        DataRow chosen = null;
        string all = "";
        foreach (DataRow row in segments.Rows)
        {
            // all lists every segment id the user has, comma-joined in segment order, e.g.
            // "1,3,7", whichever one is chosen.
            all += (all == "" ? "" : ",") + row["ls_lastSegment"];
            if (Convert.ToInt32(row["ls_lastSegment"]) == segment) chosen = row;
        }
        if (chosen == null)
        {
            lblMessage.Text = "That segment is not one of yours.";
            return;
        }
        Session["userid"] = userId;
        Session["LastCompany"] = chosen["ls_lastCompany"].ToString();
        Session["userlastsegment"] = segment.ToString();
        Session["userallsegmentnotonlyLast"] = all;
        Session["Segmentname"] = chosen["seg_name"].ToString();
        // A depository segment is known by its DP id, an exchange segment by its company-exchange row.
        Session["usersegid"] = (chosen["exch_exchId"] == DBNull.Value ? chosen["exch_TMCode"] : chosen["exch_internalId"]).ToString();
        Session["ExchangeSegmentID"] = chosen["seg_ExchangeSegmentID"].ToString();
        // Number and type are joined as text, e.g. "001" and "N" give "001N".
        Session["LastSettNo"] = chosen["ls_lastSettlementNo"].ToString() + chosen["ls_lastSettlementType"].ToString();
        Session["LastFinYear"] = chosen["ls_lastFinYear"].ToString();
        Session["ExpireDate"] = chosen["cmp_ExpireDate"].ToString();

        string returnUrl = Request.QueryString["ReturnUrl"];
        if (returnUrl != null && returnUrl.StartsWith("/") && !returnUrl.StartsWith("//"))
            Response.Redirect(returnUrl);
        // Reached only without a usable returnUrl, since the Redirect above ends the response.
        Response.Redirect("~/management/IFS.aspx");
    }

    static DataTable Query(string sql, params object[] parameters)
    {
        DataTable table = new DataTable();
        using (SqlConnection connection = new SqlConnection(ConfigurationManager.AppSettings["DBConnectionDefault"]))
        {
            SqlCommand command = new SqlCommand(sql, connection);
            for (int i = 0; i < parameters.Length; i += 2)
                command.Parameters.AddWithValue((string)parameters[i], parameters[i + 1]);
            new SqlDataAdapter(command).Fill(table);
        }
        return table;
    }
}

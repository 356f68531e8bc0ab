/*
 * Lists trades for a chosen date, client, scrip and trade categories in a DevExpress grid, and
 * lets the client side clear the lock flag on one trade. Page_Load sets the date on the first load
 * and registers a CallServer script that is linked to the ICallbackEventHandler pair:
 * RaiseCallbackEvent builds a reply in the data field, and GetCallbackResult returns it in the
 * same callback. The grid's custom callback runs procedure(), which turns the checked categories
 * into a filter string and binds the result of Sp_SplitTrades. cmbcalback_Callback clears
 * CustomerTrades_IsLocked for the trade id it receives.
 */
using System;
using System.Configuration;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;
using DevExpress.Web.ASPxGridView;
using BusinessLogicLayer;

public partial class management_splittrades : System.Web.UI.Page, System.Web.UI.ICallbackEventHandler
{
    DBEngine oDBEngine = new DBEngine(System.Configuration.ConfigurationManager.AppSettings["DBConnectionDefault"]);
    Converter oconverter = new Converter();
    DataSet ds = new DataSet();

    /// <summary>
    /// Holds the reply between RaiseCallbackEvent and GetCallbackResult, which ASP.NET calls in
    /// that order during one callback request.
    /// </summary>
    string data;

    protected void Page_PreInit(object sender, EventArgs e)
    {
        string url = HttpContext.Current.Request.Url.ToString();
        oDBEngine.Call_CheckPageaccessebility(url);
    }
    protected void Page_Load(object sender, EventArgs e)
    {
        if (System.Web.HttpContext.Current.Session["userid"] == null)
        {
            Page.ClientScript.RegisterStartupScript(GetType(), "SighOff", "<script>SignOff();</script>");
        }
        Page.ClientScript.RegisterStartupScript(GetType(), "pageload", "<script>Page_Load();</script>");

        if (!IsPostBack)
        {

            date();

        }


        // The generated script posts arg to the server and hands the reply to the client function
        // ReceiveServerData.
        string cbReference = Page.ClientScript.GetCallbackEventReference(this, "arg", "ReceiveServerData", "context");

        string CallServerscript = "function CallServer(arg, context)" + "{ " + cbReference + ";}";

        Page.ClientScript.RegisterClientScriptBlock(this.GetType(),
            "CallServer", CallServerscript, true);

    }

    string System.Web.UI.ICallbackEventHandler.GetCallbackResult()
    {
        return data;
    }

    /// <summary>
    /// Expects "command~item,item,...", where each item contains a ';'. The part before the first
    /// '-' becomes a quoted id, e.g. "ScripRespectToClient~A1-x;10,B2-y;20" gives chkscripid
    /// "'A1','B2'". A missing '~' or ';' causes an IndexOutOfRangeException.
    /// </summary>
    void System.Web.UI.ICallbackEventHandler.RaiseCallbackEvent(string eventArgument)
    {
        string str = eventArgument.ToString();
        string[] strSplitArr = str.Split('~'), strmulti;
        string chkscripid = "", strmulti1 = "";
        int i;

        string[] Arr;

        strmulti = strSplitArr[1].Split(',');

        chkscripid = "";
        strmulti1 = "";

        for (i = 0; i < strmulti.Length; i++)
        {
            Arr = strmulti[i].Split(';');
            string[] splitchecker = Arr[0].Split('-');

            if (chkscripid == "")
            {
                chkscripid = "'" + splitchecker[0] + "'";
                strmulti1 = "'" + splitchecker[0] + "';" + Arr[1];

            }
            else
            {
                chkscripid = chkscripid + ",'" + splitchecker[0] + "'";
                strmulti1 = strmulti1 + ",'" + splitchecker[0] + "';" + Arr[1];
            }



        }


        // Only this command sets a reply; for any other command, data keeps its current value,
        // which is null on a fresh page instance.
        if (strSplitArr[0] == "ScripRespectToClient")
        {
            data = "ScripRespectToClient~" + chkscripid;
        }

    }

    /// <summary>
    /// For exchange segments 1 and 4, reads the last settlement's start, funds pay-in and end dates
    /// as one comma-joined string and uses the third value, the end date. Session["LastSettNo"]
    /// must have at least 8 characters: the first 7 are the number and the 8th is the suffix. For
    /// other segments, the server date's third GetDateTimeFormats entry, which depends on the
    /// current culture, is parsed back into the date.
    /// </summary>
    private void date()
    {
        string[,] dtt;



        if (HttpContext.Current.Session["ExchangeSegmentID"].ToString() == "1" || HttpContext.Current.Session["ExchangeSegmentID"].ToString() == "4")
        {
            dtFor.EditFormatString = oconverter.GetDateFormat("Date");

            string[] retrieve_date;

            dtt = oDBEngine.GetFieldValue("Master_Settlements", "(cast(Settlements_StartDateTime as varchar)+','+cast(Settlements_FundsPayin as varchar)+','+cast(Settlements_EndDateTime as varchar))", "settlements_Number='" + Session["LastSettNo"].ToString().Substring(0, 7).Replace("'", "''") + "' and settlements_TypeSuffix='" + Session["LastSettNo"].ToString().Substring(7, 1).Replace("'", "''") + "' and Settlements_ExchangeSegmentID='" + HttpContext.Current.Session["ExchangeSegmentID"].ToString().Replace("'", "''") + "'", 1);
            // The date is set only when the first cell returned is not "n"; otherwise dtFor keeps
            // its current value.
            if (dtt[0, 0] != "n")
            {
                string i_mydate = dtt[0, 0].ToString();
                char[] splitter = { ',' };
                retrieve_date = i_mydate.Split(splitter);

                dtFor.Value = Convert.ToDateTime(retrieve_date[2]);
            }

        }
        else
        {
            dtFor.EditFormatString = oconverter.GetDateFormat("Date");

            string[] ToOlDate;

            ToOlDate = oDBEngine.GetDate().GetDateTimeFormats();

            dtFor.Value = Convert.ToDateTime(ToOlDate[2]);
        }

    }

    private void procedure()
    {



        string categoryCondition = null;

        foreach (ListItem li in chktradecategory.Items)
        {
            if (li.Selected == true)
            {
                if (li.Value == "ALL")
                {
                    categoryCondition = "ALL";
                }
                else if (categoryCondition == null)
                {
                    categoryCondition = "(customertrades_tradecategory LIKE  '" + li.Value.Replace("'", "''") + "%'";
                }
                else
                {
                    categoryCondition = categoryCondition + " or customertrades_tradecategory LIKE '" + li.Value.Replace("'", "''") + "%'";
                }
            }
        }

        if (categoryCondition != "ALL")
        {
            if (categoryCondition != null)
            {
                categoryCondition = categoryCondition + " )";
            }
            else
            {
                categoryCondition = null;
            }
        }

        using (SqlConnection conn = new SqlConnection(ConfigurationManager.AppSettings["DBConnectionDefault"]))
        {
            using (SqlCommand cmd = new SqlCommand("Sp_SplitTrades", conn))
            {
                cmd.CommandType = CommandType.StoredProcedure;
                // Session["usersegid"] must hold an integer string, or Convert.ToInt32 throws.
                cmd.Parameters.AddWithValue("@segment", Convert.ToInt32(Session["usersegid"].ToString()));
                cmd.Parameters.AddWithValue("@Companyid", Session["LastCompany"].ToString());
                cmd.Parameters.AddWithValue("@date", dtFor.Value);
                cmd.Parameters.AddWithValue("@client", txtClient_hidden.Text.ToString());

                // The "all scrips" radio button sends ALL; otherwise the hidden scrip text box
                // supplies the product.
                if (rdbScripall.Checked == true)
                {
                    cmd.Parameters.AddWithValue("@product", "ALL");
                }
                else
                {
                    cmd.Parameters.AddWithValue("@product", txtScrip_hidden.Text.ToString());
                }
                cmd.Parameters.AddWithValue("@MasterSegment", HttpContext.Current.Session["ExchangeSegmentID"].ToString());

                // These use the same 7 + 1 character split of LastSettNo as date().
                cmd.Parameters.AddWithValue("@SettNo", Session["LastSettNo"].ToString().Substring(0, 7));
                cmd.Parameters.AddWithValue("@SetType", Session["LastSettNo"].ToString().Substring(7, 1));
                cmd.Parameters.AddWithValue("@type", "SELECT");
                if (categoryCondition != null)
                {
                    if (categoryCondition == "ALL")
                    {
                        cmd.Parameters.AddWithValue("@custid", "ALL");
                    }
                    else
                    {
                        cmd.Parameters.AddWithValue("@custid", categoryCondition);
                    }
                }
                else
                {
                    cmd.Parameters.AddWithValue("@custid", "ALL");
                }


                using (SqlDataAdapter sda = new SqlDataAdapter(cmd))
                {
                    // A timeout of 0 removes the time limit for the Fill below.
                    cmd.CommandTimeout = 0;

                    // Reset drops tables from any earlier fill; the code then reads ds.Tables[0],
                    // so the procedure must return at least one result set.
                    ds.Reset();
                    sda.Fill(ds);
                }

                if (ds.Tables[0].Rows.Count > 0)
                {
                    grdSplittrades.DataSource = ds;
                    grdSplittrades.DataBind();
                }
                else
                {
                    grdSplittrades.DataSource = ds;
                    grdSplittrades.DataBind();
                }
            }
        }


    }
    /// <summary>
    /// Runs when the client-side grid requests a custom callback, and rebinds the grid with the
    /// current filters.
    /// </summary>
    protected void grdSplittrades_CustomCallback(object sender, DevExpress.Web.ASPxGridView.ASPxGridViewCustomCallbackEventArgs e)
    {
        procedure();
    }
    /// <summary>
    /// e.Parameter is used as the trade id. The update only touches rows matching the session's
    /// company and segment, and quotes are doubled before the values are placed in the condition.
    /// </summary>
    protected void cmbcalback_Callback(object source, DevExpress.Web.ASPxClasses.CallbackEventArgsBase e)
    {
        Session["KeyVal"] = e.Parameter;
        oDBEngine.SetFieldValue("trans_CustomerTrades", "CustomerTrades_IsLocked=null", "CustomerTrades_CompanyID='" + Session["LastCompany"].ToString().Replace("'", "''") + "' and CustomerTrades_ExchangeSegment='" + Convert.ToInt32(Session["usersegid"].ToString()) + "' and customertrades_id='" + Session["KeyVal"].ToString().Replace("'", "''") + "' ");
    }
}

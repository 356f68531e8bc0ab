/*
 * Runs a query report chosen from a topic list over the user's segments, a date range, a
 * dormant-day count and a legal status, and shows the result in a grid or sets it aside for Excel
 * export. The first GET works out the user's segments from Session values. It stores their
 * comma-joined internal ids in Session and in a hidden field, which later feeds the stored
 * procedure's @Segments parameter. A client callback (CallServer) sends "kind~items" text, and
 * RaiseCallbackEvent turns it into a quoted, comma-joined list that GetCallbackResult returns.
 * Grid custom callbacks either clear the grid or run BindQueryGrid, and btnExport_Click exports
 * only what BindQueryGrid left in Session.
 */
using System;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;
using System.Data.OleDb;
using DevExpress.Web.ASPxEditors;
using BusinessLogicLayer;
public partial class management_frmNSECMQBR_ClientRelated : System.Web.UI.Page, System.Web.UI.ICallbackEventHandler
{
    /// <summary>
    /// Shared database helper used for the access check, the segment and legal-status lookups and
    /// the server date.
    /// </summary>
    DBEngine oDBEngine = new DBEngine(ConfigurationManager.AppSettings["DBConnectionDefault"]);
    Converter oconverter = new Converter();
    ExcelFile objExcel = new ExcelFile();
    /// <summary>
    /// ASP.NET creates a new page instance for each request, so these fields start empty every time
    /// and values set in one callback are gone by the next request.
    /// </summary>
    string Branch, Segment, SegmentT, MainAcID, SubAcID, SegMentName, Group;
    string SubLedgerType = "";
    System.Data.DataTable dtCashBankBook = new System.Data.DataTable();
    System.Data.DataTable dtLedgerView = new System.Data.DataTable();
    /// <summary>
    /// Reply text for the client callback; it is set only for the recognised kinds in
    /// RaiseCallbackEvent and otherwise stays null.
    /// </summary>
    string data;
    decimal openingBal = 0, debitTotal = 0, creditTotal = 0;
    string SegmentID, BranchId, MainAcc, MainAcIDforOp, Clients;
    static string Check;

    #region PreRender
    protected void Page_PreInit(Object sender, EventArgs e)
    {
        // The access check runs on every request: the first GET, postbacks and callbacks.
        string url = System.Web.HttpContext.Current.Request.Url.ToString();
        oDBEngine.Call_CheckPageaccessebility(url);
    }
    #endregion

    protected void Page_Load(object sender, EventArgs e)
    {
        #region Page Load
        // First GET only: work out the segments, set both dates and fill the legal-status list;
        // postbacks keep these through control state and ViewState.
        if (!IsPostBack)
        {
            ClientScript.RegisterStartupScript(typeof(Page), "Today", "<script>Page_Load();</script>");
            DataTable dtE = new DataTable();
            // Session["userlastsegment"] must be set and must match a segment row; a null Session
            // value or an empty result throws here or at Rows[0].
            DataTable dtSeg = oDBEngine.GetDataTable("tbl_master_segment", "seg_name", " seg_id=" + Session["userlastsegment"].ToString());
            ViewState["dtSeg"] = dtSeg;
            // For a segment whose name ends in "CM", every CM segment of the user under
            // Session["LastCompany"] is taken; otherwise only the last-used segment is taken.
            if (dtSeg.Rows[0][0].ToString().EndsWith("CM"))
            {
                dtE = oDBEngine.GetDataTable("(select exch_compId,exch_internalId,isnull((select exh_shortName from tbl_master_Exchange where exh_cntId=tbl_master_companyExchange.exch_exchId)+'-'+exch_segmentId,exch_membershiptype) as Comp from tbl_master_companyExchange where exch_compid in (select top 1 ls_lastCompany from tbl_trans_Lastsegment where ls_lastSegment in(" + Session["userallsegmentnotonlyLast"].ToString() + "))) as D", "*", "Comp in(select seg_name from tbl_master_segment where seg_id in(" + Session["userallsegmentnotonlyLast"].ToString() + "))  and Comp like '%CM' and exch_compID='" + Session["LastCompany"].ToString() + "'");
            }
            else
                dtE = oDBEngine.GetDataTable("(select exch_compId,exch_internalId,isnull((select exh_shortName from tbl_master_Exchange where exh_cntId=tbl_master_companyExchange.exch_exchId)+'-'+exch_segmentId,exch_membershiptype) as Comp from tbl_master_companyExchange where exch_compid in (select top 1 ls_lastCompany from tbl_trans_Lastsegment where ls_lastSegment=" + Session["userlastsegment"].ToString() + ")) as D", "*", "Comp in(select seg_name from tbl_master_segment where seg_id=" + Session["userlastsegment"].ToString() + ")");
            if (dtE.Rows.Count > 0)
            {
                string LastCompanyT = dtE.Rows[0][0].ToString();
                // The derived table's columns are company id, internal id and display name, in
                // that order; for example, rows (C1, 5, "X-CM") and (C1, 9, "Y-CM") give SegmentID
                // "5,9" and SegMentName "X-CM,Y-CM".
                for (int i = 0; i < dtE.Rows.Count; i++)
                {
                    // The null test marks the first row, which works because the field starts null
                    // on each request.
                    if (SegmentID == null)
                    {
                        SegmentID = dtE.Rows[i][1].ToString();
                        SegMentName = dtE.Rows[i][2].ToString();
                    }
                    else
                    {
                        SegmentID = SegmentID + "," + dtE.Rows[i][1].ToString();
                        SegMentName = SegMentName + "," + dtE.Rows[i][2].ToString();
                    }
                }
                ViewState["SegMentName"] = SegMentName;
                Session["CompanyID"] = LastCompanyT;
                Session["SegmentID"] = SegmentID;
                HdnBranch.Value = SegmentID;
                litSegment.InnerText = SegMentName;
            }
            // Both date pickers start on the database server's current day, not the web server's.
            ASPxDateEdit1.Date = oDBEngine.GetDate().Date;
            ASPxDateEdit2.Date = oDBEngine.GetDate().Date;
            string[,] Data = oDBEngine.GetFieldValue("tbl_master_legalstatus", "lgl_id, lgl_legalStatus", null, 2, "lgl_legalStatus");
            oDBEngine.AddDataToDropDownList(Data, cmbLegalStatus);
        }
        // Runs on every request and only queues the client SignOff script; the rest of Page_Load
        // still runs.
        if (HttpContext.Current.Session["userid"] == null)
        {
            this.Page.ClientScript.RegisterStartupScript(this.GetType(), "SighOff", "<script>SignOff();</script>");
        }
        // Clears all grid columns on every request before any bind in the same request.
        RemoveColumns();
        this.Page.ClientScript.RegisterStartupScript(this.GetType(), "heightL", "<script>height();</script>");
        rdbSegAll.Attributes.Add("OnClick", "SegAll('seg')");
        rdbSegSelected.Attributes.Add("OnClick", "SegSelected('seg')");
        
        txtsubscriptionID.Attributes.Add("onkeyup", "showOptions(this,'SearchMainAccountBranchSegment',event)");

        // The generated reference sends "arg" to RaiseCallbackEvent and passes the returned string
        // to the client function ReceiveServerData; it is registered on every request because
        // registered scripts are not kept across postbacks.
        String cbReference = Page.ClientScript.GetCallbackEventReference(this, "arg", "ReceiveServerData", "context");
        String callbackScript = "function CallServer(arg, context){ " + cbReference + ";}";
       
        Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "CallServer", callbackScript, true);
        #endregion
    }

    void ICallbackEventHandler.RaiseCallbackEvent(String eventArgument)
    {
            #region

            // Expects "kind~text;value,text;value"; for example "Branch~A;1,B;2" gives TxtName
            // "'A','B'" and data "Branch~'A','B'".
            string[] str = eventArgument.Split('~');
            string TxtName = "";
            string HdnFldVal = "";
            // ComboChange returns before data is set, so the client gets a null result.
            if (str[0] == "ComboChange")
            {
                MainAcID = str[1];

                return;
            }
            // Input without '~' throws here, and an item without ';' throws at itemParts[1].
            string[] items = str[1].Split(',');

            for (int i = 0; i < items.Length; i++)
            {
                if (str[0] != "Ac Name")
                {
                    SubLedgerType = "";
                    string[] itemParts = items[i].Split(';');
                    if (TxtName == "")
                    {
                        TxtName = "'" + itemParts[0] + "'";
                        HdnFldVal = itemParts[0] + ";"  + itemParts[1];
                    }
                    else
                    {
                        TxtName = TxtName + ",'" + itemParts[0] + "'";
                        HdnFldVal = HdnFldVal + "," + itemParts[0] + ";"  + itemParts[1];
                    }
                }
                else
                {
                    // "Ac Name" items carry "name-type;value"; "Cash-Bank;7" gives TxtName
                    // "'Cash'" and SubLedgerType "Bank". With several items, SubLedgerType keeps
                    // the last item's type, and a name without '-' throws at nameParts[1].
                    string[] itemParts = items[i].Split(';');
                    string[] nameParts = itemParts[0].Split('-');

                    if (TxtName == "")
                    {
                        TxtName = "'" + nameParts[0] + "'";
                        HdnFldVal = "'" + nameParts[0] + "';" + itemParts[1];
                    }
                    else
                    {
                        TxtName = TxtName + ",'" + nameParts[0] + "'";
                        HdnFldVal = HdnFldVal + ",'" + nameParts[0] + "';" + itemParts[1];
                    }
                    SubLedgerType = nameParts[1];
          
                }
            }
            // Clients and Group both fill SubAcID just as Sub Ac does, and differ only in the
            // prefix sent back; an unrecognised kind leaves data null.
            if (str[0] == "Branch")
            {
                Branch = TxtName;
                data = "Branch~" + TxtName;
            
            }
            else if (str[0] == "Segment")
            {
                SegmentT = TxtName;
                data = "Segment~" + TxtName;
            }
            else if (str[0] == "Ac Name")
            {
                MainAcID = TxtName;
                data = "Ac Name~" + TxtName + "~" + SubLedgerType; 
            }
            else if (str[0] == "Sub Ac")
            {
                SubAcID = TxtName;
                data = "Sub Ac~" + TxtName;
            }
            else if (str[0] == "Clients")
            {
                SubAcID = TxtName;
                data = "Clients~" + TxtName;
            }
            else if (str[0] == "Group")
            {
                SubAcID = TxtName;
                data = "Group~" + TxtName;
            }
            #endregion
    }
     /// <summary>
     /// ASP.NET calls this after RaiseCallbackEvent in the same request, so it returns the reply
     /// built there.
     /// </summary>
     String ICallbackEventHandler.GetCallbackResult()
    {
            return data;
    }
    protected void dpDescription_CustomJSProperties(object sender, DevExpress.Web.ASPxClasses.CustomJSPropertiesEventArgs e)
    {

    }
    protected void ddltopic_CustomJSProperties(object sender, DevExpress.Web.ASPxClasses.CustomJSPropertiesEventArgs e)
    {

    }

    protected void ASPxDateEdit2_DateChanged(object sender, EventArgs e)
    {

    }
    protected void cmbLegalStatus_SelectedIndexChanged(object sender, EventArgs e)
    {


    }
    
    protected void btnExport_Click(object sender, EventArgs e)
    {
        // The table is present only after a query returned 31 or more rows; otherwise the click
        // does nothing.
        DataTable DtReportQuery = (DataTable)(Session["DtReportQuery"]);
        if (DtReportQuery == null)
            return;
        GenericExcelExport ExcelClass = new GenericExcelExport();
        GenericMethod GenericMethod = new GenericMethod();
        string filename = "";
        // Colons and spaces are stripped so the timestamp can sit inside the file name, which gets
        // the "ClientInfo_" prefix under ~/Documents/.
        string timestamp = GenericMethod.GetDate(113).ToString();
        string FileSavingDate = timestamp.Replace(":", "");
        FileSavingDate = FileSavingDate.Replace(" ", "");
        string FileSave = "ClientInfo_" + FileSavingDate;
        filename = "~/Documents/";
        string[] exportInfo = new string[2];
        // The export header holds the chosen topic text and the date range, formatted as
        // dd-MM-yyyy.
        exportInfo[1] = ddltopic.SelectedItem.Text;
        exportInfo[0] = "Selected Dates : (" + ASPxDateEdit1.Date.ToString("dd-MM-yyyy") + " and " + ASPxDateEdit2.Date.ToString("dd-MM-yyyy") + ")";
        string[] ColumnType = { "V", "V", "V", "V", "V", "V" };
        string[] ColumnWidth = { "40", "40", "40", "40", "40", "40", "40" };
        string[] ColumnWidthinFormat = { "7", "35", "30", "12", "15", "15" };
        string CustomMesg = "2007";
        ExcelClass.ExportToExcel(ColumnType, ColumnWidth, ColumnWidthinFormat, DtReportQuery, Server.MapPath(filename), CustomMesg, FileSave, exportInfo, null);
    }

    private void BindQueryGrid()
    {
        // Clear the flag and the stored table first so a large earlier result can't set off or feed
        // another Excel export after a later small or empty query.
        grdReportQuery.JSProperties["cpExcel"] = null;
        Session["DtReportQuery"] = null;
        System.Data.DataSet dsRecords = new System.Data.DataSet();
        string Segments = HdnBranch.Value;
        using (SqlConnection con = new SqlConnection(ConfigurationManager.AppSettings["DBConnectionDefault"]))
        {
            using (SqlCommand cmd = new SqlCommand("Sp_Fetch_QueryReport_NSECM_QBR_ClientRealted", con))
            {
                cmd.CommandType = CommandType.StoredProcedure;

                // Single quotes are removed, so a value such as "'5','9'" reaches the procedure as
                // "5,9".
                cmd.Parameters.AddWithValue("@Segments", Segments.Replace("'",""));
                cmd.Parameters.AddWithValue("@Company", HttpContext.Current.Session["LastCompany"].ToString());
                // Convert.ToInt32 throws on empty or non-numeric text, so the callback fails
                // before any query runs.
                cmd.Parameters.AddWithValue("@DayDormant", Convert.ToInt32(txtdormantday.Text));
                // Dates are sent as text from Value.ToString(), so their format follows the server
                // culture; a null Value throws.
                cmd.Parameters.AddWithValue("@DateFrom", ASPxDateEdit1.Value.ToString());
                cmd.Parameters.AddWithValue("@DateTo", ASPxDateEdit2.Value.ToString());
                cmd.Parameters.AddWithValue("@LegalStatus", cmbLegalStatus.SelectedItem.Text);
                cmd.Parameters.AddWithValue("@WhichQuery", Convert.ToInt32(ddltopic.SelectedItem.Value));

                // Builds a readable Exec line of the form " @Name='value',\n" for each parameter,
                // and Substring drops the final ",\n".
                string strSqlCommand = "Exec " + cmd.CommandText.ToString();
                for (int i = 0; i < cmd.Parameters.Count; i++)
                {
                    strSqlCommand = strSqlCommand + " " + cmd.Parameters[i].ParameterName.ToString() + "='" + cmd.Parameters[i].SqlValue.ToString() + "',\n";
                }
                strSqlCommand = strSqlCommand.Substring(0, (strSqlCommand.Length - 2));

                SqlDataAdapter adp = new SqlDataAdapter(cmd);
                try
                {


                    dsRecords.Clear();
                    // A timeout of 0 lets the command run with no time limit.
                    cmd.CommandTimeout = 0;
                    // Fill opens and closes the connection itself, so no explicit Open call is
                    // needed.
                    adp.Fill(dsRecords);

                    if (dsRecords.Tables[0].Rows.Count > 0)
                    {
                        // Results of 1 to 30 rows are bound to the grid, and results of 31 or more
                        // are only stored for export.
                        if (dsRecords.Tables[0].Rows.Count < 31)
                        {
                            grdReportQuery.DataSource = dsRecords;
                            grdReportQuery.DataBind();
                        }
                        else
                        {
                            // btnExport_Click reads this Session entry. Only this branch sets it,
                            // so after a small or empty result there is no table to export.
                            Session["DtReportQuery"] = dsRecords.Tables[0];
                            // Client script can read cpExcel as a grid property once the callback
                            // returns; the grid stays unbound, so the empty-row text carries the
                            // message.
                            grdReportQuery.JSProperties["cpExcel"] = "Y";
                            grdReportQuery.SettingsText.EmptyDataRow = "Big Data.Please Wait For Excel Generation!!!";
                            grdReportQuery.Styles.EmptyDataRow.ForeColor = System.Drawing.Color.Red;
                            grdReportQuery.Styles.EmptyDataRow.Font.Bold = true;
                        }
                    }
                    else
                    {
                        grdReportQuery.DataSource = null;
                        grdReportQuery.DataBind();
                        grdReportQuery.SettingsText.EmptyDataRow = "No Data Found!!!";
                    }
                }
                finally
                {
                    // Disposing in finally releases the adapter even if Fill throws; the command
                    // and connection are disposed by their using blocks.
                    if (adp != null)
                        adp.Dispose();
                }
            }
        }
    }
    public void RemoveColumns()
    {
        // Removing from the end keeps the remaining indexes valid while the collection shrinks.
        for (int i = grdReportQuery.Columns.Count - 1; i >= 0; i--)
        {
            grdReportQuery.Columns.RemoveAt(i);
        }
    }
    protected void cmbExport_SelectedIndexChanged(object sender, EventArgs e)
    {
        // Values 1 to 4 pick PDF, XLS, RTF or CSV output, and any other number writes nothing; a
        // non-numeric value makes int.Parse throw.
        int FlagValue = int.Parse(cmbExport.SelectedItem.Value.ToString());
        switch (FlagValue)
        {
            case 1:
                {
                    exporter.WritePdfToResponse();
                    break;
                }
            case 2:
                {
                    exporter.WriteXlsToResponse();
                    break;
                }
            case 3:
                {
                    exporter.WriteRtfToResponse();
                    break;
                }
            case 4:
                {
                    exporter.WriteCsvToResponse();
                    break;
                }
        }
    }
    protected void grdReportQuery_CustomCallback(object sender, DevExpress.Web.ASPxGridView.ASPxGridViewCustomCallbackEventArgs e)
    {
        // "RowDel" empties the grid; any other parameter reruns the query with the current control
        // values.
        if (e.Parameters == "RowDel")
        {
            grdReportQuery.DataSource = null;
            grdReportQuery.DataBind();
        }
        else
        {
            BindQueryGrid();
           
        }
    }
}

/*
 * Looks up a beneficiary account, queues demat entries for it in an XML file under ../Documents,
 * and submits the whole queue to a stored procedure. Page_Load checks the session and picks NSDL
 * or CDSL from the user's segment id. It then rebinds the grid from the queued file. btnSave_Click
 * loads the account's details, balance, signature grid, transaction types and dormancy status. The
 * grid's custom callback sends "Add", "Save", "Cancel" and "CancelAll" to AddToData, SaveRecords
 * and Cancel_All. These, together with bind and row deletion, build the same file path from
 * ViewState["SlipNumber"] and the session user id, so SlipNumber must be set before any of them
 * runs. A separate client callback reports whether a client exists for a typed DP id.
 */
using System;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using System.IO;
using BusinessLogicLayer;
using CrystalDecisions.CrystalReports.Engine;
using CrystalDecisions.Shared;
using DevExpress.Web.ASPxClasses;
using DevExpress.Web.ASPxEditors;
using DevExpress.Web.ASPxGridView;
using System.Data.OleDb;


public partial class management_Cdsl_Demat_Transfer : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState, System.Web.UI.ICallbackEventHandler
{
    /// <summary>
    /// Shared database helper built from the DBConnectionDefault app setting; every lookup through
    /// GetDataTable, GetDate and OpeningBalance goes through this one instance.
    /// </summary>
    DBEngine oDBEngine = new DBEngine(ConfigurationManager.AppSettings["DBConnectionDefault"]);
    DataTable dt = new DataTable();
    DataTable dtExchSegId = new DataTable();
    /// <summary>
    /// Filled by OpeningBalance in btnSave_Click; only its first cell of the first row is shown.
    /// </summary>
    DataTable dtBal = new DataTable();
    /// <summary>
    /// Receives the queued XML in bind and SaveRecords; both clear its tables before ReadXml so a
    /// second read in one request does not add tables beside the first.
    /// </summary>
    DataSet datatemp = new DataSet();
    public string dp;
    public string sourceex = "";
    public string usedDate;
    public string cancelledDate;

    int DetailGridCounter = 1;
    DataSet ds = new DataSet();
    Converter oconverter = new Converter();
    ExcelFile objExcel = new ExcelFile();
    Converter objConverter = new Converter();
    Converter OConvert = new Converter();

    string[] InputName = new string[6];
    string[] InputType = new string[6];
    string[] InputValue = new string[6];
    Converter Oconverter = new Converter();
    DataTable DT = new DataTable();
    int quantity = 1;
    private string MainAcId;
    private string data;
    private static string BenType;
    private static decimal VALUE_Sum;

    public static string ServerVaraible1;
    public static string tran;
    public string dpId;


    private int Counter;

    /// <summary>
    /// Backed by ViewState so the value survives postbacks; the getter unboxes directly, so it must
    /// be set before it is read.
    /// </summary>
    public int PCounter
    {
        set
        {
            ViewState["Counter"] = value;
        }
        get
        {
            return (int)ViewState["Counter"];
        }
    }

    
    private static DataTable pdfdt = new DataTable();
    private static DataTable pdfdt1 = new DataTable();

    /// <summary>
    /// Runs on every request, including grid callbacks, so the session check, the depository choice
    /// and bind happen before any event handler.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        Page.ClientScript.RegisterStartupScript(this.GetType(), "heightL", "<script>height();</script>");

        // With no signed-in user only the sign-off script is registered and the method returns;
        // nothing below it runs.
        if (System.Web.HttpContext.Current.Session["userid"] == null)
        {
            Page.ClientScript.RegisterStartupScript(this.GetType(), "SighOff", "<script>SignOff();</script>");
            return;
        }


        ServerVaraible1 = Session["usersegid"].ToString();
        dpId = System.Web.HttpContext.Current.Session["usersegid"].ToString();


        txtAccountNo.Attributes.Add("onkeyup", "FetchAccountNo(this,'GenericAjaxList',event)");

        //...................... Demat ............... //
        txtIsin.Attributes.Add("onkeyup", "FetchIsin(this,'GenericAjaxList',event)");

        // First request only: all three date pickers start at the server's date, the company name
        // is cached in ViewState, and lock-in expiry cannot be set earlier than today.
        if (!IsPostBack)
        {
            Page.ClientScript.RegisterStartupScript(this.GetType(), "SighOff1", "<script>PageLoad1();</script>");

            dttran.Value = oDBEngine.GetDate();
            dtDispatchDate.Value = oDBEngine.GetDate();
            dtLockinExp.Value = oDBEngine.GetDate();

            // Rows[0] is read without a count check, so the company in Session["LastCompany"] must
            // exist.
            DataTable dtcmp = oDBEngine.GetDataTable(" tbl_master_company  ", "cmp_Name", " cmp_internalid='" + System.Web.HttpContext.Current.Session["LastCompany"] + "' ");
            ViewState["CompanyName"] = dtcmp.Rows[0]["cmp_Name"].ToString();

            dtLockinExp.MinDate = oDBEngine.GetDate().Date;

        }
        
        // Uses the same type and key as the first-load registration above; the script manager
        // keeps one script per key, so PageLoad1 runs once per response.
        Page.ClientScript.RegisterStartupScript(this.GetType(), "SighOff1", "<script>PageLoad1();</script>");

        // A segment id whose first two characters are "IN" selects NSDL, any other id CDSL; the
        // result goes into Session["dp"], which the callbacks and display_signature_load read.
        if (dpId.Substring(0, 2) == "IN")
        {
            Session["dp"] = "NSDL";
        }
        else
        {
            Session["dp"] = "CDSL";
        }

        dp = Session["dp"].ToString();
        // Rebinds the grid from the queued file on each request, so the queued rows stay visible
        // after a postback.
        bind();
        // The exchange internal id for the user's last segment and company is cached in ViewState;
        // Check_AccountNo_Dormancy uses it to find the dormancy setting.
        dtExchSegId = oDBEngine.GetDataTable("tbl_master_companyexchange, tbl_master_segment", "exch_internalid", "exch_membershipType = seg_name and seg_id ='" + System.Web.HttpContext.Current.Session["userlastsegment"].ToString() + "' and exch_compid='" + System.Web.HttpContext.Current.Session["LastCompany"].ToString() + "'");
        ViewState["dtExchSegId"] = dtExchSegId.Rows[0][0].ToString();

        // Registers CallServer1 on the client; it posts arg to RaiseCallbackEvent and hands the
        // string from GetCallbackResult to ReceiveSvrData.
        string cbReference = Page.ClientScript.GetCallbackEventReference(this, "arg", "ReceiveSvrData", "context");
        string callbackScript = "function CallServer1(arg, context){ " + cbReference + ";}";
        Page.ClientScript.RegisterClientScriptBlock(GetType(), "CallServer1", callbackScript, true);

    }

    protected void btnSave_Click(object sender, EventArgs e)
    {
        // Only the first space-separated token of the account box is the account number (for
        // example "1234 Name" gives "1234"); it keys the queue file, so it is stored before bind
        // runs.
        ViewState["SlipNumber"] = txtAccountNo.Text.Trim().Split(' ')[0];
        bind();

        string userDpId = System.Web.HttpContext.Current.Session["usersegid"].ToString();

        using (SqlConnection sqlConnection = new SqlConnection(ConfigurationManager.AppSettings["DBConnectionDefault"]))
        {
            using (SqlCommand cmd = new SqlCommand("Fetch_DetailsForAccountTransfer", sqlConnection))
            {
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@dp", dp);
                cmd.Parameters.AddWithValue("@dpId", userDpId);
                // The same first token is sent as @benaccno, so trailing name text in the box does
                // not affect the lookup.
                cmd.Parameters.AddWithValue("@benaccno", txtAccountNo.Text.Trim().Split(' ')[0]);
                using (SqlDataAdapter adap = new SqlDataAdapter(cmd))
                {
                    dt.Clear();
                    adap.Fill(dt);

                    MainAcId = "SYSTM00042";

                    // With no matching account the grid rows are cleared, an alert is shown and
                    // the detail fields keep their previous values.
                    if (dt.Rows.Count > 0)
                    {
                        txtClient.Text = dt.Rows[0]["clientid"].ToString();


                        dtExchSegId = oDBEngine.GetDataTable("tbl_master_companyexchange, tbl_master_segment", "exch_internalid", "exch_membershipType = seg_name and seg_id ='" + System.Web.HttpContext.Current.Session["userlastsegment"].ToString() + "' and exch_compid='" + System.Web.HttpContext.Current.Session["LastCompany"].ToString() + "'");

                        ViewState["BenAccountNumber"] = dt.Rows[0]["CdslClients_BenAccountNumber"].ToString();
                        // Balance as of the server's date for this beneficiary, segment and
                        // company; the fixed main account id above is passed as the first
                        // argument.
                        dtBal = oDBEngine.OpeningBalance(MainAcId, dt.Rows[0]["CdslClients_BenAccountNumber"].ToString(), oDBEngine.GetDate(), dtExchSegId.Rows[0][0].ToString(), System.Web.HttpContext.Current.Session["LastCompany"].ToString());

                        lblSecondHolderName.Text = dt.Rows[0]["CdslClients_SecondHolderName"].ToString();
                        lblThirdHolderName.Text = dt.Rows[0]["CdslClients_ThirdHolderName"].ToString();
                        ViewState["branchid"] = dt.Rows[0]["CdslClients_BranchID"].ToString();

                        txtTransDate.Text = dt.Rows[0]["LastTransDate"].ToString();
                        txtBal.Text = dtBal.Rows[0][0].ToString();
                        lbl_sdclientid.Text = dt.Rows[0]["clientid"].ToString();
                        // The transaction date picker's value is shown in "dd MMM yyyy" form on
                        // the slip detail label.
                        lbl_sdtdate.Text = Convert.ToDateTime(dttran.Value.ToString()).ToString("dd MMM yyyy");
                        hiddenbenid.Value = dt.Rows[0]["clientid"].ToString();
                        gridSign.DataSource = dt;
                        gridSign.DataBind();

                        Page.ClientScript.RegisterStartupScript(this.GetType(), "Showslipdetails", "<script>AfterShowClickView_IfSlipExist();</script>");
                        // Rebuilds the transaction type list and resolves the source exchange for
                        // this account.
                        display_signature_load();

                        // Dormancy is the whole number of days from the last transaction to the
                        // server's date. For example, a last transaction 100 days back against a
                        // setting of 90 shows "This Account is Dormant for 100 Days". An empty
                        // date clears the message.
                        if (txtTransDate.Text != "")
                        {
                            TimeSpan diff = oDBEngine.GetDate().Subtract(Convert.ToDateTime(txtTransDate.Text));
                            int UserAccDormancy;       
                            UserAccDormancy = diff.Days;
                            if (Check_AccountNo_Dormancy(UserAccDormancy) == true)
                            {
                                lbldormantStatus.InnerText = "This Account is Dormant for " + UserAccDormancy + " Days";
                            }
                            else
                            {
                                lbldormantStatus.InnerText = "";
                            }

                        }
                        else
                        {
                            lbldormantStatus.InnerText = "";

                        }

                    }
                    else
                    {
                        dt.Clear();
                        ScriptManager.RegisterStartupScript(this, this.GetType(), "msg", "alert('Record Not Exist');", true);
                        Page.ClientScript.RegisterStartupScript(this.GetType(), "SighOff1", "<script>PageLoad1();</script>");
                    }
                }
            }
        }
    }

    /// <summary>
    /// Reads GS_Dormancy for the cached segment and returns true only when the day count is
    /// strictly greater. With a setting of 90, 90 days gives false and 91 gives true. With no
    /// cached segment it returns false. The setting row is read without a count check.
    /// </summary>
    private bool Check_AccountNo_Dormancy(int UserAccDormancy)
    {
        DataTable dtDormancy = new DataTable();
        string strDormancyCondition = null;
        if (ViewState["dtExchSegId"] != null)
        {
            strDormancyCondition = "GlobalSettings_segmentID='" + ViewState["dtExchSegId"].ToString() + "' and GlobalSettings_Name='GS_Dormancy'";
            dtDormancy = oDBEngine.GetDataTable("Config_globalSettings", "GlobalSettings_Value", strDormancyCondition);
            if (Convert.ToInt32(dtDormancy.Rows[0][0].ToString()) < UserAccDormancy)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        return false;

    }

    /// <summary>
    /// Each parameter string is tested separately and an unmatched one does nothing. "Add" and
    /// "Save" first refresh SlipNumber from the account box so the file path follows the current
    /// account. "Cancel" does the same before Cancel_All, while "CancelAll" keeps the SlipNumber
    /// already stored.
    /// </summary>
    protected void DetailsGrid_CustomCallback(object sender, ASPxGridViewCustomCallbackEventArgs e)
    {

        if (e.Parameters == "Add")
        {
            ViewState["SlipNumber"] = txtAccountNo.Text.Trim().Split(' ')[0];
            AddToData();
            Page.ClientScript.RegisterStartupScript(this.GetType(), "heightL", "<script>height();</script>");
            if (ds == null)
                Page.ClientScript.RegisterStartupScript(this.GetType(), "nodatamsg", "<script>alert('No data exists');</script>");

        }

        if (e.Parameters == "Save")
        {

            ViewState["SlipNumber"] = txtAccountNo.Text.Trim().Split(' ')[0];

            SaveRecords();
        }

        if (e.Parameters == "CancelAll")
        {


            Cancel_All();
        }

        if (e.Parameters == "Cancel")
        {

            ViewState["SlipNumber"] = txtAccountNo.Text.Trim().Split(' ')[0];


            Cancel_All();

        }

    }

    /// <summary>
    /// The grid's rows come from the queue file, so the row is removed from the file's data. The
    /// grid's own delete is cancelled with e.Cancel. ID is made the primary key so Rows.Find can
    /// locate the row by the grid's key value.
    /// </summary>
    protected void DetailsGrid_RowDeleting(object sender, DevExpress.Web.Data.ASPxDataDeletingEventArgs e)
    {

        string sn = null;
        // Path.GetFileName keeps only the last path segment of the slip number, so the file name
        // is always built inside ../Documents.
        sn = "../Documents/DematTransaction_" + Path.GetFileName(this.ViewState["SlipNumber"].ToString()) + "_" + Session["userid"].ToString() + "cdsl";


        DataSet files = new DataSet();


        if (System.IO.File.Exists(Server.MapPath(sn)))
        {

            files.ReadXml(Server.MapPath(sn));
            files.Tables[0].PrimaryKey = new[] { files.Tables[0].Columns["ID"] };

            DataRow row = files.Tables[0].Rows.Find(e.Keys["ID"]);
            files.Tables[0].Rows.Remove(row);

            e.Cancel = true;


            DetailsGrid.DataSource = files;
            DetailsGrid.DataBind();



            if (System.IO.File.Exists(Server.MapPath(sn)))

            {

                // The file is deleted and written again only when rows remain, so removing the
                // last row leaves no file, which bind treats as an empty queue.
                System.IO.File.Delete(Server.MapPath(sn));

                if (files.Tables.Count > 0 && files.Tables[0].Rows.Count > 0)
                {
                    files.WriteXml(Server.MapPath(sn));



                }

            }



        }

        // Clears any earlier save message so the client does not show it again after a delete.
        DetailsGrid.JSProperties["cpsavemsg"] = null;


    }

    /// <summary>
    /// Sets cpretvalue for the client. ConfirmHighTran is read as "flag~amount": when the flag is
    /// true the client gets "High Value Transaction~" followed by the formatted amount, otherwise
    /// "Normal Transaction". ConfirmHighTran takes precedence over RowAffected, and with neither
    /// set the value is null.
    /// </summary>
    protected void DetailsGrid_CustomJSProperties1(object sender, DevExpress.Web.ASPxGridView.ASPxGridViewClientJSPropertiesEventArgs e)
    {

        Converter oclass = new Converter();


        if (this.ViewState["ConfirmHighTran"] != null)

        {


            if (Convert.ToBoolean(this.ViewState["ConfirmHighTran"].ToString().Split('~')[0]) == true)
            {

                e.Properties["cpretvalue"] = "High Value Transaction" + "~" + oclass.getFormattedvalueWithCheckingDecimalPlaceOriginalSign(Convert.ToDecimal(this.ViewState["ConfirmHighTran"].ToString().Split('~')[1]));

            }

            else
            {



                e.Properties["cpretvalue"] = "Normal Transaction";


            }

        }


        else if (this.ViewState["RowAffected"] != null)
        {
            e.Properties["cpretvalue"] = this.ViewState["RowAffected"].ToString();

        }

        else
        {
            e.Properties["cpretvalue"] = null;
        }
    }



    protected void cmbholding_Callback(object source, CallbackEventArgsBase e)
    {
    }

    /// <summary>
    /// Passes ViewState["holding"] to the client as cpsavemsg only when it is set; otherwise no
    /// property is added.
    /// </summary>
    protected void cmbholding_CustomJSProperties(object sender, CustomJSPropertiesEventArgs e)
    {

        if (this.ViewState["holding"] != null)
        {
            e.Properties["cpsavemsg"] = this.ViewState["holding"].ToString();

        }
    }

    /// <summary>
    /// The BO id is the user's segment id followed by the beneficiary account number. Its exchange
    /// id decides the source exchange stored in ViewState["sourceex"]. That lookup sits outside the
    /// try, so an account with no row there is not caught by the alert below.
    /// </summary>
    private void display_signature_load()
    {
        string exchangeId = null;
        DataTable dtsi = new DataTable();

        if (ViewState["BenAccountNumber"] != null)
        {
            string boId = System.Web.HttpContext.Current.Session["usersegid"].ToString() + ViewState["BenAccountNumber"].ToString();
            exchangeId = oDBEngine.GetDataTable("master_cdslclients", "cdslClients_Exchangeid", "cdslclients_boid='" + boId + "'").Rows[0][0].ToString();
        }

        try
        {


            if (exchangeId != null)
            {
                // Both depository branches and the no-exchange branch reset the list to the same
                // two items, so earlier choices are dropped on each load.
                ddltran.Items.Clear();

                if (Session["dp"].ToString() == "NSDL")
                {
                    ddltran.Items.Add(new ListItem("Select", "0"));
                    ddltran.Items.Add(new ListItem("Demat", "1"));

                    // For NSDL the exchange id is matched as a business partner with role 3, and
                    // the second selected column, the associated CC id, becomes the source
                    // exchange.
                    sourceex = oDBEngine.GetDataTable("master_nsdlbplist", "nsdlbplist_bpname as CdslExchange_Name,nsdlbplist_associatedccid as CdslExchange_ExchangeID", " NsdlBPList_BPRole=3 and nsdlbplist_bpid='" + exchangeId + "'").Rows[0][1].ToString();
                    ViewState["sourceex"] = sourceex;


                }
                //start other wise CDSL..
                else
                {
                    ddltran.Items.Add(new ListItem("Select", "0"));
                    ddltran.Items.Add(new ListItem("Demat", "1"));
                    sourceex = exchangeId;
                    ViewState["sourceex"] = sourceex;

                }

                Fetch_MarketType(sourceex);
            }
            else
            {


                ddltran.Items.Clear();
                ddltran.Items.Add(new ListItem("Select", "0"));
                ddltran.Items.Add(new ListItem("Demat", "1"));

            }
        }
        catch (Exception ex)
        {
            // JavaScriptStringEncode escapes quotes and line breaks in the message so the alert
            // script stays valid.
            ScriptManager.RegisterStartupScript(this, this.GetType(), "msg", "alert('" + HttpUtility.JavaScriptStringEncode(ex.Message) + "');", true);
        }


    }



    /// <summary>
    /// Translates between two code forms for three fixed pairs, in opposite directions for NSDL and
    /// CDSL; any other value passes through unchanged. For example, under NSDL "12" queries
    /// NsdlMarketType_CCID='IN001002', and under CDSL "IN001002" queries
    /// CdslMarketTypes_ExchangeID='12'.
    /// </summary>
    private DataTable Fetch_MarketType(string ccid)
    {
        string ccdepid = "";
        string ccdepid1 = "";

        string WhereClause = null;
        if (Session["dp"].ToString() == "NSDL")
        {
            if (ccid == "12")
            {
                ccdepid = "IN001002";

            }
            else if (ccid == "11")
            {
                ccdepid = "IN001019";
            }
            else if (ccid == "13")
            {
                ccdepid = "IN001027";
            }
            else
            {
                ccdepid = ccid;
            }
            WhereClause = "NsdlMarketType_CCID = '" + ccdepid + "'";

            return oDBEngine.GetDataTable("Master_NsdlMarketTypes", "NsdlMarketType_dpmcode , NsdlMarketType_Description  ", WhereClause);

        }

        else
        {
            if (ccid == "IN001002")
            {
                ccdepid1 = "12";

            }
            else if (ccid == "IN001019")
            {
                ccdepid1 = "11";
            }
            else if (ccid == "IN001027")
            {
                ccdepid1 = "13";
            }
            else
            {
                ccdepid1 = ccid;
            }
            WhereClause = "CdslMarketTypes_ExchangeID = '" + ccdepid1 + "'";


            // The CDSL columns are aliased to the NSDL column names, so the returned table has the
            // same column names for either depository.
            return oDBEngine.GetDataTable("Master_cdslMarketTypes", "cdslMarketTypes_typeid as NsdlMarketType_dpmcode, cdslMarketTypes_Description as NsdlMarketType_Description  ", WhereClause);
        }
    }
    /// <summary>
    /// Appends one queued entry to the file. Each date picker's text is split on '-' and its first
    /// two parts are swapped, so parts A-B-C become B-A-C. The transfer date and the execution date
    /// both come from dttran.
    /// </summary>
    protected void AddToData()
    {
        DataSet AddStatusInDS = new DataSet();
        DataSet DataTemp = new DataSet();
        DataTable dtTemp = DataTemp.Tables.Add();
        string mainpath = null;

        mainpath = "../Documents/DematTransaction_" + Path.GetFileName(this.ViewState["SlipNumber"].ToString()) + "_" + Session["userid"].ToString() + "cdsl";

        string[] TransferDate = dttran.Text.Trim().Split('-');
        string[] Exdate = dttran.Text.Trim().Split('-');
        String LockinCode = "";
        String LockinRemark = "";
        String LockinExpiry = "";

        // Lock-in code, remark and expiry are filled only when the status is "Y"; otherwise all
        // three are empty strings.
        if (drpLockinStatus.SelectedValue == "Y")
        {
            LockinCode = txtLockinCode_hidden.Value;
            LockinRemark = txtLockinRemark.Text.Trim();
            LockinExpiry = dtLockinExp.Text.Split('-')[1] + "-" + dtLockinExp.Text.Split('-')[0] + "-" + dtLockinExp.Text.Split('-')[2];
        }
        else
        {
            LockinCode = "";
            LockinRemark = "";
            LockinExpiry = "";
        }

        // The next ID is one more than the last row's ID. ReadXml without a schema reads every
        // column as text, so the ID is parsed with Convert.ToInt32.
        if (System.IO.File.Exists(Server.MapPath(mainpath)))
        {
            AddStatusInDS.ReadXml(Server.MapPath(mainpath));

            if (AddStatusInDS.Tables.Count > 0 && AddStatusInDS.Tables[0].Rows.Count > 0)
            {
                PCounter = Convert.ToInt32(AddStatusInDS.Tables[0].Rows[AddStatusInDS.Tables[0].Rows.Count - 1]["ID"].ToString()) + 1;
            }

            // Rows.Add is positional, so the values must stay in the same order as the columns
            // created for a new file below.
            AddStatusInDS.Tables[0].Rows.Add(
                PCounter,
                ddltran.SelectedValue,
                txtIsin.Text.Trim().Split(' ')[0],
                aspxQuantity.Text.Trim(),
                "Demat" + "-" + txtDRFNumber.Text.Trim(),
                txtNoOfCertificate.Text.Trim(),

                txtDispatchDocId.Text.Trim(),
                txtDispatchName.Text.Trim(),
                dtDispatchDate.Text.Split('-')[1] + "-" + dtDispatchDate.Text.Split('-')[0] + "-" + dtDispatchDate.Text.Split('-')[2],
                drpLockinStatus.SelectedValue,
                LockinCode,
                LockinRemark,
                LockinExpiry,
                Session["usersegid"].ToString(),
                txtAccountNo.Text.Trim().Split(' ')[0],
                txtAccountNo.Text.Trim().Split(' ')[0],
                Session["LastCompany"].ToString(),
                Session["LastFinYear"].ToString(),
                Exdate[1] + "-" + Exdate[0] + "-" + Exdate[2],
                TransferDate[1] + "-" + TransferDate[0] + "-" + TransferDate[2],
                1,
                Session["userid"].ToString());


            // Naming the table "Transaction" fixes the element name in the XML that SaveRecords
            // later sends to the database.
            AddStatusInDS.Tables[0].TableName = "Transaction";

            AddStatusInDS.WriteXml(Server.MapPath(mainpath));

            

        }
        else
        {


            // Schema for a new queue file with 22 columns. ClientId receives the account number
            // token, which bind compares with SlipNumber before showing the file.
            dtTemp.Columns.Add("ID", typeof(Int32));
            dtTemp.Columns.Add("TransactionType", typeof(string));
            dtTemp.Columns.Add("Isin", typeof(string));
            dtTemp.Columns.Add("Quantity", typeof(string));
            dtTemp.Columns.Add("SlipNo", typeof(string));
            dtTemp.Columns.Add("NoOfCertificate", typeof(string));
            dtTemp.Columns.Add("DispatchDocId", typeof(string));
            dtTemp.Columns.Add("DispatchName", typeof(string));
            dtTemp.Columns.Add("DispatchDate", typeof(string));
            dtTemp.Columns.Add("LockinStatus", typeof(string));
            dtTemp.Columns.Add("LockinCode", typeof(string));
            dtTemp.Columns.Add("LockinRemark", typeof(string));
            dtTemp.Columns.Add("LockinExpiryDate", typeof(string));
            dtTemp.Columns.Add("DpId", typeof(string));
            dtTemp.Columns.Add("BenAccId", typeof(string));
            dtTemp.Columns.Add("ClientId", typeof(string));
            dtTemp.Columns.Add("CompanyID", typeof(string));
            dtTemp.Columns.Add("FinYear", typeof(string));
            dtTemp.Columns.Add("Transactiondate", typeof(string));
            dtTemp.Columns.Add("ExecutionDate", typeof(string));
            dtTemp.Columns.Add("SlipType", typeof(string));
            dtTemp.Columns.Add("EnteredBy", typeof(string));




            dtTemp.Rows.Add(
                 1,
                ddltran.SelectedValue,
                txtIsin.Text.Trim().Split(' ')[0],
                aspxQuantity.Text.Trim(),
                "Demat" + "-" + txtDRFNumber.Text.Trim(),
                txtNoOfCertificate.Text.Trim(),

                txtDispatchDocId.Text.Trim(),
                txtDispatchName.Text.Trim(),

                dtDispatchDate.Text.Split('-')[1] + "-" + dtDispatchDate.Text.Split('-')[0] + "-" + dtDispatchDate.Text.Split('-')[2],
                drpLockinStatus.SelectedValue,
                LockinCode,
                LockinRemark,
                LockinExpiry,
                Session["usersegid"].ToString(),
                txtAccountNo.Text.Trim().Split(' ')[0],
                txtAccountNo.Text.Trim().Split(' ')[0],
                Session["LastCompany"].ToString(),
                Session["LastFinYear"].ToString(),
                Exdate[1] + "-" + Exdate[0] + "-" + Exdate[2],
                TransferDate[1] + "-" + TransferDate[0] + "-" + TransferDate[2],
                1,
                Session["userid"].ToString());

            DataTemp.Tables[0].TableName = "Transaction";

            DataTemp.WriteXml(Server.MapPath(mainpath));

            // The file just written is read back so the grid binds to the same string-typed data
            // it gets when the file already exists.
            AddStatusInDS.ReadXml(Server.MapPath(mainpath));
        }


        DetailsGrid.DataSource = AddStatusInDS;
        DetailsGrid.DataBind();





        // Clears any earlier save message so an add is not reported as a save.
        DetailsGrid.JSProperties["cpsavemsg"] = null;




    }



    /// <summary>
    /// Empties the grid without touching the queue file.
    /// </summary>
    private void Cancel()
    {
        DetailsGrid.DataSource = null;
        DetailsGrid.DataBind();

    }

    private void SaveRecords()
    {
        string sn = null;
        sn = "../Documents/DematTransaction_" + Path.GetFileName(this.ViewState["SlipNumber"].ToString()) + "_" + Session["userid"].ToString() + "cdsl";

        DataSet files = new DataSet();


        if (System.IO.File.Exists(Server.MapPath(sn)))
        {
            datatemp.Tables.Clear();
            datatemp.ReadXml(Server.MapPath(sn));

        }

        if (datatemp.Tables.Count == 0)
        {
            DetailsGrid.JSProperties["cpsavemsg"] = "No data exists";
            return;
        }

        datatemp.Tables[0].TableName = "Transaction";



        using (SqlConnection sqlConnection = new SqlConnection(ConfigurationManager.AppSettings["DBConnectionDefault"]))
        {
            using (SqlCommand cmd = new SqlCommand("Insert_DematTransfer", sqlConnection))
            {
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.Parameters.AddWithValue("@seg", Session["dp"].ToString());

                cmd.Parameters.AddWithValue("@TransactionType", ddltran.SelectedValue);

                cmd.Parameters.AddWithValue("@SlipNo", "Demat" + "-" + txtDRFNumber.Text.Trim());


                cmd.Parameters.AddWithValue("@SlipType", 1);

                cmd.Parameters.AddWithValue("@doc", datatemp.GetXml());

                try
                {
                    if (sqlConnection.State != ConnectionState.Open)
                        sqlConnection.Open();

                    int numOfRows = cmd.ExecuteNonQuery();


                    if (sqlConnection.State == ConnectionState.Open)
                        sqlConnection.Close();

                    // After rows are affected, the queue file is kept under the same name with a
                    // "v" suffix, replacing any earlier copy. The original is then deleted so the
                    // queue starts empty.
                    if (numOfRows > 0 && System.IO.File.Exists(Server.MapPath(sn)))
                    {

                        if (System.IO.File.Exists(Server.MapPath(sn + "v")))
                        {
                            System.IO.File.Delete(Server.MapPath(sn + "v"));
                        }
                        System.IO.File.Copy(Server.MapPath(sn), Server.MapPath(sn + "v"));
                        System.IO.File.Delete(Server.MapPath(sn));
                    }

                    if (numOfRows > 0)
                    {

                        DetailsGrid.JSProperties["cpsavemsg"] = "Successfully saved";
                    }
                    else
                    {
                        DetailsGrid.JSProperties["cpsavemsg"] = "There is Any Problem in Entry.Please Check Again";
                    }

                }
                catch (Exception ex)
                {
                    // Any database or file error is rethrown to the callback after the using
                    // blocks dispose the command and connection.
                    throw ex;
                }

            }
        }


        // The queue file has been moved by this point, so bind finds no file and clears the grid;
        // after a failed insert the file remains and is shown again.
        bind();
    }

    /// <summary>
    /// Discards the queue without saving by deleting the file; bind then finds no file and empties
    /// the grid.
    /// </summary>
    private void Cancel_All()
    {
        string sn = null;
        sn = "../Documents/DematTransaction_" + Path.GetFileName(this.ViewState["SlipNumber"].ToString()) + "_" + Session["userid"].ToString() + "cdsl";

        if (System.IO.File.Exists(Server.MapPath(sn)))
        {
            System.IO.File.Delete(Server.MapPath(sn));

        }

        DetailsGrid.JSProperties["cpsavemsg"] = null;

        bind();
    }


    /// <summary>
    /// Without a SlipNumber the grid is left untouched. With no file it is cleared. With a file it
    /// is bound only if the first row's ClientId equals SlipNumber; otherwise the grid keeps its
    /// current data.
    /// </summary>
    public void bind()
    {
        string sn = null;
        if (this.ViewState["SlipNumber"] != null)
        {
            sn = "../Documents/DematTransaction_" + Path.GetFileName(this.ViewState["SlipNumber"].ToString()) + "_" + Session["userid"].ToString() + "cdsl";
            if (System.IO.File.Exists(Server.MapPath(sn)))
            {
                datatemp.Tables.Clear();
                datatemp.ReadXml(Server.MapPath(sn));

                if (datatemp.Tables.Count > 0)
                {
                    // Rows[0] is safe whenever a table was read, because the code here never
                    // writes the file with zero rows.
                    if (datatemp.Tables[0].Rows[0]["ClientId"].ToString() == this.ViewState["SlipNumber"].ToString())
                    {
                        DetailsGrid.DataSource = datatemp;
                        DetailsGrid.DataBind();
                    }

                }

            }
            else
            {
                DetailsGrid.DataSource = null;
                DetailsGrid.DataBind();
            }
        }
    }

    #region Call Back Function
    /// <summary>
    /// Returns "Clients" or "NoClients", as set by RaiseCallbackEvent in the same callback.
    /// </summary>
    string ICallbackEventHandler.GetCallbackResult()
    {
        return data;
    }

    /// <summary>
    /// The argument is "dpid~type". Under NSDL, a type of "4" looks up CDSL clients by characters 3
    /// to 7 of the id; other types look up NSDL clients by the whole id. Under CDSL the list's
    /// selected value is checked instead of the argument's type. For example, "ABC12345XYZ~1" with
    /// a selection other than "4" matches CDSLClients_DPID='12345'. Single quotes are doubled, and
    /// ids shorter than eight characters make Substring throw.
    /// </summary>
    void ICallbackEventHandler.RaiseCallbackEvent(string eventArgument)
    {

        DataTable dtMainAc = new DataTable();
        string strONe = "";
        string[] strAraray = eventArgument.Split('~');

        if (Session["dp"].ToString() == "NSDL")
        {
            if (strAraray[1].ToString() == "4")
            {
                strONe = "CDSLClients_DPID='" + strAraray[0].ToString().Substring(3, 5).Replace("'", "''") + "'";
                dtMainAc = oDBEngine.GetDataTable("Master_CDSLClients", "top 1 *", strONe);
               
            }
            else
            {

                strONe = "NsdlClients_DPID='" + strAraray[0].ToString().Replace("'", "''") + "'";
                dtMainAc = oDBEngine.GetDataTable("Master_NsdlClients", "top 1 *", strONe);
                
            }
        }

        else if (ddltran.SelectedItem.Value == "4")
        {

            strONe = "NsdlClients_DPID='" + strAraray[0].ToString().Replace("'", "''") + "'";
            dtMainAc = oDBEngine.GetDataTable("Master_NsdlClients", "top 1 *", strONe);
           
        }
        else
        {

            strONe = "CDSLClients_DPID='" + strAraray[0].ToString().Substring(3, 5).Replace("'", "''") + "'";
            dtMainAc = oDBEngine.GetDataTable("Master_CDSLClients", "top 1 *", strONe);
           
        }

        if (dtMainAc.Rows.Count > 0)
            data = "Clients";
        else
            data = "NoClients";
    }
    #endregion
}

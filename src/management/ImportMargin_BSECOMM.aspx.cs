/*
 * Imports an uploaded margin file by saving it under the web folder named by the SaveCSV setting,
 * copying it into the SaveCSVsql folder and passing that copy's path to a stored procedure. The
 * procedure also gets the session's user, segment and company. BtnSave_Click drives the main
 * import and then deletes both copies. btnYes_Click reruns an import through a second procedure,
 * using the file name BtnSave_Click left in the hidden field hdfname. All calls share the
 * InputName/InputType/InputValue arrays, which ClearArray resets before they are filled.
 */
using System;
using System.Configuration;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using BusinessLogicLayer;

public partial class management_ImportMargin_BSECOMM : System.Web.UI.Page
{
    #region "Events"

    #region "Variables"

    string path;
    string path1;
    string FileName;
    string s;
    string pathHolding;
    string pathRemat;
    string time;
    string cannotParse;
    FileInfo FIICXCSV;
    string TableName;
    string t1;
    FileInfo securitytxt;
    string[] lineSplit;
    string BenAccountNumber;
    string dpId;
    string date;
    string isin;
    string settlementId;

    /// <summary>
    /// The three arrays are read in parallel, so index k of each describes one procedure argument.
    /// Slots left unset stay null after ClearArray.
    /// </summary>
    public string[] InputName = new string[20];
    public string[] InputType = new string[20];
    public string[] InputValue = new string[20];
    public string[] InputName1 = new string[20];
    public string[] InputType1 = new string[20];
    public string[] InputValue1 = new string[20];
    DBEngine oDBEngine = new DBEngine(string.Empty);
    private DataTable dt1 = new DataTable();
    /// <summary>
    /// Filled from the client-supplied upload name. Only its file-name part is used later.
    /// </summary>
    private string FilePath = "";
    #endregion
    #region "Import Button Click"

    /// <summary>
    /// PreInit runs before Load, so the access check on the full request URL happens before any
    /// event handler on this page.
    /// </summary>
    protected void Page_PreInit(object sender, EventArgs e)
    {
       
        string OpPathPageFullUrl = System.Web.HttpContext.Current.Request.Url.ToString();
        oDBEngine.Call_CheckPageaccessebility(OpPathPageFullUrl);

    }
    protected void Page_Load(object sender, EventArgs e)
    {
        // A missing user id only queues the SignOff script, and the rest of Page_Load still runs.
        if (System.Web.HttpContext.Current.Session["userid"] == null)
        {
            this.Page.ClientScript.RegisterStartupScript(this.GetType(), "SighOff", "<script>SignOff();</script>");
        }
        this.Page.ClientScript.RegisterStartupScript(this.GetType(), "heightL", "<script>height();</script>");
        // Hidden at the start of every request, postbacks included, because Page_Load runs before
        // the button handlers.
        trYesNo.Visible = false;
        if (!IsPostBack)
        {
            
            // Done only on first load. A missing segment or blank company queues parent.URL() on
            // the client.
            if ((HttpContext.Current.Session["usersegid"] == null) || (HttpContext.Current.Session["LastCompany"].ToString().Trim() == ""))
                this.Page.ClientScript.RegisterStartupScript(this.GetType(), "PageScript", "<script language='javascript'>parent.URL();</script>");
        }

    }
    protected void BtnSave_Click(object sender, EventArgs e)
    {
        string strFileName = string.Empty;
        try
        {
            //Check that the selected file is not empty.
            if (!(MarketStatsSelectFile.FileContent.Length == 0))
            {

                path = string.Empty;
                path1 = string.Empty;
                FileName = string.Empty;
                s = string.Empty;
                time = string.Empty;
                cannotParse = string.Empty;
                TransctionDescription objTransctionDescription = new TransctionDescription();

                // GetFileName drops any directory part, and ChangeExtension forces .csv, so an
                // upload named "margin.txt" is stored as "margin.csv".
                FilePath = Path.GetFullPath(MarketStatsSelectFile.PostedFile.FileName);
                FileName = Path.ChangeExtension(Path.GetFileName(FilePath), ".csv");
                // Kept in a hidden field so btnYes_Click can find the same saved file on a later
                // postback.
                hdfname.Value = FileName;
                // The SaveCSV value is joined by plain concatenation, so it must end with a path
                // separator.
                strFileName = Server.MapPath(ConfigurationManager.AppSettings["SaveCSV"].ToString() + FileName);
                MarketStatsSelectFile.PostedFile.SaveAs(strFileName);
                string DestPath = strFileName;

                FileInfo file = new FileInfo(DestPath);


                // The copy in the SaveCSVsql folder is the one whose path the stored procedure
                // receives.
                path = System.IO.Path.Combine(ConfigurationManager.AppSettings["SaveCSVsql"], FileName);


                FIICXCSV = new System.IO.FileInfo(DestPath);

                // Overwrite is true, so importing a file with the same name again replaces the
                // earlier copy.
                System.IO.File.Copy(DestPath, path, true);
                // Clears all 20 slots so only the five arguments set below are sent.
                ClearArray();
                DBEngine objCustomer = new DBEngine(System.Configuration.ConfigurationSettings.AppSettings["DBConnectionDefault"]);
                // Indices are assigned out of order, but each index matches across the three
                // arrays: slot 1 is FilePath and slot 2 is ModifyUser.
                InputName[0] = "Module";
                InputName[2] = "ModifyUser";
                InputName[1] = "FilePath";
                InputName[3] = "ExcSegmt";
                InputName[4] = "ExchangeTrades_CompanyID";


                InputType[0] = "V";
                InputType[2] = "I";
                InputType[1] = "V";
                InputType[3] = "I";
                InputType[4] = "V";


                InputValue[0] = "InsertMargin";
                InputValue[2] = Session["userid"].ToString();
                InputValue[1] = path.ToString().Trim();
                InputValue[3] = HttpContext.Current.Session["usersegid"].ToString().Trim();
                InputValue[4] = HttpContext.Current.Session["LastCompany"].ToString().Trim();

                SQLProcedures.SelectProcedureArr("[Import_Margin_BSECOMM]", InputName, InputType, InputValue);

                this.Page.ClientScript.RegisterStartupScript(this.GetType(), "PageScript", "<script language='javascript'>alert('Margin File Imported Successfully!');</script>");

            }
            else
            {
                this.Page.ClientScript.RegisterStartupScript(this.GetType(), "PageScript", "<script language='javascript'>alert('Selected File Cannot Be Blank!');</script>");

            }



        }
        catch (Exception ex)
        {
            // JavaScriptStringEncode escapes quotes and line breaks in the message so the alert
            // string stays valid.
            this.Page.ClientScript.RegisterStartupScript(this.GetType(), "PageScript", "<script language='javascript'>alert('" + HttpUtility.JavaScriptStringEncode(ex.Message) + "');</script>");
        }
        finally
        {
            // Runs on success and on failure. For a blank upload, both names are still empty or
            // null and File.Exists returns false, so nothing is deleted.
            if (System.IO.File.Exists(strFileName))
            {
                //Delete  CSV File
                System.IO.File.Delete(strFileName);
            }
            if (System.IO.File.Exists(path))
            {
                System.IO.File.Delete(path);
            }
        }

    }
    #endregion
    #region "Other Functions"
    /// <summary>
    /// Sets every element to null. The arrays ending in 1 are not touched.
    /// </summary>
    public void ClearArray()
    {
        System.Array.Clear(InputName, 0, InputName.Length);
        System.Array.Clear(InputType, 0, InputType.Length);
        System.Array.Clear(InputValue, 0, InputValue.Length);
    }
    #endregion
    #region "Yes Button Click Event"
    /// <summary>
    /// Uses the name stored in hdfname, stripped to its file-name part. It proceeds only if that
    /// file still exists in the SaveCSV folder.
    /// </summary>
    protected void btnYes_Click(object sender, EventArgs e)
    {
        FileName = Path.GetFileName(hdfname.Value);
        if (System.IO.File.Exists(Server.MapPath(ConfigurationManager.AppSettings["SaveCSV"].ToString() + FileName)))
        {
            // If a new file was posted, the stored file is deleted here and replaced with the
            // upload a few lines below. Otherwise the existing saved file is imported as it is.
            if (MarketStatsSelectFile.HasFile)
                System.IO.File.Delete(Server.MapPath(ConfigurationManager.AppSettings["SaveCSV"].ToString() + FileName));

            path = string.Empty;
            path1 = string.Empty;
            FileName = string.Empty;
            s = string.Empty;
            time = string.Empty;
            cannotParse = string.Empty;
            TransctionDescription objTransctionDescription = new TransctionDescription();
            FileName = Path.GetFileName(hdfname.Value);
            string strFileName = Server.MapPath(ConfigurationManager.AppSettings["SaveCSV"].ToString() + FileName);
            if (MarketStatsSelectFile.HasFile)
                MarketStatsSelectFile.PostedFile.SaveAs(strFileName);
            string DestPath = strFileName;
            FileInfo file = new FileInfo(DestPath);
            path = System.IO.Path.Combine(ConfigurationManager.AppSettings["SaveCSVsql"], FileName);
            FIICXCSV = new System.IO.FileInfo(DestPath);

            // As in BtnSave_Click, the SaveCSVsql copy is the path handed to the procedure, and it
            // is overwritten if it exists. This handler does not delete either copy afterwards.
            System.IO.File.Copy(DestPath, path, true);
            ClearArray();
            DBEngine objCustomer = new DBEngine(System.Configuration.ConfigurationSettings.AppSettings["DBConnectionDefault"]);
            InputName[0] = "Module";
            InputName[2] = "ModifyUser";
            InputName[1] = "FilePath";


            InputType[0] = "V";
            InputType[2] = "I";
            InputType[1] = "V";


            // Only three arguments are set here, and the procedure called differs from
            // BtnSave_Click's.
            InputValue[0] = "InsertMarketStats";
            InputValue[2] = Session["userid"].ToString();
            InputValue[1] = path.ToString().Trim();

            SQLProcedures.SelectProcedureArr("Import_BSECOMMClosingRates", InputName, InputType, InputValue);
            trYesNo.Visible = false;
            this.Page.ClientScript.RegisterStartupScript(this.GetType(), "PageScript", "<script language='javascript'>alert('Import Successfully!');</script>");

        }
    }
    #endregion
    protected void btnNo_Click(object sender, EventArgs e)
    {
        trYesNo.Visible = false;

    }

    #endregion
}

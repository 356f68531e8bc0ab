/*
 * Uploads a daily VaR file, bulk-loads it through CsvBulkImportVar and then checks whether data
 * for the date in the file name already exists. If it does, the trYesNo confirmation row is shown;
 * otherwise InsertVarData imports straight away. The path of the uploaded copy is stored in
 * hdnPath so that btnYes_Click can call InsertVarData on a later postback, but only after
 * IsImportPath confirms the path. Page_PreInit asks DBEngine to check access to the page before
 * the other events run.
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
using System.IO;
using BusinessLogicLayer;

public partial class management_DailyVariframe : System.Web.UI.Page
{
    #region Import Variables

    /// <summary>
    /// Five slots because InsertVarData sends five parameters; ClearArray resets them between
    /// calls.
    /// </summary>
    public string[] InputName = new string[5];
    public string[] InputType = new string[5];
    public string[] InputValue = new string[5];
    /// <summary>
    /// Holds the backslash-separated segments of the client file name; the last segment supplies
    /// the date.
    /// </summary>
    string[] arrobj = new string[4];
    string IXfile_date = "";
    int lastIndex;
    #endregion
    DBEngine oDBEngine = new DBEngine(string.Empty);

    /// <summary>
    /// Runs before Page_Load, so the access check on the URL happens first.
    /// </summary>
    protected void Page_PreInit(object sender, EventArgs e)
    {
        string url = HttpContext.Current.Request.Url.ToString();
        oDBEngine.Call_CheckPageaccessebility(url);
    }
    protected void Page_Load(object sender, System.EventArgs e)
    {
        if (System.Web.HttpContext.Current.Session["userid"] == null)
        {
            Page.ClientScript.RegisterStartupScript(GetType(), "SighOff", "<script>SignOff();</script>");
        }

        Page.ClientScript.RegisterStartupScript(GetType(), "heightL", "<script>height();</script>");
        // Hides the confirmation row on the first load.
        if (!IsPostBack)
        {
            lblYesNo.Text = "";
            this.trYesNo.Style["display"] = "none";
        }
        if (!IsPostBack)
        {
            lblYesNo.Text = "";
            this.trYesNo.Style["display"] = "none";
        }
    }

    protected void BtnSave_Click(object sender, EventArgs e)
    {
        string path = string.Empty;
        String strFilePath = string.Empty;
        try
        {
            string FileWithPath = System.IO.Path.GetFullPath(OFDSelectFile.PostedFile.FileName);
            // Passed to CsvBulkImportVar as the TempTableName parameter.
            string setpath = "TempTableMarginVar";
            string FileName = System.IO.Path.GetFileName(OFDSelectFile.PostedFile.FileName);
            hdnFileName.Value = FileName.ToString();
            path = Server.MapPath(System.Configuration.ConfigurationManager.AppSettings["SaveCSV"].ToString() + FileName);
            path = System.IO.Path.ChangeExtension(path, ".csv");
            OFDSelectFile.PostedFile.SaveAs(path);

            // The result is discarded; its only effect is to throw, and end in the catch below,
            // when Session["userlastsegment"] is missing.
            Session["userlastsegment"].ToString();
            System.IO.FileInfo FICSV = new System.IO.FileInfo(path);
            strFilePath = System.IO.Path.Combine(System.Configuration.ConfigurationManager.AppSettings["SaveCSVsql"], FileName);
            // Both copies end in .csv, which IsImportPath later requires.
            strFilePath = System.IO.Path.ChangeExtension(strFilePath, ".csv");
            System.IO.File.Copy(path, strFilePath, true);
            // Sends the path back to the client so a later Yes click can post it again.
            hdnPath.Value = strFilePath;
            ClearArray();

            InputName[0] = "FilePath"; InputName[1] = "TempTableName";
            InputType[0] = "V"; InputType[1] = "V";
            InputValue[0] = strFilePath.ToString().Trim();
            InputValue[1] = setpath.ToString().Trim();
            SQLProcedures.SelectProcedureArr("CsvBulkImportVar", InputName, InputType, InputValue);



            ExportCSV.Classes.ClsSQLCSV objImport = new ExportCSV.Classes.ClsSQLCSV();

            importstatus.Text = "";

            // The duplicate check and the import run only for a signed-in user; otherwise the
            // status simply stays empty.
            if (Session["userid"] != null)
            {

                arrobj = OFDSelectFile.PostedFile.FileName.ToString().ToLower().Split('\\');
                lastIndex = arrobj.Length - 1;
                // Takes 8 characters starting at index 7 of the lower-cased name and reads them as
                // ddMMyyyy, e.g. "abcdefg05082019.csv" gives "05082019", which becomes
                // "08-05-2019"; names shorter than 15 characters throw and are reported by the
                // catch below.
                IXfile_date = arrobj[lastIndex].ToString().Substring(7, 8);
                string imp_year = IXfile_date.Substring(4, IXfile_date.Length - 4);
                string imp_month = IXfile_date.Substring(2, IXfile_date.Length - 6);
                string imp_day = IXfile_date.Substring(0, IXfile_date.Length - 6);
                IXfile_date = imp_month + "-" + imp_day + "-" + imp_year;


                ClearArray();
                InputName[0] = "Module"; InputName[1] = "ModifyUser"; InputName[2] = "FileDate";
                // FileDate is sent with type "D", while the other two parameters use "V".
                InputType[0] = "V"; InputType[1] = "V"; InputType[2] = "D";
                InputValue[0] = "CheckDuplicateData";
                InputValue[1] = Session["userid"].ToString();
                InputValue[2] = IXfile_date.Trim();


                DataTable dt1 = SQLProcedures.SelectProcedureArr("SP_INSUP_Trans_DailyVar", InputName, InputType, InputValue);


                // Any returned row is treated as existing data for that date: the confirmation row
                // is shown and the date is kept in Session["TmpDate"].
                if (dt1.Rows.Count > 0)
                {
                    lblYesNo.Text = "";
                    this.trYesNo.Style["display"] = "";
                    lblYesNo.Text = "Rates For Date  " + IXfile_date.ToString() + "  Already Exists ! Import Again?";
                    Session["TmpDate"] = IXfile_date.ToString();
                }
                else
                {
                    InsertVarData(strFilePath);
                }
            }
        }
        catch (Exception ex)
        {
            importstatus.Text = ex.Message.ToString() + "<br>";
            importstatus.Text += "Error importing. Please try again";
        }
        finally
        {
            // Both working copies are deleted at the end of every click, whatever the outcome.
            if (System.IO.File.Exists(path))
                System.IO.File.Delete(path);
            if (System.IO.File.Exists(strFilePath))
                System.IO.File.Delete(strFilePath);
        }
    }
    /// <summary>
    /// The three arrays have the same length, so each one is fully cleared.
    /// </summary>
    public void ClearArray()
    {

        Array.Clear(InputName, 0, InputName.Length);
        Array.Clear(InputType, 0, InputName.Length);
        Array.Clear(InputValue, 0, InputName.Length);


    }
    /// <summary>
    /// hdnPath comes back from the client, so it is used only if IsImportPath accepts it; otherwise
    /// the click does nothing.
    /// </summary>
    protected void btnYes_Click(object sender, EventArgs e)
    {
        string strFilePath = hdnPath.Value.ToString();
        if (!IsImportPath(strFilePath))
        {
            return;
        }
        InsertVarData(strFilePath);
    }
    /// <summary>
    /// Accepts only a .csv path equal, ignoring case, to the SaveCSVsql folder combined with the
    /// path's own file name. For example, with the folder D:\imp, D:\imp\var.csv passes, while
    /// D:\other\var.csv, D:\imp\var.txt and D:\imp\..\imp\var.csv fail.
    /// </summary>
    private static bool IsImportPath(string filePath)
    {
        if (string.IsNullOrEmpty(filePath) || !string.Equals(System.IO.Path.GetExtension(filePath), ".csv", StringComparison.OrdinalIgnoreCase))
            return false;
        string expected = System.IO.Path.Combine(System.Configuration.ConfigurationManager.AppSettings["SaveCSVsql"], System.IO.Path.GetFileName(filePath));
        return string.Equals(filePath, expected, StringComparison.OrdinalIgnoreCase);
    }
    /// <summary>
    /// Only hides the confirmation row; no data is changed.
    /// </summary>
    protected void btnNo_Click(object sender, EventArgs e)
    {
        lblYesNo.Text = "";
        this.trYesNo.Style["display"] = "none";
    }
    /// <summary>
    /// Looks up ls_lastCompany for the user's last segment and imports only when the first cell
    /// returned is not "n"; otherwise it returns without a message.
    /// </summary>
    protected void InsertVarData(string filepath)
    {
        DBEngine GetDBEngine = new DBEngine(System.Configuration.ConfigurationSettings.AppSettings["DBConnectionDefault"]);
        Session["userlastsegment"].ToString();
        // Single quotes are doubled before the session value is placed into the filter text.
        string[,] dtpath = GetDBEngine.GetFieldValue(" tbl_trans_LastSegment ", "ls_lastCompany", "ls_lastSegment='" + Session["userlastsegment"].ToString().Trim().Replace("'", "''") + "'", 1);

        if (dtpath[0, 0] != "n")
        {

            ClearArray();

            InputName[0] = "Module"; InputName[1] = "ModifyUser"; InputName[2] = "FileDate"; InputName[3] = "ExcSegmt"; InputName[4] = "FilePath";
            InputType[0] = "V"; InputType[1] = "V"; InputType[2] = "V"; InputType[3] = "V"; InputType[4] = "V";
            InputValue[0] = "DailyVar";
            InputValue[1] = Session["userid"].ToString();
            // The FileDate sent here is the current date from DBEngine.GetDate, not the date taken
            // from the file name.
            InputValue[2] = GetDBEngine.GetDate().ToString("yyyy-MM-dd");
            InputValue[3] = Session["ExchangeSegmentID"].ToString();
            InputValue[4] = filepath;
            SQLProcedures.SelectProcedureArr("SP_INSUP_Trans_DailyVar", InputName, InputType, InputValue);

            importstatus.Text = hdnFileName.Value.ToString() + "File Successfully Uploded";
            lblYesNo.Text = "";
            this.trYesNo.Style["display"] = "none";
        }

    }
}

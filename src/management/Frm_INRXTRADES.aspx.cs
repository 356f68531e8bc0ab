/*
 * Uploads a trade file posted to the page, passes it to one of two stored procedures for import,
 * and shows what comes back. BtnSave_Click saves the upload under the web-mapped SaveCSV folder
 * with a .csv extension. It then copies the file to the SaveCSVsql folder, whose path is sent to
 * the procedure. Parameters are built as pipe-delimited strings from session values and the two
 * combo boxes. The first result table drives either an alert or the summary grid, and the second
 * and third tables fill the missing-client and missing-product grids. The finally block deletes
 * both file copies if they exist.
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
using System.Data.Sql;
using System.Data.SqlClient;
using System.IO;
using DevExpress.Web.ASPxEditors;
using DevExpress.Web.ASPxGridView;
using System.Data.Common;
using BusinessLogicLayer;
using System.Net.Mail;
using DevExpress.Web.ASPxGridView.Export;


public partial class management_Frm_INRXTRADES : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    protected System.Web.UI.HtmlControls.HtmlHead Head1;
    Converter oconverter = new Converter();
    public string[] InputName = new string[8];
    public string[] InputType = new string[8];
    public string[] InputValue = new string[8];
    
    FileInfo FFIXCSV;
    FileInfo scriptxt;
    string OutPut;
    string path = "";
    string[] arrobj = new string[2];
    string[] farr = new string[2];
    string[] tran_num = new string[4];
    string[] yy1 = new string[4];
    DataTable dt1 = new DataTable();
    string UploadPath;
    string stringdate = "";
    DataTable dt = new DataTable();

    protected DevExpress.Web.ASPxEditors.ASPxComboBox ComboChooseFile;
    protected System.Web.UI.WebControls.FileUpload OFDSelectFile;
    protected DevExpress.Web.ASPxEditors.ASPxComboBox ComboReImpOrDel;
    protected System.Web.UI.WebControls.Button BtnSave;
    protected DevExpress.Web.ASPxGridView.ASPxGridView GvImportSummary;
    protected DevExpress.Web.ASPxGridView.ASPxGridView GvMissingProducts;
    protected DevExpress.Web.ASPxGridView.ASPxGridView GvMissingClients;
    protected System.Web.UI.WebControls.Panel Panelmain;
    protected System.Web.UI.HtmlControls.HtmlForm form1;
    GenericStoreProcedure oGenericStoreProcedure;
    GenericMethod oGenericMethod;
    DBEngine oDBEngine = new DBEngine(string.Empty);

    /// <summary>
    /// Runs on every request, postbacks included. A missing userid only queues the client SignOff
    /// script and does not stop the load, and PageLoad() is queued either way.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        
        if (HttpContext.Current.Session["userid"] == null)
        {
            this.Page.ClientScript.RegisterStartupScript(GetType(), "SighOff", "<script>SignOff();</script>");
        }

        this.Page.ClientScript.RegisterStartupScript(GetType(), "PageLoad", "<script>PageLoad();</script>");

    }


    protected void BtnSave_Click(object sender, System.EventArgs e)
    {
        string PathServerSql = string.Empty;
        try
        {
            // Both early exits happen inside the try, so the finally block still runs. At that
            // point UploadPath is still null and PathServerSql is empty, and File.Exists returns
            // false for both, so nothing is deleted.
            if (Session["userid"] == null || !OFDSelectFile.HasFile)
            {
                return;
            }
            string lNewfilename = System.IO.Path.GetExtension(OFDSelectFile.FileName);
            string lFullfilePath = System.IO.Path.GetFullPath(OFDSelectFile.PostedFile.FileName);
            // GetFileName drops any directory part sent with the posted name, so only the bare
            // file name is appended to the configured folders.
            string lFileEXH = System.IO.Path.GetFileName(OFDSelectFile.PostedFile.FileName);
            // The SaveCSV setting is concatenated rather than combined, so it must end with a
            // separator. ChangeExtension then forces .csv: trades.txt is saved locally as
            // trades.csv, while the SaveCSVsql copy keeps the name trades.txt.
            UploadPath = Server.MapPath(System.Configuration.ConfigurationManager.AppSettings["SaveCSV"].ToString() + lFileEXH);
            UploadPath = System.IO.Path.ChangeExtension(UploadPath, ".csv");
            OFDSelectFile.PostedFile.SaveAs(UploadPath);
            FFIXCSV = new FileInfo(UploadPath);
            // This is the path sent to the procedure as FilePath, so the database server must be
            // able to read it. It is built with Path.Combine and keeps the uploaded extension.
            PathServerSql = System.IO.Path.Combine(System.Configuration.ConfigurationManager.AppSettings["SaveCSVsql"], lFileEXH);

            string[] ParameterArray = new string[8];
            string ProcedureName = string.Empty;
            // Overwrite is true, so a previous upload with the same name is replaced. The copy
            // happens before the procedure call so the file exists when the database reads it.
            System.IO.File.Copy(UploadPath, PathServerSql, true);
            if (OFDSelectFile.HasFile)
            {

                ExportCSV.Classes.ClsSQLCSV oClass = new ExportCSV.Classes.ClsSQLCSV();

                #region

                // This local instance, built from DBConnectionDefault, hides the field of the same
                // name and supplies the debug timestamp below.
                DBEngine oDBEngine = new DBEngine(System.Configuration.ConfigurationSettings.AppSettings["DBConnectionDefault"]);
                if (Session["userid"] != null)
                {
                    string strLock = string.Empty;
                    string strReImport = string.Empty;
                    string strCheckDelete = string.Empty;
                    // Value 0 sends ReImport N and Delete N, value 1 sends ReImport Y, and any
                    // other value sends Delete Y. The Delete flag later decides how the result
                    // tables are shown.
                    if (Convert.ToString(ComboReImpOrDel.SelectedItem.Value) == "0")
                    {
                        strReImport = "N";
                        strCheckDelete = "N";
                    }
                    else if (Convert.ToString(ComboReImpOrDel.SelectedItem.Value) == "1")
                    {
                        strReImport = "Y";
                        strCheckDelete = "N";
                    }
                    else
                    {
                        strReImport = "N";
                        strCheckDelete = "Y";
                    }

                    #region parameters
                    // Without LCKTRADE in session, the fixed date 1900-01-01 is sent so the
                    // compulsory date parameter always has a value.
                    if (Session["LCKTRADE"] != null)
                    {
                        DateTime dtLck = Convert.ToDateTime(Session["LCKTRADE"]);
                        strLock = dtLck.ToString("yyyy-MM-dd");
                    }
                    else
                    {
                        strLock = "1900-01-01";
                    }

                    // Choice 0 runs the trade import with all eight parameters. Any other choice
                    // runs the opening-trades import, which fills only the first four of the eight
                    // slots.
                    if (Convert.ToString(ComboChooseFile.SelectedItem.Value) == "0")
                    {
                        ProcedureName = "Import_RJOBrien_Trades";
                        // Each entry has the form name|db type|size|value|direction, one string
                        // per parameter, for GenericStoreProcedure to turn into a real parameter.
                        ParameterArray[0] = "FilePath" + "|" + GenericStoreProcedure.ParamDBType.Varchar + "|" + "250" + "|" + PathServerSql.ToString().Trim() + "|" + GenericStoreProcedure.ParamType.Input;
                        ParameterArray[1] = "ModifyUser" + "|" + GenericStoreProcedure.ParamDBType.Varchar + "|" + "50" + "|" + Session["userid"].ToString() + "|" + GenericStoreProcedure.ParamType.Input;
                        ParameterArray[2] = "ExcSegmt" + "|" + GenericStoreProcedure.ParamDBType.Int + "|" + "250" + "|" + HttpContext.Current.Session["usersegid"].ToString() + "|" + GenericStoreProcedure.ParamType.Input;
                        ParameterArray[3] = "CompanyID" + "|" + GenericStoreProcedure.ParamDBType.Varchar + "|" + "15" + "|" + HttpContext.Current.Session["LastCompany"].ToString().Trim() + "|" + GenericStoreProcedure.ParamType.Input;
                        ParameterArray[4] = "LckTradeDate" + "|" + GenericStoreProcedure.ParamDBType.DateCompulsaory + "|" + "20" + "|" + strLock + "|" + GenericStoreProcedure.ParamType.Input;
                        // ExpireDate must be in session and readable by Convert.ToDateTime.
                        // Otherwise the exception goes to the catch below and appears as an alert.
                        ParameterArray[5] = "ExpireDate" + "|" + GenericStoreProcedure.ParamDBType.DateCompulsaory + "|" + "50" + "|" + Convert.ToDateTime(Session["ExpireDate"].ToString()).ToString("yyyy-MM-dd") + "|" + GenericStoreProcedure.ParamType.Input;
                        ParameterArray[6] = "ReImport" + "|" + GenericStoreProcedure.ParamDBType.Varchar + "|" + "1" + "|" + strReImport + "|" + GenericStoreProcedure.ParamType.Input;
                        ParameterArray[7] = "Delete" + "|" + GenericStoreProcedure.ParamDBType.Varchar + "|" + "1" + "|" + strCheckDelete + "|" + GenericStoreProcedure.ParamType.Input;
                    }
                    else
                    {
                        ProcedureName = "Import_OpeningTrades_RJOBrien";
                        ParameterArray[0] = "FilePath" + "|" + GenericStoreProcedure.ParamDBType.Varchar + "|" + "255" + "|" + PathServerSql.ToString().Trim() + "|" + GenericStoreProcedure.ParamType.Input;
                        ParameterArray[1] = "CompanyID" + "|" + GenericStoreProcedure.ParamDBType.Varchar + "|" + "10" + "|" + HttpContext.Current.Session["LastCompany"].ToString().Trim() + "|" + GenericStoreProcedure.ParamType.Input;
                        ParameterArray[2] = "SegmentID" + "|" + GenericStoreProcedure.ParamDBType.Int + "|" + "250" + "|" + HttpContext.Current.Session["usersegid"].ToString() + "|" + GenericStoreProcedure.ParamType.Input;
                        ParameterArray[3] = "ModifyUser" + "|" + GenericStoreProcedure.ParamDBType.Int + "|" + "50" + "|" + Session["userid"].ToString() + "|" + GenericStoreProcedure.ParamType.Input;
                    }

                    oGenericStoreProcedure = new GenericStoreProcedure();

                    #endregion


                    // The code below reads up to three tables from this result: a status or
                    // summary table, missing clients, and missing products.
                    DataSet myData = oGenericStoreProcedure.Procedure_DataSet(ParameterArray, ProcedureName);

                    oGenericMethod = new GenericMethod();
                    // When the GS_DEBUGSTATE global setting for the user's segment is 1, the full
                    // procedure call text is written to a timestamped file. The file name uses the
                    // trade-import prefix for either procedure.
                    if (oGenericMethod.CallGeneric_ScalerFunction_Int("GetGlobalSettingsValue", Session["UserSegID"].ToString() + "~GS_DEBUGSTATE") == 1)
                    {
                        string ddTime = oDBEngine.GetDate().ToString("yyyyMMddHHmmss");
                        string path = "../ExportFiles/ServerDebugging/Import_RJOBrien_Trades" + ddTime + ".txt";
                        oGenericMethod.WriteFile(oGenericStoreProcedure.PrepareExecuteSpContent(ParameterArray, ProcedureName), path, false);
                    }

                    // For plain import and re-import, a first cell containing LOCKED, EXPIRED or
                    // ERROR in any case is treated as a message and alerted. Otherwise the first
                    // table is bound as the import summary.
                    if (strCheckDelete == "N")
                    {
                        if (myData.Tables.Count > 0)
                        {
                            if (myData.Tables[0].Rows.Count > 0)
                            {
                                if (myData.Tables[0].Rows[0][0].ToString().ToUpper().Contains("LOCKED") || myData.Tables[0].Rows[0][0].ToString().ToUpper().Contains("EXPIRED") || myData.Tables[0].Rows[0][0].ToString().ToUpper().Contains("ERROR"))
                                {
                                    this.Page.ClientScript.RegisterStartupScript(GetType(), "JScript14", "<script language='javascript'>alert('" + myData.Tables[0].Rows[0][0].ToString() + "');</script>");
                                }
                                else
                                {
                                    GvImportSummary.DataSource = myData.Tables[0];
                                    GvImportSummary.DataBind();
                                    // Each grid that gets rows queues its own HideShowGrid call
                                    // with its index. The distinct keys JScript15 to JScript17 let
                                    // several calls register on one response, since
                                    // RegisterStartupScript ignores a repeated key.
                                    this.Page.ClientScript.RegisterStartupScript(GetType(), "JScript15", "<script language='javascript'>HideShowGrid('0');</script>");
                                }
                            }
                            // Tables[1] and Tables[2] are indexed without a count check, so this
                            // branch relies on the procedure returning three tables. With fewer
                            // tables it throws and ends in the catch alert.
                            if (myData.Tables[1].Rows.Count > 0)
                            {
                                GvMissingClients.DataSource = myData.Tables[1];
                                GvMissingClients.DataBind();
                                this.Page.ClientScript.RegisterStartupScript(GetType(), "JScript16", "<script language='javascript'>HideShowGrid('1');</script>");

                            }
                            if (myData.Tables[2].Rows.Count > 0)
                            {
                                GvMissingProducts.DataSource = myData.Tables[2];
                                GvMissingProducts.DataBind();
                                this.Page.ClientScript.RegisterStartupScript(GetType(), "JScript17", "<script language='javascript'>HideShowGrid('2');</script>");

                            }
                        }
                    }
                    else
                    {
                        // Delete mode shows only the first cell of the first table, as an alert.
                        if (myData.Tables.Count > 0 && myData.Tables[0].Rows.Count > 0)
                        {
                        
                            this.Page.ClientScript.RegisterStartupScript(GetType(), "JScript18", "<script language='javascript'>alert('" + myData.Tables[0].Rows[0][0].ToString() + "');</script>");
                        }
                    }

                    
                }
                #endregion
            }
        }
        catch (Exception Ex)
        {
            // JavaScriptStringEncode escapes quotes and line breaks in the message so the alert
            // string literal stays intact.
            this.Page.ClientScript.RegisterStartupScript(GetType(), "JScript19", "<script language='javascript'>alert('" + HttpUtility.JavaScriptStringEncode(Ex.Message) + "');</script>");
        }
        finally
        {
            // Both the web copy and the database-readable copy are removed after each attempt, so
            // uploads do not build up in either folder.
            if (System.IO.File.Exists(UploadPath))
            {
                System.IO.File.Delete(UploadPath);
            }
            if (System.IO.File.Exists(PathServerSql))
            {
                System.IO.File.Delete(PathServerSql);
            }
        }
    }
   
}

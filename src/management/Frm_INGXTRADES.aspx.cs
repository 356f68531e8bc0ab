/*
 * Takes an uploaded trade file, stores it as a CSV, copies it to a second configured folder and
 * hands that copy's path to one of two stored procedures, then shows what the procedure returns.
 * BtnSave_Click picks the procedure from ComboChooseFile and the re-import or delete mode from
 * ComboReImpOrDel. It builds the parameters from session values and reads the returned DataSet. A
 * summary or message table is shown, followed by two optional lists bound to grids. Both copies of
 * the file are removed in the finally block whether the import succeeds or throws.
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
using System.IO;
using BusinessLogicLayer;

public partial class management_Frm_INGXTRADES : System.Web.UI.Page
{
    FileInfo FFIXCSV;
    FileInfo scriptxt;
    Converter oconverter = new Converter();
    public string[] InputName = new string[8];
    public string[] InputType = new string[8];
    public string[] InputValue = new string[8];
    string path = "";
    string[] arrobj = new string[2];
    string[] farr = new string[2];
    string OutPut;
    string[] srrd = new String[4];
    string[] yy1=new String[4];
    DataTable dt1 = new DataTable();
    string stringdate = "";
    DataTable dt = new DataTable();
    DBEngine oDBEngine = new DBEngine("");
    /// <summary>
    /// A field rather than a local so the finally block can delete the saved file; it stays null if
    /// the click fails before the path is built, and File.Exists then returns false.
    /// </summary>
    string UploadPath;
    GenericStoreProcedure oGenericStoreProcedure;
    GenericMethod oGenericMethod;

    protected void Page_Load(object sender, EventArgs e)
    {
        // Without a user id the client is told to sign off, but PageLoad is registered on every
        // request either way.
        if (HttpContext.Current.Session["userid"] == null)
        {
            Page.ClientScript.RegisterStartupScript(GetType(), "SighOff", "<script>SignOff();</script>");
        }
        Page.ClientScript.RegisterStartupScript(GetType(), "PageLoad", "<script>PageLoad();</script>");
    }
    protected void BtnSave_Click(object sender, EventArgs e)
    {
        String PathServerSql = string.Empty;
        try
        {
            // Nothing happens without both a logged-in user and a posted file, so no file is
            // written in that case.
            if (Session["userid"] == null || !OFDSelectFile.HasFile)
            {
                return;
            }
            string fileTypes = System.IO.Path.GetExtension(OFDSelectFile.FileName);
            string filepath = System.IO.Path.GetFullPath(OFDSelectFile.PostedFile.FileName);
            string FileName = System.IO.Path.GetFileName(OFDSelectFile.PostedFile.FileName);
            // The SaveCSV setting is joined to the file name by plain concatenation, so it needs
            // its own trailing separator before MapPath resolves it.
            UploadPath = Server.MapPath(System.Configuration.ConfigurationManager.AppSettings["SaveCSV"].ToString() + FileName);
            // The local copy always gets a .csv extension, e.g. trades.txt is saved as trades.csv.
            UploadPath = System.IO.Path.ChangeExtension(UploadPath, ".csv");
            OFDSelectFile.PostedFile.SaveAs(UploadPath);
            FileInfo SourceFileInfo = new FileInfo(UploadPath);
            // The second copy keeps the uploaded name unchanged (trades.txt stays trades.txt), and
            // this is the path the procedure receives as FilePath.
            PathServerSql = System.IO.Path.Combine(System.Configuration.ConfigurationManager.AppSettings["SaveCSVsql"], FileName);

            FFIXCSV = new FileInfo(UploadPath);
            string[] P = new string[8];
            string SpName = string.Empty;
            // Overwrites any file already at the destination, so a repeated upload of the same
            // name replaces the earlier copy.
            System.IO.File.Copy(UploadPath, PathServerSql, true);
            if (OFDSelectFile.HasFile)
            {
                ExportCSV.Classes.ClsSQLCSV ocls = new ExportCSV.Classes.ClsSQLCSV();
                DBEngine objtest = new DBEngine(ConfigurationSettings.AppSettings["DBConnectionDefault"]);
                if (Session["userid"] != null)
                {

                    string LockTradeDate = string.Empty;
                    string strReImp= string.Empty;
                    string strDeleteImp = string.Empty;
                    // Maps the combo value to two flags: "0" gives N/N, "1" gives ReImport=Y, and
                    // any other value gives Delete=Y.
                    if (ComboReImpOrDel.SelectedItem.Value.ToString() == "0")
                    {
                        strReImp = "N";
                        strDeleteImp = "N";
                    }
                    else if (ComboReImpOrDel.SelectedItem.Value.ToString() == "1")
                    {
                        strReImp = "Y";
                        strDeleteImp = "N";
                    }
                    else
                    {
                        strReImp = "N";
                        strDeleteImp = "Y";
                    }
                    // The lock date is sent as yyyy-MM-dd; without a session value a fixed early
                    // default is used.
                    if (Session["LCKTRADE"] != null)
                    {
                        DateTime LckDate = Convert.ToDateTime(Session["LCKTRADE"]);
                        LockTradeDate = LckDate.ToString("yyyy-MM-dd");
                    }
                    else
                    {
                        LockTradeDate = "1900-01-01";
                    }
                    if (ComboChooseFile.SelectedItem.Value.ToString() == "0")
                    {
                        SpName = "Import_Galaxy_Trades";
                        // Each parameter is one pipe-joined string of name, DB type, size, value
                        // and direction, in that order.
                        P[0] = "FilePath" + "|" + GenericStoreProcedure.ParamDBType.StringType + "|" + "250" + "|" + PathServerSql.ToString().Trim() + "|" + GenericStoreProcedure.ParamType.Input + "";
                        P[1] = "ModifyUser" + "|" + GenericStoreProcedure.ParamDBType.StringType + "|" + "50" + "|" + Session["userid"].ToString() + "|" + GenericStoreProcedure.ParamType.Input + "";
                        P[2] = "ExcSegmt" + "|" + GenericStoreProcedure.ParamDBType.Int + "|" + "250" + "|" + HttpContext.Current.Session["usersegid"].ToString() + "|" + GenericStoreProcedure.ParamType.Input + "";
                        P[3] = "CompanyID" + "|" + GenericStoreProcedure.ParamDBType.StringType + "|" + "15" + "|" + HttpContext.Current.Session["LastCompany"].ToString().Trim() + "|" + GenericStoreProcedure.ParamType.Input + "";
                        P[4] = "LckTradeDate" + "|" + GenericStoreProcedure.ParamDBType.QuoteString + "|" + "20" + "|" + LockTradeDate + "|" + GenericStoreProcedure.ParamType.Input + "";
                        // A missing ExpireDate session value throws here, and the catch block
                        // turns it into a browser alert.
                        P[5] = "ExpireDate" + "|" + GenericStoreProcedure.ParamDBType.QuoteString + "|" + "50" + "|" + Convert.ToDateTime(Session["ExpireDate"].ToString()).ToString("yyyy-MM-dd") + "|" + GenericStoreProcedure.ParamType.Input + "";
                        P[6] = "ReImport" + "|" + GenericStoreProcedure.ParamDBType.StringType + "|" + "1" + "|" + strReImp + "|" + GenericStoreProcedure.ParamType.Input + "";
                        P[7] = "Delete" + "|" + GenericStoreProcedure.ParamDBType.StringType + "|" + "1" + "|" + strDeleteImp + "|" + GenericStoreProcedure.ParamType.Input + "";
                    }
                    else
                    {
                        // The opening-trades procedure takes only four parameters: file path,
                        // company, segment and user.
                        SpName = "Import_OpeningTrades_Galaxy";
                        P[0] = "FilePath" + "|" + GenericStoreProcedure.ParamDBType.StringType + "|" + "255" + "|" + PathServerSql.ToString().Trim() + "|" + GenericStoreProcedure.ParamType.Input + "";
                        P[1] = "CompanyID" + "|" + GenericStoreProcedure.ParamDBType.StringType + "|" + "10" + "|" + HttpContext.Current.Session["LastCompany"].ToString().Trim() + "|" + GenericStoreProcedure.ParamType.Input + "";
                        P[2] = "SegmentID" + "|" + GenericStoreProcedure.ParamDBType.Int + "|" + "250" + "|" + HttpContext.Current.Session["usersegid"].ToString() + "|" + GenericStoreProcedure.ParamType.Input + "";
                        P[3] = "ModifyUser" + "|" + GenericStoreProcedure.ParamDBType.Int + "|" + "50" + "|" + Session["userid"].ToString() + "|" + GenericStoreProcedure.ParamType.Input + "";
                    }

                    oGenericStoreProcedure = new GenericStoreProcedure();
                    DataSet dsret = oGenericStoreProcedure.Procedure_DataSet(P, SpName);
                    oGenericMethod = new GenericMethod();
                    // When the segment's GS_DEBUGSTATE setting returns 1, the text of the
                    // procedure call is written to a debug file after the call has already run.
                    if (oGenericMethod.CallGeneric_ScalerFunction_Int("GetGlobalSettingsValue", Session["UserSegID"].ToString() + "~" + "GS_DEBUGSTATE") == 1)
                    {
                        // The database server's clock supplies the 14-digit stamp, giving each
                        // debug file a distinct name per second.
                        string ddTime = objtest.GetDate().ToString("yyyyMMddHHmmss");
                        string fileLocation = "../ExportFiles/ServerDebugging/Import_Galaxy_Trades" + ddTime + ".txt";
                        oGenericMethod.WriteFile(oGenericStoreProcedure.PrepareExecuteSpContent(P, SpName), fileLocation, false);
                    }

                    // In import and re-import modes the result tables fill the grids, while delete
                    // mode only reports the first cell of the first table.
                    if (strDeleteImp == "N")
                    {
                        if (dsret.Tables.Count > 0)
                        {
                            if (dsret.Tables[0].Rows.Count > 0)
                            {
                                // The first cell of table 0 is checked case-insensitively for
                                // LOCKED, EXPIRED or ERROR; a value such as "Trade date locked" is
                                // shown as an alert instead of filling the summary grid.
                                if (dsret.Tables[0].Rows[0][0].ToString().ToUpper().Contains("LOCKED") || dsret.Tables[0].Rows[0][0].ToString().ToUpper().Contains("EXPIRED") || dsret.Tables[0].Rows[0][0].ToString().ToUpper().Contains("ERROR"))
                                {
                                    Page.ClientScript.RegisterStartupScript(GetType(), "JScript14", "<script language='javascript'>alert('" + dsret.Tables[0].Rows[0][0] + "');</script>");
                                }
                                else
                                {
                                    // Otherwise table 0 is taken as summary rows, and HideShowGrid
                                    // is called with the index of the grid to reveal.
                                    GvImportSummary.DataSource = dsret.Tables[0];
                                    GvImportSummary.DataBind();
                                    Page.ClientScript.RegisterStartupScript(GetType(), "JScript15", "<script language='javascript'>HideShowGrid('0');</script>");
                                }
                            }
                            // Table 1 fills GvMissingClients whenever it has rows, regardless of
                            // how table 0 was handled.
                            if (dsret.Tables[1].Rows.Count > 0)
                            {
                                GvMissingClients.DataSource = dsret.Tables[1];
                                GvMissingClients.DataBind();
                                Page.ClientScript.RegisterStartupScript(GetType(), "JScript16", "<script language='javascript'>HideShowGrid('1');</script>");
                            }
                            // Table 2 does the same for GvMissingProducts, each grid revealed with
                            // its own index.
                            if (dsret.Tables[2].Rows.Count > 0)
                            {
                                GvMissingProducts.DataSource = dsret.Tables[2];
                                GvMissingProducts.DataBind();
                                Page.ClientScript.RegisterStartupScript(GetType(), "JScript17", "<script language='javascript'>HideShowGrid('2');</script>");
                            }

                        }

                    }
                    else
                    {
                        if (dsret.Tables.Count > 0)
                        {
                            if (dsret.Tables[0].Rows.Count > 0)
                            {
                                Page.ClientScript.RegisterStartupScript(GetType(), "JScript18", "<script language='javascript'>alert('" + dsret.Tables[0].Rows[0][0] + "');</script>");
                            }
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // The exception text is encoded with JavaScriptStringEncode so that quotes or line
            // breaks in the message cannot end the alert string early.
            Page.ClientScript.RegisterStartupScript(GetType(), "JScript19", "<script language='javascript'>alert('" + HttpUtility.JavaScriptStringEncode(ex.Message) + "');</script>");
        }
        finally
        {
            // Cleanup runs after the procedure has read the file, or after any failure. The file
            // is never kept on the server.
            if (System.IO.File.Exists(UploadPath))
            {
                System.IO.File.Delete(UploadPath);
            }
            // PathServerSql starts as an empty string, for which File.Exists returns false, so an
            // early failure skips this delete.
            if (System.IO.File.Exists(PathServerSql))
            {
                System.IO.File.Delete(PathServerSql);
            }
        }
    }
}

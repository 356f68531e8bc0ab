/*
 * Imports an uploaded NSDL BSDA file into the database through a stored procedure and reports the
 * result on the page. Page_PreInit checks access for the request URL before the page loads, and
 * Page_Load registers the SignOff script when the session has no user. BtnSave_Click saves the
 * upload as a .csv under the app folder, copies it to a path the database can read, and passes
 * that path with the segment, company and user to Import_NSDL_BSDA. The first result table becomes
 * an alert, and the second fills the grid. Both file copies are deleted in the finally block.
 */
using System;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.IO;
using BusinessLogicLayer;
using DevExpress.Web.ASPxGridView;

public partial class management_Import_NSDLBSDA : System.Web.UI.Page
{
    private string FilePath = "";
    /// <summary>
    /// The engine built with an empty string is used only for the access check in Page_PreInit;
    /// BtnSave_Click replaces it with one on DBConnectionDefault before calling GetDate.
    /// </summary>
    DBEngine oDBEngine = new DBEngine(string.Empty); GenericStoreProcedure oGenericStoreProcedure;
    GenericMethod oGenericMethod;
    #region Page Events
    /// <summary>
    /// PreInit runs before Load, so the access check on the full request URL comes before any other
    /// page handler.
    /// </summary>
    protected void Page_PreInit(object sender, EventArgs e)
    {
        string UrlChk = System.Web.HttpContext.Current.Request.Url.ToString();
        oDBEngine.Call_CheckPageaccessebility(UrlChk);
    }
    protected void Page_Load(object sender, EventArgs e)
    {
        // A missing userid only adds the SignOff script; the PageLoad script below is still
        // registered.
        if (Session["userid"] == null)
        {
            Page.ClientScript.RegisterStartupScript(GetType(), "SighOff", "<script>SignOff();</script>");
        }
        Page.ClientScript.RegisterStartupScript(GetType(), "PageLoad", "<script>PageLoad();</script>");
    }
    #endregion


    protected void BtnSave_Click(object sender, EventArgs e)
    {
        #region Variable Declaration
        string tempFileName = string.Empty;   //temp file name
        string sFilepath = string.Empty;      //the copy the database reads
        oGenericMethod = new GenericMethod();
        oGenericStoreProcedure = new GenericStoreProcedure();
        #endregion
        try
        {
            string FilePathforOpen = Path.GetExtension(OFDSelectFile.FileName);
            string FileFullPath = Path.GetFullPath(OFDSelectFile.PostedFile.FileName);

            string FileName = Path.GetFileName(OFDSelectFile.PostedFile.FileName);    // Get the File Name from the Path
            // The SaveCSV setting is joined by plain concatenation, so it needs its own trailing
            // separator; for "~/Temp/" and "trade.txt" this maps to Temp\trade.txt, and the next
            // line renames it to trade.csv.
            tempFileName = Server.MapPath(System.Configuration.ConfigurationManager.AppSettings["SaveCSV"].ToString() + FileName);
            tempFileName = Path.ChangeExtension(tempFileName, ".csv");

            OFDSelectFile.PostedFile.SaveAs(tempFileName);
            FileInfo SaveFile = new FileInfo(tempFileName);

            string sPath = System.Configuration.ConfigurationManager.AppSettings["SaveCSVsql"];
            // This copy keeps the uploaded extension, for example trade.txt under SaveCSVsql, and
            // this is the path handed to the procedure.
            sFilepath = Path.Combine(sPath, FileName);
            FileInfo f = new FileInfo(tempFileName);
            //writing the file  to server machine 
            String[] procparam = new String[4];
            // Overwrite is true, so a leftover file with the same name does not make the copy
            // throw.
            System.IO.File.Copy(tempFileName, sFilepath, true);

            if (OFDSelectFile.HasFile)
            {

                #region Variable Declaration
                oDBEngine = new DBEngine(System.Configuration.ConfigurationManager.AppSettings["DBConnectionDefault"]);
                oGenericStoreProcedure = new GenericStoreProcedure();
                // A UserSegID containing "IN", such as "IN1", sends segment "9"; any other value
                // sends "10".
                string StrTxnModule = Session["UserSegID"].ToString().Contains("IN") ? "9" : "10";

                #endregion

                oGenericMethod = new GenericMethod();
                if (Session["userid"] != null)
                {
                    #region Import Into Server
                    // Each parameter is a pipe-delimited string of name, type, size, value and
                    // direction; ModifyUser leaves the size slot empty.
                    procparam[0] = "Segment|" + GenericStoreProcedure.ParamDBType.String + "|100|" + StrTxnModule + "|" + GenericStoreProcedure.ParamType.Input;
                    procparam[1] = "CompanyID|" + GenericStoreProcedure.ParamDBType.String + "|10|" + Session["LastCompany"].ToString() + "|" + GenericStoreProcedure.ParamType.Input;
                    procparam[2] = "FilePath|" + GenericStoreProcedure.ParamDBType.String + "|250|" + sFilepath.ToString().Trim() + "|" + GenericStoreProcedure.ParamType.Input;
                    procparam[3] = "ModifyUser|" + GenericStoreProcedure.ParamDBType.Bigint + "||" + Session["userid"].ToString() + "|" + GenericStoreProcedure.ParamType.Input;

                    DataSet dsresult = oGenericStoreProcedure.Procedure_DataSet(procparam, "Import_NSDL_BSDA");
                    // Putting the DataSet in ViewState keeps it across postbacks.
                    ViewState["dataset"] = dsresult;
                    // The trace is written only when the global setting
                    // "<UserSegID>~GS_DEBUGSTATE" returns 1, and the database date stamp, down to
                    // the second, gives each run its own file name.
                    if (oGenericMethod.CallGeneric_ScalerFunction_Int("GetGlobalSettingsValue", Session["UserSegID"].ToString() + "~GS_DEBUGSTATE") == 1)
                    {
                        string strDateVal = oDBEngine.GetDate().ToString("yyyyMMddHHmmss");
                        string strProcPath = "../ExportFiles/ServerDebugging/Import_NSDL_BSDA" + strDateVal + ".txt";
                        oGenericMethod.WriteFile(oGenericStoreProcedure.PrepareExecuteSpContent(procparam, "Import_NSDL_BSDA"), strProcPath, false);
                    }

                    if (dsresult.Tables.Count > 0)
                    {


                        if (dsresult.Tables[0].Rows.Count > 0)
                        {

                            #region Import Completed
                            // The first cell of the first table is the message the procedure
                            // returns for the user.
                            Page.ClientScript.RegisterStartupScript(GetType(), "JScript14", "<script language='javascript'>alert('" + dsresult.Tables[0].Rows[0][0].ToString() + "');</script>");
                            #endregion
                        }

                        if (dsresult.Tables[1].Rows.Count > 0)
                        {
                            #region Customer Details Missing Grid Binding
                            // The second table lists the rows the import could not match, and
                            // HideShowGrid('1') makes the grid visible.
                            GvMissingProducts.DataSource = dsresult.Tables[1];
                            GvMissingProducts.DataBind();
                            #endregion

                            #region Show Grid
                            Page.ClientScript.RegisterStartupScript(GetType(), "JScript17", "<script language='javascript'>HideShowGrid('1');</script>");
                            #endregion
                        }
                    }

                    

                    #endregion
                }
            }





        }
        catch (Exception ex)
        {
            // JavaScriptStringEncode keeps quotes or line breaks in the message from breaking the
            // alert string literal.
            Page.ClientScript.RegisterStartupScript(GetType(), "JScript18", "<script language='javascript'>alert('" + HttpUtility.JavaScriptStringEncode(ex.Message) + "');</script>");
        }
        finally
        {
            // Both paths start empty, so when an error comes before they are set, File.Exists is
            // false and nothing is deleted.
            if (System.IO.File.Exists(tempFileName))
            {
                System.IO.File.Delete(tempFileName);
            }
            if (System.IO.File.Exists(sFilepath))
            {
                System.IO.File.Delete(sFilepath);
            }
        }
    }
    
}

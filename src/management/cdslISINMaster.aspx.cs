/*
 * Imports a CDSL ISIN master file by calling SP_Import_CDSLISINCD03 directly over a SqlConnection.
 * The upload is saved as .csv under the mapped SaveCSV folder and copied to the SaveCSVsql path
 * that is passed to the procedure. The procedure's scalar result sets the status label, and the
 * finally block removes both files. The Commodities checkbox starts checked on first load, and
 * Page_PreInit runs the page access check on the request URL.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using BusinessLogicLayer;
using System.Web.Security;
using System.Data;
using System.IO;
using System.Configuration;
using System.Data.SqlClient;

public partial class management_cdslISINMaster : System.Web.UI.Page
{
    #region Initialize Variables

    protected void Page_Load(object sender, EventArgs e)
    {
        if (System.Web.HttpContext.Current.Session["userid"] == null)
        {
            Page.ClientScript.RegisterStartupScript(GetType(), "SighOff", "<script>SignOff();</script>");

        }
        Page.ClientScript.RegisterStartupScript(GetType(), "heightL", "<script>height();</script>");
        if (!IsPostBack)
        {
            // Setting the box only when not a postback keeps the user's choice on later submits.
            CheckBox1.Checked = true;
        }
    }
    #endregion

    #region Page Events


    protected void Page_PreInit(object sender, EventArgs e)
    {
        string UrlChk = System.Web.HttpContext.Current.Request.Url.ToString();
        // Field initializers run before PreInit, so oDBEngine exists here even though it is
        // declared further down.
        oDBEngine.Call_CheckPageaccessebility(UrlChk);
    }
    #endregion
    #region ArrayReset
   
    public void ClearArray()
    {
        // Each of the three five-slot arrays keeps its length and has its entries reset to null.
        Array.Clear(InputName, 0, InputName.Length);
        Array.Clear(InputType, 0, InputType.Length);
        Array.Clear(InputValue, 0, InputValue.Length);
    }
    #endregion
    #region ReadFile
    public string[] InputName = new string[5];
    public string[] InputType = new string[5];
    public string[] InputValue = new string[5];
    DBEngine oDBEngine = new DBEngine(string.Empty); 
    #endregion

    #region Save Button Events
    protected void BtnSave_Click(object sender, EventArgs e)
    {
        string filepath = string.Empty;
        string sFilepath = string.Empty;
        try
        {
            string FileFullPath = Path.GetFullPath(OFDSelectFile.PostedFile.FileName);

            string FileName = Path.GetFileName(OFDSelectFile.PostedFile.FileName);    // Get the File Name from the Path
            string data;
            // The combined path is still virtual; MapPath turns it into a physical path when the
            // file is saved, checked and deleted.
            filepath = Path.Combine(ConfigurationManager.AppSettings["SaveCSV"], FileName);
            filepath = Path.ChangeExtension(filepath, ".csv");

            OFDSelectFile.SaveAs(MapPath(filepath));
            FileInfo SaveFile = new FileInfo(MapPath(filepath));

            string sPath = ConfigurationManager.AppSettings["SaveCSVsql"];
            sFilepath = Path.Combine(sPath, FileName);
            // Both copies end in .csv, so the SaveCSVsql copy has the same name as the saved
            // upload.
            sFilepath = Path.ChangeExtension(sFilepath, ".csv");

            if (File.Exists(filepath))
            {
                File.Delete(filepath);
            }

            data = "a";
            StreamWriter sw = new StreamWriter(sFilepath);
            sw.Write(data);
            sw.Close();

            //writing the file  to server machine 
            File.Copy(MapPath(filepath), sFilepath, true);
            string returnvalue = string.Empty;
                if (Session["userid"] != null)
                {
                    // The using block disposes the connection even when ExecuteScalar throws.
                    using (SqlConnection mycon = new SqlConnection(ConfigurationManager.AppSettings["DBConnectionDefault"]))
                    {
                        SqlCommand SelectCommand = new SqlCommand();
                        SelectCommand.Connection = mycon;
                        SelectCommand.CommandText = "SP_Import_CDSLISINCD03";
                        SelectCommand.CommandType = CommandType.StoredProcedure;
                        SelectCommand.Parameters.AddWithValue("@FilePath", sFilepath.ToString().Trim());
                        SelectCommand.Parameters.AddWithValue("@Module", "ISIN");
                        SelectCommand.Parameters.AddWithValue("@ModifyUser", Session["userid"]);
                        // Bool.ToString gives "True" or "False", so the procedure receives "TRUE"
                        // or "FALSE".
                        SelectCommand.Parameters.AddWithValue("@Commodities", CheckBox1.Checked.ToString().ToUpper());
                       
                       

                        if (mycon.State == ConnectionState.Open)
                            mycon.Close();
                        mycon.Open();
                        // A CommandTimeout of zero removes the time limit, so a long import is not
                        // cut off.
                        SelectCommand.CommandTimeout = 0;
                        // ExecuteScalar returns the first column of the first row, which is the
                        // procedure's status code.
                        returnvalue = SelectCommand.ExecuteScalar().ToString();
                        mycon.Close();
                    }


                    // "0" means success, "7330" means the file layout does not match what the
                    // procedure expects, and any other code means a general failure.
                    if (returnvalue == "0")
                    {
                        // The label renders as HTML, so the file name is encoded while the fixed
                        // text is not.
                        importstatus.Text = "File " + HttpUtility.HtmlEncode(FileName) + " Successfully Updated";
                    }
                    else if (returnvalue == "7330")
                    {
                        importstatus.Text = "File Format is different\n Please Download new File.";
                    }
                    else
                    {
                        importstatus.Text = "Problem in importing.";
                    }
                            
            }
        }
        catch (Exception Ex)
            {
                // The exception text is encoded, and the "<br>" after it stays as markup to split
                // it from the retry message.
                importstatus.Text = HttpUtility.HtmlEncode(Ex.Message.ToString())  + "<br>";
                importstatus.Text += "Error importing. Please try again";
            }
        finally
        {
            //Delete file from server's main folder.
            if (File.Exists(sFilepath))
            {
                // Both copies are removed whether the import succeeded or threw.
                File.Delete(sFilepath);
            }

            //Delete from servers other folder.

            if (File.Exists(MapPath(filepath)))
            {
                File.Delete(MapPath(filepath));
            }
        }
    }
    #endregion
}

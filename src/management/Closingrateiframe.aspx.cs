/*
 * Imports an uploaded rate or statistics file into the database through stored procedures, taking
 * the path chosen by the value picked in ddlFiles. BtnSave_Click saves the upload as a .csv under
 * the SaveCSV folder and copies it to the SaveCSVsql folder. For values 1, 2 and 4 it hands that
 * copy's path to a procedure. For value 3 it runs ReadFile, WriteNewFile and ImportFile in that
 * order, and those three pass data through instance fields (strBuilder, txtNewFilePath, newFName)
 * and ViewState["Date"]. The finally block deletes the working copies whether or not the import
 * succeeded, and btnYes_Click and btnNo_Click act on the trYesNo confirmation row that Page_Load
 * hides on first load.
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
using System.Xml.Linq;
using System.Data.SqlClient;
using System.Text;
using System.IO;
using BusinessLogicLayer;

public partial class management_Closingrateiframe : System.Web.UI.Page
{
    /// <summary>
    /// Set only inside ImportFile, which creates, uses and disposes them within one call.
    /// </summary>
    private SqlConnection con;
    private string strCon;
    private SqlCommand cmd;
    /// <summary>
    /// Parallel parameter arrays for SQLProcedures: slot i of InputName, InputType and InputValue
    /// together describe one parameter, and ClearArray empties them before each call so entries
    /// from an earlier call don't linger.
    /// </summary>
    public string[] InputName = new string[20];
    public string[] InputType = new string[20];
    public string[] InputValue = new string[20];
    string TmpDate = string.Empty, FileName = string.Empty;
    string uid, path, path1, path_uid;
    StreamReader strReader;
    string readline = string.Empty;
    /// <summary>
    /// Collects the data lines that ReadFile keeps; WriteNewFile turns its contents into the
    /// pipe-separated file.
    /// </summary>
    StringBuilder strBuilder = new StringBuilder();
    /// <summary>
    /// Full path of the "_part" file that WriteNewFile writes; BtnSave_Click copies from it
    /// afterwards.
    /// </summary>
    string txtNewFilePath = string.Empty;
    string txtNewFilePath1 = string.Empty;
    string newFName;

    System.Text.StringBuilder FileParentPath = new System.Text.StringBuilder();
    System.Text.StringBuilder FileParentPath1 = new System.Text.StringBuilder();
    DBEngine oDBEngine = new DBEngine(string.Empty);
    DataSet ds = new DataSet();

    protected void Page_Load(object sender, System.EventArgs e)
    {

        // A missing session only queues the client-side SignOff script; the rest of Page_Load
        // still runs on the server.
        if (System.Web.HttpContext.Current.Session["userid"] == null)
        {
            Page.ClientScript.RegisterStartupScript(GetType(), "SighOff", "<script>SignOff();</script>");
        }

        Page.ClientScript.RegisterStartupScript(GetType(), "heightL", "<script>height();</script>");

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
        System.IO.FileInfo FICSV = null;
        try
        {
            // Returns before any file is saved; the finally block still runs, but every path is
            // still empty or null, so nothing is deleted.
            if (Session["userid"] == null)
            {
                return;
            }
            string FileWithPath = System.IO.Path.GetFullPath(OFDSelectFile.PostedFile.FileName);
            FileName = System.IO.Path.GetFileName(OFDSelectFile.PostedFile.FileName);
            // The SaveCSV setting is prefixed directly to the file name, so it must end with a
            // separator for the file to land inside that folder.
            path = Server.MapPath(System.Configuration.ConfigurationManager.AppSettings["SaveCSV"].ToString() + FileName);
            // Forces a .csv extension on the saved copy, e.g. an upload named stats.txt is stored
            // as stats.csv.
            path = System.IO.Path.ChangeExtension(path, ".csv");
            OFDSelectFile.PostedFile.SaveAs(path);
            FICSV = new System.IO.FileInfo(path);
            // This second copy keeps the uploaded name and extension unchanged, e.g. stats.txt
            // stays stats.txt under SaveCSVsql; Copy overwrites an existing file of that name.
            strFilePath = System.IO.Path.Combine(System.Configuration.ConfigurationManager.AppSettings["SaveCSVsql"], FileName);
            System.IO.File.Copy(path, strFilePath, true);
            // IsValidFile only rejects an empty full path; content is not inspected here.
            if (IsValidFile(FICSV))
            {
                // Values 1 and 2 share the same procedure and parameters.
                if (ddlFiles.SelectedValue == "1" || ddlFiles.SelectedValue == "2")
                {
                    #region Daily Files

                    ClearArray();

                    InputName[0] = "Module"; InputName[1] = "FilePath"; InputName[2] = "EXCHNAGESEGMENT";
                    InputType[0] = "V"; InputType[1] = "V"; InputType[2] = "V";
                    InputValue[0] = "InsUpdate_Trans_DailyStatistics";
                    InputValue[1] = strFilePath.ToString().Trim();
                    // Session["ExchangeSegmentID"] must be set; if it is missing, ToString throws
                    // and the catch below shows the message.
                    InputValue[2] = Session["ExchangeSegmentID"].ToString().Trim();      //ExchangeSegment.CM or NSEFO as int      
                    SQLProcedures.SelectProcedureArr("SP_Trans_DailyStatistics", InputName, InputType, InputValue);


                    importstatus.Text = "File " + FileName + "Successfully Updated";
                    #endregion
                }
                else if (ddlFiles.SelectedValue == "4")
                {  
                    ClearArray();
  
                    InputName[0] = "Module"; InputName[1] = "FilePath"; InputName[2] = "EXCHNAGESEGMENT";                   
                    InputType[0] = "V"; InputType[1] = "V"; InputType[2] = "V";                  
                    InputValue[0] = "InsUpdate_Trans_DailyStatistics";
                    InputValue[1] = strFilePath.ToString().Trim();
                    InputValue[2] = Session["ExchangeSegmentID"].ToString().Trim();
                                  
                    // Value 4 sends the same parameter set but calls a different procedure.
                    SQLProcedures.SelectProcedureArrDS("Import_NSEDailyNAV", InputName, InputType, InputValue);
                    importstatus.Text = "File " + FileName + "Successfully Updated";
                }
                else if (ddlFiles.SelectedValue == "3")
                {
                    #region MS Files
                    using (System.IO.StreamReader sr = new System.IO.StreamReader(strFilePath))
                    {
                        FileName = System.IO.Path.GetFileName(OFDSelectFile.PostedFile.FileName);
                        path_uid = Convert.ToString(strFilePath);
                        // ReadFile has to run first: it fills strBuilder for WriteNewFile and sets
                        // ViewState["Date"], which ImportFile reads.
                        ReadFile(strFilePath);
                        //Generating a new file with values in one line seperated with |
                        WriteNewFile(FileName, uid);
                        // From here path names the "_part" copy under SaveCSV, so the finally
                        // block deletes that copy; the first saved upload is still removed through
                        // FICSV.
                        path = Server.MapPath(System.Configuration.ConfigurationManager.AppSettings["SaveCSV"].ToString() + newFName);

                        System.IO.File.Copy(txtNewFilePath, path, true);

                        strFilePath = System.IO.Path.Combine(System.Configuration.ConfigurationManager.AppSettings["SaveCSVsql"], FileName);
                        path1 = System.IO.Path.Combine(System.Configuration.ConfigurationManager.AppSettings["SaveCSVsql"], newFName);
                        System.IO.File.Copy(path, path1, true);

                        sr.Dispose();
                        sr.Close();

                        OFDSelectFile.FileContent.Dispose();
                        //Import data into database
                    }
                    // Runs after the reader block has closed and passes the pipe-separated file
                    // path to the procedure.
                    ImportFile(path1);
                    #endregion
                }
            }
        }
        catch (Exception ex)
        {
            // Any exception from the steps above, including the one WriteNewFile rethrows, ends up
            // here and is shown in importstatus.
            importstatus.Text = ex.Message.ToString() + "<br>";
            importstatus.Text += "Error importing. Please try again";
        }
        finally
        {
            // File.Exists returns false for null or empty paths, so any path not yet assigned when
            // an error occurred is simply skipped.
            if (FICSV != null && System.IO.File.Exists(FICSV.FullName))
                System.IO.File.Delete(FICSV.FullName);
            if (System.IO.File.Exists(path))
                System.IO.File.Delete(path);
            if (System.IO.File.Exists(path1))
                System.IO.File.Delete(path1);
            if (System.IO.File.Exists(strFilePath))
                System.IO.File.Delete(strFilePath);
        }
    }

    /// <summary>
    /// Succeeds unless the full path is empty, in which case it sets the "No File Selected!"
    /// status.
    /// </summary>
    private Boolean IsValidFile(System.IO.FileInfo FICSV)      //Validating file
    {
        if (FICSV.FullName.Length == 0)
        {
            this.importstatus.Text = "No File Selected!";
            return false;
        }
        return true;
    }
    /// <summary>
    /// All three arrays have the same length, so using InputName.Length clears each of them
    /// completely.
    /// </summary>
    public void ClearArray()
    {

        Array.Clear(InputName, 0, InputName.Length);
        Array.Clear(InputType, 0, InputName.Length);
        Array.Clear(InputValue, 0, InputName.Length);
    }
    /// <summary>
    /// First deletes rows for Session["TmpDate"], then calls the insert procedure with only the
    /// Module parameter; if TmpDate is missing, ToString throws and nothing here catches it.
    /// </summary>
    protected void btnYes_Click(object sender, EventArgs e)
    {
        ClearArray();

        InputName[0] = "Module"; InputName[1] = "timestamp";
        InputType[0] = "V"; InputType[1] = "V";
        InputValue[0] = "Delete_Trans_DailyStatistics";

        InputValue[1] = Session["TmpDate"].ToString();

        SQLProcedures.SelectProcedureArr("ImportData", InputName, InputType, InputValue);

        #region CM Segment Code
        ClearArray();

        InputName[0] = "Module";
        InputType[0] = "V";
        InputValue[0] = "InsUpdate_Trans_DailyStatistics";

        SQLProcedures.SelectProcedureArr("SP_Trans_DailyStatistics", InputName, InputType, InputValue);

        // Removing the date keeps a later Yes click from reusing it.
        Session.Remove("TmpDate");
        #endregion

        lblYesNo.Text = "";
        this.trYesNo.Style["display"] = "none";

        importstatus.Text = "File " + FileName + "Successfully Updated";
    }
    protected void btnNo_Click(object sender, EventArgs e)
    {
        importstatus.Text = "";
        lblYesNo.Text = "";
        this.trYesNo.Style["display"] = "none";
    }
    /// <summary>
    /// Only changes the hint text; the values 1 to 4 match the branches in BtnSave_Click.
    /// </summary>
    protected void ddlFiles_SelectedIndexChanged(object sender, EventArgs e)
    {
        if (ddlFiles.SelectedItem.Value == "1")
        {
            lblMessage.Text = "Daily Files['cmDDMONyyyyBhav.csv' from www.nseindia.com OR 'CM_MTM_Prices_05082019.csv' from Ftp/Common/Clearing] OR CM-UDiFF Common Bhavcopy File (BhavCopy_NSE_CM_0_0_0_YYYYMMDD_F_0000.csv)";
        }
        else if (ddlFiles.SelectedItem.Value == "2")
        {
            lblMessage.Text = "MD Files from www.nseindia.com";
        }
        else if (ddlFiles.SelectedItem.Value == "3")
        {
            lblMessage.Text = "MS Files Admin Terminal";
        }
        else if (ddlFiles.SelectedItem.Value == "4")
        {
            lblMessage.Text = "MF Scheme daily NAV files from MFSS";
        }
    }
    protected void ImportFile(string path1)
    {

        strCon = System.Configuration.ConfigurationManager.ConnectionStrings["crmConnectionString"].ToString();
       
        // Initialize the SqlConnection.


        con = new System.Data.SqlClient.SqlConnection(strCon);
        
        
        // Intialize the SqlCommand.
        cmd = new System.Data.SqlClient.SqlCommand();
        cmd.Connection = con;
        cmd.CommandType = CommandType.StoredProcedure;
        cmd.CommandText = "[SP_INSUP_NSECMClosingRates]";
        cmd.Parameters.Add("@Module", System.Data.SqlDbType.VarChar);
        cmd.Parameters.Add("@FilePath", System.Data.SqlDbType.VarChar);
        cmd.Parameters.Add("@Date", System.Data.SqlDbType.VarChar);
        //Parameters with the text format
        cmd.Parameters["@Module"].Value = "InsertMarketStats";
        cmd.Parameters["@FilePath"].Value = path1;
         
        cmd.Parameters["@Date"].Value = ViewState["Date"].ToString();

        try
        {
            con.Open();
            // A timeout of 0 lets the procedure run without a time limit.
            cmd.CommandTimeout = 0;
            cmd.ExecuteNonQuery(); //Execute the Store Procedure
            importstatus.Text = "File " + FileName + " has been imported successfully.";

        }
        catch (Exception ex)
        {
            // Errors from opening or executing go to lblMessage, not importstatus, and execution
            // continues to the cleanup below.
            lblMessage.Text = ex.Message;
        }
        cmd.Dispose();
        con.Close();
        con.Dispose();

    }
   /// <summary>
   /// Two readers walk the same file in step: test only decides when the loop ends, while strReader
   /// supplies the same line into readline, so readline is always the current line.
   /// </summary>
   protected void ReadFile(string txtFilePath)
    {
        int lineCount = 0;
        string dts = null;
        using (strReader = System.IO.File.OpenText(txtFilePath)) // Create an instance of StreamReader to read from a file. 
        using (System.IO.StreamReader test = new System.IO.StreamReader(txtFilePath))
        {
            while (test.ReadLine() != null)
            {
                lineCount = lineCount + 1;
                readline = strReader.ReadLine(); //Read line from file
                //Get the date
                if (lineCount == 6)
                {
                    // Line six is treated as the header holding the date: 11 characters starting
                    // at index 64, parsed with the invariant culture; a shorter line throws
                    // ArgumentOutOfRangeException.
                    DateTime Dates = Convert.ToDateTime(readline.Substring(64, 11).ToString().Trim(), System.Globalization.CultureInfo.InvariantCulture);

                    
                        // The following steps rebuild the date as yyyy-MM-dd, e.g. 5 March 2019
                        // becomes "3/5/2019", splits into "3", "5" and "2019", and is zero-padded
                        // to "2019-03-05".
                        dts = Dates.ToString("M/d/yyyy", System.Globalization.CultureInfo.InvariantCulture);


                        string[] spldatestring = dts.Split('/');

                        string replacetwocharacter = null; string replacetwocharacter1 = null;

                        if (spldatestring[1].Length == 1)
                        {
                            replacetwocharacter = "0" + spldatestring[1];
                        }
                        else
                        {
                            replacetwocharacter = spldatestring[1];
                        }

                        if (spldatestring[0].Length == 1)
                        {
                            replacetwocharacter1 = "0" + spldatestring[0];
                        }
                        else
                        {
                            replacetwocharacter1 = spldatestring[0];
                        }

                        dts = spldatestring[2] + "-" + replacetwocharacter1 + "-" + replacetwocharacter;

                        // Kept in ViewState so that ImportFile, later in the same request, can
                        // read it.
                        ViewState["Date"] = dts.ToString();
                    
                }

                //Check There are data in the line or not
                else if (Convert.ToInt32(CountNonSpaceCher(readline.ToString())) != 0 && readline.Length > 20)
                {
                    // A line is kept only if it is longer than 20 characters, contains at least
                    // one non-space character and has a number at index 20 (IsNumeric of a blank
                    // character fails); the header line is never kept because of the else-if.
                    if (IsNumeric(readline.Substring(20, 1)) == true)
                    {
                        strBuilder.AppendLine(readline);
                    }
                }

            }

            test.Dispose();
            test.Close();

            strReader.Dispose();
            strReader.Close();
        }
    }
    /// <summary>
    /// Collapses every run of spaces to one space and then turns each space into '|', e.g. "ABC
    /// 12.5  3" becomes "ABC|12.5|3". Line breaks from AppendLine are kept, so each kept input line
    /// becomes one output line. StreamWriter overwrites any existing file with this name.
    /// </summary>
    protected void WriteNewFile(string FName, string uid)
    {

        //Generating new file seperated with special character

        string StrLine = null;
        // The output name is the uploaded name plus "_part", e.g. ms.txt becomes ms.txt_part.
        newFName = FName + "_part";
        txtNewFilePath = System.IO.Path.Combine(System.Configuration.ConfigurationManager.AppSettings["SaveCSVsql"], newFName);
        try
        {
            //Write an output file
            System.IO.StreamWriter Writer = new System.IO.StreamWriter(txtNewFilePath);
            //Getting the stored value from StringBuilder to string

            StrLine = strBuilder.ToString();

            //Removing two space character from the above string if eny with single space character

            while (StrLine.IndexOf("  ") != -1)
                StrLine = StrLine.Replace("  ", " ");

            //Replace the single space character with "|" character

            StrLine = StrLine.Replace(" ", "|");

            //Close the above said file

            Writer.Write(StrLine);
            Writer.Close();
        }
        catch (Exception ex)
        {
            lblMessage.Text = ex.Message;
            // Rethrowing stops BtnSave_Click before the copy and ImportFile, and lets its catch
            // report the error.
            throw;
        }
    }
    /// <summary>
    /// Returns true when Convert.ToDecimal, using the current culture, parses the trimmed text; any
    /// exception, including a null input failing at Trim, returns false.
    /// </summary>
    public bool IsNumeric(string Value)
    {
        try
        {
            decimal NewValue = Convert.ToDecimal(Value.Trim());
            return true;
        }
        catch
        {
            return false;
        }
    }  
    /// <summary>
    /// Counts characters for which Char.IsWhiteSpace is false; an empty or all-whitespace string
    /// gives 0.
    /// </summary>
    private static int CountNonSpaceCher(string Value)
    {
        int FinalCount = 0;

        foreach (char c in Value)
        {
            if (!Char.IsWhiteSpace(c))
            {
                FinalCount += 1;
            }
        }
        return FinalCount;
    }

}

/*
 * Manages DP batches for NSDL or CDSL, chosen by the DP query string, where any value other than
 * NSDL is treated as CDSL. Button1_Click calls bind, which lists the non-cancelled batches
 * uploaded on the date in dtexec into gridSummary. cmdcancel_Click collects the batch numbers of
 * checked rows and passes them as one string to the batch_regenerate procedure. For NSDL with two
 * files uploaded, it first marks matching offline entries as rejected. gridSummary_RowCommand
 * prints a batch as a PDF through Crystal Reports or streams its exported file. The company name
 * cached in ViewState on first load feeds the report's header parameter.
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
using System.IO;
using System.Collections;
using CrystalDecisions.CrystalReports.Engine;
using BusinessLogicLayer;

public partial class management_batch_cancel : System.Web.UI.Page
{
    /// <summary>
    /// Holds the DP query-string value. Page_Load and cmdcancel_Click both set it.
    /// </summary>
    public string dp = "";
    DBEngine oDBEngine = new DBEngine(System.Configuration.ConfigurationManager.AppSettings["DBConnectionDefault"]);
    protected void Page_Load(object sender, EventArgs e)
    {
        
        dp = Request.QueryString["DP"].ToString();
        // The guard keeps the PageLoad script from being registered twice under the same key.
        if (!ClientScript.IsStartupScriptRegistered("Today"))
        {
            ClientScript.RegisterStartupScript(typeof(System.Web.UI.Page), "Today", "<script>PageLoad();</script>");
        }


        System.Web.UI.ScriptManager.RegisterStartupScript(this, this.GetType(), "hide2", "height();", true); 
        
        if (!IsPostBack)
        {

            
            // Read once on first load and kept in ViewState, so CreateCrystalReport can use it on
            // later postbacks without querying again.
            DataTable Co = oDBEngine.GetDataTable(" tbl_master_company  ", "cmp_Name", "cmp_internalid='" + HttpContext.Current.Session["LastCompany"] + "' ");

            this.ViewState["CompanyName"] = Co.Rows[0]["cmp_Name"].ToString();
        }
    }
    public void bind()
    { 
        using (SqlConnection sqlCon = new SqlConnection(ConfigurationManager.AppSettings["DBConnectionDefault"]))
        {
            DataSet ds = new DataSet();
            string query="";
            if (Request.QueryString["DP"].ToString() == "NSDL")
            {

                // Status 2 rows are excluded. Style 121 begins with yyyy-mm-dd, so its first 10
                // characters are compared to @execdate. For display, style 106's spaces become
                // dashes, and STUFF inserts a space before AM or PM in the 7-character time taken
                // from style 100.
                query = "SELECT NsdlBatch_Number as batchno, NsdlBatch_DetailRecords as detail,REPLACE(CONVERT(VARCHAR(11), NsdlBatch_UploadDateTime, 106), ' ', '-') +' '+STUFF(RIGHT( CONVERT(VARCHAR,NsdlBatch_UploadDateTime,100 ) ,7), 6, 0, ' ')  as UploadDateTime FROM Trans_NsdlBatch WHERE nsdlbatch_status<>2 and substring(convert(varchar(20),NsdlBatch_UploadDateTime,121),1,10)=@execdate";
            }
            else
            { query = "SELECT CdslBatch_Number as batchno, CdslBatch_DetailRecords as detail, REPLACE(CONVERT(VARCHAR(11), CdslBatch_UploadDateTime, 106), ' ', '-') +' '+STUFF(RIGHT( CONVERT(VARCHAR,CdslBatch_UploadDateTime,100 ) ,7), 6, 0, ' ') as UploadDateTime FROM Trans_CdslBatch WHERE cdslbatch_status<>2 and  substring(convert(varchar(20),CdslBatch_UploadDateTime,121),1,10)=@execdate";
            
            }
            using (SqlDataAdapter adp = new SqlDataAdapter(query,sqlCon))

            {
                adp.SelectCommand.CommandType = CommandType.Text;
                // dtexec holds dd-mm-yyyy, and the three parts are reversed to yyyy-mm-dd so they
                // match the 10-character date prefix in the query.
                adp.SelectCommand.Parameters.AddWithValue("@execdate", (dtexec.Text.Split('-'))[2] + '-' + (dtexec.Text.Split('-'))[1] + '-' + (dtexec.Text.Split('-'))[0]);
                // A timeout of 0 lets the query run with no time limit.
                adp.SelectCommand.CommandTimeout = 0;
                if (sqlCon.State == System.Data.ConnectionState.Closed)
                {
                    sqlCon.Open();
                }
                adp.Fill(ds);
                sqlCon.Close();

                gridSummary.DataSource = ds;
                gridSummary.DataBind();
                // The reason box, its label and the cancel button appear only when at least one
                // batch is listed.
                if (ds.Tables[0].Rows.Count != 0)
                {
                    cmdcancel.Visible = true;
                    txtreason.Visible = true;
                    Label1.Visible = true;
         
                }
                else
                {
                    cmdcancel.Visible = false;
                    Label1.Visible = false;
                    txtreason.Visible = false;
                }
            }
        }
        
    }
    #region CancelButtonClick

    protected void Button1_Click(object sender, EventArgs e)
    {
       
        bind();
    }
    protected void cmdcancel_Click(object sender, EventArgs e)
    {
        
        dp = Request.QueryString["DP"].ToString();
        string c = "";
        // Cell 1 of each checked row is the batch number. Checked rows 101 and 105 build
        // ",'101','105'", and Substring(1) then gives "'101','105'". That whole list is sent as a
        // single @batchno value.
        for (int i = 0; i < gridSummary.Rows.Count; i++)
        {
            CheckBox chb1 = (CheckBox)gridSummary.Rows[i].FindControl("chb1");
            if (chb1.Checked)
            {
                c = c + ",'" + gridSummary.Rows[i].Cells[1].Text + "'";
            }
        }
        if (c == "")
        {
            System.Web.UI.ScriptManager.RegisterStartupScript(this, this.GetType(), "di", "alert('Select the batches to cancel');", true);
            return;
        }
        c = c.Substring(1);
        
        using (SqlConnection sqlCon = new SqlConnection(ConfigurationManager.AppSettings["DBConnectionDefault"]))
        {
            if (sqlCon.State == System.Data.ConnectionState.Closed)
            {
                sqlCon.Open();
            }
           try
            {
                // The rejection step runs only for NSDL when both files are posted. Otherwise the
                // code goes straight to batch_regenerate.
                if (Request.QueryString["DP"].ToString() == "NSDL" && flout.HasFile && fltext.HasFile)
                {
                    string txt = "";
                    using (StreamReader sr = new StreamReader(flout.PostedFile.InputStream))
                    {
                        txt = sr.ReadToEnd();
                    }

                    string txt1 = "";
                    using (StreamReader sr = new StreamReader(fltext.PostedFile.InputStream))
                    {
                        txt1 = sr.ReadToEnd();
                    }
                    ArrayList List = new ArrayList();
                    ArrayList List1 = new ArrayList();
                    ArrayList List2 = new ArrayList();
                    ArrayList List3 = new ArrayList();
                    ArrayList List4 = new ArrayList();
                    ArrayList List5 = new ArrayList();
                    // Skips the first line and the last split element, which is the text after the
                    // final newline. Characters 12–13 of each remaining line give a line index
                    // into the second file.
                    for (int i = 1; i < txt.Split('\n').Length - 1; i++)
                    {
                        List.Add(txt.Split('\n')[i].Substring(12, 2));
                    }

                    for (int i = 0; i < List.Count; i++)
                    {
                        // Each referenced line of the second file is read by fixed columns. From
                        // offset 33, 12 characters feed @isin. From offset 25, 8 characters feed
                        // @clientid. From offset 45, 15 characters feed the quantity. From offset
                        // 128, 20 characters feed the slip number.
                        List4.Add((txt1.Split('\n')[Convert.ToInt32(List[i])]).Substring(33, 12));
                        
                        List3.Add((txt1.Split('\n')[Convert.ToInt32(List[i])]).Substring(25, 8));
                        List2.Add((txt1.Split('\n')[Convert.ToInt32(List[i])]).Substring(14, 3));
                        List1.Add((txt1.Split('\n')[Convert.ToInt32(List[i])]).Substring(45, 15));
                        List5.Add((txt1.Split('\n')[Convert.ToInt32(List[i])]).Substring(128, 20)).ToString().Trim();


                    }
                    for (int i = 0; i < List.Count; i++)
                    {
                                               
                        // Clears the verification and marks as rejected each offline entry
                        // matching all four values. The user and a fixed reason are recorded.
                        SqlCommand comm1 = new SqlCommand("update Trans_nsdlOffline set NsdlOffline_VerifiedBy=null,NsdlOffline_VerifyDateTime=null, NsdlOffline_Rejected=1,NsdlOffline_RejectUser=@user,NsdlOffline_RejectDateTime=getdate(),NsdlOffline_RejectReason='batch generation failed' where NsdlOffline_SlipNumber=@slipnumber and  NsdlOffline_ClientID=@clientid and NsdlOffline_ISIN=@isin and NsdlOffline_Quantity =@quantity ", sqlCon);
                        comm1.CommandType = CommandType.Text;
                        comm1.Parameters.AddWithValue("@user", Session["userid"].ToString());
                        comm1.Parameters.AddWithValue("@slipnumber", List5[i].ToString().Trim());
                        comm1.Parameters.AddWithValue("@clientid", List3[i]);
                        comm1.Parameters.AddWithValue("@isin", List4[i]);
                        // Only the first 12 of the 15 quantity characters are parsed as a decimal.
                        comm1.Parameters.AddWithValue("@quantity", System.Convert.ToDecimal(List1[i].ToString().Substring(0, 12)));
                        comm1.ExecuteNonQuery();

                    }

                }

                // Runs for both DPs, after any rejections, on the same open connection.
                SqlCommand comm = new SqlCommand("batch_regenerate", sqlCon);
                comm.CommandType = CommandType.StoredProcedure;

                comm.Parameters.AddWithValue("@batchno", c);
                comm.Parameters.AddWithValue("@dp", dp);
                comm.Parameters.AddWithValue("@reason", txtreason.Text);
                comm.Parameters.AddWithValue("@user", Session["userid"].ToString());

                comm.ExecuteNonQuery();
                sqlCon.Close();
                
                
                System.Web.UI.ScriptManager.RegisterStartupScript(HttpContext.Current.Handler as System.Web.UI.Page, HttpContext.Current.GetType(), "di", "alert('Cancelled successfully');", true);    
                
            }
            catch
               {
                // Any exception in the block shows both alerts, which use distinct keys so both
                // are registered.
                System.Web.UI.ScriptManager.RegisterStartupScript(HttpContext.Current.Handler as System.Web.UI.Page, HttpContext.Current.GetType(), "di", "alert('You are choosing different file type. Operation aborted.');", true);
                System.Web.UI.ScriptManager.RegisterStartupScript(HttpContext.Current.Handler as System.Web.UI.Page, HttpContext.Current.GetType(), "di2", "alert('can not be Cancelled');", true);
                   
               }
 
         

       
        }
    }
    #endregion

    protected void gridSummary_RowCommand(object sender, GridViewCommandEventArgs e)
    {
        // CommandArgument is the row's index in the grid's current rows. Cell 1 holds the batch
        // number.
        int i = Convert.ToInt32(e.CommandArgument);
        GridViewRow row = gridSummary.Rows[i];
        int BatchNumber;
        if (e.CommandName == "Print")
        {
            BatchNumber=Convert.ToInt32(row.Cells[1].Text);
            CreateCrystalReport(BatchNumber);
        }
        if (e.CommandName == "Download")
        {
            BatchNumber = Convert.ToInt32(row.Cells[1].Text);
            DownloadFile(BatchNumber);
        }
    }


    /// <summary>
    /// Both DP values load the same .rpt file, and only the PDF name differs. feild is the company
    /// name followed by the session segment in brackets, or empty if ViewState lacks the name.
    /// </summary>
    private void CreateCrystalReport(int BatchNumber)
    {
        string pdfname = string.Empty;
        DataSet objDsCrystalReport = new DataSet();
        string feild = string.Empty;
        SqlDataAdapter dataAdapter = new SqlDataAdapter();
        string rptFileName = string.Empty;

        if (this.ViewState["CompanyName"] != null)
        {
            feild = this.ViewState["CompanyName"].ToString() + "[" + HttpContext.Current.Session["usersegid"].ToString() + "]";
        }
        else
        {
            feild = string.Empty;
        }



        if (Request.QueryString["DP"].ToString() == "NSDL")
        {
            pdfname = "BatchPrintNSDL";


            rptFileName = Server.MapPath(@"..\management\BatchPrintingNsdlCdsl.rpt");
        }
        else
        {
            
            pdfname = "BatchPrintCDSL";
            rptFileName = Server.MapPath(@"..\management\BatchPrintingNsdlCdsl.rpt");
        }




        ReportDocument cr = new ReportDocument();
        try
        {
            using (SqlConnection con = new SqlConnection(ConfigurationManager.AppSettings["DBConnectionDefault"]))
            {
                using (SqlCommand cmd = new SqlCommand("Fetch_BatchPrinting_Data_NSDL_CDSL", con))
                {
                    cmd.CommandType = System.Data.CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("@BatchNumber", BatchNumber);        
                    cmd.Parameters.AddWithValue("@WhichDp", Request.QueryString["DP"].ToString());

                    using (dataAdapter = new SqlDataAdapter(cmd))
                    {

                        objDsCrystalReport.Clear();
                        dataAdapter.Fill(objDsCrystalReport);


                    }
                }
            }


            string source = ConfigurationManager.AppSettings["DBConnectionDefault"];
            string[] split = source.Split(';');

            // Writes the result table's schema to a fixed file under the SaveCSVsql folder's
            // Reports subfolder.
            objDsCrystalReport.Tables[0].WriteXmlSchema(ConfigurationManager.AppSettings["SaveCSVsql"] + "\\Reports\\MatchedUnMatchedReportDataSetCDSL.xsd");

            cr.Load(rptFileName);

            cr.SetDataSource(objDsCrystalReport.Tables[0]);
            // Splits the connection string on ';' and takes the text after '=' in parts 2, 3, 0
            // and 1 as user, password, server and database. This depends on the setting listing
            // its keys in exactly that order.
            cr.SetDatabaseLogon(split[2].Substring(split[2].IndexOf("=") + 1).Trim(), split[3].Substring(split[3].IndexOf("=") + 1).Trim(), split[0].Substring(split[0].IndexOf("=") + 1).Trim(), split[1].Substring(split[1].IndexOf("=") + 1).Trim(), false);


            cr.SetParameterValue("@feild", feild);

            // Streams the PDF as an attachment named by pdfname, so the report replaces the page
            // in the response.
            cr.ExportToHttpResponse(CrystalDecisions.Shared.ExportFormatType.PortableDocFormat, Response, true, pdfname);
        }
        finally
        {
            // Closes and disposes the report whether the export succeeded or threw.
            cr.Close();
            cr.Dispose();
        }
    
    }


    private void DownloadFile(int BatchNumber)
    {

        // Turns the session segment code into the exchange internal id that Trans_ExportFiles
        // stores.
        string seg = oDBEngine.GetDataTable("tbl_master_companyexchange", " exch_internalid", "exch_tmcode='" + Session["usersegid"].ToString() + "'").Rows[0][0].ToString();
        string sql;
        string Strpath;
        string physicalpath;
        FileInfo file;
        sql = "ExportFiles_Type='DP Batch' and ExportFiles_BatchNumber=" + BatchNumber + " and ExportFiles_segment=" + seg + "";
       
            try
            {
                // The stored path gets a "../" prefix so MapPath resolves it from this page's
                // parent folder. A missing row throws here, and the catch below handles it.
                Strpath = oDBEngine.GetDataTable("Trans_ExportFiles", "'../'+ExportFiles_Path", sql).Rows[0][0].ToString();
                physicalpath = Server.MapPath(Strpath);

                file = new System.IO.FileInfo(physicalpath);
                // If the path exists in the table but the file does not, nothing is sent and no
                // alert appears.
                if (file.Exists)
                {
                    Response.Clear();
                    Response.AddHeader("Content-Disposition", "attachment;filename=" + file.Name);
                    Response.AddHeader("Content-Length", file.Length.ToString());
                    Response.ContentType = "application/unknown";
                    Response.Flush();
                    Response.TransmitFile(file.FullName);
                    Response.End();

                }
            }
            catch
            {
                // Reached when no export row exists for the batch and segment, or when any step
                // above throws.
                System.Web.UI.ScriptManager.RegisterStartupScript(this, this.GetType(), "di", "alert('No exported file for this batch');", true);
            }
        


    }

 
}

/*
 * Lists Master_IFS records in a DevExpress grid bound to a SqlDataSource, and handles export,
 * deletion and a client-information Excel download on the same page. Page_PreInit checks page
 * access and can hide the Code column through configuration. Page_Load resets the select query and
 * rebinds on every request. Grid callbacks carry a command string: All and empty reload, Delete~id
 * calls a stored procedure, and ClientInfo~value stores a dataset in Session["dsFetch"].
 * btnExcelExport_Click later reads that session dataset, so a ClientInfo callback must come first.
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
using BusinessLogicLayer;
using System.Linq;
using DevExpress.Web.ASPxEditors;
using DevExpress.Web.ASPxGridView;
using DevExpress.Web.ASPxGridView.Export;
using DevExpress.Web.ASPxClasses;
using DevExpress.Web.ASPxTabControl;

public partial class management_Master_IFS : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{

    protected System.Web.UI.HtmlControls.HtmlTableRow td_contact;
    public string pageAccess = "";
    string cBranchId = "";
    int NoOfRow;
    string AllUserCntId;
    /// <summary>
    /// Static, so it is shared across all users and requests in the application rather than held
    /// per page instance.
    /// </summary>
    static string Checking;
    DataSet ds = new DataSet();
    DBEngine oDBEngine = new DBEngine(string.Empty);
    GenericMethod oGenericMethod;
    protected DevExpress.Web.ASPxEditors.ASPxComboBox cmbExport;
    protected System.Web.UI.WebControls.TextBox txtName;
    protected System.Web.UI.WebControls.TextBox txtCode;
    protected System.Web.UI.WebControls.TextBox txtDOInc;
    protected System.Web.UI.WebControls.TextBox txtFace_Value;
    protected System.Web.UI.WebControls.TextBox txtCurrency;
    protected System.Web.UI.WebControls.TextBox txtUnits_Issued;
    protected System.Web.UI.WebControls.TextBox txtFund_Invested;
    protected System.Web.UI.WebControls.TextBox txtFund_Value;
    protected System.Web.UI.WebControls.TextBox TextCurrent_NAV;
    protected DevExpress.Web.ASPxGridView.ASPxGridView IFSGrid;
    protected System.Web.UI.WebControls.SqlDataSource IFSDataSource;
    protected DevExpress.Web.ASPxGridView.Export.ASPxGridViewExporter exporter;
    protected System.Web.UI.WebControls.Button btnExcelExport;
    protected System.Web.UI.HtmlControls.HtmlForm form1;


    string strheading=string.Empty;
    #region Export File

    /// <summary>
    /// PreInit runs before Load and passes the full request URL to the access check. CustomerCode 1
    /// hides the Code column, and that setting is checked only on the first request.
    /// </summary>
    protected void Page_PreInit(object sender, EventArgs e)
    {
        string URLpagename = HttpContext.Current.Request.Url.ToString();
        oDBEngine.Call_CheckPageaccessebility(URLpagename);
        if (!IsPostBack)
        {
            string CustomerCode = string.Empty;
            if (System.Configuration.ConfigurationManager.AppSettings["CustomerCode"] != null)
            {
                CustomerCode = System.Configuration.ConfigurationManager.AppSettings["CustomerCode"].ToString();
                if (CustomerCode == "1")
                {
                    IFSGrid.Columns["Code"].Visible = false;                   
                }
            }
        }
      
    }

    
    protected void Page_Load(object sender, EventArgs e)
    { 
      if (HttpContext.Current.Session["userid"] == null)
      {
          this.Page.ClientScript.RegisterStartupScript(GetType(), "SighOff", "<script>SignOff();</script>");     
      }
      
      // Both branches call AssignQuery, so the query is reset and the grid rebound on first load
      // and on every postback alike.
      if (!this.Page.IsPostBack)
        {
            AssignQuery();      
        }
      else
      {
          AssignQuery();
      }
     this.Page.ClientScript.RegisterStartupScript(GetType(), "heightL", "<script>height();</script>");
    }


    protected void AssignQuery()
    {
        // Only the top 10 rows are selected. DOInc uses SQL Server style 105 (dd-mm-yyyy).
        // Currency is a subquery that shows the name plus the trimmed alpha code in brackets, so
        // name X with code ' ABC ' appears as X[ABC].
        IFSDataSource.SelectCommand = "select top 10 IFS_ID as Id,IFS_Name as Name,IFS_Code as Code,convert(varchar(10),IFS_DOInc,105) as DOInc,IFS_FaceValue as Face_Value,(select Currency_Name+'['+ltrim(rtrim(Currency_AlphaCode))+']' from master_currency where Currency_ID=IFS_Currency) as Currency,"+
        "IFS_Units as Units_Issued,IFS_FundInvested as Fund_Invested,IFS_CurrentValue as Fund_Value,IFS_NAV as Current_NAV from Master_IFS ";                   
        IFSGrid.DataBind();
    }

    protected void cmbExport_SelectedIndexChanged(object sender, EventArgs e)
    {
        // Values 1 to 4 select PDF, XLS, RTF and CSV. Any other number writes nothing, and a
        // non-numeric value makes int.Parse throw.
        int FlagValue = int.Parse(cmbExport.SelectedItem.Value.ToString());
        switch (FlagValue)
        {
            case 1: exporter.WritePdfToResponse();
                break;
            case 2: exporter.WriteXlsToResponse();
                break;
            case 3: exporter.WriteRtfToResponse();
                break;
            case 4: exporter.WriteCsvToResponse();
                break;
        }       
    }

    protected void addnew(object sender, EventArgs e) 
    {
        // The grid is put into new-row mode first so that its edit form template, which holds
        // ASPxPageControl1, can be searched. Then the tab named IFS is hidden.
        IFSGrid.AddNewRow();
       ASPxPageControl pageControl = this.IFSGrid.FindEditFormTemplateControl("ASPxPageControl1") as ASPxPageControl;
        TabPage scheamTab = pageControl.TabPages.FindByName("IFS");
        scheamTab.Visible = false;  
    }

    protected void IFSGrid_CustomJSProperties(object sender, ASPxGridViewClientJSPropertiesEventArgs e)
    {
        // Sets cpInsertError to ADD on every grid render, where client script can read it as a
        // grid property.
        e.Properties["cpInsertError"] = "ADD";
    }

    #endregion
    protected void IFSGrid_CustomCallback(object sender, DevExpress.Web.ASPxGridView.ASPxGridViewCustomCallbackEventArgs e)
    {
        // cpIsSpData is cleared first so a value from an earlier callback is not seen again. Only
        // the ClientInfo branch sets it.
        IFSGrid.JSProperties["cpIsSpData"] = null;
        IFSGrid.ClearSort();       
        // These are separate ifs, not else-ifs, so every command string is tested against each
        // branch. ssss only turns on the filter row.
        if (e.Parameters == "ssss")
        {
            IFSGrid.Settings.ShowFilterRow = true;  
        }
        if (e.Parameters == "All")
        {
            IFSGrid.FilterExpression = string.Empty;
            Checking = "All";
            AssignQuery();       
        }
        if (e.Parameters == "")
        {
            AssignQuery();
        }
        #region Export Procedure
        if (e.Parameters.Contains("ClientInfo"))
        {
            // arr[1] is the client argument, so the parameter must contain a tilde. The result is
            // kept in Session["dsFetch"] for the Excel export, and the client is told Export or
            // NoData.
            string[] arr = e.Parameters.Split('~');
            string strClient = arr[1];            
            ds = Procedure(strClient);
            Session["dsFetch"] = null;
            oGenericMethod = new GenericMethod();
            if (!oGenericMethod.isObjNull("DS", ds, 1))
            {
                IFSGrid.JSProperties["cpIsSpData"] = "Export";
                Session["dsFetch"] = ds;
            }
            else
            {
                IFSGrid.JSProperties["cpIsSpData"] = "NoData";
            }
        }
        #endregion
        // Split runs on every parameter. For example, All yields strsplit[0] All and skips the
        // delete branch, while Delete~7 sends 7 as @IFS_ID with action DeleteIFS and the session
        // user, then rebinds.
        string[] strsplit = e.Parameters.Split('~');
        if (strsplit[0].ToString() == "Delete")
        { 
            string strConnDetails = System.Configuration.ConfigurationSettings.AppSettings["DBConnectionDefault"];
            // using disposes the connection even if ExecuteNonQuery throws.
            using (System.Data.SqlClient.SqlConnection Conn = new System.Data.SqlClient.SqlConnection(strConnDetails))
            {
                Conn.Open();
                System.Data.SqlClient.SqlCommand Cmd = new System.Data.SqlClient.SqlCommand("PRC_IFSINSERTUPDATEFETCHDELETE", Conn);
                Cmd.CommandType = System.Data.CommandType.StoredProcedure;
                Cmd.Parameters.AddWithValue("@Action", "DeleteIFS");
                Cmd.Parameters.AddWithValue("@IFS_ID", e.Parameters.Split('~')[1].ToString());
                Cmd.Parameters.AddWithValue("@USERID", HttpContext.Current.Session["userid"]);
                Cmd.ExecuteNonQuery();
                Conn.Close();
            }
            IFSGrid.DataBind();
        }
    }

    private DataSet Procedure(string Client)
    { string[] strFieldName = {"WhichCall","AllClientOrUCC","CompanyID"};
            string[] strType = { "V", "V", "V" };
            string[] strValue = { "Contact", Client, HttpContext.Current.Session["LastCompany"].ToString().Trim() };
            string spname = "Exec ClientInfo ";
            for (int i = 0; i < strFieldName.Length; i++)
            {
                // Builds readable call text: client C1 yields lines like @AllClientOrUCC='C1',
                // each ending with a comma and newline.
                spname += " @" + strFieldName[i].ToString() + "='" + strValue[i].ToString() + "',\n";
            }
            // Drops the last two characters, which are the trailing comma and newline added by the
            // final loop pass.
            spname = spname.Substring(0, spname.Length - 2);
            ds = SQLProcedures.SelectProcedureArrDS("ClientInfo", strFieldName, strType, strValue);
            return ds;
    }

    protected void btnExcelExport_Click(object sender, EventArgs e)
    {
        // strheading must be set before ExportToExcel_Generic, which uses it as the first header
        // line. Session dsFetch must already hold a dataset, or the cast gives null and Tables
        // throws.
        strheading = "Export DateTime : " + oDBEngine.GetDate(113).ToString() + " ; ";
        DataSet dsck = new DataSet();
        dsck = (DataSet)Session["dsFetch"];       
        ExportToExcel_Generic(dsck.Tables[0], "2007");
    }

    private void ExportToExcel_Generic(DataTable Dt,string ExcelVersion)
    {
        DBEngine objDB = new DBEngine(System.Configuration.ConfigurationManager.AppSettings["DBConnectionDefault"]);
        oGenericMethod = new GenericMethod();
        GenericExcelExport expobj = new GenericExcelExport();
        string path = "";
        string time = objDB.GetDate(113).ToString();
        // Colons and spaces are removed from the GetDate(113) text so the timestamp can serve as a
        // file name suffix.
        string x = time.Replace(":", "");
        x = x.Replace(" ", "");
        // Rows[0] requires a company row matching the LastCompany internal id. The second header
        // line joins the company name and Segmentname.
        DataTable dtCompany = objDB.GetDataTable("tbl_master_company", "cmp_Name", " cmp_internalId='" + HttpContext.Current.Session["LastCompany"].ToString() + "'");
        string[] strHead ={ strheading, dtCompany.Rows[0][0].ToString() + " - " + HttpContext.Current.Session["Segmentname"].ToString(), "Client Information" };
        string filename = "ClientInfo_" + x.ToString();
        oGenericMethod.IsDirectoryExist("~/Documents/ClientInfo/", true);
        path = "~/Documents/ClientInfo/";
        // HeaderCaption, WidthData and HorizontalAlign line up by position and are passed in
        // parallel to ExportToExcel. WidthData and HorizontalAlign each hold 33 entries.
        string[] HeaderCaption ={ "V", "V", "V", "V", "V", "V", "V", "V", "V", "V", "V", "V", "V", "V", "V", "V", "V", "V", "V", "V", "V", "V", "V", "V", "V", "V", "V", "V", "V", "V", "V", "V", "V" };
        string[]  WidthData ={ "150", "30", "30", "70", "50", "50", "150", "10", "10", "30", "70", "10", "20", "70", "50", "50", "150", "150", "70", "50", "50", "30", "20", "30", "100", "100", "30", "30", "13", "12", "12", "20", "150" };
        string[]  HorizontalAlign ={ "50", "12", "5", "15", "15", "15", "45", "15", "15", "15", "15", "10", "10", "20", "20", "20", "60", "60", "20", "20", "20", "20", "10", "15", "30", "30", "15", "15", "12", "13", "15", "12", "30" };
        // Server.MapPath turns the same virtual folder that IsDirectoryExist was called with into
        // a physical path for the output file.
        expobj.ExportToExcel(HeaderCaption,WidthData,HorizontalAlign,Dt,Server.MapPath(path),ExcelVersion,filename,strHead,null);
    }



    protected void IFSGrid_HtmlRowCreated(object sender, ASPxGridViewTableRowEventArgs e)
    {
    }
}

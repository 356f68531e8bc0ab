public partial class management_Closingrateiframe
{
    protected global::System.Web.UI.WebControls.DropDownList ddlFiles;
    protected global::System.Web.UI.WebControls.Label lblMessage;
    protected global::System.Web.UI.WebControls.FileUpload OFDSelectFile;
    protected global::System.Web.UI.WebControls.Label importstatus;
    protected global::System.Web.UI.WebControls.Label lblYesNo;
    protected global::System.Web.UI.HtmlControls.HtmlTableRow trYesNo;
}

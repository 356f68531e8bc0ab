public partial class management_DailyVariframe
{
    protected global::System.Web.UI.WebControls.FileUpload OFDSelectFile;
    protected global::System.Web.UI.WebControls.HiddenField hdnFileName;
    protected global::System.Web.UI.WebControls.HiddenField hdnPath;
    protected global::System.Web.UI.WebControls.Label importstatus;
    protected global::System.Web.UI.WebControls.Label lblYesNo;
    protected global::System.Web.UI.HtmlControls.HtmlTableRow trYesNo;
}

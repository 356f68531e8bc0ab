public partial class management_batch_cancel
{
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    protected global::System.Web.UI.WebControls.TextBox dtexec;
    protected global::System.Web.UI.WebControls.Button Button1;
    protected global::System.Web.UI.WebControls.GridView gridSummary;
    protected global::System.Web.UI.WebControls.FileUpload flout;
    protected global::System.Web.UI.WebControls.FileUpload fltext;
    protected global::System.Web.UI.WebControls.Label Label1;
    protected global::System.Web.UI.WebControls.TextBox txtreason;
    protected global::System.Web.UI.WebControls.Button cmdcancel;
}

public partial class management_ImportMargin_BSECOMM
{
    protected global::System.Web.UI.WebControls.FileUpload MarketStatsSelectFile;
    protected global::System.Web.UI.WebControls.HiddenField hdfname;
    protected global::System.Web.UI.HtmlControls.HtmlTableRow trYesNo;
}

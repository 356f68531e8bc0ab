public partial class management_Import_NSDLBSDA
{
    protected global::System.Web.UI.WebControls.FileUpload OFDSelectFile;
    protected global::DevExpress.Web.ASPxGridView.ASPxGridView GvMissingProducts;
}

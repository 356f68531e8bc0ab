public partial class management_Frm_INGXTRADES
{
    protected global::DevExpress.Web.ASPxEditors.ASPxComboBox ComboChooseFile;
    protected global::DevExpress.Web.ASPxEditors.ASPxComboBox ComboReImpOrDel;
    protected global::System.Web.UI.WebControls.FileUpload OFDSelectFile;
    protected global::DevExpress.Web.ASPxGridView.ASPxGridView GvImportSummary;
    protected global::DevExpress.Web.ASPxGridView.ASPxGridView GvMissingClients;
    protected global::DevExpress.Web.ASPxGridView.ASPxGridView GvMissingProducts;
}

public partial class management_frmNSECMQBR_ClientRelated
{
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    protected global::System.Web.UI.WebControls.HiddenField HdnBranch;
    protected global::System.Web.UI.WebControls.RadioButton rdbSegAll;
    protected global::System.Web.UI.WebControls.RadioButton rdbSegSelected;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl litSegment;
    protected global::System.Web.UI.WebControls.TextBox txtsubscriptionID;
    protected global::DevExpress.Web.ASPxEditors.ASPxDateEdit ASPxDateEdit1;
    protected global::DevExpress.Web.ASPxEditors.ASPxDateEdit ASPxDateEdit2;
    protected global::System.Web.UI.WebControls.DropDownList cmbLegalStatus;
    protected global::System.Web.UI.WebControls.TextBox txtdormantday;
    protected global::DevExpress.Web.ASPxEditors.ASPxComboBox ddltopic;
    protected global::DevExpress.Web.ASPxEditors.ASPxComboBox dpDescription;
    protected global::DevExpress.Web.ASPxEditors.ASPxComboBox cmbExport;
    protected global::System.Web.UI.WebControls.Button btnExport;
    protected global::DevExpress.Web.ASPxGridView.ASPxGridView grdReportQuery;
    protected global::DevExpress.Web.ASPxGridView.Export.ASPxGridViewExporter exporter;
}

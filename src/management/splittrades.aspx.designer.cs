public partial class management_splittrades
{
    protected global::DevExpress.Web.ASPxEditors.ASPxDateEdit dtFor;
    protected global::System.Web.UI.WebControls.CheckBoxList chktradecategory;
    protected global::System.Web.UI.WebControls.TextBox txtClient_hidden;
    protected global::System.Web.UI.WebControls.TextBox txtScrip_hidden;
    protected global::System.Web.UI.WebControls.RadioButton rdbScripall;
    protected global::DevExpress.Web.ASPxGridView.ASPxGridView grdSplittrades;
}

public partial class management_Cdsl_Demat_Transfer
{
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    protected global::System.Web.UI.WebControls.TextBox txtAccountNo;
    protected global::System.Web.UI.WebControls.Button btnSave;
    protected global::System.Web.UI.WebControls.TextBox txtClient;
    protected global::System.Web.UI.WebControls.Label lblSecondHolderName;
    protected global::System.Web.UI.WebControls.Label lblThirdHolderName;
    protected global::System.Web.UI.WebControls.TextBox txtTransDate;
    protected global::System.Web.UI.WebControls.TextBox txtBal;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl lbldormantStatus;
    protected global::System.Web.UI.WebControls.Label lbl_sdclientid;
    protected global::System.Web.UI.WebControls.Label lbl_sdtdate;
    protected global::System.Web.UI.WebControls.HiddenField hiddenbenid;
    protected global::System.Web.UI.WebControls.GridView gridSign;
    protected global::DevExpress.Web.ASPxEditors.ASPxDateEdit dttran;
    protected global::System.Web.UI.WebControls.DropDownList ddltran;
    protected global::System.Web.UI.WebControls.TextBox txtIsin;
    protected global::DevExpress.Web.ASPxEditors.ASPxTextBox aspxQuantity;
    protected global::System.Web.UI.WebControls.TextBox txtDRFNumber;
    protected global::System.Web.UI.WebControls.TextBox txtNoOfCertificate;
    protected global::System.Web.UI.WebControls.TextBox txtDispatchDocId;
    protected global::System.Web.UI.WebControls.TextBox txtDispatchName;
    protected global::DevExpress.Web.ASPxEditors.ASPxDateEdit dtDispatchDate;
    protected global::System.Web.UI.WebControls.DropDownList drpLockinStatus;
    protected global::System.Web.UI.WebControls.HiddenField txtLockinCode_hidden;
    protected global::System.Web.UI.WebControls.TextBox txtLockinRemark;
    protected global::DevExpress.Web.ASPxEditors.ASPxDateEdit dtLockinExp;
    protected global::DevExpress.Web.ASPxEditors.ASPxComboBox cmbholding;
    protected global::DevExpress.Web.ASPxGridView.ASPxGridView DetailsGrid;
}

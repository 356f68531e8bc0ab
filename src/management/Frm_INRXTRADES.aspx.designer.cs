// The code-behind declares every control of management/Frm_INRXTRADES.aspx itself.
public partial class management_Frm_INRXTRADES
{
}

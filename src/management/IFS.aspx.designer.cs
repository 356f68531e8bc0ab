// management_Master_IFS declares in IFS.aspx.cs every control its code uses.
public partial class management_Master_IFS
{
}

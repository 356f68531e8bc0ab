<%@ Page Language="C#" AutoEventWireup="true" Inherits="management_Import_NSDLBSDA" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Import BSDA</title>
    <script type="text/javascript">
        function SignOff() { window.location.href = '../Login.aspx'; }
        function HideShowGrid(n) { document.getElementById('divGrid').style.display = n == '1' ? '' : 'none'; }
        function PageLoad() { HideShowGrid('0'); }
    </script>
</head>
<body>
    <form id="form1" runat="server" enctype="multipart/form-data">
        <h3>Import BSDA file</h3>
        <p>File <asp:FileUpload ID="OFDSelectFile" runat="server" /></p>
        <p><asp:Button ID="BtnSave" runat="server" Text="Import" OnClick="BtnSave_Click" /></p>
        <div id="divGrid">
            <p>Accounts not found</p>
            <dxwgv:ASPxGridView ID="GvMissingProducts" runat="server" ClientInstanceName="GvMissingProducts" />
        </div>
    </form>
</body>
</html>

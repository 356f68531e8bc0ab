<%@ Page Language="C#" AutoEventWireup="true" Inherits="management_cdslISINMaster" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Import CDSL ISIN master</title>
    <script type="text/javascript">
        function SignOff() { window.location.href = '../Login.aspx'; }
        function height() { if (window.frameElement) window.frameElement.style.height = document.body.scrollHeight + 'px'; }
    </script>
</head>
<body>
    <form id="form1" runat="server" enctype="multipart/form-data">
        <h3>Import CDSL ISIN master (CD03)</h3>
        <p>File <asp:FileUpload ID="OFDSelectFile" runat="server" /></p>
        <p><asp:CheckBox ID="CheckBox1" runat="server" Text="Include commodity ISINs" /></p>
        <p><asp:Button ID="BtnSave" runat="server" Text="Import" OnClick="BtnSave_Click" /></p>
        <p><asp:Label ID="importstatus" runat="server" /></p>
    </form>
</body>
</html>

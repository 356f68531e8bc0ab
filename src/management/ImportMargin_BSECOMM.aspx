<%@ Page Language="C#" AutoEventWireup="true" Inherits="management_ImportMargin_BSECOMM" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Import BSE commodity margin</title>
    <script type="text/javascript">
        function SignOff() { window.location.href = '../Login.aspx'; }
        function height() { if (window.frameElement) window.frameElement.style.height = document.body.scrollHeight + 'px'; }
    </script>
</head>
<body>
    <form id="form1" runat="server" enctype="multipart/form-data">
        <h3>Import BSE commodity margin file</h3>
        <table>
            <tr><td>File <asp:FileUpload ID="MarketStatsSelectFile" runat="server" /></td></tr>
            <tr id="trYesNo" runat="server">
                <td>This file was imported before. Import it again?
                    <asp:Button ID="btnYes" runat="server" Text="Yes" OnClick="btnYes_Click" />
                    <asp:Button ID="btnNo" runat="server" Text="No" OnClick="btnNo_Click" /></td>
            </tr>
            <tr><td><asp:Button ID="BtnSave" runat="server" Text="Import" OnClick="BtnSave_Click" /></td></tr>
        </table>
        <asp:HiddenField ID="hdfname" runat="server" />
    </form>
</body>
</html>

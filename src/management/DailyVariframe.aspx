<%@ Page Language="C#" AutoEventWireup="true" Inherits="management_DailyVariframe" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Daily VaR Import</title>
    <script type="text/javascript">
        function SignOff() { window.top.location.href = '../Login.aspx'; }
        function height() { if (window.frameElement) window.frameElement.height = document.body.scrollHeight; }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <p>VaR file (C_VAR1_ddMMyyyy_n) <asp:FileUpload ID="OFDSelectFile" runat="server" />
            <asp:Button ID="BtnSave" runat="server" Text="Import" OnClick="BtnSave_Click" /></p>
        <asp:HiddenField ID="hdnFileName" runat="server" />
        <asp:HiddenField ID="hdnPath" runat="server" />
        <table>
            <tr id="trYesNo" runat="server">
                <td><asp:Label ID="lblYesNo" runat="server" /></td>
                <td><asp:Button ID="btnYes" runat="server" Text="Yes" OnClick="btnYes_Click" />
                    <asp:Button ID="btnNo" runat="server" Text="No" OnClick="btnNo_Click" /></td>
            </tr>
        </table>
        <p><asp:Label ID="importstatus" runat="server" /></p>
    </form>
</body>
</html>

<%@ Page Language="C#" AutoEventWireup="true" Inherits="management_Closingrateiframe" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Closing Rates Import</title>
    <script type="text/javascript">
        function SignOff() { window.top.location.href = '../Login.aspx'; }
        function height() { if (window.frameElement) window.frameElement.height = document.body.scrollHeight; }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <p>File kind
            <asp:DropDownList ID="ddlFiles" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlFiles_SelectedIndexChanged">
                <asp:ListItem Value="1">Daily Files</asp:ListItem>
                <asp:ListItem Value="2">MD Files</asp:ListItem>
                <asp:ListItem Value="3">MS Files</asp:ListItem>
                <asp:ListItem Value="4">NAV Files</asp:ListItem>
            </asp:DropDownList></p>
        <p><asp:Label ID="lblMessage" runat="server" /></p>
        <p><asp:FileUpload ID="OFDSelectFile" runat="server" />
            <asp:Button ID="BtnSave" runat="server" Text="Import" OnClick="BtnSave_Click" /></p>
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

<%@ Page Language="C#" AutoEventWireup="true" Inherits="management_Frm_INGXTRADES" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>Import Galaxy trades</title>
    <script type="text/javascript">
        function SignOff() { window.location.href = '../Login.aspx'; }
        function PageLoad() { for (var i = 0; i < 3; i++) document.getElementById('grid' + i).style.display = 'none'; }
        function HideShowGrid(n) { document.getElementById('grid' + n).style.display = ''; }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Panel ID="Panelmain" runat="server">
            <h3>Import Galaxy trades</h3>
            <p>File type <dxe:ASPxComboBox ID="ComboChooseFile" runat="server" SelectedIndex="0">
                <Items>
                    <dxe:ListEditItem Text="Trades" Value="0" />
                    <dxe:ListEditItem Text="Opening trades" Value="1" />
                </Items>
            </dxe:ASPxComboBox></p>
            <p>Action <dxe:ASPxComboBox ID="ComboReImpOrDel" runat="server" SelectedIndex="0">
                <Items>
                    <dxe:ListEditItem Text="Import" Value="0" />
                    <dxe:ListEditItem Text="Re-import" Value="1" />
                    <dxe:ListEditItem Text="Delete" Value="2" />
                </Items>
            </dxe:ASPxComboBox></p>
            <p>File <asp:FileUpload ID="OFDSelectFile" runat="server" /></p>
            <p><asp:Button ID="BtnSave" runat="server" Text="Import" OnClick="BtnSave_Click" /></p>
        </asp:Panel>
        <div id="grid0"><h4>Import summary</h4><dxwgv:ASPxGridView ID="GvImportSummary" runat="server" /></div>
        <div id="grid1"><h4>Clients not in the client master</h4><dxwgv:ASPxGridView ID="GvMissingClients" runat="server" /></div>
        <div id="grid2"><h4>Products not in the product master</h4><dxwgv:ASPxGridView ID="GvMissingProducts" runat="server" /></div>
    </form>
</body>
</html>

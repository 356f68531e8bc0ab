<%@ Page Language="C#" AutoEventWireup="true" Inherits="management_splittrades" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Split trades</title>
    <script type="text/javascript">
        function SignOff() { window.location.href = '../Login.aspx'; }
        // Picking a trade in the grid releases its lock.
        function Page_Load() {
            document.getElementById('grdSplittrades_DXMainTable').onclick = function (e) {
                var tr = e.target.closest('tr.dxgvDataRow');
                if (tr && confirm('Release the lock of this trade?')) cmbcalback.PerformCallback(tr.getAttribute('data-key'));
            };
        }
        // The ids typed, as the callback's items (id;text).
        function Items(id) {
            return document.getElementById(id).value.split(',').map(function (s) { s = s.trim(); return s + ';' + s; }).join(',');
        }
        function Show() {
            if (document.getElementById('rdbClientall').checked) { document.getElementById('txtClient_hidden').value = 'ALL'; ShowScrips(); }
            else CallServer('ScripRespectToClient~' + Items('txtClients'), 'C');
        }
        function ShowScrips() {
            if (document.getElementById('rdbScripall').checked) grid.PerformCallback('Show');
            else CallServer('ScripRespectToClient~' + Items('txtScrips'), 'S');
        }
        function ReceiveServerData(rValue, context) {
            var ids = rValue.split('~')[1];
            if (context == 'C') { document.getElementById('txtClient_hidden').value = ids; ShowScrips(); }
            else { document.getElementById('txtScrip_hidden').value = ids; grid.PerformCallback('Show'); }
        }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <h3>Split trades</h3>
        <p>Date <dxe:ASPxDateEdit ID="dtFor" runat="server" /></p>
        <p>Trade category <asp:CheckBoxList ID="chktradecategory" runat="server" RepeatDirection="Horizontal">
            <asp:ListItem Text="All" Value="ALL" Selected="True" />
            <asp:ListItem Text="Delivery" Value="DL" />
            <asp:ListItem Text="Square-off" Value="SQ" />
        </asp:CheckBoxList></p>
        <p>Clients <input type="radio" name="client" id="rdbClientall" checked="checked" />All
            <input type="radio" name="client" id="rdbClientsome" />These client ids (comma-separated) <input type="text" id="txtClients" /></p>
        <p>Scrips <asp:RadioButton ID="rdbScripall" runat="server" GroupName="scrip" Checked="true" Text="All" />
            <asp:RadioButton ID="rdbScripsome" runat="server" GroupName="scrip" Text="These scrip ids (comma-separated)" /> <input type="text" id="txtScrips" /></p>
        <p>Chosen clients <asp:TextBox ID="txtClient_hidden" runat="server" Text="ALL" />
            scrips <asp:TextBox ID="txtScrip_hidden" runat="server" /></p>
        <p><input type="button" value="Show" onclick="Show()" /></p>
        <dxwgv:ASPxGridView ID="grdSplittrades" runat="server" ClientInstanceName="grid" KeyFieldName="TradeID" OnCustomCallback="grdSplittrades_CustomCallback" />
        <p>Release a trade's lock: click its row. <dxe:ASPxComboBox ID="cmbcalback" runat="server" ClientInstanceName="cmbcalback" OnCallback="cmbcalback_Callback" /></p>
    </form>
</body>
</html>

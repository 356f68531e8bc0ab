<%@ Page Language="C#" AutoEventWireup="true" Inherits="management_frmNSECMQBR_ClientRelated" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Client-related query report</title>
    <script type="text/javascript">
        function Page_Load() {
            sessionStorage.allSegments = document.getElementById('HdnBranch').value;
            SegAll('seg');
        }
        function SignOff() {
            window.top.location.href = '../Login.aspx';
        }
        function height() {
            if (window.frameElement) window.frameElement.style.height = document.body.scrollHeight + 'px';
        }
        function SegAll(obj) {
            document.getElementById('segPick').style.display = 'none';
            if (sessionStorage.allSegments) document.getElementById('HdnBranch').value = sessionStorage.allSegments;
        }
        function SegSelected(obj) {
            document.getElementById('segPick').style.display = '';
        }
        function showOptions(box, kind, e) {
        }
        function Show() {
            if (document.getElementById('rdbSegSelected').checked)
                CallServer('Segment~' + document.getElementById('txtsubscriptionID').value, 'Show');
            else
                grdReportQuery.PerformCallback('Show');
        }
        function ReceiveServerData(rValue, context) {
            var d = rValue.split('~');
            if (d[0] == 'Segment') document.getElementById('HdnBranch').value = d[1];
            if (context == 'Show') grdReportQuery.PerformCallback('Show');
        }
        function Excel() {
            if (document.getElementById('rdbSegSelected').checked) SegSelected('seg');
            if (grdReportQuery.cpExcel == 'Y') document.getElementById('btnExport').click();
        }
    </script>
</head>
<body onload="Excel()">
    <form id="form1" runat="server">
        <asp:HiddenField ID="HdnBranch" runat="server" />
        <p>Segments: <asp:RadioButton ID="rdbSegAll" runat="server" GroupName="seg" Text="All" Checked="true" />
            <asp:RadioButton ID="rdbSegSelected" runat="server" GroupName="seg" Text="Selected" />
            <span id="litSegment" runat="server"></span></p>
        <p id="segPick">Segments picked (id;name, comma-separated) <asp:TextBox ID="txtsubscriptionID" runat="server" /></p>
        <p>From <dxe:ASPxDateEdit ID="ASPxDateEdit1" runat="server" />
            To <dxe:ASPxDateEdit ID="ASPxDateEdit2" runat="server" OnDateChanged="ASPxDateEdit2_DateChanged" />
            Legal status <asp:DropDownList ID="cmbLegalStatus" runat="server" OnSelectedIndexChanged="cmbLegalStatus_SelectedIndexChanged" />
            Dormant days <asp:TextBox ID="txtdormantday" runat="server" Text="180" /></p>
        <p>Topic <dxe:ASPxComboBox ID="ddltopic" runat="server" ClientInstanceName="ddltopic" SelectedIndex="0" OnCustomJSProperties="ddltopic_CustomJSProperties"
                onchange="dpDescription.SetValue(ddltopic.GetValue())">
                <Items>
                    <dxe:ListEditItem Text="Clients registered between the dates" Value="1" />
                    <dxe:ListEditItem Text="Dormant clients" Value="2" />
                </Items>
            </dxe:ASPxComboBox>
            <dxe:ASPxComboBox ID="dpDescription" runat="server" ClientInstanceName="dpDescription" SelectedIndex="0" ClientEnabled="false" OnCustomJSProperties="dpDescription_CustomJSProperties">
                <Items>
                    <dxe:ListEditItem Text="The clients registered in the segments between the two dates" Value="1" />
                    <dxe:ListEditItem Text="The clients with no trade in the segments in the dormant days up to the To date" Value="2" />
                </Items>
            </dxe:ASPxComboBox>
            <input type="button" value="Show" onclick="Show()" />
            Export <dxe:ASPxComboBox ID="cmbExport" runat="server" AutoPostBack="true" OnSelectedIndexChanged="cmbExport_SelectedIndexChanged">
                <Items>
                    <dxe:ListEditItem Text="PDF" Value="1" />
                    <dxe:ListEditItem Text="XLS" Value="2" />
                    <dxe:ListEditItem Text="RTF" Value="3" />
                    <dxe:ListEditItem Text="CSV" Value="4" />
                </Items>
            </dxe:ASPxComboBox>
            <asp:Button ID="btnExport" runat="server" Text="Excel" style="display:none" OnClick="btnExport_Click" /></p>
        <dxwgv:ASPxGridView ID="grdReportQuery" runat="server" ClientInstanceName="grdReportQuery" OnCustomCallback="grdReportQuery_CustomCallback" />
        <dxwgve:ASPxGridViewExporter ID="exporter" runat="server" GridViewID="grdReportQuery" />
    </form>
</body>
</html>

<%@ Page Language="C#" AutoEventWireup="true" Inherits="management_Cdsl_Demat_Transfer" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Demat request entry</title>
    <script type="text/javascript">
        function height() {
            if (window.frameElement) window.frameElement.style.height = document.body.scrollHeight + 'px';
        }
        function SignOff() { window.location = '../Login.aspx'; }
        function PageLoad1() { document.getElementById('txtAccountNo').focus(); }
        function AfterShowClickView_IfSlipExist() { document.getElementById('ddltran').focus(); }
        function FetchAccountNo(box, method, e) { }
        function FetchIsin(box, method, e) { }
        function GridAction(action) { DetailsGrid.PerformCallback(action); }
        function CheckTargetDP(dpid) { CallServer1(dpid + '~' + document.getElementById('ddltran').value, ''); }
        function ReceiveSvrData(result, context) {
            var text = 'No clients for this DP id';
            if (result == 'NoClients') alert(text);
        }
        window.onload = function () {
            if (window.DetailsGrid && DetailsGrid.cpsavemsg) alert(DetailsGrid.cpsavemsg);
        };
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <p>Account <asp:TextBox ID="txtAccountNo" runat="server" />
            <asp:Button ID="btnSave" runat="server" Text="Show" OnClick="btnSave_Click" /></p>
        <p>Client <asp:TextBox ID="txtClient" runat="server" />
            Second holder <asp:Label ID="lblSecondHolderName" runat="server" />
            Third holder <asp:Label ID="lblThirdHolderName" runat="server" /></p>
        <p>Last transaction <asp:TextBox ID="txtTransDate" runat="server" />
            Balance <asp:TextBox ID="txtBal" runat="server" />
            <span id="lbldormantStatus" runat="server"></span></p>
        <p>Client id <asp:Label ID="lbl_sdclientid" runat="server" /> Date <asp:Label ID="lbl_sdtdate" runat="server" />
            <asp:HiddenField ID="hiddenbenid" runat="server" /></p>
        <asp:GridView ID="gridSign" runat="server" AutoGenerateColumns="false">
            <Columns>
                <asp:BoundField DataField="CdslClients_FirstHolderName" HeaderText="First holder" />
                <asp:BoundField DataField="CdslClients_SecondHolderName" HeaderText="Second holder" />
                <asp:BoundField DataField="CdslClients_ThirdHolderName" HeaderText="Third holder" />
            </Columns>
        </asp:GridView>
        <p>Transaction date <dxe:ASPxDateEdit ID="dttran" runat="server" EditFormatString="dd-MM-yyyy" />
            Type <asp:DropDownList ID="ddltran" runat="server" />
            Target DP id <input type="text" id="txtTargetDP" onchange="CheckTargetDP(this.value)" /></p>
        <p>ISIN <asp:TextBox ID="txtIsin" runat="server" />
            Quantity <dxe:ASPxTextBox ID="aspxQuantity" runat="server" />
            DRF number <asp:TextBox ID="txtDRFNumber" runat="server" />
            Certificates <asp:TextBox ID="txtNoOfCertificate" runat="server" /></p>
        <p>Dispatch document <asp:TextBox ID="txtDispatchDocId" runat="server" />
            Dispatched by <asp:TextBox ID="txtDispatchName" runat="server" />
            Dispatch date <dxe:ASPxDateEdit ID="dtDispatchDate" runat="server" EditFormatString="dd-MM-yyyy" /></p>
        <p>Lock-in <asp:DropDownList ID="drpLockinStatus" runat="server">
                <asp:ListItem Value="N">N</asp:ListItem>
                <asp:ListItem Value="Y">Y</asp:ListItem>
            </asp:DropDownList>
            Code <input type="text" id="txtLockinCode" onchange="document.getElementById('txtLockinCode_hidden').value = this.value" />
            <asp:HiddenField ID="txtLockinCode_hidden" runat="server" />
            Remark <asp:TextBox ID="txtLockinRemark" runat="server" />
            Expiry <dxe:ASPxDateEdit ID="dtLockinExp" runat="server" EditFormatString="dd-MM-yyyy" /></p>
        <p>Holding <dxe:ASPxComboBox ID="cmbholding" runat="server" ClientInstanceName="cmbholding"
                OnCallback="cmbholding_Callback" OnCustomJSProperties="cmbholding_CustomJSProperties" /></p>
        <p><input type="button" value="Add" onclick="GridAction('Add')" />
            <input type="button" value="Save" onclick="GridAction('Save')" />
            <input type="button" value="Cancel" onclick="GridAction('Cancel')" />
            <input type="button" value="Cancel all" onclick="GridAction('CancelAll')" /></p>
        <dxwgv:ASPxGridView ID="DetailsGrid" runat="server" ClientInstanceName="DetailsGrid" KeyFieldName="ID"
            OnCustomCallback="DetailsGrid_CustomCallback" OnRowDeleting="DetailsGrid_RowDeleting"
            OnCustomJSProperties="DetailsGrid_CustomJSProperties1">
            <Columns>
                <dxwgv:GridViewDataTextColumn FieldName="Isin" Caption="ISIN" />
                <dxwgv:GridViewDataTextColumn FieldName="Quantity" />
                <dxwgv:GridViewDataTextColumn FieldName="SlipNo" Caption="DRF" />
                <dxwgv:GridViewDataTextColumn FieldName="NoOfCertificate" Caption="Certificates" />
                <dxwgv:GridViewDataTextColumn FieldName="DispatchName" Caption="Dispatched by" />
                <dxwgv:GridViewDataTextColumn FieldName="DispatchDate" Caption="Dispatch date" />
                <dxwgv:GridViewDataTextColumn FieldName="LockinStatus" Caption="Lock-in" />
                <dxwgv:GridViewCommandColumn ShowDeleteButton="True" />
            </Columns>
        </dxwgv:ASPxGridView>
    </form>
</body>
</html>

<%@ Page Language="C#" AutoEventWireup="true" Inherits="management_Master_IFS" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>IFS master</title>
    <script type="text/javascript">
        function SignOff() {
            window.top.location.href = '../Login.aspx';
        }
        function height() {
            if (window.frameElement) window.frameElement.style.height = document.body.scrollHeight + 'px';
        }
        function DeleteLinks() {
            var rows = IFSGrid.rows();
            for (var i = 0; i < rows.length; i++)
                rows[i].cells[rows[i].cells.length - 1].innerHTML =
                    '<a href="#" onclick="IFSGrid.PerformCallback(\'Delete~' + IFSGrid.GetRowKey(i) + '\');return false;">Delete</a>';
        }
        function ClientInfo() {
            IFSGrid.PerformCallback('ClientInfo~' + (document.getElementById('txtClient').value || 'ALL'));
        }
        function SpData() {
            if (IFSGrid.cpIsSpData == 'Export') document.getElementById('btnExcelExport').click();
            else if (IFSGrid.cpIsSpData == 'NoData') alert('No data found.');
        }
    </script>
</head>
<body onload="DeleteLinks();SpData();">
    <form id="form1" runat="server">
        <p><asp:Button ID="btnAdd" runat="server" Text="Add" OnClick="addnew" />
            <input type="button" value="Filter" onclick="IFSGrid.PerformCallback('ssss')" />
            <input type="button" value="All" onclick="IFSGrid.PerformCallback('All')" />
            Export <dxe:ASPxComboBox ID="cmbExport" runat="server" AutoPostBack="true" OnSelectedIndexChanged="cmbExport_SelectedIndexChanged">
                <Items>
                    <dxe:ListEditItem Text="PDF" Value="1" />
                    <dxe:ListEditItem Text="XLS" Value="2" />
                    <dxe:ListEditItem Text="RTF" Value="3" />
                    <dxe:ListEditItem Text="CSV" Value="4" />
                </Items>
            </dxe:ASPxComboBox></p>
        <p>Client information for client code <input type="text" id="txtClient" /> (empty: all)
            <input type="button" value="Export client information" onclick="ClientInfo()" />
            <asp:Button ID="btnExcelExport" runat="server" Text="Excel" style="display:none" OnClick="btnExcelExport_Click" /></p>
        <dxwgv:ASPxGridView ID="IFSGrid" runat="server" ClientInstanceName="IFSGrid" DataSourceID="IFSDataSource" KeyFieldName="Id"
            OnCustomCallback="IFSGrid_CustomCallback" OnCustomJSProperties="IFSGrid_CustomJSProperties" OnHtmlRowCreated="IFSGrid_HtmlRowCreated">
            <Columns>
                <dxwgv:GridViewDataTextColumn FieldName="Name" />
                <dxwgv:GridViewDataTextColumn FieldName="Code" Name="Code" />
                <dxwgv:GridViewDataTextColumn FieldName="DOInc" Caption="Date of Inc." />
                <dxwgv:GridViewDataTextColumn FieldName="Face_Value" Caption="Face Value" />
                <dxwgv:GridViewDataTextColumn FieldName="Currency" />
                <dxwgv:GridViewDataTextColumn FieldName="Units_Issued" Caption="Units Issued" />
                <dxwgv:GridViewDataTextColumn FieldName="Fund_Invested" Caption="Fund Invested" />
                <dxwgv:GridViewDataTextColumn FieldName="Fund_Value" Caption="Fund Value" />
                <dxwgv:GridViewDataTextColumn FieldName="Current_NAV" Caption="Current NAV" />
                <dxwgv:GridViewCommandColumn Caption="Delete" />
            </Columns>
            <Templates>
                <EditForm>
                    <dxtc:ASPxPageControl ID="ASPxPageControl1" runat="server">
                        <TabPages>
                            <dxtc:TabPage Name="General" Text="General">
                                <ContentCollection><dxw:ContentControl runat="server">
                                    Name <asp:TextBox ID="txtName" runat="server" Text='<%# Bind("Name") %>' />
                                    Code <asp:TextBox ID="txtCode" runat="server" Text='<%# Bind("Code") %>' />
                                    Date of Inc. (dd-mm-yyyy) <asp:TextBox ID="txtDOInc" runat="server" Text='<%# Bind("DOInc") %>' />
                                    Face Value <asp:TextBox ID="txtFace_Value" runat="server" Text='<%# Bind("Face_Value") %>' />
                                    Currency <asp:TextBox ID="txtCurrency" runat="server" Text='<%# Bind("Currency") %>' />
                                    Units Issued <asp:TextBox ID="txtUnits_Issued" runat="server" Text='<%# Bind("Units_Issued") %>' />
                                    Fund Invested <asp:TextBox ID="txtFund_Invested" runat="server" Text='<%# Bind("Fund_Invested") %>' />
                                    Fund Value <asp:TextBox ID="txtFund_Value" runat="server" Text='<%# Bind("Fund_Value") %>' />
                                    Current NAV <asp:TextBox ID="TextCurrent_NAV" runat="server" Text='<%# Bind("Current_NAV") %>' />
                                </dxw:ContentControl></ContentCollection>
                            </dxtc:TabPage>
                            <dxtc:TabPage Name="IFS" Text="IFS">
                                <ContentCollection><dxw:ContentControl runat="server"></dxw:ContentControl></ContentCollection>
                            </dxtc:TabPage>
                        </TabPages>
                    </dxtc:ASPxPageControl>
                </EditForm>
            </Templates>
        </dxwgv:ASPxGridView>
        <asp:SqlDataSource ID="IFSDataSource" runat="server" ConnectionString="<%$ ConnectionStrings:crmConnectionString %>"
            InsertCommand="PRC_IFSINSERTUPDATEFETCHDELETE" InsertCommandType="StoredProcedure">
            <InsertParameters>
                <asp:Parameter Name="Action" DefaultValue="InsertIFS" />
                <asp:SessionParameter Name="USERID" SessionField="userid" />
            </InsertParameters>
        </asp:SqlDataSource>
        <dxwgve:ASPxGridViewExporter ID="exporter" runat="server" GridViewID="IFSGrid" />
    </form>
</body>
</html>

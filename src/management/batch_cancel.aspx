<%@ Page Language="C#" AutoEventWireup="true" Inherits="management_batch_cancel" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Cancel DP batches</title>
    <script type="text/javascript">
        function PageLoad() {
            var d = document.getElementById('dtexec');
            if (d.value == '') {
                var t = new Date();
                d.value = ('0' + t.getDate()).slice(-2) + '-' + ('0' + (t.getMonth() + 1)).slice(-2) + '-' + t.getFullYear();
            }
        }
        function height() {
            if (window.frameElement) window.frameElement.style.height = document.body.scrollHeight + 'px';
        }
    </script>
</head>
<body>
    <form id="form1" runat="server" enctype="multipart/form-data">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <p>Upload date (dd-MM-yyyy) <asp:TextBox ID="dtexec" runat="server" />
            <asp:Button ID="Button1" runat="server" Text="Show" OnClick="Button1_Click" /></p>
        <asp:GridView ID="gridSummary" runat="server" AutoGenerateColumns="false" OnRowCommand="gridSummary_RowCommand">
            <Columns>
                <asp:TemplateField><ItemTemplate><asp:CheckBox ID="chb1" runat="server" /></ItemTemplate></asp:TemplateField>
                <asp:BoundField DataField="batchno" HeaderText="Batch" />
                <asp:BoundField DataField="detail" HeaderText="Instructions" />
                <asp:BoundField DataField="UploadDateTime" HeaderText="Uploaded" />
                <asp:ButtonField CommandName="Print" Text="Print" />
                <asp:ButtonField CommandName="Download" Text="Download" />
            </Columns>
        </asp:GridView>
        <p>NSDL response file <asp:FileUpload ID="flout" runat="server" />
            Batch file <asp:FileUpload ID="fltext" runat="server" /></p>
        <p><asp:Label ID="Label1" runat="server" Text="Reason" Visible="false" />
            <asp:TextBox ID="txtreason" runat="server" Visible="false" />
            <asp:Button ID="cmdcancel" runat="server" Text="Cancel batches" Visible="false" OnClick="cmdcancel_Click" /></p>
    </form>
</body>
</html>

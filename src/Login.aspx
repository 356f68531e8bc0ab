<%@ Page Language="C#" AutoEventWireup="true" Inherits="LoginPage" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Sign in</title></head>
<body>
    <form id="form1" runat="server">
        <h3>Sign in</h3>
        <p>User id <asp:TextBox ID="txtUserId" runat="server" /></p>
        <p>Password <asp:TextBox ID="txtPassword" runat="server" TextMode="Password" /></p>
        <p>Segment <asp:DropDownList ID="ddlSegment" runat="server" /></p>
        <p><asp:Button ID="btnLogin" runat="server" Text="Sign in" OnClick="btnLogin_Click" /></p>
        <p><asp:Label ID="lblMessage" runat="server" ForeColor="Red" /></p>
    </form>
</body>
</html>

<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="login.aspx.cs" Inherits="DrareVik.Admin.admin.login" %>

<!DOCTYPE html>
<html>
<head runat="server">
    <title>Admin log in</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:TextBox ID="username" runat="server" placeholder="User name" />
        <asp:TextBox ID="password" runat="server" TextMode="Password" placeholder="Password" />
        <asp:Button ID="login_btn" runat="server" Text="Log in" OnClick="login_btn_Click" />
    </form>
</body>
</html>

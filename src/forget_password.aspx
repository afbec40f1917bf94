<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="forget_password.aspx.cs" Inherits="DrareVik.forget_password" %>

<!DOCTYPE html>
<html>
<head runat="server">
    <title>Forgotten password</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:TextBox ID="username" runat="server" placeholder="Email" />
        <asp:Button ID="login_btn" runat="server" Text="Send a new password" OnClick="forget_pswd" />
    </form>
</body>
</html>

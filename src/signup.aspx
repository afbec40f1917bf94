<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="signup.aspx.cs" Inherits="DrareVik.sign_frm" %>

<!DOCTYPE html>
<html>
<head runat="server">
    <title>Sign up</title>
</head>
<body>
    <form id="form1" runat="server">
    </form>
</body>
</html>

<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="message_c.aspx.cs" Inherits="DrareVik.Admin.admin.message_c" %>

<!DOCTYPE html>
<html>
<head runat="server">
    <title>Messages</title>
</head>
<body>
    <form id="form1" runat="server">
    </form>
</body>
</html>

<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="contact_form.aspx.cs" Inherits="DrareVik.contact_form" %>

<!DOCTYPE html>
<html>
<head runat="server">
    <title>Contact</title>
</head>
<body>
    <form id="form1" runat="server">
    </form>
</body>
</html>

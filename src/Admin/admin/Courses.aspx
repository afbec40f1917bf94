<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Courses.aspx.cs" Inherits="DrareVik.Admin.admin.Courses" %>

<!DOCTYPE html>
<html>
<head runat="server">
    <title>Courses</title>
</head>
<body>
    <form id="form1" runat="server">
    </form>
</body>
</html>

<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="userdata.aspx.cs" Inherits="DrareVik.Admin.admin.UserData" %>

<!DOCTYPE html>
<html>
<head runat="server">
    <title>User data</title>
</head>
<body>
    <form id="form1" runat="server">
    </form>
</body>
</html>

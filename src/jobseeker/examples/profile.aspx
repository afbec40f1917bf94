<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="profile.aspx.cs" Inherits="DrareVik.jobseeker.examples.profile" %>

<!DOCTYPE html>
<html>
<head runat="server">
    <title>Profile</title>
</head>
<body>
    <form id="form1" runat="server">
    </form>
</body>
</html>

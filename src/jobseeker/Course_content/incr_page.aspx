<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="incr_page.aspx.cs" Inherits="DrareVik.jobseeker.Course_content.incr_page" %>

<!DOCTYPE html>
<html>
<head runat="server">
    <title>Course</title>
</head>
<body>
    <form id="form1" runat="server">
    </form>
</body>
</html>

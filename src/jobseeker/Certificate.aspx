<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Certificate.aspx.cs" Inherits="DrareVik.jobseeker.Certificate" %>
<%@ Register Assembly="FastReport" Namespace="FastReport.Web" TagPrefix="cc1" %>

<!DOCTYPE html>
<html>
<head runat="server">
    <title>Certificate</title>
</head>
<body>
    <form id="form1" runat="server">
        <cc1:WebReport ID="WebReport1" runat="server" />
    </form>
</body>
</html>

<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="set_quiz.aspx.cs" Inherits="DrareVik.jobseeker.Course_content.set_quiz" %>

<!DOCTYPE html>
<html>
<head runat="server">
    <title>Quiz</title>
</head>
<body>
    <form id="form1" runat="server">
    </form>
</body>
</html>

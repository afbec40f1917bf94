<%@ Application Codebehind="Global.asax.cs" Inherits="DrareVik.WebApiApplication" Language="C#" %>

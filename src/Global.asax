<%@ Application Codebehind="Global.asax.cs" Inherits="MvcBBS.MvcApplication" Language="C#" %>

<%@ Page Language="C#" AutoEventWireup="true" Inherits="NetNetSL.Web.NetNetSLAllied" %>
<html>
<body>
</body>
</html>

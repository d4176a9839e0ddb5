<%@ Page Language="C#" %>
<html><body>Access to this path is forbidden.</body></html>

<%@ Page Language="C#" %>
<html><body>The page was not found.</body></html>

<%@ Page Language="C#" %>
<html><body>No controller was found for this page.</body></html>

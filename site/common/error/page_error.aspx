<%@ Page Language="C#" %>
<html><body>The page could not be built.</body></html>

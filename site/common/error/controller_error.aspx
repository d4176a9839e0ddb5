<%@ Page Language="C#" %>
<html><body>The controller page could not be built.</body></html>

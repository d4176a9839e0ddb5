<%@ Page Language="C#" %>
<html><body>Private page</body></html>

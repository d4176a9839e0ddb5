<html>
<body>
<%include(_header.aspx)%>
<p>Extension: <%= Path.GetExtension("notes.txt") %></p>
<a href="about">About</a>
</body>
</html>

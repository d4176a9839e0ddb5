<%@ Page Language="C#" %>
<html><body><a href="demo/">Demo views</a></body></html>

<html><body>About page from its controller view</body></html>

<%@ Page Language="C#" %>
<html><head><title>Key validation error</title></head><body>
<h1>The licence key of this shop could not be verified.</h1>
</body></html>

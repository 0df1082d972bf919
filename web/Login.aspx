<%@ Page Language="C#" AutoEventWireup="true" CodeFile="Login.aspx.cs" Inherits="Login" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>外送单位登录</title>
</head>
<body>
    <div>
        <label>用户名 <input id="lgname" type="text" /></label>
        <label>密码 <input id="pwd" type="password" /></label>
        <button id="login" type="button" onclick="doLogin()">登录</button>
        <span id="msg"></span>
    </div>
    <script>
        function doLogin() {
            var body = { Type: 0, lgname: document.getElementById("lgname").value, pwd: document.getElementById("pwd").value };
            fetch("Handler/ThirdLogin.ashx", { method: "POST", headers: { "Content-Type": "application/json" }, body: JSON.stringify(body), credentials: "same-origin" })
                .then(function (res) { return res.json(); })
                .then(function (r) {
                    if (r.Code === 0) {
                        location.href = "Menu/ThirdpartyDownload/ZjbgForSp.aspx";
                    } else {
                        document.getElementById("msg").textContent = r.Message;
                    }
                });
        }
    </script>
</body>
</html>

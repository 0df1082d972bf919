<%@ Page Language="C#" AutoEventWireup="true" CodeFile="ShowImage.aspx.cs" Inherits="ShowImage" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>资质图片</title>
    <style>
        .num { display: inline-block; margin: 2px; padding: 2px 6px; border: 1px solid #999; cursor: pointer; }
        #source { display: none; }
        #imgS { max-width: 100%; }
    </style>
</head>
<body>
    <form id="form1" runat="server">
        <div id="Cmb" runat="server"></div>
        <div id="pageOne" runat="server"></div>
        <ul id="source" runat="server"></ul>
        <img id="imgS" runat="server" alt="" />
    </form>
    <script>
        function GetNum(a) {
            document.getElementById("imgS").src = a.title;
        }
        // 按分类只显示该分类的编号
        document.getElementById("Cmb").onchange = function (e) {
            var zzbh = e.target.value;
            var items = document.getElementById("source").getElementsByTagName("li");
            var links = document.getElementById("pageOne").getElementsByTagName("a");
            for (var i = 0; i < links.length; i++) {
                var show = zzbh === "";
                for (var j = 0; j < items.length; j++) {
                    if (items[j].innerHTML === links[i].title && items[j].className === "li" + zzbh) {
                        show = true;
                    }
                }
                links[i].style.display = show ? "" : "none";
            }
        };
    </script>
</body>
</html>

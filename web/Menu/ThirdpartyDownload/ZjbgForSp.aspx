<%@ Page Language="C#" AutoEventWireup="true" CodeFile="ZjbgForSp.aspx.cs" Inherits="Menu_ThirdpartyDownload_ZjbgForSp" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>质检报告</title>
</head>
<body>
    <div>
        <label>商品名称/编码 <input id="spmch" type="text" /></label>
        <label>批号 <input id="pihao" type="text" /></label>
        <label>生产厂家 <input id="shengccj" type="text" /></label>
        <button id="search" type="button" onclick="search(1)">查询</button>
    </div>
    <table border="1">
        <thead><tr><th>商品</th><th>规格</th><th>生产厂家</th><th>批号</th><th>图片数</th></tr></thead>
        <tbody id="rows"></tbody>
    </table>
    <div>
        <button type="button" onclick="search(page - 1)">上一页</button>
        <span id="pager"></span>
        <button type="button" onclick="search(page + 1)">下一页</button>
    </div>
    <script>
        var page = 1, pages = 1, pageSize = 20;
        function search(p) {
            if (p < 1 || p > pages) return;
            var body = {
                type: "3", pageIndex: p, pageSize: pageSize,
                spmch: document.getElementById("spmch").value,
                pihao: document.getElementById("pihao").value,
                shengccj: document.getElementById("shengccj").value
            };
            fetch("../../Handler/ThirdRequest.ashx", { method: "POST", headers: { "Content-Type": "application/json" }, body: JSON.stringify(body), credentials: "same-origin" })
                .then(function (res) { return res.json(); })
                .then(function (r) {
                    if (r.Code !== 0) { alert(r.Message); location.href = "../../Login.aspx"; return; }
                    page = p;
                    var tbody = document.getElementById("rows");
                    tbody.innerHTML = "";
                    r.Data.rows.forEach(function (d) {
                        var tr = document.createElement("tr");
                        [d.spmch, d.shpgg, d.shengccj, d.pihao2, d.imgnum].forEach(function (v, i) {
                            var td = document.createElement("td");
                            if (i === 0) {
                                var a = document.createElement("a");
                                a.href = "../../ShowImage.aspx?type=sp&bh=" + encodeURIComponent(d.spid);
                                a.target = "_blank";
                                a.textContent = v;
                                td.appendChild(a);
                            } else {
                                td.textContent = v;
                            }
                            tr.appendChild(td);
                        });
                        tbody.appendChild(tr);
                    });
                    pages = Math.max(1, Math.ceil(r.Data.total / pageSize));
                    document.getElementById("pager").textContent = page + " / " + pages + " (" + r.Data.total + ")";
                });
        }
    </script>
</body>
</html>

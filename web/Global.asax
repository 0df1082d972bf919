<%@ Application Language="C#" %>

<script runat="server">
    void Application_Start(object sender, EventArgs e)
    {
        // 每小时清理ZipFolder中超过一天的压缩包
        ZipDeletePer.Start();
    }
</script>

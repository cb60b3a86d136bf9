<%@ Application Language="C#" %>
<script runat="server">
    protected void Application_BeginRequest(object sender, EventArgs e)
    {
        Velveria.Framework.Manager.GlobalMgr.Start();
    }

    protected void Application_Error(object sender, EventArgs e)
    {
        Velveria.Framework.Manager.GlobalMgr.Error("example");
    }
</script>

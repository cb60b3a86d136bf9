<%@ Page Language="C#" ContentType="text/plain" %>
<%@ Import Namespace="System.Data" %>
<%@ Import Namespace="Velveria.Framework.DataValue.App" %>
<%@ Import Namespace="Velveria.Framework.DataValue.User" %>
<script runat="server">
    // ?os_type=ios: the app version of an os type; ?phone=010...: the user of a phone.
    protected void Page_Load(object sender, EventArgs e)
    {
        DataTable table = Request.QueryString["phone"] != null
            ? new UserDac().Usp_Web_Get_Userinfo_By_phone(Request.QueryString["phone"])
            : new AppDac().Usp_Web_Get_AppVersionCheck(Request.QueryString["os_type"] ?? "ios");
        DataRow row = table.Rows[0];
        foreach (DataColumn column in table.Columns)
        {
            Response.Write(column.ColumnName + ": " + row[column] + "\n");
        }
    }
</script>

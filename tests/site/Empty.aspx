<%@ Page Language="C#" %>
<%@ Register Assembly="OBDELIA.Web.UI.WebControls" Namespace="OBDELIA.Web.UI.WebControls" TagPrefix="ob" %>
<script runat="server">
    protected void Page_Load(object sender, EventArgs e)
    {
        GridTable1.EmptyDataTemplate = new ColumnTemplate("<b>nothing here</b>");
        GridTable1.DataBind();
    }

    protected object GridTable_ObjectDataSourceBind(int startCount, int endCount)
    {
        return new string[0];
    }
</script>
<html><body><form id="form1" runat="server">
    <ob:GridTable runat="server" ID="GridTable1" onobjectdatasourcebind="GridTable_ObjectDataSourceBind"
        BannerTextFormat="{1} rows" AllowPaging="true">
        <ItemTemplate><p><%# Container.DataItem %></p></ItemTemplate>
    </ob:GridTable>
</form></body></html>

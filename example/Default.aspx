<%@ Page Language="C#" %>
<%@ Register Assembly="OBDELIA.Web.UI.WebControls" Namespace="OBDELIA.Web.UI.WebControls" TagPrefix="ob" %>
<!DOCTYPE html>
<script runat="server">
    // 137 rows made in memory stand in for the page's own data.
    const int RowCount = 137;

    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            GridTable1.DataSourceCount = RowCount;
            GridTable1.DataBind();
        }
    }

    protected object GridTable_ObjectDataSourceBind(int startCount, int endCount)
    {
        var rows = new System.Collections.Generic.List<string>();
        for (int i = startCount; i < endCount && i < RowCount; i++)
        {
            rows.Add("Row " + (i + 1));
        }
        return rows;
    }
</script>
<html>
<head runat="server">
    <title>GridTable example</title>
    <style>
        .pager a { margin: 0 3px; }
        .pager .page-active { font-weight: bold; color: #c00; }
        .page-inputText { width: 3em; }
    </style>
</head>
<body>
    <form id="form1" runat="server">
        <ob:GridTable runat="server" ID="GridTable1" onobjectdatasourcebind="GridTable_ObjectDataSourceBind"
            BannerTextFormat="{0} per page, {1} rows, page {2} of {3}" BannerCls="banner"
            AllowPaging="true" PagerPosition="Both" PaginationCls="pager" PageImgBtUrl="go.gif">
            <ItemTemplate><div class="row"><%# Container.DataItem %></div></ItemTemplate>
        </ob:GridTable>
    </form>
</body>
</html>

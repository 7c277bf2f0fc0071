<%@ Page Language="C#" %>
<%@ Register Assembly="OBDELIA.Web.UI.WebControls" Namespace="OBDELIA.Web.UI.WebControls" TagPrefix="ob" %>
<script runat="server">
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            GridTable1.DataSourceCount = 95;
            GridTable1.DataBind();
        }
    }

    protected void Page_PreRender(object sender, EventArgs e)
    {
        ReadBack.Text = string.Join(",", (System.Collections.Generic.List<string>)GridTable1.DataSource);
    }
</script>
<html><body><form id="form1" runat="server">
    <asp:ObjectDataSource ID="ods" runat="server" TypeName="GridRows" SelectMethod="Select">
        <SelectParameters>
            <asp:SessionParameter Name="pageIndex" SessionField="GridTable1CurrentPageIndex" Type="Int32" DefaultValue="1" />
        </SelectParameters>
    </asp:ObjectDataSource>
    <ob:GridTable runat="server" ID="GridTable1" DataSourceID="ods" AllowPaging="true">
        <ItemTemplate><p><%# Container.DataItem %></p></ItemTemplate>
    </ob:GridTable>
    <span id="readBack">DataSource: <asp:Literal ID="ReadBack" runat="server" /></span>
</form></body></html>

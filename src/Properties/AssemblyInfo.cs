using System.Web.UI;

// GridTable 在 PreRender 中按这两个名称引用客户端脚本
[assembly: WebResource("OBDELIA.Web.UI.WebControls.Resources.ajax.js", "text/javascript; charset=utf-8")]
[assembly: WebResource("OBDELIA.Web.UI.WebControls.Resources.JScript.js", "text/javascript; charset=utf-8")]

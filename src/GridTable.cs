/*
 * Shows bound rows one page at a time, with a banner line and pager controls. On DataBind it
 * raises ObjectDataSourceBind with the current page's row offsets, binds what the handler returns,
 * then adds pager panels of link buttons, a page-number box and an image button. Page size, total
 * count, banner class and XML path are kept in view state keyed by the control ID, while the
 * current page index is kept in session. Each pager command stores the chosen page and calls
 * DataBind again, which fetches that page's rows. Render writes the banner div ahead of the items
 * and pager.
 */
using System;
using System.Text;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.ComponentModel;
using System.Web.UI.Design;
using System.IO;
using AjaxPro;

namespace OBDELIA.Web.UI.WebControls
{
    /// <summary>
    /// 处理控件前端HTML定制模板
    /// </summary>
    public class ColumnTemplate : ITemplate
    {
        /// <summary>
        /// Markup written as-is into every container this template is instantiated in.
        /// </summary>
        private string _html;
        public ColumnTemplate(string html)
        {
            this._html = html;
        }
        /// <summary>
        /// Each call adds a new LiteralControl carrying the same markup, so a template used for
        /// every item repeats it once per item.
        /// </summary>
        public void InstantiateIn(Control container)
        {
            LiteralControl l = new LiteralControl();
            l.Text = this._html;
            container.Controls.Add(l);
        }
    }


    /// <summary>
    /// 分页显示数据的列表控件
    /// </summary>
    [
    ToolboxData("<{0}:GridTable runat='server' ID='GridTable1' onobjectdatasourcebind='GridTable_ObjectDataSourceBind'></{0}:GridTable>")    
    ]
    public class GridTable : Repeater
    {

        

        /// <summary>
        /// Rows for the current page, set by GetDataSource or by the data source's Selected event;
        /// OnDataBinding passes them to the base Repeater.
        /// </summary>
        private object _dataSourceObject;
        /// <summary>
        /// 数据源
        /// </summary>
        [
        NotifyParentProperty(true),
        Description("获取数据源 readonly"),
        Category("扩展")
        ]
        public override object DataSource
        {
            // There is no setter, so rows come only through ObjectDataSourceBind or the data
            // source's Selected event, never by assigning DataSource.
            get
            {
                return _dataSourceObject;
            }
        }
        

        /// <summary>
        /// xml列头配置文件路径
        /// </summary>
        [
        Category("xml配置路径"),
        DefaultValue(""),
        Bindable(true)
        ]
        public string XMLPath
        {
            get
            {
                // An unset value reads as an empty string.
                return this.ViewState[this.ID + "xmlPath"] == null ? String.Empty : this.ViewState[this.ID + "xmlPath"].ToString();
            } 
            set 
            {
                this.ViewState[this.ID + "xmlPath"] = value;
            }
        }


        ITemplate emptyDataTemplate;
        /// <summary>
        /// 空内容模板
        /// </summary>
        [TemplateContainer(typeof(TemplateControl))]    
        [PersistenceMode(PersistenceMode.InnerProperty)] 
        public ITemplate EmptyDataTemplate
        {
            get
            {
                return emptyDataTemplate;
            }
            set
            {
                emptyDataTemplate = value;
            }
        }


        ITemplate _pageTemplate;
        /// <summary>
        /// 分页模板
        /// </summary>
        [TemplateContainer(typeof(TemplateControl))]
        [PersistenceMode(PersistenceMode.InnerProperty)] 
        public ITemplate PageTemplate
        {
            get
            {
                return _pageTemplate;
            }
            set
            {
                _pageTemplate = value;
            }
        }


        /// <summary>
        /// 数据源中的总项数
        /// </summary>
        [
        Category("数据源中的总项数"),
        DefaultValue("0"),
        Bindable(true)
        ]
        public int DataSourceCount
        {
            get
            {
                // Reads 0 until set, and the pager draws its page numbers from this count. The
                // stored value is parsed back from its string form.
                return this.ViewState[this.ID + "dataSourceCount"] == null ? 0 : int.Parse(this.ViewState[this.ID + "dataSourceCount"].ToString());
            }
            set
            {
                this.ViewState[this.ID + "dataSourceCount"] = value;
            }
        }


        /// <summary>
        /// 展示描述样式格式
        /// </summary>
        /// <remarks>0--pageSize;1--totalCount;2--currentPageCount;3--pageCount</remarks>
        [
        Category("扩展"),
        NotifyParentProperty(true),
        Description("顶部信息文本格式（{0}-每页显示记录数；{1}-总记录数；{2}-当前页数；{3}-总页数）")
        ]
        public string BannerTextFormat
        {
            get
            {
                return _bannerTextFormat;
            }
            set
            {
                _bannerTextFormat = value;
            }
        }

        /// <summary>
        /// 每页信息展示数
        /// </summary>
        [
        Description("每页展示信息数"),
        NotifyParentProperty(true),
        Category("扩展")
        ]
        public int PageSize
        {
            get
            {
                // Defaults to 10 rows per page when unset.
                return this.ViewState[this.ID + "PageSize"] == null ? 10 : int.Parse(this.ViewState[this.ID + "PageSize"].ToString());
            }
            set
            {
                this.ViewState[this.ID + "PageSize"] = value;
            }
        }


        /// <summary>
        /// 当前页码
        /// </summary>
        [
        Description("当前页码"),
        Category("扩展"),
        NotifyParentProperty(true)
        ]
        public virtual int CurrentPageIndex
        {
            get
            {
                // Kept in Session rather than ViewState, so the index outlives postbacks and is
                // shared by any control with the same ID in that session; reads 1 when unset.
                return this.Page.Session[this.ID + "CurrentPageIndex"] == null ? 1 : int.Parse(this.Page.Session[this.ID + "CurrentPageIndex"].ToString());
            }
            set
            {
                this.Page.Session[this.ID + "CurrentPageIndex"] = value;
            }
        }
        /// <summary>
        /// 总页码
        /// </summary>
        [
        Description("总页码"),
        Category("扩展"),
        NotifyParentProperty(true)
        ]
        public int PageCount
        {
            get
            {
                // Rounds up: 25 rows at 10 per page gives 2.5, so 3 pages; 0 rows gives 0 pages.
                return (int)Math.Ceiling((double)this.DataSourceCount / this.PageSize);
            }
        }


        


        /// <summary>
        /// 顶部显示信息样式
        /// </summary>
        /// 
        [
        Category("扩展"),
        Description("顶部信息样式"),
        NotifyParentProperty(true)
        ]
        public string BannerCls
        {
            get
            {
                return this.ViewState[this.ID + "BannerCLS"] == null ? String.Empty : this.ViewState[this.ID + "BannerCLS"].ToString();
            } 
            set
            {
                this.ViewState[this.ID + "BannerCLS"] = value;
            }
        }


        
        /// <summary>
        /// The pager sits below the items unless this is changed.
        /// </summary>
        Position _pagerPosition=Position.Bottom;

        /// <summary>
        /// 翻页控制条展开位置
        /// </summary>
        [
        Description("页码显示位置"),
        Category("扩展"),
        NotifyParentProperty(true)
        ]
        public Position PagerPosition
        {
            get { return _pagerPosition; }
            set { _pagerPosition = value; }
        }


        /// <summary>
        /// 翻页外部层class
        /// </summary>
        [
        Category("扩展"),
        Description("翻页标签样式"),
        NotifyParentProperty(true)
        ]
        public string PaginationCls
        {
            get { return _paginationCls; }
            set { _paginationCls = value; }
        }


        /// <summary>
        /// 翻页图片按钮的图片地址
        /// </summary>
        [
        Category("扩展"),
        Description("翻页按钮的图片地址"),
        NotifyParentProperty(true)
        ]
        public string PageImgBtUrl
        {
            get { return _pageImgBtUrl; }
            set { _pageImgBtUrl = value; }
        }

        /// <summary>
        /// 是否允许翻页
        /// </summary>
        [
        Description("是否允许翻页"),
        Category("扩展"),
        NotifyParentProperty(true)
        ]
        public bool AllowPaging
        {
            get { return _allowPaging; }
            set { _allowPaging = value; }
        }


        
        


        /// <summary>
        /// Plain fields, not view state, so these settings hold only when set again on each
        /// request, for example from markup.
        /// </summary>
        private string _bannerTextFormat, _paginationCls, _pageImgBtUrl;
        private bool _allowPaging;
        // 数据绑定控件
        private HyperLink hk;
        /// <summary>
        /// Reused for every pager button, so afterwards it points only at the last button created.
        /// </summary>
        private LinkButton lbt;
        private ImageButton imgbt;
        private TextBox tbox;

        /// <summary>
        /// Looks for the ObjectDataSource among the siblings by DataSourceID and subscribes to its
        /// Selected event. If none is found, binding relies only on ObjectDataSourceBind. The
        /// PreRender hook registers the client scripts.
        /// </summary>
        protected override void OnInit(System.EventArgs e)
        {
            //1、获取对应的数据源控件,20110411
            ObjectDataSource objDataSource = this.Parent.FindControl(this.DataSourceID) as ObjectDataSource;
            if (objDataSource != null)
            {
                objDataSource.Selected += new ObjectDataSourceStatusEventHandler(this.ods_Selected);
            }

            this.PreRender += new EventHandler(GridTable_PreRender);
            base.OnInit(e);
        }

        void GridTable_PreRender(object sender, EventArgs e)
        {
            // Only the first key is checked, which works because both scripts are always
            // registered together.
            if (!this.Page.ClientScript.IsClientScriptIncludeRegistered(this.GetType(), "g_tb_ajax"))
            {
                Page.ClientScript.RegisterClientScriptInclude(this.GetType(), "g_tb_ajax", this.Page.ClientScript.GetWebResourceUrl(this.GetType(), "OBDELIA.Web.UI.WebControls.Resources.ajax.js"));
                Page.ClientScript.RegisterClientScriptInclude(this.GetType(), "g_tb_JScript", this.Page.ClientScript.GetWebResourceUrl(this.GetType(), "OBDELIA.Web.UI.WebControls.Resources.JScript.js"));
            }
        }

        private void ods_Selected(object sender, ObjectDataSourceStatusEventArgs e)
        {
            // The first Selected result is kept and later ones are ignored.
            if (_dataSourceObject == null)
            {
                _dataSourceObject = e.ReturnValue;
            }
        }


        protected override void OnLoad(EventArgs e)
        {

            // Registers the type with AjaxPro so methods marked AjaxMethod can be called from
            // client script.
            Utility.RegisterTypeForAjax(typeof(GridTable));
            base.OnLoad(e);

        }

        
        
        /// <summary>
        /// The order matters: rows are fetched first, the base binding then builds the items from
        /// them, and the pager is added last.
        /// </summary>
        public override void DataBind()
        {
            //1、获取数据源
            GetDataSource();
            //2、数据绑定
             base.DataBind();
            //3、子控件初始化
             if (this.Visible)
             {
                 // The pager is built only when at least one item was bound, so an empty page
                 // shows no pager.
                 if (this.Items.Count > 0)
                 {
                     this.CreateChildControls();
                     // Marking children as created stops a later EnsureChildControls from calling
                     // CreateChildControls again and adding a second pager.
                     ChildControlsCreated = true;
                 }
             }

        }

        

        

        /// <summary>
        /// The banner is written before the items, so it always appears first, even above a top
        /// pager.
        /// </summary>
        protected override void Render(HtmlTextWriter writer)
        {
            RenderBanner(writer);

            base.Render(writer);
        }


        /// <summary>
        /// Children are rendered in collection order, so a pager panel inserted at index 0 comes
        /// before the items and an appended one comes after.
        /// </summary>
        protected override void RenderChildren(HtmlTextWriter writer)
        {
            foreach (Control item in this.Controls)
            {
                item.RenderControl(writer);
            }
        }


        protected override void CreateChildControls()
        {
            // On a postback that does not rebind, the items are recreated from view state; when
            // DataBind calls this the bound items already stand.
            if (!ChildControlsCreated)
            {
                base.CreateChildControls();
            }
            // On a postback the pager is rebuilt here with the same IDs, so the clicked button is
            // found and its Command event fires.
            if (_allowPaging)
            {
                CreatePagination();
            }
        }

        /// <summary>
        /// Runs init, load and binding by hand, then renders only the child controls into a string
        /// and returns that HTML without the banner.
        /// </summary>
        [AjaxPro.AjaxMethod]
        public string getAjax(EventArgs e)
        {
            this.OnInit(e);
            this.OnLoad(e);
            this.CurrentPageIndex = 10;
            this.DataBind();
            StringBuilder builder = new StringBuilder();
            StringWriter stringWriter = new StringWriter(builder);
            HtmlTextWriter writer = new HtmlTextWriter(stringWriter);
            foreach (Control item in this.Controls)
            {
                item.RenderControl(writer);
            }
            return builder.ToString();
        }

        #region 数据源绑定

        /// <summary>
        /// Receives a start offset and an end offset: page 3 at 10 per page gives 20 and 30. The
        /// handler returns the rows to bind.
        /// </summary>
        public delegate object ObjectDataSourceBindEventHandler(int startCount, int endCount);

        public event ObjectDataSourceBindEventHandler ObjectDataSourceBind;

        protected virtual object OnObjectDataSourceBind(int startCount, int endCount)
        {
            // With no subscriber the result is null, so nothing is bound.
            if (ObjectDataSourceBind != null)
                return ObjectDataSourceBind(startCount, endCount);
            return null;
        }

        private void GetDataSource()
        {
            int startCount = 0;
            // Page 1 starts at offset 0; page 2 at 10 per page starts at 10.
            if (CurrentPageIndex > 1)
            {
                startCount = (CurrentPageIndex - 1) * PageSize;
            }
            int endCount = CurrentPageIndex * PageSize;
            _dataSourceObject = OnObjectDataSourceBind(startCount, endCount);
        }

        /// <summary>
        /// The base DataSource is set here because the overridden property has no setter.
        /// </summary>
        protected override void OnDataBinding(EventArgs e)
        {
            base.DataSource = _dataSourceObject;
            base.OnDataBinding(e);
            if (emptyDataTemplate != null)
            {
                // The empty template is added only after base binding has produced no items, and
                // it is appended to this control's children.
                if (base.Items.Count == 0)
                {
                    this.EmptyDataTemplate.InstantiateIn(this);
                }
            }
        }

        #endregion

        

        

        protected virtual void RenderBanner(HtmlTextWriter writer)
        {
            writer.Write(ShowBannerInfo());
        }
        
        
        private string ShowBannerInfo()
        {
            // A null format gives an empty span.
            string info = _bannerTextFormat ?? String.Empty;

            // The values fill {0} page size, {1} total, {2} current page and {3} page count. For
            // 25 rows, page 2 and size 10, "{1} rows, page {2}/{3}" becomes "25 rows, page 2/3".
            // Any other brace index makes String.Format throw FormatException.
            info = String.Format(info, new object[] { this.PageSize, this.DataSourceCount, this.CurrentPageIndex, this.PageCount });
            string strInfo = "<div class='{0}'><span>{1}</span></div>";
            strInfo = String.Format(strInfo, this.BannerCls, info);
            return strInfo;
        }


        private void CreatePagination()
        {
            Panel p;
            // Top and bottom panels get different IDs, panelT and panelB, so the button IDs
            // derived from them stay unique when both are shown.
            switch (_pagerPosition)
            {
                case Position.Top:
                    p = new Panel();
                    p.ID = "panelT";
                    p.CssClass = this._paginationCls;
                    this.CreatePaginationControl(p);
                    // Inserting at index 0 places the pager before the bound items.
                    this.Controls.AddAt(0, p);
                    break;
                case Position.Bottom:
                    p = new Panel();
                    p.ID = "panelB";
                    p.CssClass = this._paginationCls;
                    this.CreatePaginationControl(p);
                    this.Controls.Add(p);
                    break;
                case Position.Both:
                    p = new Panel();
                    p.ID = "panelT";
                    p.CssClass = this._paginationCls;
                    this.CreatePaginationControl(p);

                    var p2 = new Panel();
                    p2.ID = "panelB";
                    p2.CssClass = this._paginationCls;
                    this.CreatePaginationControl(p2);

                    this.Controls.AddAt(0, p);
                    this.Controls.Add(p2);
                    break;
            }

        }

        /// <summary>
        /// Fills the panel in order with first, previous, a window of at most ten page numbers,
        /// next, last, a page-number box and a go button.
        /// </summary>
        private void CreatePaginationControl(Panel tp)
        {
            int crt  = this.CurrentPageIndex;
            int prev = this.CurrentPageIndex - 1;
            int next = this.CurrentPageIndex + 1;

            lbt = new LinkButton();
            lbt.Text = "|<";
            // Button IDs build on the panel ID, such as panelBF or panelBL3, and must match
            // between requests for postback events to be routed.
            lbt.ID = string.Format("{0}F", tp.ID);
            lbt.CommandArgument = "1";
            lbt.CommandName = "exact";
            lbt.Command += new CommandEventHandler(lbt_Command);
            tp.Controls.Add(lbt);

            // Page 1 gets no previous button.
            if (prev > 0)
            {
                lbt = new LinkButton();
                lbt.Text = "<";
                lbt.ID = string.Format("{0}P", tp.ID);
                lbt.CommandArgument = prev.ToString();
                lbt.CommandName = "exact";
                lbt.Command += new CommandEventHandler(lbt_Command);
                tp.Controls.Add(lbt);
            }

            int i_beg, i_end, i;
            // Beyond ten pages, a ten-number window is centred near the current page. With 20
            // pages: page 7 shows 3 to 12; page 2 starts at -2 and clamps to 1 to 10; page 18
            // would end at 23 and shifts to 11 to 20.
            if (this.PageCount <= 10)
            {
                i_beg = 1;
                i_end = this.PageCount;
            }
            else
            {
                i_beg = crt - 4;
                i_end = i_beg + 9;
                if (i_beg < 1)
                {
                    i_beg = 1;
                    i_end = i_beg + 9;
                }
                else if (i_end > this.PageCount)
                {
                    i_end = this.PageCount;
                    i_beg = i_end - 9;
                }
            }
            for (i = i_beg; i <= i_end; i++)
            {
                lbt = new LinkButton();
                lbt.Text = i.ToString();
                lbt.ID = string.Format("{0}L{1}", tp.ID, i.ToString());
                lbt.CommandArgument = i.ToString();
                lbt.CommandName = "exact";
                lbt.Command += new CommandEventHandler(lbt_Command);
                // The current page's number gets the page-active class.
                if (i == crt) lbt.CssClass = "page-active";
                tp.Controls.Add(lbt);
            }

            // The last page gets no next button.
            if (next <= this.PageCount)
            {
                lbt = new LinkButton();
                lbt.Text = ">";
                lbt.ID = string.Format("{0}N", tp.ID);
                lbt.CommandArgument = next.ToString();
                lbt.CommandName = "exact";
                lbt.Command += new CommandEventHandler(lbt_Command);
                tp.Controls.Add(lbt);
            }

            lbt = new LinkButton();
            lbt.Text = ">|";
            lbt.ID = string.Format("{0}B", tp.ID);
            // With zero pages this button points at page 0.
            lbt.CommandArgument = this.PageCount.ToString();
            lbt.CommandName = "exact";
            lbt.Command += new CommandEventHandler(lbt_Command);
            tp.Controls.Add(lbt);


            tbox = new TextBox();
            tbox.ID = string.Format("{0}_tbNum", tp.ID);
            tbox.CssClass = "page-inputText";
            tp.Controls.Add(tbox);

            imgbt = new ImageButton();
            imgbt.ID = string.Format("{0}_img", tp.ID);
            imgbt.ImageUrl = this._pageImgBtUrl;
            imgbt.CssClass = "page-imgbt";
            imgbt.EnableViewState = false;
            // Passes the page count to the client function CheckPageNum. When the function returns
            // false, the postback is cancelled.
            imgbt.OnClientClick = string.Format("return CheckPageNum(this,'{0}');", this.PageCount);
            imgbt.Command += new CommandEventHandler(imgbt_Command);
            tp.Controls.Add(imgbt);
        }

        /// <summary>
        /// Reads the text box in the same panel as the clicked button, so the top and bottom pagers
        /// each use their own box. Text that is not a number makes int.Parse throw.
        /// </summary>
        void imgbt_Command(object sender, CommandEventArgs e)
        {
            var imgbt = sender as ImageButton;
            Panel tp = imgbt.Parent as Panel;
            TextBox tb = tp.FindControl(tp.ID + "_tbNum") as TextBox;
            this.CurrentPageIndex = int.Parse(tb.Text.Trim());
            this.DataBind();
        }

        void lbt_Command(object sender, CommandEventArgs e)
        {
            // CommandArgument carries the target page number as text.
            int currentPageIndex = Convert.ToInt32(e.CommandArgument);
            CurrentPageIndex = currentPageIndex;
            // Rebinding fetches the new page's rows through ObjectDataSourceBind.
            this.DataBind();
        }
    }
}

/*
 * Drives the example site end to end over HTTP. Each test makes its own Browser, whose cookie
 * container keeps one session, loads a page and then posts back with the view state and event
 * validation taken from the last response. Assertions read the served HTML directly, checking the
 * banner text, which rows are shown, and which pager links exist or are marked page-active. The
 * class fixture starts the site once for all tests in the class, so tests share the server but
 * never a session.
 */
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

namespace OBDELIA.Web.UI.WebControls.Tests
{
    /// <summary>
    /// A user of one page: keeps its cookies (the page index lives in session) and posts the
    /// last page's view state back, as the browser does.
    /// </summary>
    internal sealed class Browser
    {
        /// <summary>
        /// One client per Browser, so each keeps its own cookie container and hence its own
        /// session; BaseAddress lets paths like "/" resolve against the fixture's site.
        /// </summary>
        private readonly HttpClient _http;
        /// <summary>
        /// Path of the last Get, which Post posts back to, so Get must come before any Post.
        /// </summary>
        private string _path;
        public string Html { get; private set; }

        public Browser(SiteFixture site)
        {
            _http = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() }) { BaseAddress = new Uri(site.BaseUrl) };
        }

        public async Task<string> Get(string path)
        {
            _path = path;
            return Html = await _http.GetStringAsync(path);
        }

        public async Task<string> Post(params string[] fields)
        {
            // Copies the hidden __VIEWSTATE and __EVENTVALIDATION inputs out of the last response,
            // then appends the caller's fields, each given as "name=value", so the server sees a
            // postback of the form it last sent.
            var form = Regex.Matches(Html, "name=\"(__VIEWSTATE|__EVENTVALIDATION)\" id=\"\\w+\" value=\"([^\"]*)\"")
                .Select(m => KeyValuePair.Create(m.Groups[1].Value, m.Groups[2].Value))
                .Concat(fields.Select(f => KeyValuePair.Create(f.Split('=')[0], f.Split('=')[1])));
            var response = await _http.PostAsync(_path, new FormUrlEncodedContent(form));
            // Throws on a non-success status, so a server error fails the test here rather than in
            // a later assertion on its error page.
            response.EnsureSuccessStatusCode();
            return Html = await response.Content.ReadAsStringAsync();
        }

        /// <summary>
        /// Puts the link's unique name under GridTable1 into __EVENTTARGET, as the link's client
        /// postback would; "panelBL2" is the bottom pager's link to page 2.
        /// </summary>
        public Task<string> Click(string link) => Post("__EVENTTARGET=GridTable1$" + link);

        /// <summary>
        /// Parses the first capture group of every match as a number, in the order the matches
        /// appear in the page.
        /// </summary>
        public int[] Numbers(string pattern) =>
            Regex.Matches(Html, pattern).Select(m => int.Parse(m.Groups[1].Value)).ToArray();

        /// <summary>
        /// Matches row text such as "&gt;Row 12&lt;" or "&gt;Item 12&lt;"; the Item form is what
        /// GridRows produces for Ods.aspx.
        /// </summary>
        public int[] Rows() => Numbers(@">(?:Row|Item) (\d+)<");

        /// <summary>The numbered links of the bottom pager.</summary>
        public int[] PageLinks() => Numbers("id=\"GridTable1_panelBL(\\d+)\"");
    }

    public class GridTableTests : IClassFixture<SiteFixture>
    {
        private readonly SiteFixture _site;

        public GridTableTests(SiteFixture site)
        {
            _site = site;
        }

        /// <summary>
        /// Inclusive at both ends: Range(11, 20) gives the ten numbers 11 through 20.
        /// </summary>
        private static int[] Range(int from, int to) => Enumerable.Range(from, to - from + 1).ToArray();

        [Fact]
        public async Task FirstLoadBindsPageOneWithBannerAndBothPagers()
        {
            var b = new Browser(_site);
            string html = await b.Get("/");

            // 137 rows at 10 per page give 14 pages, the last holding 7 rows.
            Assert.Contains("<div class='banner'><span>10 per page, 137 rows, page 1 of 14</span></div>", html);
            Assert.Equal(Range(1, 10), b.Rows());
            Assert.Contains("id=\"GridTable1_panelT\" class=\"pager\"", html);
            Assert.Contains("id=\"GridTable1_panelB\" class=\"pager\"", html);
            Assert.Contains("id=\"GridTable1_panelBL1\" class=\"page-active\"", html);
            // Page one has a next link but no previous link.
            Assert.DoesNotContain("GridTable1_panelBP\"", html);
            Assert.Contains("GridTable1_panelBN\"", html);
            Assert.Equal(Range(1, 10), b.PageLinks());
        }

        [Fact]
        public async Task NumberedLinkShowsThatPageAndSessionKeepsIt()
        {
            var b = new Browser(_site);
            await b.Get("/");
            string html = await b.Click("panelBL2");

            Assert.Equal(Range(11, 20), b.Rows());
            Assert.Contains("id=\"GridTable1_panelBL2\" class=\"page-active\"", html);
            Assert.Contains("GridTable1_panelBP\"", html);

            // A postback that the page does not rebind keeps the rows and the pager.
            html = await b.Post();
            Assert.Equal(Range(11, 20), b.Rows());
            Assert.Contains("id=\"GridTable1_panelBL2\" class=\"page-active\"", html);

            // A fresh GET still shows page 2 because the page index lives in session, which this
            // Browser's cookies carry.
            await b.Get("/");
            Assert.Equal(Range(11, 20), b.Rows());
        }

        [Fact]
        public async Task LastLinkShowsLastRowsWithNumbersPinnedToTheLastTen()
        {
            var b = new Browser(_site);
            await b.Get("/");
            string html = await b.Click("panelTB");

            // The last link (panelTB) lands on page 14, which holds rows 131 to 137.
            Assert.Equal(Range(131, 137), b.Rows());
            Assert.DoesNotContain("GridTable1_panelBN\"", html);
            // The ten numbered links cannot centre on page 14, so they stop at the end: 5 through
            // 14.
            Assert.Equal(Range(5, 14), b.PageLinks());
        }

        [Fact]
        public async Task TypedPageNumberShowsThatPageWithTheNumbersCentred()
        {
            var b = new Browser(_site);
            await b.Get("/");
            // Types 7 into the bottom pager's page box and sends the .x and .y click coordinates
            // by which ASP.NET detects an image button click.
            string html = await b.Post("GridTable1$panelB_tbNum=7", "GridTable1$panelB_img.x=5", "GridTable1$panelB_img.y=5");

            Assert.Equal(Range(61, 70), b.Rows());
            Assert.Contains("id=\"GridTable1_panelBL7\" class=\"page-active\"", html);
            // Page 7 sits near the middle of its ten links: 3 through 12.
            Assert.Equal(Range(3, 12), b.PageLinks());
            // The go button checks the typed number on the client against the page count, 14,
            // which is HTML encoded in the attribute.
            Assert.Contains("onclick=\"return CheckPageNum(this,&#39;14&#39;);\"", html);
        }

        [Fact]
        public async Task BothScriptsAreIncludedOnceAndServed()
        {
            var b = new Browser(_site);
            // The src attributes are HTML encoded, so entities such as &amp; must be decoded
            // before the URLs can be requested.
            var sources = Regex.Matches(await b.Get("/"), "<script src=\"(/WebResource.axd[^\"]*)\"")
                .Select(m => WebUtility.HtmlDecode(m.Groups[1].Value)).ToArray();

            // Exactly two tags shows that each resource is registered once and not once per pager.
            Assert.Equal(2, sources.Length);
            string[] scripts = await Task.WhenAll(sources.Select(b.Get));
            Assert.Contains(scripts, s => s.Contains("AjaxPro"));
            Assert.Contains(scripts, s => s.Contains("function CheckPageNum(button, pageCount)"));
        }

        [Fact]
        public async Task EmptyResultShowsTheColumnTemplateAndNoPager()
        {
            string html = await new Browser(_site).Get("/Empty.aspx");

            // With no rows, the banner has an empty class, the column template's text follows it,
            // and no pager renders.
            Assert.Contains("<div class=''><span>0 rows</span></div><b>nothing here</b>", html);
            Assert.DoesNotContain("GridTable1_panelB", html);
        }

        [Fact]
        public async Task ObjectDataSourceRowsArePagedThroughItsSessionParameter()
        {
            var b = new Browser(_site);
            string html = await b.Get("/Ods.aspx");

            Assert.Equal(Range(1, 10), b.Rows());
            // Matches what GridRows.Select(1) returns: i from 0 to 9 gives Item 1 to Item 10.
            Assert.Contains("DataSource: Item 1,Item 2,Item 3,Item 4,Item 5,Item 6,Item 7,Item 8,Item 9,Item 10<", html);

            await b.Click("panelBL3");
            // GridRows.Select(3) yields i from 20 to 29, that is, Item 21 to Item 30, which this
            // page now shows.
            Assert.Equal(Range(21, 30), b.Rows());
            Assert.Contains("id=\"GridTable1_panelBL3\" class=\"page-active\"", b.Html);
        }
    }
}

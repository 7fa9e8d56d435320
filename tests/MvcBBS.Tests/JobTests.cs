/*
 * Drives the running site over HTTP to check registration, login, posting, replying, counters,
 * deletion, logoff and the compose form. Every test posts to one random board and uses fresh
 * GUID-based names, so repeated runs against the same database do not collide. A form makes a
 * request a POST, and the ajax flag adds the X-Requested-With header. Member returns a client
 * whose cookies hold a logged-in session. AddPost and PostDelete scrape the board page for a
 * post's ID and for the anti-forgery token.
 */
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

namespace MvcBBS.Tests;

public class JobTests : IClassFixture<Site>
{
    /// <summary>
    /// A random board number keeps each run's posts apart from earlier runs, so title lookups on
    /// the board page find one match.
    /// </summary>
    static readonly int Board = Random.Shared.Next(100, 1000000);
    static readonly string Draft = $"Title=a&ArticleContent=x&SortID={Board}";

    static string Fresh() => "x" + Guid.NewGuid().ToString("N");

    static async Task<HttpResponseMessage> Send(HttpClient client, string url, string? form = null, bool ajax = false)
    {
        var request = new HttpRequestMessage(form == null ? HttpMethod.Get : HttpMethod.Post, url);
        if (form != null)
            request.Content = new StringContent(form, null, "application/x-www-form-urlencoded");
        if (ajax)
            request.Headers.Add("X-Requested-With", "XMLHttpRequest");
        return await client.SendAsync(request);
    }

    static async Task<string> Text(HttpClient client, string url, string? form = null, bool ajax = false) =>
        await (await Send(client, url, form, ajax)).Content.ReadAsStringAsync();

    static async Task<HttpClient> Member(string name)
    {
        var client = Site.Client();
        Assert.Contains("注册成功", await Text(client, "/Account/Register", $"username={name}&password=pw&confirmPassword=pw"));
        Assert.Contains("登录成功", await Text(client, "/Account/Login", $"username={name}&password=pw"));
        return client;
    }

    /// <summary>Adds a post to the test board and returns its ID, read from the board's list.</summary>
    static async Task<string> AddPost(HttpClient client, string title)
    {
        Assert.Equal("1", await Text(client, "/Article/Add", $"Title={title}&ArticleContent=body&SortID={Board}", true));
        // The ID is taken from the board list's link whose text is the title, so titles must be
        // unique.
        return Regex.Match(await client.GetStringAsync($"/Article/Sort/{Board}"), $@"Read/(\d+)"">{title}<").Groups[1].Value;
    }

    /// <summary>Posts the delete of a post as the board's list offers it, with its anti-forgery token.</summary>
    static async Task<HttpResponseMessage> PostDelete(HttpClient client, string id)
    {
        // The token comes from a hidden field on a page fetched with the same client, so the
        // client's cookie and the posted value belong together.
        var token = Regex.Match(await client.GetStringAsync($"/Article/Sort/{Board}"), @"Token"" type=""hidden"" value=""([^""]+)").Groups[1].Value;
        return await Send(client, $"/Article/Delete/{id}?SortID={Board}", "__RequestVerificationToken=" + token, true);
    }

    [Fact]
    public async Task HomeLinksTheBoards() =>
        Assert.Contains("/Article/Sort/1", await Site.Client().GetStringAsync("/"));

    [Fact]
    public async Task Register()
    {
        var client = Site.Client();
        Assert.Contains("location.href='/Account/Login'", await Text(client, "/Account/Register", $"username={Fresh()}&password=p&confirmPassword=p"));
        Assert.Contains("用户名不能为空!", await Text(client, "/Account/Register", "username=&password=p&confirmPassword=p"));
        Assert.Contains("确认密码不能为空!", await Text(client, "/Account/Register", "username=x&password=p&confirmPassword=q"));
    }

    [Fact]
    public async Task LogIn()
    {
        var name = Fresh();
        var client = await Member(name);
        Assert.Contains("用户或密码错误！拒绝登录。", await Text(client, "/Account/Login", $"username={name}&password=wrong"));
        var login = await Send(client, "/Account/Login?ReturnUrl=%2fArticle%2fSort%2f2", $"username={name}&password=pw");
        Assert.Contains("location.href='/Article/Sort/2'", await login.Content.ReadAsStringAsync());
        // An absolute ReturnUrl pointing at another host is expected to fall back to the site
        // root.
        Assert.Contains("location.href='/'", await Text(client, "/Account/Login?ReturnUrl=http%3a%2f%2fexample.com%2f", $"username={name}&password=pw"));
        // The successful login above must have set the forms-authentication cookie.
        Assert.Contains(login.Headers.GetValues("Set-Cookie"), cookie => cookie.StartsWith(".ASPXAUTH="));
        Assert.Contains(name, await client.GetStringAsync("/Account"));
    }

    [Fact]
    public async Task AdminLogIn()
    {
        var client = Site.Client();
        Assert.Contains("用户或密码错误！拒绝登录。", await Text(client, "/Account/AdminLogin", "username=admin&password=wrong"));
        // A protocol-relative ReturnUrl counts as external too.
        Assert.Contains("location.href='/'", await Text(client, "/Account/AdminLogin?ReturnUrl=%2f%2fexample.com", "username=admin&password=admin"));
    }

    [Fact]
    public async Task Post()
    {
        var client = await Member(Fresh());
        Assert.NotEmpty(await AddPost(client, Fresh()));
        Assert.Equal("标题不能为空!", await Text(client, "/Article/Add", Draft.Replace("Title=a", "Title="), true));
        // Without the ajax header the same form is refused.
        Assert.Equal("请不要非法访问，这是不道德的行为！", await Text(client, "/Article/Add", Draft));
        var visitor = await Send(Site.Client(), "/Article/Add", Draft, true);
        // Since the client does not follow redirects, an anonymous post shows the login redirect
        // in its Location header.
        Assert.StartsWith("/Account/Login?ReturnUrl=", visitor.Headers.Location!.OriginalString);
    }

    [Fact]
    public async Task ReadAndReply()
    {
        var client = await Member(Fresh());
        var title = Fresh();
        var id = await AddPost(client, title);
        Assert.Equal("内容不能为空!", await Text(client, $"/Article/Reply/{id}", "ArticleContent=", true));
        Assert.Equal("1", await Text(client, $"/Article/Reply/{id}", "ArticleContent=first-reply", true));
        Assert.Contains("first-reply", await client.GetStringAsync($"/Article/Read/{id}"));
        var replies = await Text(client, $"/Article/Read/{id}", ajax: true);
        Assert.Contains("first-reply", replies);
        Assert.DoesNotContain("<html", replies);
        var row = title + @"</a></td>(\s*<td>[^<]*</td>){2}\s*<td>";
        // The pattern skips two cells after the title and then reads ReadNum and ReplyNum; after
        // one full-page read and one ajax read, ReadNum is 1, so only the full page counts a read.
        Assert.Matches(row + @"1</td>\s*<td>1<", await client.GetStringAsync($"/Article/Sort/{Board}"));
        await client.GetStringAsync($"/Article/Read/{id}");
        // A second full-page read raises ReadNum to 2.
        Assert.Matches(row + @"2</td>\s*<td>1<", await client.GetStringAsync($"/Article/Sort/{Board}"));
    }

    [Fact]
    public async Task Delete()
    {
        var member = await Member(Fresh());
        var title = Fresh();
        var id = await AddPost(member, title);
        await Text(member, $"/Article/Reply/{id}", "ArticleContent=doomed-reply", true);
        var refused = await PostDelete(member, id);
        // A refused member still gets status 200, with the refusal in the body.
        Assert.Equal(HttpStatusCode.OK, refused.StatusCode);
        Assert.Contains("没有权限", await refused.Content.ReadAsStringAsync());

        var admin = Site.Client();
        await Text(admin, "/Account/AdminLogin", "username=admin&password=admin");
        // Neither a GET carrying X-Requested-With in the query string nor a POST without a token
        // deletes the post, as the next assertion confirms.
        await Send(admin, $"/Article/Delete/{id}?SortID={Board}&X-Requested-With=XMLHttpRequest");
        await Send(admin, $"/Article/Delete/{id}?SortID={Board}", "", true);
        Assert.Contains(title, await admin.GetStringAsync($"/Article/Sort/{Board}"));
        // With the token, the response is the board's table without the post, and its reply is
        // gone too.
        var list = await (await PostDelete(admin, id)).Content.ReadAsStringAsync();
        Assert.Contains("<table>", list);
        Assert.DoesNotContain(title, list);
        Assert.DoesNotContain("doomed-reply", await Text(admin, $"/Article/Read/{id}", ajax: true));
    }

    [Fact]
    public async Task LogOff()
    {
        var client = await Member(Fresh());
        await Send(client, "/Account/LogOff");
        // After logoff the cookie no longer authenticates, so posting redirects to login.
        var post = await Send(client, "/Article/Add", Draft, true);
        Assert.StartsWith("/Account/Login?ReturnUrl=", post.Headers.Location!.OriginalString);
    }

    [Fact]
    public async Task ComposeForm()
    {
        var client = Site.Client();
        Assert.Contains("name=\"SortID\" value=\"7\"", await client.GetStringAsync("/Account/GetText/7"));
        // A pid switches the form's target from adding a topic to replying to that ID.
        Assert.Contains("action=\"/Article/Reply/9\"", await client.GetStringAsync("/Account/GetText/7?pid=9"));
    }

    /// <summary>
    /// GetText without an ID is expected to render the shared error page.
    /// </summary>
    [Fact]
    public async Task ErrorPage() =>
        Assert.Contains("出错了", await Text(Site.Client(), "/Account/GetText"));
}

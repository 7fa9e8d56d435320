/*
 * Starts the site via start.sh for the test class, waits until it answers, and kills its whole
 * process tree on disposal.
 */
using System.Diagnostics;
using System.Net;

namespace MvcBBS.Tests;

/// <summary>Runs ./start.sh from the repository root for the tests, and ends it afterwards.</summary>
public sealed class Site : IDisposable
{
    readonly Process server;

    public Site()
    {
        var root = new DirectoryInfo(AppContext.BaseDirectory);
        while (!File.Exists(Path.Combine(root.FullName, "start.sh")))
            root = root.Parent!;
        server = Process.Start(new ProcessStartInfo(Path.Combine(root.FullName, "start.sh")) { WorkingDirectory = root.FullName })!;
        // Up to 240 tries 500 ms apart give the server about two minutes; connection failures and
        // error statuses arrive as AggregateException from Wait.
        for (var i = 0; i < 240; i++, Thread.Sleep(500))
        {
            try
            {
                Client().GetStringAsync("/").Wait();
                return;
            }
            catch (AggregateException) { }
        }
        throw new TimeoutException("the site did not answer on 127.0.0.1:8080");
    }

    /// <summary>
    /// Each call gets its own cookie jar, and redirects are not followed, so tests can read
    /// Location headers.
    /// </summary>
    public static HttpClient Client() =>
        new(new HttpClientHandler { CookieContainer = new CookieContainer(), AllowAutoRedirect = false }) { BaseAddress = new Uri("http://127.0.0.1:8080/") };

    public void Dispose() => server.Kill(true);
}

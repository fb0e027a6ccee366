/*
 * Tests DownloadCache against a small HTTP server on loopback that runs inside the test. Route
 * stores a ready response for a path, and Serve answers each connection on a background task,
 * counting hits under a lock. Pump steps frames until a callback has fired, because answers arrive
 * on the main thread. The tests cover max-age caching, calls that join a download already running,
 * failed downloads, a capacity kept by most recent use and disk access time, and res: URLs read
 * from Resources.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

public class DownloadCacheTests : TestHost, IDisposable
{
    // An HTTP server on 127.0.0.1 that counts requests per path (404 when it has no route); it stops itself after 30 s.
    readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
    /// <summary>
    /// Full response bytes for each path, headers included; the dictionary also serves as the lock
    /// for hits, which the server thread and the tests both use.
    /// </summary>
    readonly Dictionary<string, byte[]> answers = new Dictionary<string, byte[]>();
    /// <summary>
    /// Request count for each path, 404s included.
    /// </summary>
    readonly Dictionary<string, int> hits = new Dictionary<string, int>();

    public DownloadCacheTests()
    {
        // The listener was made with port 0, so the OS picks a free port, which Url reads back.
        listener.Start();
        Task.Run(Serve);
        Task.Delay(30000).ContinueWith(_ => listener.Stop());
    }

    public void Dispose() { listener.Stop(); }

    string Url(string path) { return "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + path; }

    void Route(string path, object body, string header = "")
    {
        // The body can be a byte array or a string encoded as UTF-8; any extra header must end in
        // "\r\n" itself, because the "\r\n" added after it ends the headers. For "hello" the
        // Content-Length is 5.
        byte[] bytes = body as byte[] ?? Encoding.UTF8.GetBytes((string)body);
        string head = "HTTP/1.1 200 OK\r\nConnection: close\r\nContent-Length: " + bytes.Length + "\r\n" + header + "\r\n";
        lock (answers) answers[path] = Encoding.ASCII.GetBytes(head).Concat(bytes).ToArray();
    }

    /// <summary>
    /// This takes the same lock again when Serve calls it inside its lock, which C# locks allow
    /// from the same thread.
    /// </summary>
    int Hits(string path) { lock (answers) return hits.TryGetValue(path, out int n) ? n : 0; }

    void Serve()
    {
        try
        {
            while (true)
                using (TcpClient client = listener.AcceptTcpClient())
                {
                    var reader = new StreamReader(client.GetStream(), Encoding.ASCII);
                    // The request line "GET /news HTTP/1.1" gives "/news"; a query string would
                    // stay part of the path.
                    string path = reader.ReadLine().Split(' ')[1];
                    // Header lines are read until the blank line; request bodies are never read.
                    while (reader.ReadLine().Length > 0) { }
                    byte[] answer;
                    lock (answers)
                    {
                        // Unrouted paths are counted too, so failed fetches show up in Hits.
                        hits[path] = Hits(path) + 1;
                        if (!answers.TryGetValue(path, out answer))
                            answer = Encoding.ASCII.GetBytes("HTTP/1.1 404 Not Found\r\nConnection: close\r\nContent-Length: 0\r\n\r\n");
                    }
                    // Disposing the client after the write closes the connection, which ends the
                    // response, as the header says.
                    client.GetStream().Write(answer);
                }
        }
        catch (Exception)
        {
            // stopped
        }
    }

    // Frames until done, as the game's loop runs them: answers come on the main thread.
    static void Pump(Func<bool> done)
    {
        // Ten-second deadline; each pass steps one frame and sleeps 2 ms so the server thread can
        // run.
        DateTime end = DateTime.UtcNow.AddSeconds(10);
        while (!done())
        {
            Assert.True(DateTime.UtcNow < end, "no answer within 10 s");
            Host.Step();
            Thread.Sleep(2);
        }
    }

    // FetchText, by URL or under a file name, with frames pumped until it answers.
    static string Fetch(DownloadCache cache, string url, string filename = null)
    {
        string got = null;
        bool answered = false;
        // answered tells a null answer apart from no answer yet.
        Action<string> onCompletion = s => { got = s; answered = true; };
        if (filename == null)
            cache.FetchText(url, onCompletion);
        else
            cache.FetchText(filename, url, onCompletion);
        Pump(() => answered);
        return got;
    }

    [Fact]
    public void FetchText_DownloadsOnce_AndServesFromCache_UntilMaxAgeRunsOut()
    {
        Route("/news", "hello", "Cache-Control: public, max-age=3600\r\n");
        Route("/e", "v1", "Cache-Control: max-age=0\r\n");
        var cache = new DownloadCache("dl", true);

        Assert.Equal("hello", Fetch(cache, Url("/news")));
        Assert.Equal("hello", Fetch(cache, Url("/news")));
        Assert.Equal("hello", Fetch(new DownloadCache("dl", true), Url("/news")));
        // The second fetch and a new cache on the same folder are both served without a request,
        // so the server sees one hit.
        Assert.Equal(1, Hits("/news"));

        // An expired file is fetched again, also by a second cache that reads the expiry from the .meta file.
        Fetch(cache, Url("/e"));
        Route("/e", "v2", "Cache-Control: max-age=0\r\n");
        Assert.Equal("v2", Fetch(cache, Url("/e")));
        Fetch(new DownloadCache("dl", true), Url("/e"));
        // Three hits: the first fetch, the refetch by this cache, and the refetch by the new
        // cache.
        Assert.Equal(3, Hits("/e"));

        // A file on disk that this cache has not indexed is served as it is.
        File.WriteAllText(cache.GetPath("late"), "on disk");
        Assert.Equal("on disk", Fetch(cache, Url("/late"), "late"));
        Assert.Equal(0, Hits("/late"));
    }

    [Fact]
    public void CallsMadeDuringADownload_JoinIt()
    {
        Route("/bytes", "data");
        // A PNG's signature and IHDR chunk up to the size: 64 x 32.
        Route("/logo.png", new byte[] { 0x89, 80, 78, 71, 13, 10, 26, 10, 0, 0, 0, 13, 73, 72, 68, 82, 0, 0, 0, 64, 0, 0, 0, 32 });
        var cache = new DownloadCache("dl", true);
        var got = new List<object>();

        // All four calls are made before any frame is pumped, so the second call for each URL
        // joins the first one's download; Pump waits for all four answers.
        cache.FetchBytes(Url("/bytes"), got.Add);
        cache.FetchBytes(Url("/bytes"), got.Add);
        cache.FetchSprite(Url("/logo.png"), got.Add);
        cache.FetchSprite(Url("/logo.png"), got.Add);
        Pump(() => got.Count == 4);
        // A fifth call after the download is served from the cache during the call itself, since
        // the asserts below count three sprites with no further pumping.
        cache.FetchSprite(Url("/logo.png"), got.Add);

        Assert.Equal(new[] { "data", "data" }, got.OfType<byte[]>().Select(Encoding.UTF8.GetString));
        Assert.Equal(3, got.OfType<Sprite>().Count(s => s.rect == new Rect(0, 0, 64, 32)));
        // One request per path, in spite of two or three calls.
        Assert.Equal(new[] { 1, 1 }, new[] { Hits("/bytes"), Hits("/logo.png") });
    }

    [Fact]
    public void FailedDownloads_AnswerNull_StoreNothing_AndAreTriedAgain()
    {
        var cache = new DownloadCache("dl", true);
        var got = new List<object>();

        // No routes are set, so every request gets a 404.
        cache.FetchBytes(Url("/b"), got.Add);
        cache.FetchSprite(Url("/s"), got.Add);
        Assert.Null(Fetch(cache, Url("/t")));
        Pump(() => got.Count == 2);
        Assert.Equal(new object[] { null, null }, got);
        Assert.Empty(Directory.GetFiles(cache.cachePath));
        // A second try goes to the server again, so failures are not cached: 2 hits.
        Assert.Null(Fetch(cache, Url("/t")));
        Assert.Equal(2, Hits("/t"));
    }

    [Fact]
    public void WithACapacity_OnlyTheMostRecentlyUsedFilesStay()
    {
        foreach (string name in new[] { "a", "b", "c" })
            Route("/" + name, name);
        var cache = new DownloadCache("dl", true, 2);

        // With a, b, a, c and room for 2, b is the least recently used when c arrives, so b is
        // dropped and a and c remain; fetching b again costs a second hit.
        foreach (string name in new[] { "a", "b", "a", "c" })
            Fetch(cache, Url("/" + name), name);
        Assert.Equal(new[] { "a", "c" }, Directory.GetFiles(cache.cachePath).Select(Path.GetFileName).OrderBy(n => n));
        Fetch(cache, Url("/b"), "b");
        Assert.Equal(new[] { 1, 2, 1 }, new[] { Hits("/a"), Hits("/b"), Hits("/c") });

        // A new cache lets the file last accessed longest ago go first, and keeps those accessed most recently.
        File.SetLastAccessTimeUtc(cache.GetPath("c"), DateTime.UtcNow.AddHours(-2));
        File.SetLastAccessTimeUtc(cache.GetPath("b"), DateTime.UtcNow.AddHours(-1));
        Fetch(new DownloadCache("dl", true, 2), Url("/a"), "a");
        Assert.Equal(new[] { "a", "b" }, Directory.GetFiles(cache.cachePath).Select(Path.GetFileName).OrderBy(n => n));
        // Opening with capacity 1 trims the folder at once, keeping a, the file accessed most
        // recently.
        new DownloadCache("dl", true, 1);
        Assert.Equal(new[] { "a" }, Directory.GetFiles(cache.cachePath).Select(Path.GetFileName));
    }

    [Fact]
    public void AReopenedCache_KeepsTheFileUsedLast()
    {
        var cache = new DownloadCache("dl", true, 2);
        foreach (string name in new[] { "a", "b" })
        {
            File.WriteAllText(cache.GetPath(name), name);
            // UseFile marks a file as just used; a is marked again after b, so a is the most
            // recent.
            cache.UseFile(name);
        }
        cache.UseFile("a");

        new DownloadCache("dl", true, 1);
        Assert.Equal(new[] { "a" }, Directory.GetFiles(cache.cachePath).Select(Path.GetFileName));

        // Files with the same access time are all counted against the capacity.
        File.WriteAllText(cache.GetPath("b"), "b");
        foreach (string name in new[] { "a", "b" })
            File.SetLastAccessTimeUtc(cache.GetPath(name), new DateTime(2026, 1, 1, 0, 0, 0, DateTimeKind.Utc));
        new DownloadCache("dl", true, 1);
        Assert.Single(Directory.GetFiles(cache.cachePath));
    }

    [Fact]
    public void ResUrls_LoadFromResources_WithoutARequest()
    {
        var cache = new DownloadCache("dl", true);
        // The expected content is read from the Resources folder next to the test binaries.
        string path = Path.Combine(AppContext.BaseDirectory, "Resources", "VehicleSet.json");
        var got = new List<object>();

        cache.FetchBytes("res:VehicleSet", got.Add);
        cache.FetchSprite("res:VehicleSet", got.Add);

        Assert.Equal(File.ReadAllText(path), Fetch(cache, "res:VehicleSet"));
        Assert.Null(Fetch(cache, "res:NoSuchFile"));
        Assert.Equal(File.ReadAllBytes(path), (byte[])got[0]);
        Assert.IsType<Sprite>(got[1]);
        // res: URLs send no request and write nothing into cachePath.
        Assert.Empty(Directory.GetFiles(cache.cachePath));
    }
}

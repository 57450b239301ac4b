// Stand-in for the code host's web API and raw file server (not reachable here): a small
// HttpListener server on 127.0.0.1 that computes the latest release and directory listings from
// its data folder and serves the files.
//   data/<owner>/<repo>/releases/<tag>/<asset>  releases; a folder asset is served as <asset>.zip
//   data/<owner>/<repo>/main/<path>             files listed by /repos/<owner>/<repo>/contents/<path>
//   data/<any path>                             raw files
using System.IO.Compression;
using System.Net;
using System.Text;
using System.Text.Json;

namespace WebStandIn;

public sealed class Server : IDisposable
{
    private readonly HttpListener _listener = new HttpListener();
    private readonly string _data;
    private readonly string _host;

    public Server(int port, string dataFolder)
    {
        _data = Path.GetFullPath(dataFolder);
        _host = $"http://127.0.0.1:{port}";
        _listener.Prefixes.Add(_host + "/");
        _listener.Start();
        _ = Task.Run(ServeAsync);
    }

    public static void Main(string[] args)
    {
        using Server server = new Server(int.Parse(args[0]), args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "data"));
        Console.WriteLine($"Serving {server._data} on {server._host}");
        Thread.Sleep(Timeout.Infinite);
    }

    private async Task ServeAsync()
    {
        while (_listener.IsListening)
        {
            HttpListenerContext context;
            try
            {
                context = await _listener.GetContextAsync();
            }
            catch (Exception exception) when (exception is HttpListenerException or ObjectDisposedException)
            {
                return;
            }
            using HttpListenerResponse response = context.Response;
            try
            {
                byte[]? body = Answer(Uri.UnescapeDataString(context.Request.Url!.AbsolutePath).Trim('/').Split('/'));
                response.StatusCode = body == null ? 404 : 200;
                body ??= Encoding.UTF8.GetBytes("{\"message\":\"Not Found\"}");
                response.ContentLength64 = body.Length;
                await response.OutputStream.WriteAsync(body);
            }
            catch (Exception exception) when (exception is IOException or HttpListenerException)
            {
                response.StatusCode = 500;
            }
        }
    }

    private byte[]? Answer(string[] parts)
    {
        if (parts.Length >= 5 && parts[0] == "repos" && parts[3] == "releases" && parts[4] == "latest")
        {
            return LatestRelease(parts[1], parts[2]);
        }
        if (parts.Length >= 4 && parts[0] == "repos" && parts[3] == "contents")
        {
            return Contents(parts[1], parts[2], string.Join('/', parts.Skip(4)));
        }
        string path = Path.GetFullPath(Path.Combine(_data, Path.Combine(parts)));
        if (!path.StartsWith(_data))
        {
            return null;
        }
        if (File.Exists(path))
        {
            return File.ReadAllBytes(path);
        }
        return path.EndsWith(".zip") && Directory.Exists(path[..^4]) ? Zip(path[..^4]) : null;
    }

    private static Version Order(string tag) =>
        Version.TryParse(tag.TrimStart('v', 'V').Split('-')[0], out Version? version) ? version : new Version(0, 0);

    private byte[]? LatestRelease(string owner, string repo)
    {
        string releases = Path.Combine(_data, owner, repo, "releases");
        // The latest release is the folder whose tag parses to the highest version, with anything
        // after '-' dropped, so prerelease tags count. The real API picks the newest
        // non-prerelease release by creation date.
        string? latest = Directory.Exists(releases) ? Directory.GetDirectories(releases).MaxBy(folder => Order(Path.GetFileName(folder))) : null;
        if (latest == null)
        {
            return null;
        }
        string tag = Path.GetFileName(latest);
        var assets = Directory.GetFileSystemEntries(latest).Order().Select(entry =>
        {
            bool folder = Directory.Exists(entry);
            string name = Path.GetFileName(entry) + (folder ? ".zip" : "");
            return new
            {
                name,
                size = folder ? Zip(entry).Length : new FileInfo(entry).Length,
                browser_download_url = $"{_host}/{owner}/{repo}/releases/{tag}/{name}"
            };
        });
        return JsonSerializer.SerializeToUtf8Bytes(new { tag_name = tag, assets });
    }

    private byte[]? Contents(string owner, string repo, string path)
    {
        // This lists files only, with no type field. The real contents API also lists subfolders.
        string folder = Path.Combine(_data, owner, repo, "main", path);
        return Directory.Exists(folder)
            ? JsonSerializer.SerializeToUtf8Bytes(Directory.GetFiles(folder).Order().Select(file => new
            {
                name = Path.GetFileName(file),
                size = new FileInfo(file).Length,
                download_url = $"{_host}/{owner}/{repo}/main/{path}/{Uri.EscapeDataString(Path.GetFileName(file))}"
            }))
            : null;
    }

    private static byte[] Zip(string folder)
    {
        using MemoryStream stream = new MemoryStream();
        using (ZipArchive zip = new ZipArchive(stream, ZipArchiveMode.Create, true))
        {
            foreach (string file in Directory.GetFiles(folder, "*", SearchOption.AllDirectories).Order())
            {
                zip.CreateEntryFromFile(file, Path.GetRelativePath(folder, file));
            }
        }
        return stream.ToArray();
    }

    public void Dispose() => _listener.Close();
}

/*
 * Gives each test its own environment: a temporary home folder, a WebStandIn server on a free
 * loopback port, and settings that point both the API and raw URLs at that server. The home
 * reaches the program through an environment variable that is process-wide, so the assembly
 * attribute turns off parallel test runs. The same class provides the headless Avalonia app that
 * the AvaloniaFact tests run in. Write and Package create input files under the home, and Dispose
 * stops the server before it deletes the folder.
 */
using System.Buffers.Binary;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Avalonia;
using Avalonia.Headless;
using Avalonia.Platform.Storage;
using XeniaManager.Core.Configuration;

[assembly: Avalonia.Headless.AvaloniaTestApplication(typeof(XeniaManager.Tests.TestHome))]
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace XeniaManager.Tests;

/// <summary>
/// A fresh home folder and the web stand-in serving the repository's stub data (or a given folder)
/// </summary>
public sealed class TestHome : IDisposable
{
    public static AppBuilder BuildAvaloniaApp() => AppBuilder.Configure<App>().UseHeadless(new AvaloniaHeadlessPlatformOptions());

    public static readonly string Stubs = FindStubs();
    /// <summary>
    /// Each instance gets a new temporary folder, so tests never see each other's files.
    /// </summary>
    public string Folder { get; } = Directory.CreateTempSubdirectory("xm-home").FullName;
    public string Url { get; }
    public Settings Settings { get; }
    private readonly WebStandIn.Server _server;

    public TestHome(string? data = null, bool reachable = true)
    {
        Environment.SetEnvironmentVariable("XENIA_MANAGER_HOME", Folder);
        // Binding to port 0 lets the system choose a free port; the probe is then stopped so the
        // server can bind that same port.
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        _server = new WebStandIn.Server(port, data ?? Path.Combine(Stubs, "WebStandIn", "data"));
        // When unreachable is requested, the server still runs, but the settings point at port 1
        // instead of the server's port.
        Url = reachable ? $"http://127.0.0.1:{port}" : "http://127.0.0.1:1";
        Settings = new Settings { ApiUrl = Url, RawUrl = Url };
        // Saved at once, so a Settings.Load in a test starts from these URLs.
        Settings.Save();
    }

    /// <summary>
    /// Climbs parent folders from the output directory until one of them contains stubs.
    /// </summary>
    private static string FindStubs()
    {
        DirectoryInfo? folder = new DirectoryInfo(AppContext.BaseDirectory);
        while (!Directory.Exists(Path.Combine(folder!.FullName, "stubs")))
        {
            folder = folder.Parent;
        }
        return Path.Combine(folder.FullName, "stubs");
    }

    public string Write(string relativePath, string text = "x")
    {
        string path = Path.Combine(Folder, relativePath);
        Directory.CreateDirectory(Path.GetDirectoryName(path)!);
        File.WriteAllText(path, text);
        return path;
    }

    /// <summary>A game package with the header fields the program reads</summary>
    public string Package(string relativePath, uint contentType, uint titleId, string name, int thumbnailSize = 0)
    {
        // The buffer is 0x171A bytes plus room for thumbnailSize bytes, which covers every field
        // written below; every number is stored big-endian.
        byte[] data = new byte[0x171A + thumbnailSize];
        Encoding.ASCII.GetBytes("CON ").CopyTo(data, 0);
        BinaryPrimitives.WriteUInt32BigEndian(data.AsSpan(0x344), contentType);
        BinaryPrimitives.WriteUInt32BigEndian(data.AsSpan(0x360), titleId);
        Encoding.BigEndianUnicode.GetBytes(name).CopyTo(data, 0x411);
        BinaryPrimitives.WriteUInt32BigEndian(data.AsSpan(0x1712), (uint)thumbnailSize);
        // Write creates the parent folders and a placeholder file, which is then overwritten with
        // the header bytes.
        string path = Write(relativePath);
        File.WriteAllBytes(path, data);
        return path;
    }

    public void Dispose()
    {
        _server.Dispose();
        Directory.Delete(Folder, true);
    }
}

/// <summary>Records what the program asked the desktop to open</summary>
public sealed class RecordingLauncher : ILauncher
{
    public List<string> Opened { get; } = new List<string>();

    public Task<bool> LaunchUriAsync(Uri uri)
    {
        // File URIs are recorded as local paths and any other URI as its string form; the launch
        // always reports success.
        Opened.Add(uri.IsFile ? uri.LocalPath : uri.ToString());
        return Task.FromResult(true);
    }

    public Task<bool> LaunchFileAsync(IStorageItem storageItem)
    {
        Opened.Add(storageItem.TryGetLocalPath()!);
        return Task.FromResult(true);
    }
}

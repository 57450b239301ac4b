/*
 * Reaches the code host's web API for latest releases and folder listings, and its raw file server
 * for file text, at base addresses read from Settings on every call. Every instance and the static
 * download share one HttpClient that has a 10-minute timeout and a User-Agent header. The records
 * map the API's snake_case JSON fields onto properties, and fields not listed are ignored.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json.Serialization;
using XeniaManager.Core.Configuration;

namespace XeniaManager.Core;

/// <summary>
/// One downloadable file of a release; Size is in bytes.
/// </summary>
public record ReleaseAsset([property: JsonPropertyName("name")] string Name,
    [property: JsonPropertyName("browser_download_url")] string DownloadUrl,
    [property: JsonPropertyName("size")] long Size);

public record Release([property: JsonPropertyName("tag_name")] string Tag,
    [property: JsonPropertyName("assets")] List<ReleaseAsset> Assets);

public record RepositoryFile([property: JsonPropertyName("name")] string Name,
    [property: JsonPropertyName("size")] long Size,
    [property: JsonPropertyName("download_url")] string DownloadUrl);

/// <summary>
/// Talks to the code host's web API (ApiUrl) and raw file server (RawUrl) named in the settings
/// </summary>
public class CodeHostClient
{
    /// <summary>
    /// Shared by all instances so connections are reused rather than opened per client.
    /// </summary>
    private static readonly HttpClient Http = CreateHttpClient();
    private readonly Settings _settings;

    public CodeHostClient(Settings settings) => _settings = settings;

    private static HttpClient CreateHttpClient()
    {
        HttpClient client = new HttpClient { Timeout = TimeSpan.FromMinutes(10) };
        // The default API refuses requests that carry no User-Agent header.
        client.DefaultRequestHeaders.UserAgent.ParseAdd("XeniaManager");
        return client;
    }

    /// <summary>
    /// TrimEnd lets the base address end with or without a slash; an error status throws
    /// HttpRequestException, and a JSON null body throws InvalidDataException.
    /// </summary>
    public async Task<Release> GetLatestReleaseAsync(string owner, string repo) =>
        await Http.GetFromJsonAsync<Release>($"{_settings.ApiUrl.TrimEnd('/')}/repos/{owner}/{repo}/releases/latest")
        ?? throw new InvalidDataException($"{owner}/{repo} has no release");

    /// <summary>
    /// A JSON null body gives an empty list, but a missing folder raises an error status exception
    /// rather than giving an empty list.
    /// </summary>
    public async Task<List<RepositoryFile>> ListFilesAsync(string owner, string repo, string path) =>
        await Http.GetFromJsonAsync<List<RepositoryFile>>($"{_settings.ApiUrl.TrimEnd('/')}/repos/{owner}/{repo}/contents/{path}")
        ?? new List<RepositoryFile>();

    /// <summary>
    /// A base of "b/" and a path of "p" give "b/p", with one slash either way.
    /// </summary>
    public string RawUrl(string path) => $"{_settings.RawUrl.TrimEnd('/')}/{path}";

    /// <summary>
    /// Text of a file on the raw file server, or null when the server has no such file
    /// </summary>
    public async Task<string?> GetRawTextAsync(string path)
    {
        using HttpResponseMessage response = await Http.GetAsync(RawUrl(path));
        // Only 404 becomes null; any other failing status throws at the next check.
        if (response.StatusCode == HttpStatusCode.NotFound)
        {
            return null;
        }
        response.EnsureSuccessStatusCode();
        return await response.Content.ReadAsStringAsync();
    }

    /// <summary>
    /// Downloads a file, reporting the percentage done when the server gives the length
    /// </summary>
    public static async Task DownloadAsync(string url, string destination, IProgress<double>? progress = null)
    {
        using HttpResponseMessage response = await Http.GetAsync(url, HttpCompletionOption.ResponseHeadersRead);
        response.EnsureSuccessStatusCode();
        // Null when the server sends no length, for instance with chunked transfer.
        long? length = response.Content.Headers.ContentLength;
        // GetFullPath makes sure a bare file name still has a folder, because GetDirectoryName of
        // a bare name is empty and CreateDirectory rejects that.
        Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(destination))!);
        await using Stream source = await response.Content.ReadAsStreamAsync();
        // Replaces any file already at the destination.
        await using FileStream target = File.Create(destination);
        byte[] buffer = new byte[81920];
        long done = 0;
        int read;
        while ((read = await source.ReadAsync(buffer)) > 0)
        {
            await target.WriteAsync(buffer.AsMemory(0, read));
            done += read;
            // False when the length is null or zero, which also avoids dividing by zero; with a
            // length of 81,920, the first full buffer reports 100.0 × 81,920 / 81,920 = 100.
            if (length > 0)
            {
                progress?.Report(100.0 * done / length.Value);
            }
        }
        // Sent even when no length was known, so a listener always ends on 100.
        progress?.Report(100);
    }
}

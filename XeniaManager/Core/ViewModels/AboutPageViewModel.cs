/*
 * Backs the About page. It shows the running version, links opened through Launcher, and the
 * program's own update. CheckForUpdates asks the regular or experimental release source, depending
 * on the setting, and keeps a newer release in _update while it swaps the visible button.
 * UpdateXeniaManager then downloads that stored release into ProgramFolder and calls Restart. Both
 * commands report through the same progress card properties. The toolkit generates observable
 * properties from the fields and a command from each RelayCommand method.
 */
using System.Diagnostics;
using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Platform.Storage;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using XeniaManager.Core.Configuration;

namespace XeniaManager.Core.ViewModels;

/// <summary>
/// View model of the About page: version, experimental builds, links and the program's own update
/// </summary>
public partial class AboutPageViewModel : ObservableObject
{
    public const string WebsiteUrl = "https://xenia-manager.example/";
    public const string RepositoryUrl = "https://xenia-manager.example/source";
    public const string ReleaseOwner = "xenia-manager.example";
    public const string ReleaseRepo = "xenia-manager";
    public const string ExperimentalReleaseRepo = "xenia-manager-experimental";

    private readonly Settings _settings;
    private readonly CodeHostClient _client;
    /// <summary>
    /// The newer release found by the last check; it is null when none was found or the source
    /// changed, and UpdateXeniaManager acts only when it is set.
    /// </summary>
    private Release? _update;

    [ObservableProperty] private bool _isDownloading;
    [ObservableProperty] private string? _downloadProgressStatus;
    [ObservableProperty] private double _downloadProgress;
    [ObservableProperty] private bool _checkForUpdatesButtonVisible = true;
    [ObservableProperty] private bool _updateManagerButtonVisible;

    /// <summary>Opens links in the desktop's browser; set by the window</summary>
    public ILauncher? Launcher { get; set; }
    /// <summary>Folder the update is extracted into</summary>
    public string ProgramFolder { get; set; } = AppContext.BaseDirectory;
    /// <summary>Starts the program anew after an update</summary>
    public Action Restart { get; set; } = RestartProgram;

    public AboutPageViewModel(Settings settings)
    {
        _settings = settings;
        _client = new CodeHostClient(settings);
    }

    /// <summary>
    /// Falls back to 0.0.0 when the assembly has no version.
    /// </summary>
    public static Version CurrentVersion => typeof(AboutPageViewModel).Assembly.GetName().Version ?? new Version(0, 0, 0);

    public string ApplicationVersion => $"v{CurrentVersion.ToString(3)}";

    public bool UseExperimentalBuilds
    {
        get => _settings.UseExperimentalBuilds;
        set
        {
            // The setting is saved at once, not when the page closes.
            _settings.UseExperimentalBuilds = value;
            _settings.Save();
            OnPropertyChanged();
            // An update found in the other release source is not offered
            _update = null;
            CheckForUpdatesButtonVisible = true;
            UpdateManagerButtonVisible = false;
        }
    }

    [RelayCommand]
    private Task OpenWebsite() => OpenUrl(WebsiteUrl);

    [RelayCommand]
    private Task OpenGitHub() => OpenUrl(RepositoryUrl);

    [RelayCommand]
    private async Task OpenUrl(string url)
    {
        // With no launcher set, the link does nothing.
        if (Launcher != null)
        {
            await Launcher.LaunchUriAsync(new Uri(url));
        }
    }

    /// <summary>
    /// Tag of a release as a version: "v1.2.3" gives 1.2.3
    /// </summary>
    public static Version? ParseTag(string tag) => Version.TryParse(tag.TrimStart('v', 'V').Split('-')[0], out Version? version) ? version : null;

    [RelayCommand]
    private async Task CheckForUpdates()
    {
        try
        {
            // The experimental setting decides which repository's latest release is asked for.
            Release latest = await _client.GetLatestReleaseAsync(ReleaseOwner, UseExperimentalBuilds ? ExperimentalReleaseRepo : ReleaseRepo);
            bool newer = ParseTag(latest.Tag) is { } version && version > new Version(CurrentVersion.Major, CurrentVersion.Minor, CurrentVersion.Build);
            _update = newer ? latest : null;
            CheckForUpdatesButtonVisible = !newer;
            UpdateManagerButtonVisible = newer;
            DownloadProgressStatus = newer ? Strings.Get("AboutPage.Status.UpdateAvailable", latest.Tag) : Strings.Get("AboutPage.Status.UpToDate");
        }
        catch (Exception exception) when (exception is HttpRequestException or TaskCanceledException or System.Text.Json.JsonException or InvalidDataException)
        {
            DownloadProgressStatus = Strings.Get("AboutPage.Status.Failed", exception.Message);
        }
        // The progress card is the page's only status area, so the answer stays on it
        DownloadProgress = 100;
        IsDownloading = true;
    }

    [RelayCommand]
    private async Task UpdateXeniaManager()
    {
        // Without a prior successful check that found a newer release, nothing happens.
        if (_update == null)
        {
            return;
        }
        IsDownloading = true;
        DownloadProgress = 0;
        DownloadProgressStatus = Strings.Get("AboutPage.Status.Downloading", _update.Tag);
        try
        {
            // The Progress is created on the calling thread, so its reports run through that
            // thread's context before they set the bar.
            await Xenia.DownloadAndExtractAsync(_update, ProgramFolder, new Progress<double>(value => DownloadProgress = value));
            // The card is hidden only after a successful download, and Restart runs only then.
            IsDownloading = false;
            Restart();
        }
        catch (Exception exception) when (exception is HttpRequestException or IOException or InvalidDataException or TaskCanceledException or UnauthorizedAccessException)
        {
            DownloadProgressStatus = Strings.Get("AboutPage.Status.Failed", exception.Message);
        }
    }

    private static void RestartProgram()
    {
        // When the process path is unknown, no new process starts, but the program still shuts
        // down.
        if (Environment.ProcessPath is { } path)
        {
            // Skips the first argument, which is the program itself, so the new process gets the
            // same arguments.
            Process.Start(path, Environment.GetCommandLineArgs().Skip(1));
        }
        (Application.Current?.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime)?.Shutdown();
    }
}

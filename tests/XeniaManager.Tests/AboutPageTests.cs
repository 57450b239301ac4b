using Avalonia.Headless.XUnit;
using XeniaManager.Core.Configuration;
using XeniaManager.Core.ViewModels;

namespace XeniaManager.Tests;

public class AboutPageTests
{
    [AvaloniaFact]
    public async Task A_newer_release_shows_update_and_update_extracts_it_then_restarts()
    {
        using TestHome home = new TestHome();
        bool restarted = false;
        string program = Directory.CreateDirectory(Path.Combine(home.Folder, "program")).FullName;
        // Restart is replaced so the update can finish without restarting the test process.
        // ProgramFolder keeps the extraction inside the temporary home.
        AboutPageViewModel about = new AboutPageViewModel(home.Settings) { ProgramFolder = program, Restart = () => restarted = true, UseExperimentalBuilds = true };

        await about.CheckForUpdatesCommand.ExecuteAsync(null);

        Assert.True(about is { UpdateManagerButtonVisible: true, CheckForUpdatesButtonVisible: false });
        Assert.Contains("v1.2.0-beta", about.DownloadProgressStatus);
        // The update offer follows the experimental switch. Turning it off hides the update button
        // again without a new check.
        about.UseExperimentalBuilds = false;
        Assert.True(about is { UpdateManagerButtonVisible: false, CheckForUpdatesButtonVisible: true });
        about.UseExperimentalBuilds = true;
        await about.CheckForUpdatesCommand.ExecuteAsync(null);
        // The switch is persisted, not only held by the view model.
        Assert.True(Settings.Load().UseExperimentalBuilds);
        await about.UpdateXeniaManagerCommand.ExecuteAsync(null);
        Assert.Equal("Xenia Manager v1.2.0-beta\n", File.ReadAllText(Path.Combine(program, "release-notes.txt")));
        Assert.True(restarted);
    }

    [AvaloniaFact]
    public async Task No_newer_release_or_an_unreachable_source_says_so()
    {
        using TestHome home = new TestHome();
        // This is the only release, tagged v1.0.0, which is the application version asserted in
        // the last test, so no update is offered. The empty folder is served as a zip asset.
        Directory.CreateDirectory(Path.Combine(home.Folder, "data", "xenia-manager.example", "xenia-manager", "releases", "v1.0.0", "xenia_manager"));
        using TestHome sameVersion = new TestHome(Path.Combine(home.Folder, "data"));
        AboutPageViewModel about = new AboutPageViewModel(sameVersion.Settings);

        await about.CheckForUpdatesCommand.ExecuteAsync(null);
        Assert.True(about is { UpdateManagerButtonVisible: false, CheckForUpdatesButtonVisible: true, DownloadProgressStatus: "Xenia Manager is up to date" });

        using TestHome unreachable = new TestHome(reachable: false);
        AboutPageViewModel offline = new AboutPageViewModel(unreachable.Settings);
        await offline.CheckForUpdatesCommand.ExecuteAsync(null);
        Assert.True(offline is { UpdateManagerButtonVisible: false, CheckForUpdatesButtonVisible: true });
        Assert.StartsWith("Failed", offline.DownloadProgressStatus);
    }

    [AvaloniaFact]
    public async Task Links_open_their_url_through_the_launcher()
    {
        using TestHome home = new TestHome();
        RecordingLauncher launcher = new RecordingLauncher();
        AboutPageViewModel about = new AboutPageViewModel(home.Settings) { Launcher = launcher };

        await about.OpenWebsiteCommand.ExecuteAsync(null);
        await about.OpenUrlCommand.ExecuteAsync("https://avaloniaui.net/");

        Assert.Equal(new[] { AboutPageViewModel.WebsiteUrl, "https://avaloniaui.net/" }, launcher.Opened);
        Assert.Equal("v1.0.0", about.ApplicationVersion);
    }
}

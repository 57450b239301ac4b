/*
 * Runs ManagePageViewModel against a local WebStandIn server and a temporary home folder, checking
 * both the view model's flags and what ends up on disk. Every test creates a TestHome first,
 * because it points the program's home at a fresh folder and serves the release data.
 * Settings.Load is read back from disk to prove that changes were saved, not only held in memory.
 * Commands run in the order a user would press them. File pickers and the desktop launcher are
 * swapped out through delegate and Launcher properties, so nothing interactive opens.
 * InstalledAsync prepares builds through the core installer instead of the page commands.
 */
using System.IO.Compression;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.VisualTree;
using XeniaManager.Core;
using XeniaManager.Core.Configuration;
using XeniaManager.Core.Models;
using XeniaManager.Core.ViewModels;
using XeniaManager.Views.Pages;

namespace XeniaManager.Tests;

public class ManagePageTests
{
    [AvaloniaFact]
    public async Task Install_records_the_latest_release_and_uninstall_removes_it()
    {
        using TestHome home = new TestHome();
        // Nightly is switched on before installing, so the Netplay install takes the nightly tag
        // asserted below rather than a stable one.
        ManagePageViewModel page = new ManagePageViewModel(home.Settings) { UseNetplayNightly = true };

        await page.InstallCanaryCommand.ExecuteAsync(null);
        await page.InstallNetplayCommand.ExecuteAsync(null);

        // The served data makes v1.1.0 the latest Canary tag; the update test depends on that tag
        // counting as newer than v1.0.0.
        Assert.Equal("v1.1.0", page.CanaryVersion);
        Assert.Equal("v1.0.1-nightly", page.NetplayVersion);
        Assert.True(File.Exists(Path.Combine(AppPaths.Build(XeniaVersion.Canary), Xenia.Executable)));
        // One property pattern checks the whole button state at once: install hidden, uninstall
        // and update check shown, download panel closed. Mousehook stays uninstalled because only
        // Canary and Netplay were installed.
        Assert.True(page is { CanaryInstall: false, CanaryUninstall: true, CanaryCheckForUpdates: true, IsXeniaInstalled: true, MousehookInstalled: false, IsDownloading: false });
        // Reading a fresh copy from disk shows that the install wrote the tag into the saved
        // version map.
        Assert.Equal("v1.1.0", Settings.Load().Versions[XeniaVersion.Canary]);

        page.UninstallCanaryCommand.Execute(null);

        Assert.False(Directory.Exists(AppPaths.Build(XeniaVersion.Canary)));
        Assert.True(page is { CanaryInstall: true, CanaryUninstall: false, CanaryCheckForUpdates: false });
        // Uninstalling removes only Canary's saved version, and the saved nightly choice survives
        // it.
        Assert.False(Settings.Load().Versions.ContainsKey(XeniaVersion.Canary));
        Assert.True(Settings.Load().UseNetplayNightly);
    }

    [AvaloniaFact]
    public async Task Check_shows_update_only_for_a_newer_tag_and_update_installs_it()
    {
        using TestHome home = new TestHome();
        // Recorded versions go straight into the shared Settings object before the page is built,
        // so both checks compare against v1.0.0.
        home.Settings.Versions[XeniaVersion.Canary] = "v1.0.0";
        home.Settings.Versions[XeniaVersion.Mousehook] = "v1.0.0";
        ManagePageViewModel page = new ManagePageViewModel(home.Settings);

        await page.CheckForUpdatesCanaryCommand.ExecuteAsync(null);
        await page.CheckForUpdatesMousehookCommand.ExecuteAsync(null);

        // Canary's latest tag, v1.1.0, is newer than v1.0.0, so an update replaces the check
        // button; Mousehook's latest is v1.0.0 itself, so no update is offered and the check
        // stays.
        Assert.True(page is { CanaryUpdate: true, CanaryCheckForUpdates: false, MousehookUpdate: false, MousehookCheckForUpdates: true });
        await page.UpdateCanaryCommand.ExecuteAsync(null);
        Assert.True(page is { CanaryVersion: "v1.1.0", CanaryUpdate: false, CanaryCheckForUpdates: true });

        home.Settings.Versions[XeniaVersion.Netplay] = "v1.0.0";
        // With nightly on, the latest Netplay tag is v1.0.1-nightly, which is expected to count as
        // newer than the recorded v1.0.0.
        page.UseNetplayNightly = true;
        await page.CheckForUpdatesNetplayCommand.ExecuteAsync(null);
        Assert.True(page.NetplayUpdate);
        // Turning nightly off, without running a new check, must clear the pending update and
        // bring the check button back.
        page.UseNetplayNightly = false;
        Assert.True(page is { NetplayUpdate: false, NetplayCheckForUpdates: true });
    }

    [AvaloniaFact]
    public async Task Redownload_reinstalls_every_installed_build()
    {
        using TestHome home = new TestHome();
        ManagePageViewModel page = new ManagePageViewModel(home.Settings);
        await page.InstallMousehookCommand.ExecuteAsync(null);
        string config = Path.Combine(AppPaths.Build(XeniaVersion.Mousehook), Xenia.ConfigFile);
        // The config is deleted after install, so its return proves the redownload rewrote the
        // build's files.
        File.Delete(config);

        await page.RedownloadXeniaCommand.ExecuteAsync(null);

        Assert.True(File.Exists(config));
        Assert.Equal("v1.0.0", page.MousehookVersion);
    }

    [AvaloniaFact]
    public async Task An_unreachable_source_keeps_the_state_and_says_so()
    {
        using TestHome home = new TestHome(reachable: false);
        ManagePageViewModel page = new ManagePageViewModel(home.Settings);

        await page.InstallCanaryCommand.ExecuteAsync(null);

        // After a failed download, install is still offered and nothing counts as installed, while
        // IsDownloading stays true and the status line reports the failure.
        Assert.True(page is { CanaryInstall: true, IsXeniaInstalled: false, IsDownloading: true });
        Assert.StartsWith("Failed", page.DownloadProgressStatus);
        // No version was recorded, so the reloaded map is empty.
        Assert.Empty(Settings.Load().Versions);
    }

    /// <summary>
    /// Installs each requested build by passing the latest release fetched from the server to
    /// Xenia.InstallAsync, bypassing the page commands. The page is built before these installs;
    /// the unified folder test calls LoadProfiles to refresh it. The caller owns the returned
    /// TestHome and must dispose it, which is why each caller follows with using TestHome _ = home.
    /// </summary>
    private static async Task<(TestHome, ManagePageViewModel)> InstalledAsync(params XeniaVersion[] builds)
    {
        TestHome home = new TestHome();
        ManagePageViewModel page = new ManagePageViewModel(home.Settings);
        foreach (XeniaVersion build in builds)
        {
            await Xenia.InstallAsync(home.Settings, build, await Xenia.GetLatestReleaseAsync(new CodeHostClient(home.Settings), home.Settings, build));
        }
        return (home, page);
    }

    [AvaloniaFact]
    public async Task Maintenance_clears_caches_exports_logs_and_downloads_files()
    {
        (TestHome home, ManagePageViewModel page) = await InstalledAsync(XeniaVersion.Canary, XeniaVersion.Mousehook);
        using TestHome _ = home;
        // These paths resolve inside AppPaths.Build(Canary), because that folder sits at
        // Emulators/Canary under the home.
        home.Write("Emulators/Canary/cache/shader.bin");
        home.Write("Emulators/Canary/xenia.log", "canary log");
        string zip = Path.Combine(home.Folder, "logs.zip");
        // A fixed path replaces the save dialog, so the export runs headless into a known zip.
        page.PickExportPath = () => Task.FromResult<string?>(zip);

        page.ClearShaderCacheCommand.Execute(null);
        await page.ExportLogsCommand.ExecuteAsync(null);
        await page.UpdateSDLDatabaseCommand.ExecuteAsync(null);
        await page.RedownloadMousehookBindingsCommand.ExecuteAsync(null);

        // The cache folder itself remains; only the files in it are removed.
        Assert.Empty(Directory.GetFiles(Path.Combine(AppPaths.Build(XeniaVersion.Canary), "cache")));
        using ZipArchive archive = ZipFile.OpenRead(zip);
        // Exactly one entry is expected: the Canary log, stored under its build folder name.
        Assert.Equal("Canary/xenia.log", Assert.Single(archive.Entries).FullName);
        Assert.True(File.Exists(Path.Combine(AppPaths.Build(XeniaVersion.Mousehook), ManagePageViewModel.ControllerDatabaseFile)));
        // The bindings file must start with a [Default] section.
        Assert.StartsWith("[Default]", File.ReadAllText(Path.Combine(AppPaths.Build(XeniaVersion.Mousehook), ManagePageViewModel.BindingsFile)));
    }

    [AvaloniaFact]
    public async Task Install_content_files_packages_by_header_and_refuses_other_files()
    {
        (TestHome home, ManagePageViewModel page) = await InstalledAsync(XeniaVersion.Canary);
        using TestHome _ = home;
        // The header carries content type 2, title id 4D5307E6 and a display name. The expected
        // path below writes the title id and the content type as eight hex digits each.
        string package = home.Package("dlc.bin", 0x2, 0x4D5307E6, "Track Pack");
        string other = home.Write("notes.txt");
        // The picker hands back both files in one call, so a single run must install the package
        // and refuse the text file.
        page.PickContentFiles = () => Task.FromResult<IReadOnlyList<string>>(new[] { package, other });

        await page.InstallContentCommand.ExecuteAsync(null);

        Assert.True(File.Exists(Path.Combine(AppPaths.Content(XeniaVersion.Canary), "0000000000000000", "4D5307E6", "00000002", "dlc.bin")));
        // The refused file is named in the status line.
        Assert.Contains("notes.txt", page.DownloadProgressStatus);
        // Only the package landed anywhere under the content folder.
        Assert.Single(Directory.GetFiles(AppPaths.Content(XeniaVersion.Canary), "*", SearchOption.AllDirectories));
    }

    [AvaloniaFact]
    public async Task Profiles_and_config_open_through_the_launcher()
    {
        (TestHome home, ManagePageViewModel page) = await InstalledAsync(XeniaVersion.Canary);
        using TestHome _ = home;
        RecordingLauncher launcher = new RecordingLauncher();
        // The recording launcher captures paths instead of opening them on the desktop.
        page.Launcher = launcher;

        await page.ManageProfilesCommand.ExecuteAsync(null);
        await page.EditXConfigCommand.ExecuteAsync(null);

        // Trailing slashes are trimmed, so the content folder compares equal whether or not it is
        // reported with a separator.
        Assert.Equal(new[] { AppPaths.Content(XeniaVersion.Canary), Path.Combine(AppPaths.Build(XeniaVersion.Canary), Xenia.ConfigFile) },
            launcher.Opened.Select(path => path.TrimEnd('/')));
    }

    [AvaloniaFact]
    public async Task Save_backup_profiles_are_listed_and_the_choice_is_saved()
    {
        (TestHome home, ManagePageViewModel page) = await InstalledAsync(XeniaVersion.Canary);
        using TestHome _ = home;
        home.Write("Emulators/Canary/content/E000000000000001/Account", "Player One");
        // Only the E000000000000001 folder is expected to be listed; the other Account file is
        // ignored.
        home.Write("Emulators/Canary/content/NOTAPROFILE00000/Account", "Nobody");
        page.LoadProfiles();
        // The page is shown inside a window so that its combo box exists and its binding to
        // SelectedProfile can be checked.
        Window window = new Window { Content = new ManagePage { DataContext = page } };
        window.Show();

        page.AutomaticSaveBackup = true;
        page.SelectedProfile = Assert.Single(page.Profiles);
        // Reloading after a selection tests that the same profile object stays selected, both in
        // the view model and in the combo box.
        page.LoadProfiles();

        Assert.Same(page.SelectedProfile, window.GetVisualDescendants().OfType<ComboBox>().Single().SelectedItem);
        Assert.Equal("Player One", page.SelectedProfile!.Gamertag);
        Assert.Contains("E000000000000001", page.SelectedProfile.DisplayXuid);
        // The backup flag and the chosen XUID are read back from disk, so both setters must have
        // saved.
        Settings saved = Settings.Load();
        Assert.True(saved.AutomaticSaveBackup);
        Assert.Equal("E000000000000001", saved.SelectedProfile);
    }

    [AvaloniaFact]
    public async Task Unified_content_folder_links_the_builds_and_undoes_it()
    {
        (TestHome home, ManagePageViewModel page) = await InstalledAsync(XeniaVersion.Canary);
        using TestHome _ = home;
        Assert.False(page.IsUnifiedContentFolderEnabled);
        await Xenia.InstallAsync(home.Settings, XeniaVersion.Netplay, await Xenia.GetLatestReleaseAsync(new CodeHostClient(home.Settings), home.Settings, XeniaVersion.Netplay));
        // LoadProfiles refreshes the page after a second build is installed outside its commands,
        // and unifying becomes available.
        page.LoadProfiles();
        Assert.True(page.IsUnifiedContentFolderEnabled);
        home.Write("Emulators/Canary/content/canary.sav");

        // The same command links or unlinks depending on this flag, so the flag is set before the
        // command runs.
        page.UnifiedContentFolder = true;
        page.UnifyContentFolderCommand.Execute(null);

        Assert.True(File.Exists(Path.Combine(AppPaths.Content(XeniaVersion.Netplay), "canary.sav")));
        Assert.NotNull(new DirectoryInfo(AppPaths.Content(XeniaVersion.Canary)).LinkTarget);

        page.UnifiedContentFolder = false;
        page.UnifyContentFolderCommand.Execute(null);

        // Undoing removes the link from Netplay, puts the save back in Canary's own folder and
        // deletes the shared folder.
        Assert.Null(new DirectoryInfo(AppPaths.Content(XeniaVersion.Netplay)).LinkTarget);
        Assert.True(File.Exists(Path.Combine(AppPaths.Content(XeniaVersion.Canary), "canary.sav")));
        Assert.False(Directory.Exists(AppPaths.SharedContent));
    }
}

using System.IO.Compression;
using Avalonia.Headless.XUnit;
using SDL;
using XeniaManager.BigScreen.Input;
using XeniaManager.BigScreen.ViewModels;
using XeniaManager.BigScreen.ViewModels.Items;
using XeniaManager.BigScreen.ViewModels.Modals;
using XeniaManager.BigScreen.ViewModels.Shell;
using XeniaManager.Core;
using XeniaManager.Core.Configuration;
using XeniaManager.Core.Models;
using XeniaManager.Core.Models.Files.Account;
using static SDL.SDL3;

namespace XeniaManager.Tests;

public class BigScreenTests
{
    /// <summary>
    /// The caller owns the returned home and disposes it. The discs argument fills the first game's
    /// Discs array. The install step fetches and installs the latest Canary release.
    /// </summary>
    private static async Task<(TestHome, MainWindowViewModel)> ShellAsync(string discs = "[]", bool install = true)
    {
        TestHome home = new TestHome();
        if (install)
        {
            await Xenia.InstallAsync(home.Settings, XeniaVersion.Canary, await Xenia.GetLatestReleaseAsync(new CodeHostClient(home.Settings), home.Settings, XeniaVersion.Canary));
        }
        // The second title has no database entry and no content. Tests use it for the empty cases.
        home.Write("Config/games.json", $$"""[{ "Title": "Sample Racer", "TitleId": "4D5307E6", "Discs": {{discs}} }, { "Title": "Unknown", "TitleId": "00000001" }]""");
        home.Write("Emulators/Canary/content/E000000000000001/Account", "Player One");
        // This unlocks achievement 2 for the profile. Its 50 points give the Gamerscore asserted
        // when the profile is picked.
        home.Write("Emulators/Canary/content/E000000000000001/4D5307E6.achievements.json", """[{ "Id": 2, "Gamerscore": 50, "Unlocked": "2026-01-02T00:00:00Z" }]""");
        return (home, new MainWindowViewModel(home.Settings));
    }

    [AvaloniaFact]
    public async Task Details_load_from_the_game_database_or_say_there_is_none()
    {
        (TestHome home, MainWindowViewModel shell) = await ShellAsync();
        using TestHome _ = home;
        GameDetailsViewModel racer = new GameDetailsViewModel(shell.Games[0]);
        GameDetailsViewModel unknown = new GameDetailsViewModel(shell.Games[1]);

        await racer.LoadAsync(new GameDatabase(home.Settings));
        await unknown.LoadAsync(new GameDatabase(home.Settings));

        Assert.True(racer is { HasInformation: true, NoInformation: false, Genre: "Racing", HasReleaseDate: true });
        Assert.True(unknown is { HasInformation: false, NoInformation: true, IsLoading: false });
    }

    [AvaloniaFact]
    public async Task Play_asks_for_the_disc_skips_a_missing_one_records_the_play_and_backs_up_saves()
    {
        (TestHome home, MainWindowViewModel shell) = await ShellAsync();
        using TestHome _ = home;
        string disc = home.Write("disc2.iso");
        // The first disc path does not exist, so the selection modal must flag it.
        home.Write("Config/games.json", $$"""[{ "Title": "Sample Racer", "TitleId": "4D5307E6", "Discs": ["{{home.Folder}}/missing.iso", "{{disc}}"] }]""");
        home.Write("Emulators/Canary/content/E000000000000001/4D5307E6/save.dat");
        home.Settings.AutomaticSaveBackup = true;
        // The shell is rebuilt so it reads the rewritten library and the new setting.
        shell = new MainWindowViewModel(home.Settings);
        // The save sits under this profile's folder, so a profile must be selected before the
        // backup can find it.
        shell.SelectProfile(ProfileDisplayInfo.LoadAll(home.Settings)[0]);

        await shell.PlayAsync(shell.Games[0]);
        DiscSelectionViewModel discs = Assert.IsType<DiscSelectionViewModel>(shell.TopModal);
        Assert.True(discs.Discs[0].IsMissing);
        await discs.SelectDisc(discs.Discs[0]);
        // Picking a missing disc keeps the selection modal open instead of launching.
        Assert.Same(discs, shell.TopModal);
        await discs.SelectDisc(discs.Discs[1]);

        Assert.False(shell.HasModal);
        Game saved = Game.LoadLibrary()[0];
        Assert.True(saved is { Plays: 1, LastPlayed: not null });
        // The second disc's path must reach the launched build's log.
        Assert.Contains(disc, File.ReadAllText(Path.Combine(AppPaths.Build(XeniaVersion.Canary), Xenia.LogFile)));
        using ZipArchive backup = ZipFile.OpenRead(Assert.Single(Directory.GetFiles(Path.Combine(AppPaths.Backups, "4D5307E6"))));
        Assert.Equal("save.dat", Assert.Single(backup.Entries).FullName);
    }

    [AvaloniaFact]
    public async Task Play_says_so_when_the_build_is_not_installed()
    {
        (TestHome home, MainWindowViewModel shell) = await ShellAsync("[\"disc.iso\"]", install: false);
        using TestHome _ = home;
        await shell.PlayAsync(shell.Games[0]);
        Assert.Contains("not installed", shell.Message);
        // A launch that fails is not counted as a play.
        Assert.Equal(0, Game.LoadLibrary()[0].Plays);
    }

    [AvaloniaFact]
    public async Task Gallery_opens_the_viewer_which_steps_and_stops_at_the_ends()
    {
        (TestHome home, MainWindowViewModel shell) = await ShellAsync();
        using TestHome _ = home;
        home.Write("Emulators/Canary/screenshots/4D5307E6/1.png");
        home.Write("Emulators/Canary/screenshots/4D5307E6/2.png");
        GalleryPaneViewModel gallery = new GalleryPaneViewModel(shell, shell.Games[0]);

        // Opening on the second of two screenshots puts the viewer at the end, so there is no next
        // one.
        gallery.Choose(gallery.Screenshots[1]);
        ScreenshotViewerViewModel viewer = Assert.IsType<ScreenshotViewerViewModel>(shell.TopModal);
        Assert.True(viewer is { HasNext: false, HasPrevious: true });
        // Stepping past the end stays on the last shot.
        viewer.Step(1);
        Assert.StartsWith("2 / 2", viewer.CurrentCaption);
        shell.Navigate(NavigationAction.Left);
        // The second Left press is already at the first shot and must stop there.
        shell.Navigate(NavigationAction.Left);
        Assert.True(viewer is { HasPrevious: false, HasNext: true });
        shell.Navigate(NavigationAction.Back);
        Assert.False(shell.HasModal);
    }

    [AvaloniaFact]
    public async Task Achievements_are_fetched_cached_and_show_the_profiles_unlocks()
    {
        (TestHome home, MainWindowViewModel shell) = await ShellAsync();
        using TestHome _ = home;
        shell.SelectProfile(ProfileDisplayInfo.LoadAll(home.Settings)[0]);
        GameModalViewModel game = new GameModalViewModel(shell, shell.Games[0]);
        shell.Push(game);

        // Actions[2] opens the achievement fetch prompt. Options[1] leaves without fetching, so
        // nothing is cached.
        game.Choose(game.Actions[2]);
        AchievementFetchViewModel fetch = Assert.IsType<AchievementFetchViewModel>(shell.TopModal);
        await fetch.SelectOption(fetch.Options[1]);
        Assert.Same(game, shell.TopModal);
        Assert.Null(GameDatabase.CachedAchievements("4D5307E6"));

        game.Choose(game.Actions[2]);
        fetch = Assert.IsType<AchievementFetchViewModel>(shell.TopModal);
        await fetch.SelectOption(fetch.Options[0]);

        List<AchievementItemViewModel> rows = Assert.IsType<AchievementsPaneViewModel>(game.Pane).Achievements;
        // Achievement 2 is the only one unlocked in the profile's file, so only the second row
        // shows as unlocked.
        Assert.Equal(new[] { false, true }, rows.Select(row => row.IsUnlocked));
        Assert.Equal(2, GameDatabase.CachedAchievements("4D5307E6")!.Count);
        // The format is unlocked count over total.
        Assert.Equal("1 / 2", shell.Games[0].AchievementsFormatted);
    }

    [AvaloniaFact]
    public async Task Content_pane_counts_the_titles_packages_and_their_size()
    {
        (TestHome home, MainWindowViewModel shell) = await ShellAsync();
        using TestHome _ = home;
        // The folder under the title id is the content type: 00000002 and 000B0000 match the type
        // written in each package header.
        home.Package("Emulators/Canary/content/0000000000000000/4D5307E6/00000002/a", 0x2, 0x4D5307E6, "Track Pack");
        home.Package("Emulators/Canary/content/0000000000000000/4D5307E6/000B0000/b", 0xB0000, 0x4D5307E6, "Update");

        InstalledContentPaneViewModel content = new InstalledContentPaneViewModel(shell.Games[0]);

        Assert.Equal(new[] { "Track Pack", "Update" }, content.InstalledContent.Select(row => row.Title));
        // Type 0xB0000 is shown as a title update.
        Assert.Equal("Title Update", content.InstalledContent[1].Subtitle);
        Assert.True(content is { InstalledContentCount: 2, InstalledContentSize: "11.6 KB", HasNoInstalledContent: false });
        Assert.True(new InstalledContentPaneViewModel(shell.Games[1]).HasNoInstalledContent);
    }

    [AvaloniaFact]
    public async Task Patches_are_filtered_by_the_query_selected_and_downloaded()
    {
        (TestHome home, MainWindowViewModel shell) = await ShellAsync();
        using TestHome _ = home;
        PatchDownloadViewModel patches = new PatchDownloadViewModel(shell, shell.Games[0]);
        await patches.LoadAsync();

        // Without a query, only the patch for this game's title id is listed. A query searches
        // beyond it.
        Assert.Equal("4D5307E6 - Sample Racer.patch.toml", Assert.Single(patches.Results).Title);
        patches.Query = "sample";
        Assert.Equal(2, patches.Results.Count);
        patches.Query = "nothing";
        Assert.True(patches is { IsEmpty: true, CanDownload: false });
        // Query "Quest" selects the patch for another title id. It is still saved into the build's
        // patches folder.
        patches.Query = "Quest";
        patches.SelectResult(patches.Results[0]);
        Assert.True(patches.CanDownload);
        await patches.DownloadSelectedAsync();
        Assert.True(File.Exists(Path.Combine(AppPaths.Build(XeniaVersion.Canary), "patches", "41560817 - Sample Quest.patch.toml")));

        // Port 1 on loopback is expected to fail. An error must not read as an empty result.
        home.Settings.ApiUrl = "http://127.0.0.1:1";
        PatchDownloadViewModel offline = new PatchDownloadViewModel(shell, shell.Games[0]);
        await offline.LoadAsync();
        Assert.True(offline is { HasError: true, IsEmpty: false, IsSearching: false });
    }

    [AvaloniaFact]
    public async Task Profiles_are_picked_created_and_an_empty_gamertag_is_refused()
    {
        (TestHome home, MainWindowViewModel shell) = await ShellAsync();
        using TestHome _ = home;
        shell.OpenProfilePicker();
        ProfilePickerViewModel picker = Assert.IsType<ProfilePickerViewModel>(shell.TopModal);

        // The last row creates a new profile rather than picking one.
        picker.Choose(picker.Rows[^1]);
        GamertagEntryViewModel entry = Assert.IsType<GamertagEntryViewModel>(shell.TopModal);
        // An empty gamertag is refused and flagged, not created.
        Assert.False(entry.Create());
        Assert.True(entry.HasError);
        entry.Gamertag = "Newcomer";
        Assert.True(entry.Create());
        // Order() is used because row order is not part of this check.
        Assert.Equal(new[] { "Newcomer", "Player One" }, picker.Rows.OfType<ProfileItemViewModel>().Select(row => row.Gamertag).Order());

        picker.Choose(picker.Rows.OfType<ProfileItemViewModel>().First(row => row.Gamertag == "Player One"));
        Assert.True(shell.CurrentProfile is { Gamertag: "Player One", Gamerscore: 50 });
        // The choice is persisted as the profile's XUID.
        Assert.Equal("E000000000000001", Settings.Load().SelectedProfile);
        Assert.False(shell.HasModal);
    }

    [AvaloniaFact]
    public async Task Layout_option_switches_and_saves_the_layout()
    {
        (TestHome home, MainWindowViewModel shell) = await ShellAsync();
        using TestHome _ = home;
        shell.Choose(shell.Options[1]);
        Assert.True(shell.IsListLayout);
        Assert.Equal(LibraryLayout.List, Settings.Load().LibraryLayout);
    }

    [AvaloniaFact]
    public unsafe void A_virtual_pad_fills_slot_one_and_its_A_button_opens_the_selected_game()
    {
        using TestHome home = new TestHome();
        home.Write("Config/games.json", """[{ "Title": "Sample Racer", "TitleId": "4D5307E6" }]""");
        using GamepadService pads = new GamepadService();
        MainWindowViewModel shell = new MainWindowViewModel(home.Settings, pads);
        pads.ActionPressed += action => shell.Navigate(action);
        // SDL requires version to equal the struct size. Six axes and the full button count give a
        // complete standard gamepad.
        SDL_VirtualJoystickDesc desc = new SDL_VirtualJoystickDesc
        {
            version = (uint)sizeof(SDL_VirtualJoystickDesc),
            type = (ushort)SDL_JoystickType.SDL_JOYSTICK_TYPE_GAMEPAD,
            naxes = 6,
            nbuttons = (ushort)SDL_GamepadButton.SDL_GAMEPAD_BUTTON_COUNT
        };
        SDL_JoystickID id = SDL_AttachVirtualJoystick(&desc);
        SDL_Joystick* joystick = SDL_OpenJoystick(id);
        try
        {
            // The first poll fills slot one only and opens nothing.
            pads.Poll();
            Assert.True(pads.Slots[0].IsConnected);
            Assert.False(pads.Slots[1].IsConnected);
            Assert.False(shell.HasModal);

            SDL_SetJoystickVirtualButton(joystick, (int)SDL_GamepadButton.SDL_GAMEPAD_BUTTON_SOUTH, true);
            // Virtual input only takes effect after SDL updates joysticks, so this must come
            // before Poll.
            SDL_UpdateJoysticks();
            pads.Poll();

            // South is the A button. It opens the selected game, here the only one.
            Assert.Equal("Sample Racer", Assert.IsType<GameModalViewModel>(shell.TopModal).Game.Title);
        }
        finally
        {
            // The pad is always detached so a failing assert does not leave it attached for later
            // tests.
            SDL_CloseJoystick(joystick);
            SDL_DetachVirtualJoystick(id);
        }
    }
}

/*
 * Opens the two real windows headlessly and drives them as a user would. The desktop test finds
 * the About page's credit button in the visual tree and runs its command against a recording
 * launcher. The big-screen test seeds a game list, moves and selects with key presses, then
 * inspects the modal held by the shell view model. Dispatcher.UIThread.RunJobs runs after showing
 * a window, switching tabs and pressing keys, so queued layout and binding work finishes before
 * the visual tree is searched.
 */
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Avalonia.Threading;
using Avalonia.VisualTree;
using CommunityToolkit.Mvvm.Input;
using XeniaManager.BigScreen.Controls.Cards;
using XeniaManager.BigScreen.ViewModels.Modals;
using XeniaManager.BigScreen.ViewModels.Shell;
using XeniaManager.BigScreen.Views;
using XeniaManager.Core.ViewModels;
using XeniaManager.Views;
using XeniaManager.Views.Pages;

namespace XeniaManager.Tests;

public class WindowTests
{
    [AvaloniaFact]
    public async Task Desktop_window_holds_both_pages_and_a_credit_row_opens_its_url()
    {
        using TestHome home = new TestHome();
        MainWindow window = new MainWindow(home.Settings);
        window.Show();
        TabControl tabs = (TabControl)window.Content!;
        // The tab order is fixed: Manage first, About second.
        ManagePage manage = Assert.IsType<ManagePage>(((TabItem)tabs.Items[0]!).Content);
        AboutPage about = Assert.IsType<AboutPage>(((TabItem)tabs.Items[1]!).Content);
        Assert.IsType<ManagePageViewModel>(manage.DataContext);
        RecordingLauncher launcher = new RecordingLauncher();
        ((AboutPageViewModel)about.DataContext!).Launcher = launcher;

        // Selecting the tab and then running the queued jobs builds the About page's buttons
        // before they are searched.
        tabs.SelectedIndex = 1;
        Dispatcher.UIThread.RunJobs();
        Button credit = about.GetVisualDescendants().OfType<Button>().First(button => button.CommandParameter is "https://github.com/NLog/NLog");
        // The command is awaited directly with its parameter instead of simulating a click.
        await ((IAsyncRelayCommand)credit.Command!).ExecuteAsync(credit.CommandParameter);

        Assert.Equal(new[] { "https://github.com/NLog/NLog" }, launcher.Opened);
    }

    [AvaloniaFact]
    public void Big_screen_window_shows_the_library_and_keys_open_a_game()
    {
        using TestHome home = new TestHome();
        home.Write("Config/games.json", """[{ "Title": "Sample Racer", "TitleId": "4D5307E6" }, { "Title": "Sample Quest", "TitleId": "41560817" }]""");
        BigScreenWindow window = new BigScreenWindow(home.Settings);
        window.Show();
        Dispatcher.UIThread.RunJobs();

        Assert.Equal(new[] { "Sample Racer", "Sample Quest" },
            window.GetVisualDescendants().OfType<LibraryCard>().Select(card => ((BigScreen.ViewModels.LibraryGameViewModel)card.DataContext!).Title));
        // Right moves from the first card to the second, so Enter is expected to open Sample
        // Quest.
        window.KeyPress(Key.Right, RawInputModifiers.None, PhysicalKey.ArrowRight, null);
        window.KeyPress(Key.Enter, RawInputModifiers.None, PhysicalKey.Enter, null);
        Dispatcher.UIThread.RunJobs();

        MainWindowViewModel shell = (MainWindowViewModel)window.DataContext!;
        Assert.Equal("Sample Quest", Assert.IsType<GameModalViewModel>(shell.TopModal).Game.Title);
        Assert.Equal(5, window.GetVisualDescendants().OfType<GameActionRow>().Count());
        window.KeyPress(Key.Escape, RawInputModifiers.None, PhysicalKey.Escape, null);
        Assert.False(shell.HasModal);
    }
}

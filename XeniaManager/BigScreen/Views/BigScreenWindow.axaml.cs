using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Threading;
using Avalonia.VisualTree;
using XeniaManager.BigScreen.Input;
using XeniaManager.BigScreen.ViewModels.Modals;
using XeniaManager.BigScreen.ViewModels.Shell;
using XeniaManager.Core.Configuration;

namespace XeniaManager.BigScreen.Views;

/// <summary>
/// Big Screen mode, full screen: keys, clicks and pad buttons all go to the shell's navigation
/// </summary>
public partial class BigScreenWindow : Window
{
    private static readonly Dictionary<Key, NavigationAction> KeyActions = new Dictionary<Key, NavigationAction>
    {
        [Key.Up] = NavigationAction.Up,
        [Key.Down] = NavigationAction.Down,
        [Key.Left] = NavigationAction.Left,
        [Key.Right] = NavigationAction.Right,
        [Key.Enter] = NavigationAction.Accept,
        [Key.Escape] = NavigationAction.Back
    };

    private readonly MainWindowViewModel _viewModel;
    private readonly GamepadService _gamepads = new GamepadService();
    private readonly DispatcherTimer _padTimer;

    public BigScreenWindow(Settings settings)
    {
        InitializeComponent();
        _viewModel = new MainWindowViewModel(settings, _gamepads) { RequestClose = Close };
        DataContext = _viewModel;
        AddHandler(KeyDownEvent, OnKeyDown, RoutingStrategies.Tunnel);
        AddHandler(Button.ClickEvent, OnItemActivated, RoutingStrategies.Bubble);
        AddHandler(TappedEvent, OnItemActivated, RoutingStrategies.Bubble);
        _gamepads.ActionPressed += action => _viewModel.Navigate(action);
        _padTimer = new DispatcherTimer(TimeSpan.FromMilliseconds(50), DispatcherPriority.Input, (_, _) => _gamepads.Poll());
        _padTimer.Start();
        SizeChanged += (_, e) => _viewModel.GridColumns = Math.Max(1, (int)((e.NewSize.Width - 96) / (365 + 24)));
        Closed += (_, _) =>
        {
            _padTimer.Stop();
            _gamepads.Dispose();
        };
    }

    /// <summary>
    /// The gallery's arrows move by the screenshots that its wrap panel fits in a row
    /// </summary>
    private void OnGallerySizeChanged(object? sender, SizeChangedEventArgs e) =>
        ((GalleryPaneViewModel)((Control)sender!).DataContext!).GridColumns = Math.Max(1, (int)(e.NewSize.Width / (320 + 16)));

    private void OnKeyDown(object? sender, KeyEventArgs e)
    {
        // Left and right move the caret of a text box instead of the selection
        if (!KeyActions.TryGetValue(e.Key, out NavigationAction action)
            || (e.Source is TextBox && action is NavigationAction.Left or NavigationAction.Right))
        {
            return;
        }
        e.Handled = _viewModel.Navigate(action);
    }

    /// <summary>
    /// A click or tap on an item of the library, the header or a modal chooses that item
    /// </summary>
    private void OnItemActivated(object? sender, RoutedEventArgs e)
    {
        if (e.Source is not Control source || (e is TappedEventArgs && source.FindAncestorOfType<Button>(true) != null))
        {
            return;
        }
        if (source.DataContext is { } item and not INavigable and not MainWindowViewModel)
        {
            _viewModel.Choose(item);
        }
    }
}

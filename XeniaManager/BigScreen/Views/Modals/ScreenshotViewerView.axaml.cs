using Avalonia.Controls;
using Avalonia.Interactivity;
using XeniaManager.BigScreen.ViewModels.Modals;

namespace XeniaManager.BigScreen.Views.Modals;

/// <summary>
/// Code-behind for the fullscreen screenshot viewer overlay. The ``<- / ->``
/// chevrons live in the view tree so the user always has a visible, mouseable
/// way to step through the gallery.
/// </summary>
public partial class ScreenshotViewerView : UserControl
{
    public ScreenshotViewerView()
    {
        InitializeComponent();
    }

    private void OnPrevClick(object? sender, RoutedEventArgs e)
    {
        // Clicks do nothing unless DataContext is the viewer view model; the button is only
        // visible while HasPrevious is true.
        if (DataContext is ScreenshotViewerViewModel vm) vm.Step(-1);
    }

    private void OnNextClick(object? sender, RoutedEventArgs e)
    {
        // Same guard, stepping forward; visible only while HasNext is true.
        if (DataContext is ScreenshotViewerViewModel vm) vm.Step(1);
    }
}

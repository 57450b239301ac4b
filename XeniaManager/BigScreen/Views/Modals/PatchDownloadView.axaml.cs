/*
 * Turns taps in the results list into a selection on the view model. A bubbling tap handler walks
 * up from the tapped control to the nearest Border with the "download-row" class and passes that
 * row's item to SelectResult.
 */
using System.Linq;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.VisualTree;
using XeniaManager.BigScreen.ViewModels.Items;
using XeniaManager.BigScreen.ViewModels.Modals;

namespace XeniaManager.BigScreen.Views.Modals;

public partial class PatchDownloadView : UserControl
{
    public PatchDownloadView()
    {
        InitializeComponent();
        // handledEventsToo lets the handler still receive taps that controls inside a row have
        // already marked handled.
        ResultsList.AddHandler(TappedEvent, OnResultTapped, RoutingStrategies.Bubble, handledEventsToo: true);
    }

    private void OnResultTapped(object? sender, TappedEventArgs e)
    {
        if (e.Source is not Control { } source) return;
        if (DataContext is not PatchDownloadViewModel vm) return;

        // Taps outside any row, or on a row whose DataContext is not a PatchDownloadItemViewModel,
        // leave the selection unchanged.
        if (source.GetSelfAndVisualAncestors()
                .OfType<Border>()
                .FirstOrDefault(b => b.Classes.Contains("download-row")) is not { } border
            || border.DataContext is not PatchDownloadItemViewModel row)
            return;

        vm.SelectResult(row);
    }
}

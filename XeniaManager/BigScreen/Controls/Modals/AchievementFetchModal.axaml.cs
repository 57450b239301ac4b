/*
 * Shows achievement-fetch options, focusing the selected one once loaded and passing any clicked
 * option to the view model's SelectOption.
 */
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Threading;
using XeniaManager.BigScreen.ViewModels.Items;
using XeniaManager.BigScreen.ViewModels.Modals;

// ReSharper disable once CheckNamespace
namespace XeniaManager.BigScreen.Controls.Modals;

public partial class AchievementFetchModal : UserControl
{
    public AchievementFetchModal()
    {
        InitializeComponent();
        Loaded += OnLoaded;
        // One bubbling handler on the list catches clicks from every option button.
        OptionList.AddHandler(Button.ClickEvent, OnOptionClick, RoutingStrategies.Bubble);
    }

    //Focus the selected option on open.
    private void OnLoaded(object? sender, RoutedEventArgs e) =>
        Dispatcher.UIThread.Post(() =>
        {
            if (DataContext is not AchievementFetchViewModel viewModel)
                return;

            // FindIndex gives -1 when no option is selected, so focus falls back to the first
            // container.
            int index = viewModel.Options.FindIndex(option => option.IsSelected);

            if (OptionList.ContainerFromIndex(index < 0 ? 0 : index) is Control container)
                container.Focus();
        });

    private void OnOptionClick(object? sender, RoutedEventArgs e)
    {
        // Clicks are ignored when the source's DataContext is not an option item or the modal has
        // no AchievementFetchViewModel.
        if (e.Source is Control source && source.DataContext is AchievementFetchOptionItemViewModel option &&
            DataContext is AchievementFetchViewModel viewModel)
            viewModel.SelectOption(option);
    }
}

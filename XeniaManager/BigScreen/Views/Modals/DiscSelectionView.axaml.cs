using Avalonia.Controls;
using Avalonia.Interactivity;
using XeniaManager.BigScreen.ViewModels.Items;
using XeniaManager.BigScreen.ViewModels.Modals;

namespace XeniaManager.BigScreen.Views.Modals;

public partial class DiscSelectionView : UserControl
{
    public DiscSelectionView()
    {
        InitializeComponent();

        DiscList.AddHandler(Button.ClickEvent, OnDiscClick, RoutingStrategies.Bubble);
    }

    private void OnDiscClick(object? sender, RoutedEventArgs e)
    {
        if (e.Source is Control { DataContext: DiscOptionItemViewModel row }
            && DataContext is DiscSelectionViewModel vm)
        {
            vm.SelectDisc(row);
        }
    }

}

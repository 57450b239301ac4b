using XeniaManager.BigScreen.Controls.Cards;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Shapes;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Data.Core;
using Avalonia.Data.Core.Plugins;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Markup.Xaml.Styling;
using Avalonia.Media;
using Avalonia.Media.Transformation;
using Avalonia.Metadata;
using Avalonia.Styling;
using XeniaManager.BigScreen.ViewModels.Items;
using XeniaManager.BigScreen.ViewModels.Modals;

namespace XeniaManager.BigScreen.Views.Modals;

public partial class DiscSelectionView : UserControl
{
    public DiscSelectionView()
    {
        InitializeComponent();

        ((Avalonia.Interactivity.Interactive)DiscList).AddHandler<RoutedEventArgs>(
            Button.ClickEvent,
            OnDiscClick,
            Avalonia.Interactivity.RoutingStrategies.Bubble,
            handledEventsToo: false);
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

using Avalonia.Controls;

namespace XeniaManager.BigScreen.Views.Modals;

public partial class GamertagEntryView : UserControl
{
    public GamertagEntryView()
    {
        InitializeComponent();
        AttachedToVisualTree += (_, _) => GamertagBox.Focus();
    }
}

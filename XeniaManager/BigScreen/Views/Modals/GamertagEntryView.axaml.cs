using Avalonia.Controls;

namespace XeniaManager.BigScreen.Views.Modals;

public partial class GamertagEntryView : UserControl
{
    public GamertagEntryView()
    {
        InitializeComponent();
        Loaded += (_, _) => GamertagBox.Focus();
    }
}

using Avalonia.Controls;

namespace XeniaManager.BigScreen.Views.Modals;

public partial class ControllersView : UserControl
{
    public ControllersView() => InitializeComponent();
}

using Avalonia.Controls;

namespace XeniaManager.BigScreen.Views.Modals;

public partial class GameModalView : UserControl
{
    public GameModalView() => InitializeComponent();
}

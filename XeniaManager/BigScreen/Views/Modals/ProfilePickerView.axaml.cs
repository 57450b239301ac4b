using Avalonia.Controls;

namespace XeniaManager.BigScreen.Views.Modals;

public partial class ProfilePickerView : UserControl
{
    public ProfilePickerView() => InitializeComponent();
}

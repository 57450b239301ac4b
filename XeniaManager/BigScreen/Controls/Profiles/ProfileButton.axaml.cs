/*
 * Button whose click, after standard Button handling, opens the profile picker through the main
 * window view model.
 */
using Avalonia.Controls;
using XeniaManager.BigScreen.ViewModels.Shell;

namespace XeniaManager.BigScreen.Controls.Profiles;

public partial class ProfileButton : Button {
    public ProfileButton() {
        InitializeComponent();
    }

    protected override void OnClick() {
        base.OnClick();
        // A null or any other DataContext makes the click do nothing further.
        if (DataContext is MainWindowViewModel vm) vm.OpenProfilePicker();
    }
}

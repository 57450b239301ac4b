/*
 * Avalonia button whose content and look come from its companion XAML, loaded when constructed.
 */
using Avalonia.Controls;

namespace XeniaManager.BigScreen.Controls.Profiles;

public partial class ProfileRow : Button
{
    public ProfileRow()
    {
        InitializeComponent();
    }
}

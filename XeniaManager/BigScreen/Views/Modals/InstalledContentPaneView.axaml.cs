/*
 * Avalonia user control whose constructor only builds the UI its XAML markup defines.
 */
using Avalonia.Controls;
namespace XeniaManager.BigScreen.Views.Modals;

public partial class InstalledContentPaneView : UserControl
{
    public InstalledContentPaneView()
    {
        InitializeComponent();
    }
}

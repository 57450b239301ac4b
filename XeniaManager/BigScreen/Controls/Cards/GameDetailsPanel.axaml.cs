/*
 * Avalonia user control whose code only loads its XAML-defined layout.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace XeniaManager.BigScreen.Controls.Cards;

public partial class GameDetailsPanel : UserControl
{
    public GameDetailsPanel()
    {
        // Without this call the panel shows none of its XAML content.
        this.InitializeComponent();
    }
}

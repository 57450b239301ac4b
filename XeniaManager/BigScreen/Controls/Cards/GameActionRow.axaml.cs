/*
 * A button whose look comes from its paired XAML markup.
 */
using Avalonia.Controls;

namespace XeniaManager.BigScreen.Controls.Cards;

public partial class GameActionRow : Button
{
    public GameActionRow()
    {
        // Loads the control's content from that XAML when constructed.
        InitializeComponent();
    }
}

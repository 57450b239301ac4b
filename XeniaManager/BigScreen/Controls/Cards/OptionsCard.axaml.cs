/*
 * Code-behind for an Avalonia user control that loads its markup layout when constructed.
 */
using Avalonia.Controls;

namespace XeniaManager.BigScreen.Controls.Cards;

public partial class OptionsCard : UserControl
{
    public OptionsCard()
    {
        InitializeComponent();
    }
}

/*
 * Button subclass whose look is defined in its paired AXAML markup.
 */
using Avalonia.Controls;

namespace XeniaManager.BigScreen.Controls.Cards;

public partial class DiscOptionCard : Button
{
    /// <summary>
    /// Builds the card's layout from that markup on construction.
    /// </summary>
    public DiscOptionCard() => InitializeComponent();
}

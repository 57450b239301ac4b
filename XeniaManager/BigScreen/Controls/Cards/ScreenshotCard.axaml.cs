/*
 * Avalonia user control code-behind whose constructor builds the layout defined in its markup.
 */
using Avalonia.Controls;

namespace XeniaManager.BigScreen.Controls.Cards;

public partial class ScreenshotCard : UserControl
{
    public ScreenshotCard()
    {
        InitializeComponent();
    }
}

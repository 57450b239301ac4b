/*
 * A Button subclass whose content and look come from its paired XAML markup.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace XeniaManager.BigScreen.Controls.Cards;

public partial class AchievementRow : Button
{
    public AchievementRow()
    {
        InitializeComponent();
    }
}

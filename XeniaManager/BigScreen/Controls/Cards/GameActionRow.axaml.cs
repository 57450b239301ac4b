using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Layout;
using Avalonia.Media;
using FluentIcons.Avalonia.Fluent;

namespace XeniaManager.BigScreen.Controls.Cards;

public partial class GameActionRow : Button
{
    public GameActionRow()
    {
        // Loads the XAML template, whose selected class follows the bound item's IsSelected.
        InitializeComponent();
    }
}

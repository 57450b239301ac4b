using Avalonia;
using Avalonia.Controls;
using Avalonia.Layout;
using FluentIcons.Avalonia.Fluent;
using FluentIcons.Common;

namespace XeniaManager.BigScreen.Controls.Primitives;

/// <summary>
/// An icon followed by a value, such as a play count or a size
/// </summary>
public class IconStat : UserControl
{
    public static readonly StyledProperty<Symbol> IconProperty = AvaloniaProperty.Register<IconStat, Symbol>(nameof(Icon));
    public static readonly StyledProperty<string?> StatProperty = AvaloniaProperty.Register<IconStat, string?>(nameof(Stat));
    public static readonly StyledProperty<double> IconSizeProperty = AvaloniaProperty.Register<IconStat, double>(nameof(IconSize), 20);
    public static readonly StyledProperty<double> SpacingProperty = AvaloniaProperty.Register<IconStat, double>(nameof(Spacing), 8);

    public Symbol Icon { get => GetValue(IconProperty); set => SetValue(IconProperty, value); }
    public string? Stat { get => GetValue(StatProperty); set => SetValue(StatProperty, value); }
    public double IconSize { get => GetValue(IconSizeProperty); set => SetValue(IconSizeProperty, value); }
    public double Spacing { get => GetValue(SpacingProperty); set => SetValue(SpacingProperty, value); }

    public IconStat()
    {
        SymbolIcon icon = new SymbolIcon { VerticalAlignment = VerticalAlignment.Center, [!SymbolIcon.SymbolProperty] = this[!IconProperty], [!FontSizeProperty] = this[!IconSizeProperty] };
        icon.Bind(SymbolIcon.ForegroundProperty, icon.GetResourceObservable("TextSecondary"));
        TextBlock text = new TextBlock { VerticalAlignment = VerticalAlignment.Center, [!TextBlock.TextProperty] = this[!StatProperty] };
        text.Bind(TextBlock.ForegroundProperty, text.GetResourceObservable("TextPrimary"));
        Content = new StackPanel { Orientation = Orientation.Horizontal, [!StackPanel.SpacingProperty] = this[!SpacingProperty], Children = { icon, text } };
    }
}

using Avalonia;
using Avalonia.Controls;
using Avalonia.Layout;
using Avalonia.Media;
using FluentIcons.Avalonia.Fluent;
using FluentIcons.Common;

namespace XeniaManager.BigScreen.Controls.Primitives;

/// <summary>
/// A large symbol over a message, shown where a list has nothing to show
/// </summary>
public class EmptyState : UserControl
{
    public static readonly StyledProperty<Symbol> SymbolProperty = AvaloniaProperty.Register<EmptyState, Symbol>(nameof(Symbol));
    public static readonly StyledProperty<string?> TextProperty = AvaloniaProperty.Register<EmptyState, string?>(nameof(Text));

    public Symbol Symbol { get => GetValue(SymbolProperty); set => SetValue(SymbolProperty, value); }
    public string? Text { get => GetValue(TextProperty); set => SetValue(TextProperty, value); }

    public EmptyState()
    {
        SymbolIcon icon = new SymbolIcon { FontSize = 56, HorizontalAlignment = HorizontalAlignment.Center, [!SymbolIcon.SymbolProperty] = this[!SymbolProperty] };
        icon.Bind(SymbolIcon.ForegroundProperty, icon.GetResourceObservable("TextSecondary"));
        TextBlock text = new TextBlock { FontSize = 22, TextAlignment = TextAlignment.Center, TextWrapping = TextWrapping.Wrap, [!TextBlock.TextProperty] = this[!TextProperty] };
        text.Bind(TextBlock.ForegroundProperty, text.GetResourceObservable("TextSecondary"));
        Content = new StackPanel { Spacing = 16, VerticalAlignment = VerticalAlignment.Center, Children = { icon, text } };
    }
}

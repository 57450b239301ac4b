using Avalonia;
using Avalonia.Controls;
using Avalonia.Layout;
using Avalonia.Media;

namespace XeniaManager.BigScreen.Controls.Primitives;

/// <summary>
/// A pad button letter in a coloured circle, followed by what the button does
/// </summary>
public class InputHint : UserControl
{
    public static readonly StyledProperty<string?> CharProperty = AvaloniaProperty.Register<InputHint, string?>(nameof(Char));
    public static readonly StyledProperty<IBrush?> KeyColourProperty = AvaloniaProperty.Register<InputHint, IBrush?>(nameof(KeyColour));
    public static readonly StyledProperty<string?> TextProperty = AvaloniaProperty.Register<InputHint, string?>(nameof(Text));

    public string? Char { get => GetValue(CharProperty); set => SetValue(CharProperty, value); }
    public IBrush? KeyColour { get => GetValue(KeyColourProperty); set => SetValue(KeyColourProperty, value); }
    public string? Text { get => GetValue(TextProperty); set => SetValue(TextProperty, value); }

    public InputHint()
    {
        Border key = new Border
        {
            Width = 30,
            Height = 30,
            CornerRadius = new CornerRadius(15),
            [!Border.BackgroundProperty] = this[!KeyColourProperty],
            Child = new TextBlock
            {
                FontWeight = FontWeight.Bold,
                Foreground = Brushes.White,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
                [!TextBlock.TextProperty] = this[!CharProperty]
            }
        };
        TextBlock text = new TextBlock { FontSize = 18, VerticalAlignment = VerticalAlignment.Center, [!TextBlock.TextProperty] = this[!TextProperty] };
        text.Bind(TextBlock.ForegroundProperty, text.GetResourceObservable("TextPrimary"));
        Content = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 10, Margin = new Thickness(0, 0, 24, 0), Children = { key, text } };
    }
}

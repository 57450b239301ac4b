/*
 * Shows a status line above a 0–100 progress bar, inside a card that is visible only while IsOpen
 * is true. The owner drives everything through four properties. StatusText becomes the header
 * title, Progress fills the bar, and ShowIconBackground passes straight to the header, which
 * always shows the download icon.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Layout;
using FluentIcons.Common;

namespace XeniaManager.Controls.Cards;

/// <summary>
/// Card with a status text and a progress bar, shown only while IsOpen is true
/// </summary>
public class DownloadProgressCard : CustomCard
{
    public static readonly StyledProperty<bool> IsOpenProperty = AvaloniaProperty.Register<DownloadProgressCard, bool>(nameof(IsOpen));
    /// <summary>
    /// AddOwner shares CardHeader's property, so the card and its header use the same property and
    /// default value.
    /// </summary>
    public static readonly StyledProperty<bool> ShowIconBackgroundProperty = CardHeader.ShowIconBackgroundProperty.AddOwner<DownloadProgressCard>();
    public static readonly StyledProperty<string?> StatusTextProperty = AvaloniaProperty.Register<DownloadProgressCard, string?>(nameof(StatusText));
    public static readonly StyledProperty<double> ProgressProperty = AvaloniaProperty.Register<DownloadProgressCard, double>(nameof(Progress));

    public bool IsOpen { get => GetValue(IsOpenProperty); set => SetValue(IsOpenProperty, value); }
    public bool ShowIconBackground { get => GetValue(ShowIconBackgroundProperty); set => SetValue(ShowIconBackgroundProperty, value); }
    public string? StatusText { get => GetValue(StatusTextProperty); set => SetValue(StatusTextProperty, value); }
    public double Progress { get => GetValue(ProgressProperty); set => SetValue(ProgressProperty, value); }

    public DownloadProgressCard()
    {
        // 24 on the left and right, 12 above and nothing below.
        Margin = new Thickness(24, 12, 24, 0);
        // A one-way binding: setting IsOpen hides or shows the whole card.
        this[!IsVisibleProperty] = this[!IsOpenProperty];
        CardHeader header = new CardHeader
        {
            Icon = Symbol.ArrowDownload,
            [!CardHeader.ShowIconBackgroundProperty] = this[!ShowIconBackgroundProperty],
            [!CardHeader.TitleProperty] = this[!StatusTextProperty]
        };
        // Progress is a percentage, so 50 fills half the bar; the bar keeps values outside 0–100
        // within its range.
        ProgressBar bar = new ProgressBar { Minimum = 0, Maximum = 100, HorizontalAlignment = HorizontalAlignment.Stretch, [!ProgressBar.ValueProperty] = this[!ProgressProperty] };
        Content = new StackPanel { Spacing = 8, Children = { header, bar } };
    }
}

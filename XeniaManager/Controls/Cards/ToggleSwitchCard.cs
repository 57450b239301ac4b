/*
 * A card made of a CardHeader whose action area holds a ToggleSwitch. The card's icon, title,
 * description and icon-background properties are forwarded one-way to the header. IsChecked is
 * linked both ways with the switch, so a click on the switch updates the card's property and
 * whatever it is bound to. Command is handed to the switch, which runs it on each click.
 */
using System.Windows.Input;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;

namespace XeniaManager.Controls.Cards;

/// <summary>
/// Card with a header and a toggle switch that runs an optional command when flipped
/// </summary>
public class ToggleSwitchCard : CustomCard
{
    /// <summary>
    /// AddOwner reuses CardHeader's properties, so the card exposes the same properties with the
    /// same defaults the header has.
    /// </summary>
    public static readonly StyledProperty<FluentIcons.Common.Symbol> IconProperty = CardHeader.IconProperty.AddOwner<ToggleSwitchCard>();
    public static readonly StyledProperty<bool> ShowIconBackgroundProperty = CardHeader.ShowIconBackgroundProperty.AddOwner<ToggleSwitchCard>();
    public static readonly StyledProperty<string?> TitleProperty = CardHeader.TitleProperty.AddOwner<ToggleSwitchCard>();
    public static readonly StyledProperty<string?> DescriptionProperty = CardHeader.DescriptionProperty.AddOwner<ToggleSwitchCard>();
    /// <summary>
    /// Nullable to match ToggleButton.IsChecked; the default is false, and bindings made on this
    /// property are two-way unless they say otherwise, so a view model's value follows the switch.
    /// </summary>
    public static readonly StyledProperty<bool?> IsCheckedProperty =
        AvaloniaProperty.Register<ToggleSwitchCard, bool?>(nameof(IsChecked), false, defaultBindingMode: BindingMode.TwoWay);
    public static readonly StyledProperty<ICommand?> CommandProperty = AvaloniaProperty.Register<ToggleSwitchCard, ICommand?>(nameof(Command));

    public FluentIcons.Common.Symbol Icon { get => GetValue(IconProperty); set => SetValue(IconProperty, value); }
    public bool ShowIconBackground { get => GetValue(ShowIconBackgroundProperty); set => SetValue(ShowIconBackgroundProperty, value); }
    public string? Title { get => GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
    public string? Description { get => GetValue(DescriptionProperty); set => SetValue(DescriptionProperty, value); }
    public bool? IsChecked { get => GetValue(IsCheckedProperty); set => SetValue(IsCheckedProperty, value); }
    public ICommand? Command { get => GetValue(CommandProperty); set => SetValue(CommandProperty, value); }

    public ToggleSwitchCard()
    {
        ToggleSwitch toggle = new ToggleSwitch
        {
            [!!ToggleButton.IsCheckedProperty] = this[!!IsCheckedProperty],
            [!Button.CommandProperty] = this[!CommandProperty]
        };
        Content = new CardHeader
        {
            [!CardHeader.IconProperty] = this[!IconProperty],
            [!CardHeader.ShowIconBackgroundProperty] = this[!ShowIconBackgroundProperty],
            [!CardHeader.TitleProperty] = this[!TitleProperty],
            [!CardHeader.DescriptionProperty] = this[!DescriptionProperty],
            ActionContent = toggle
        };
    }
}

/*
 * Draws a bordered, rounded panel around whatever Content is set. The constructor sets a padding
 * of 16, a corner radius of 8 and a 1-wide border. It takes the background and border brushes from
 * theme resources, and a code-built template passes these card properties on to a Border that
 * wraps a ContentPresenter.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Templates;
using Avalonia.Media;

namespace XeniaManager.Controls.Cards;

/// <summary>
/// Rounded, bordered card that hosts the content of a page section
/// </summary>
public class CustomCard : ContentControl
{
    public CustomCard()
    {
        Padding = new Thickness(16);
        CornerRadius = new CornerRadius(8);
        BorderThickness = new Thickness(1);
        // GetResourceObservable pushes a new brush whenever the resource changes, so the card
        // follows a theme switch without being rebuilt.
        this.Bind(BackgroundProperty, this.GetResourceObservable("CardBackgroundFillColorDefaultBrush"));
        this.Bind(BorderBrushProperty, this.GetResourceObservable("CardStrokeColorDefaultBrush"));
        // Each [!X] = card[!Y] is a one-way template binding, so changing Padding, CornerRadius or
        // the brushes on the card later still reaches the Border; the presenter's name is the one
        // ContentControl looks for to adopt it as its content presenter.
        Template = new FuncControlTemplate<CustomCard>((card, _) => new Border
        {
            [!Border.BackgroundProperty] = card[!BackgroundProperty],
            [!Border.BorderBrushProperty] = card[!BorderBrushProperty],
            [!Border.BorderThicknessProperty] = card[!BorderThicknessProperty],
            [!Border.CornerRadiusProperty] = card[!CornerRadiusProperty],
            [!Border.PaddingProperty] = card[!PaddingProperty],
            Child = new ContentPresenter
            {
                Name = "PART_ContentPresenter",
                [!ContentPresenter.ContentProperty] = card[!ContentProperty]
            }
        });
    }
}

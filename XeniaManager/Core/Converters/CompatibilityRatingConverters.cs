/*
 * Two one-way binding converters for a compatibility rating, each used through its static
 * Instance. The text converter looks up the resource key "Compatibility.<name>", and the colour
 * converter picks a fixed brush. ConvertBack throws NotSupportedException in both, so they only
 * work in one-way bindings.
 */
using System.Globalization;
using Avalonia.Data.Converters;
using Avalonia.Media;
using XeniaManager.Core.Models;

namespace XeniaManager.Core.Converters;

/// <summary>
/// Display text of a compatibility rating
/// </summary>
public class CompatibilityRatingToStringConverter : IValueConverter
{
    public static readonly CompatibilityRatingToStringConverter Instance = new CompatibilityRatingToStringConverter();

    /// <summary>
    /// Loads gives the key "Compatibility.Loads"; Strings.Get returns the key itself when no such
    /// resource exists, and any value that is not a rating gives null.
    /// </summary>
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        value is CompatibilityRating rating ? Strings.Get($"Compatibility.{rating}") : null;

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) => throw new NotSupportedException();
}

/// <summary>
/// Colour of a compatibility rating, from red (unplayable) to green (playable)
/// </summary>
public class CompatibilityRatingColorConverter : IValueConverter
{
    public static readonly CompatibilityRatingColorConverter Instance = new CompatibilityRatingColorConverter();

    /// <summary>
    /// Unknown, null and any other value fall through to gray.
    /// </summary>
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) => value switch
    {
        CompatibilityRating.Unplayable => Brushes.Red,
        CompatibilityRating.Loads => Brushes.Orange,
        CompatibilityRating.Gameplay => Brushes.Gold,
        CompatibilityRating.Playable => Brushes.LimeGreen,
        _ => Brushes.Gray
    };

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) => throw new NotSupportedException();
}

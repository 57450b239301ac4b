/*
 * Two one-way converters for an emulator build, used through their static Instance fields. One
 * picks a symbol for the build, and the other looks up its display name under the resource key
 * "Xenia.<name>". ConvertBack throws NotSupportedException in both.
 */
using System.Globalization;
using Avalonia.Data.Converters;
using FluentIcons.Common;
using XeniaManager.Core.Models;

namespace XeniaManager.Core.Converters;

/// <summary>
/// Symbol of an emulator build, the same symbols the Manage page shows for each build
/// </summary>
public class XeniaVersionToIconConverter : IValueConverter
{
    public static readonly XeniaVersionToIconConverter Instance = new XeniaVersionToIconConverter();

    /// <summary>
    /// Each of the three builds has its own symbol; Games appears only for values that are not a
    /// known build, null included.
    /// </summary>
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) => value switch
    {
        XeniaVersion.Canary => Symbol.XboxController,
        XeniaVersion.Netplay => Symbol.Globe,
        XeniaVersion.Mousehook => Symbol.Keyboard,
        _ => Symbol.Games
    };

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) => throw new NotSupportedException();
}

/// <summary>
/// Display name of an emulator build
/// </summary>
public class XeniaVersionToStringConverter : IValueConverter
{
    public static readonly XeniaVersionToStringConverter Instance = new XeniaVersionToStringConverter();

    /// <summary>
    /// Canary gives the key "Xenia.Canary"; when the resource is missing, the key itself is shown.
    /// </summary>
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        value is XeniaVersion version ? Strings.Get($"Xenia.{version}") : null;

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) => throw new NotSupportedException();
}

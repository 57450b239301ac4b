using Avalonia;
using Avalonia.Controls;

namespace XeniaManager.Core;

/// <summary>
/// Looks up a string resource by key for text that view models build
/// </summary>
public static class Strings
{
    public static string Get(string key, params object?[] args)
    {
        string format = Application.Current?.TryGetResource(key, null, out object? value) == true && value is string text ? text : key;
        return args.Length == 0 ? format : string.Format(format, args);
    }
}

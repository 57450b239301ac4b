/*
 * Reads and writes files with one options set: indented output, case-insensitive property names
 * and enums written as names. Read gives default (null for classes) when the file does not exist.
 * Write creates the folder first.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace XeniaManager.Core;

/// <summary>
/// Reads and writes the program's JSON files with one set of options
/// </summary>
public static class Json
{
    public static readonly JsonSerializerOptions Options = new JsonSerializerOptions
    {
        WriteIndented = true,
        PropertyNameCaseInsensitive = true,
        Converters = { new JsonStringEnumConverter() }
    };

    /// <summary>
    /// A file that exists but holds bad JSON throws JsonException.
    /// </summary>
    public static T? Read<T>(string path) => File.Exists(path) ? JsonSerializer.Deserialize<T>(File.ReadAllText(path), Options) : default;

    public static void Write<T>(string path, T value)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(path)!);
        File.WriteAllText(path, JsonSerializer.Serialize(value, Options));
    }
}

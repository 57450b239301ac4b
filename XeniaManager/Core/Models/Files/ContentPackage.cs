using System.Buffers.Binary;
using System.Text;

namespace XeniaManager.Core.Models.Files;

/// <summary>
/// The header of a game package (content): content type, title id, display name and thumbnail
/// </summary>
public class ContentPackage
{
    private static readonly string[] Magics = { "CON ", "LIVE", "PIRS" };

    private static readonly Dictionary<uint, string> ContentTypeNames = new Dictionary<uint, string>
    {
        [0x1] = "Saved Game",
        [0x2] = "Downloadable Content",
        [0x3] = "Publisher",
        [0x80000] = "Game Demo",
        [0xB0000] = "Title Update",
        [0xD0000] = "Arcade Title"
    };

    public uint ContentType { get; init; }
    public string TitleId { get; init; } = "";
    public string DisplayName { get; init; } = "";
    public byte[]? Thumbnail { get; init; }

    public string ContentTypeName => ContentTypeNames.TryGetValue(ContentType, out string? name) ? name : $"{ContentType:X8}";

    /// <summary>
    /// Folder of the package inside a content folder
    /// </summary>
    public string InstallFolder(string contentFolder) => Path.Combine(contentFolder, "0000000000000000", TitleId, ContentType.ToString("X8"));

    /// <summary>
    /// Reads a package's header; a file that is not a package gives an InvalidDataException
    /// </summary>
    public static ContentPackage Read(string path)
    {
        using FileStream file = File.OpenRead(path);
        byte[] data = new byte[0x171A];
        if (file.ReadAtLeast(data, data.Length, false) < data.Length || !Magics.Contains(Encoding.ASCII.GetString(data, 0, 4)))
        {
            throw new InvalidDataException($"{Path.GetFileName(path)} is not a game package");
        }
        // The thumbnail follows the header; only the header and the thumbnail are read, not the whole package
        byte[] thumbnail = new byte[Math.Clamp(BinaryPrimitives.ReadUInt32BigEndian(data.AsSpan(0x1712)), 0, 1 << 20)];
        return new ContentPackage
        {
            ContentType = BinaryPrimitives.ReadUInt32BigEndian(data.AsSpan(0x344)),
            TitleId = BinaryPrimitives.ReadUInt32BigEndian(data.AsSpan(0x360)).ToString("X8"),
            DisplayName = Encoding.BigEndianUnicode.GetString(data, 0x411, 128).Split('\0')[0],
            Thumbnail = thumbnail.Length > 0 && file.ReadAtLeast(thumbnail, thumbnail.Length, false) == thumbnail.Length ? thumbnail : null
        };
    }
}

using Avalonia.Media.Imaging;
using FluentIcons.Common;
using XeniaManager.Core;

namespace XeniaManager.BigScreen.ViewModels.Items;

/// <summary>
/// A tile or row with a symbol and a title: the game modal's actions and the options under the header
/// </summary>
public class MenuItemViewModel : SelectableItem
{
    public Symbol Icon { get; init; }
    public string Title { get; init; } = "";
    public Action? Run { get; init; }
}

public class DiscOptionItemViewModel : SelectableItem
{
    public string Title { get; init; } = "";
    public string Path { get; init; } = "";
    public string Description => System.IO.Path.GetFileName(Path);
    public bool HasDescription => Description.Length > 0;
    public bool IsMissing => !File.Exists(Path);
}

public class ContentItemViewModel : SelectableItem
{
    public Bitmap? Icon { get; init; }
    public bool HasIcon => Icon != null;
    public string Title { get; init; } = "";
    public string? Subtitle { get; init; }
    public bool HasSubtitle => !string.IsNullOrEmpty(Subtitle);
}

public class PatchDownloadItemViewModel : SelectableItem
{
    private string _badge = "";

    public RepositoryFile File { get; init; } = new RepositoryFile("", 0, "");
    public string Title => File.Name;

    public string Badge
    {
        get => _badge;
        set => SetProperty(ref _badge, value);
    }
}

public class AchievementFetchOptionItemViewModel : SelectableItem
{
    public string Label { get; init; } = "";
    public bool IsFetch { get; init; }
}

public class ScreenshotItemViewModel : SelectableItem
{
    public string Path { get; init; } = "";
    public Bitmap? Image { get; init; }
    public bool HasImage => Image != null;
    public string Title => System.IO.Path.GetFileNameWithoutExtension(Path);
}

public class CreateProfileItemViewModel : SelectableItem
{
    public string Label => Strings.Get("Profiles.Create");
}

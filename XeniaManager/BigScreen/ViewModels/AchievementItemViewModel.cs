using Avalonia.Media.Imaging;
using XeniaManager.Core;
using XeniaManager.Core.Models.Files.Account;

namespace XeniaManager.BigScreen.ViewModels;

/// <summary>
/// An achievement row: locked, or unlocked by the current profile on a date
/// </summary>
public class AchievementItemViewModel : SelectableItem
{
    public AchievementItemViewModel(Achievement achievement, AchievementUnlock? unlock)
    {
        Title = achievement.Title;
        Description = achievement.Description;
        Gamerscore = achievement.Gamerscore;
        Icon = achievement.Icon == null ? null : LibraryGameViewModel.LoadBitmap(Convert.FromBase64String(achievement.Icon));
        IsUnlocked = unlock != null;
        UnlockDateText = unlock == null ? "" : Strings.Get("Achievements.Unlocked", unlock.Unlocked.ToLocalTime().ToString("d"));
    }

    public Bitmap? Icon { get; }
    public bool HasIcon => Icon != null;
    public bool ShowLockedPlaceholder => !HasIcon && !IsUnlocked;
    public bool ShowUnlockedPlaceholder => !HasIcon && IsUnlocked;
    public string Title { get; }
    public string Description { get; }
    public string UnlockDateText { get; }
    public bool IsUnlocked { get; }
    public int Gamerscore { get; }
}

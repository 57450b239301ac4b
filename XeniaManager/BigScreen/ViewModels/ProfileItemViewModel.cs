using FluentIcons.Common;
using XeniaManager.Core.Models.Files.Account;

namespace XeniaManager.BigScreen.ViewModels;

/// <summary>
/// A profile as its picker row and the header's profile button show it
/// </summary>
public class ProfileItemViewModel : SelectableItem
{
    public ProfileItemViewModel(ProfileDisplayInfo profile, bool backedUp)
    {
        Profile = profile;
        Gamerscore = profile.Gamerscore;
        HasStatus = backedUp;
    }

    public ProfileDisplayInfo Profile { get; }
    public string FriendlyName => Profile.Gamertag;
    public string Gamertag => Profile.Gamertag;
    public int Gamerscore { get; }
    public bool HasGamerscore => Gamerscore > 0;
    /// <summary>Shown while automatic save backup is on for this profile</summary>
    public bool HasStatus { get; }
    public Symbol StatusSymbol => Symbol.CloudCheckmark;
}

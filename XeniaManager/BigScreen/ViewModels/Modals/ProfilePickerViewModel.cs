using CommunityToolkit.Mvvm.ComponentModel;
using XeniaManager.BigScreen.Input;
using XeniaManager.BigScreen.ViewModels.Items;
using XeniaManager.BigScreen.ViewModels.Shell;
using XeniaManager.Core;
using XeniaManager.Core.Models.Files.Account;

namespace XeniaManager.BigScreen.ViewModels.Modals;

/// <summary>
/// The profile picker: a row per profile and a row that creates one
/// </summary>
public partial class ProfilePickerViewModel : ObservableObject, INavigable
{
    private readonly MainWindowViewModel _shell;
    private int _index;

    [ObservableProperty] private List<SelectableItem> _rows = new List<SelectableItem>();

    public ProfilePickerViewModel(MainWindowViewModel shell)
    {
        _shell = shell;
        Reload();
    }

    public void Reload()
    {
        Rows = ProfileDisplayInfo.LoadAll(_shell.Settings)
            .Select(profile => (SelectableItem)new ProfileItemViewModel(profile, false))
            .Append(new CreateProfileItemViewModel()).ToList();
        _index = SelectableItem.Move(Rows, 0, 0);
    }

    public bool Navigate(NavigationAction action)
    {
        switch (action)
        {
            case NavigationAction.Up:
            case NavigationAction.Down:
                _index = SelectableItem.Move(Rows, _index, action == NavigationAction.Up ? -1 : 1);
                return true;
            case NavigationAction.Accept:
                Choose(Rows[_index]);
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// A profile becomes the current one; the create row asks for a gamertag
    /// </summary>
    public void Choose(object item)
    {
        if (item is ProfileItemViewModel profile)
        {
            _shell.SelectProfile(profile.Profile);
            _shell.Close(this);
        }
        else if (item is CreateProfileItemViewModel)
        {
            _shell.Push(new GamertagEntryViewModel(_shell, this));
        }
    }
}

/// <summary>
/// Asks for the gamertag of a new profile; an empty one is refused
/// </summary>
public partial class GamertagEntryViewModel : ObservableObject, INavigable
{
    private readonly MainWindowViewModel _shell;
    private readonly ProfilePickerViewModel _picker;

    [ObservableProperty] private string _gamertag = "";
    [ObservableProperty] [NotifyPropertyChangedFor(nameof(HasError))] private string? _errorMessage;

    public GamertagEntryViewModel(MainWindowViewModel shell, ProfilePickerViewModel picker)
    {
        _shell = shell;
        _picker = picker;
    }

    public bool HasError => ErrorMessage != null;

    /// <summary>
    /// Writes the profile and lists it in the picker; returns false when it was refused
    /// </summary>
    public bool Create()
    {
        if (string.IsNullOrWhiteSpace(Gamertag))
        {
            ErrorMessage = Strings.Get("Profiles.Create.Empty");
            return false;
        }
        if (!_shell.Settings.InstalledBuilds.Any())
        {
            ErrorMessage = Strings.Get("Profiles.Create.NoBuild");
            return false;
        }
        ProfileDisplayInfo.Create(_shell.Settings, Gamertag);
        _shell.Close(this);
        _picker.Reload();
        return true;
    }

    public bool Navigate(NavigationAction action)
    {
        if (action == NavigationAction.Accept)
        {
            Create();
            return true;
        }
        return false;
    }
}

/// <summary>
/// The four player slots and the pads in them
/// </summary>
public class ControllersViewModel : INavigable
{
    private int _index;

    public ControllersViewModel(List<GamepadInfo> gamepads)
    {
        Gamepads = gamepads;
        for (int i = 0; i < gamepads.Count; i++)
        {
            gamepads[i].IsSelected = i == 0;
        }
    }

    public List<GamepadInfo> Gamepads { get; }

    public bool Navigate(NavigationAction action)
    {
        if (action is not (NavigationAction.Up or NavigationAction.Down))
        {
            return false;
        }
        _index = Math.Clamp(_index + (action == NavigationAction.Up ? -1 : 1), 0, Gamepads.Count - 1);
        for (int i = 0; i < Gamepads.Count; i++)
        {
            Gamepads[i].IsSelected = i == _index;
        }
        return true;
    }
}

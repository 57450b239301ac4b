using System.Collections.ObjectModel;
using System.Diagnostics;
using CommunityToolkit.Mvvm.ComponentModel;
using FluentIcons.Common;
using XeniaManager.BigScreen.Input;
using XeniaManager.BigScreen.ViewModels.Items;
using XeniaManager.BigScreen.ViewModels.Modals;
using XeniaManager.Core;
using XeniaManager.Core.Configuration;
using XeniaManager.Core.Models;
using XeniaManager.Core.Models.Files.Account;

namespace XeniaManager.BigScreen.ViewModels.Shell;

/// <summary>
/// Big Screen's shell: the header with the profile and the options, the library, and the stack of modals over them
/// </summary>
public partial class MainWindowViewModel : ObservableObject, INavigable
{
    private readonly List<Game> _games;
    private bool _headerFocused;
    private int _headerIndex;
    private int _gameIndex = -1;

    [ObservableProperty] private ProfileItemViewModel? _currentProfile;
    [ObservableProperty] private GameDetailsViewModel? _details;
    [ObservableProperty] [NotifyPropertyChangedFor(nameof(HasMessage))] private string? _message;

    public MainWindowViewModel(Settings settings, GamepadService? gamepads = null)
    {
        Settings = settings;
        Gamepads = gamepads;
        _games = Game.LoadLibrary();
        ProfileDisplayInfo? profile = ProfileDisplayInfo.LoadAll(settings).FirstOrDefault(p => p.Xuid == settings.SelectedProfile);
        SelectProfile(profile);
        Games = new ObservableCollection<LibraryGameViewModel>(_games.Select(game => new LibraryGameViewModel(game, profile)));
        Options = new List<MenuItemViewModel>
        {
            new MenuItemViewModel { Icon = Symbol.XboxController, Title = Strings.Get("Options.Controllers"), Run = () => Push(new ControllersViewModel(Gamepads?.Slots ?? new List<GamepadInfo>())) },
            new MenuItemViewModel { Icon = Symbol.Grid, Title = Strings.Get("Options.Layout"), Run = ToggleLayout },
            new MenuItemViewModel { Icon = Symbol.SignOut, Title = Strings.Get("Options.Exit"), Run = () => RequestClose?.Invoke() }
        };
        Modals.CollectionChanged += (_, _) =>
        {
            OnPropertyChanged(nameof(TopModal));
            OnPropertyChanged(nameof(HasModal));
        };
        SelectGame(Games.Count > 0 ? 0 : -1);
    }

    public Settings Settings { get; }
    public GamepadService? Gamepads { get; }
    public ObservableCollection<LibraryGameViewModel> Games { get; }
    public List<MenuItemViewModel> Options { get; }
    public ObservableCollection<INavigable> Modals { get; } = new ObservableCollection<INavigable>();
    public INavigable? TopModal => Modals.LastOrDefault();
    public bool HasModal => Modals.Count > 0;
    public bool HasMessage => Message != null;
    public bool IsListLayout => Settings.LibraryLayout == LibraryLayout.List;
    public bool IsGridLayout => !IsListLayout;
    public bool HasNoGames => Games.Count == 0;
    public bool ShowHints => Gamepads?.AnyConnected == true;
    public LibraryGameViewModel? SelectedGame => _gameIndex >= 0 ? Games[_gameIndex] : null;

    /// <summary>Closes Big Screen; set by the window</summary>
    public Action? RequestClose { get; set; }

    public void Push(INavigable modal)
    {
        Modals.Add(modal);
    }

    public void Close(INavigable modal)
    {
        Modals.Remove(modal);
    }

    public void OpenProfilePicker() => Push(new ProfilePickerViewModel(this));

    /// <summary>
    /// Makes a profile current and saves the choice, the same one the Manage page's save backup uses
    /// </summary>
    public void SelectProfile(ProfileDisplayInfo? profile)
    {
        Settings.SelectedProfile = profile?.Xuid ?? Settings.SelectedProfile;
        if (profile != null)
        {
            Settings.Save();
        }
        CurrentProfile = profile == null ? null : new ProfileItemViewModel(profile, Settings.AutomaticSaveBackup) { IsSelected = _headerFocused && _headerIndex == 0 };
        foreach (LibraryGameViewModel game in Games ?? Enumerable.Empty<LibraryGameViewModel>())
        {
            game.Profile = profile;
            game.Refresh();
        }
    }

    public void ToggleLayout()
    {
        Settings.LibraryLayout = IsListLayout ? LibraryLayout.Grid : LibraryLayout.List;
        Settings.Save();
        OnPropertyChanged(nameof(IsListLayout));
        OnPropertyChanged(nameof(IsGridLayout));
        LoadDetails();
    }

    private void SelectGame(int index)
    {
        _gameIndex = SelectableItem.Move(Games, index, 0);
        OnPropertyChanged(nameof(SelectedGame));
        LoadDetails();
    }

    /// <summary>
    /// Loads the selected game's details from the game database; only the list layout shows them
    /// </summary>
    private void LoadDetails()
    {
        if (IsListLayout && SelectedGame != null && Details?.GameInfo != SelectedGame)
        {
            Details = new GameDetailsViewModel(SelectedGame);
            _ = Details.LoadAsync(new GameDatabase(Settings));
        }
    }

    private void SelectHeader(int index)
    {
        _headerIndex = Math.Clamp(index, 0, Options.Count);
        if (CurrentProfile != null)
        {
            CurrentProfile.IsSelected = _headerFocused && _headerIndex == 0;
        }
        for (int i = 0; i < Options.Count; i++)
        {
            Options[i].IsSelected = _headerFocused && _headerIndex == i + 1;
        }
    }

    public void OpenGame(LibraryGameViewModel game) => Push(new GameModalViewModel(this, game));

    /// <summary>
    /// Starts the game's build with its disc, asking first which disc when it has several
    /// </summary>
    public async Task PlayAsync(LibraryGameViewModel game)
    {
        if (!Settings.Versions.ContainsKey(game.Game.XeniaVersion))
        {
            Message = Strings.Get("Play.NotInstalled", game.Title, game.Game.XeniaVersion);
            return;
        }
        if (game.Game.Discs.Count > 1)
        {
            Push(new DiscSelectionViewModel(this, game, disc => StartAsync(game, disc)));
        }
        else if (game.Game.Discs.Count == 1)
        {
            await StartAsync(game, game.Game.Discs[0]);
        }
    }

    /// <summary>
    /// Runs the emulator until it exits, then records the play and backs up the saves when that is on
    /// </summary>
    public async Task StartAsync(LibraryGameViewModel game, string disc)
    {
        Message = Strings.Get("Play.Running", game.Title);
        Stopwatch watch = Stopwatch.StartNew();
        try
        {
            using Process process = Xenia.Start(game.Game.XeniaVersion, disc);
            await process.WaitForExitAsync();
        }
        catch (Exception exception) when (exception is System.ComponentModel.Win32Exception or InvalidOperationException)
        {
            Message = Strings.Get("Play.Failed", exception.Message);
            return;
        }
        game.Game.Playtime += watch.Elapsed.TotalMinutes;
        game.Game.Plays++;
        game.Game.LastPlayed = DateTime.UtcNow;
        Game.SaveLibrary(_games);
        if (Settings.AutomaticSaveBackup && Settings.SelectedProfile != null)
        {
            SaveBackup.Create(game.Game.XeniaVersion, Settings.SelectedProfile, game.Game.TitleId);
        }
        game.Refresh();
        Message = null;
    }

    public bool Navigate(NavigationAction action)
    {
        Message = null;
        if (TopModal is { } modal)
        {
            if (!modal.Navigate(action) && action == NavigationAction.Back)
            {
                Close(modal);
            }
            return true;
        }
        int columns = IsListLayout ? 1 : GridColumns;
        switch (action)
        {
            case NavigationAction.Left when _headerFocused:
            case NavigationAction.Right when _headerFocused:
                SelectHeader(_headerIndex + (action == NavigationAction.Left ? -1 : 1));
                return true;
            case NavigationAction.Down when _headerFocused:
                _headerFocused = false;
                SelectHeader(_headerIndex);
                SelectGame(Math.Max(_gameIndex, 0));
                return true;
            case NavigationAction.Accept when _headerFocused:
                if (_headerIndex == 0)
                {
                    OpenProfilePicker();
                }
                else
                {
                    Options[_headerIndex - 1].Run?.Invoke();
                }
                return true;
            case NavigationAction.Up when _gameIndex - columns < 0:
                _headerFocused = true;
                Games.ToList().ForEach(game => game.IsSelected = false);
                SelectHeader(_headerIndex);
                return true;
            case NavigationAction.Up:
            case NavigationAction.Down:
                SelectGame(_gameIndex + (action == NavigationAction.Up ? -columns : columns));
                return true;
            case NavigationAction.Left when IsGridLayout:
            case NavigationAction.Right when IsGridLayout:
                SelectGame(_gameIndex + (action == NavigationAction.Left ? -1 : 1));
                return true;
            case NavigationAction.Accept when SelectedGame != null:
                OpenGame(SelectedGame);
                return true;
            default:
                return false;
        }
    }

    /// <summary>Games in a row of the grid; the window sets it from its width</summary>
    public int GridColumns { get; set; } = 4;

    public void Choose(object item)
    {
        Message = null;
        if (TopModal is { } modal)
        {
            modal.Choose(item);
        }
        else if (item is LibraryGameViewModel game)
        {
            _headerFocused = false;
            SelectHeader(_headerIndex);
            if (game == SelectedGame || IsGridLayout)
            {
                SelectGame(Games.IndexOf(game));
                OpenGame(game);
            }
            else
            {
                SelectGame(Games.IndexOf(game));
            }
        }
        else if (item is MenuItemViewModel option)
        {
            option.Run?.Invoke();
        }
    }
}

using SDL;
using XeniaManager.Core;
using static SDL.SDL3;

namespace XeniaManager.BigScreen.Input;

/// <summary>
/// Reads the game pads through SDL3: fills the four player slots and turns button presses into
/// navigation actions
/// </summary>
public unsafe class GamepadService : IDisposable
{
    private static readonly (SDL_GamepadButton Button, NavigationAction Action)[] ButtonActions =
    {
        (SDL_GamepadButton.SDL_GAMEPAD_BUTTON_DPAD_UP, NavigationAction.Up),
        (SDL_GamepadButton.SDL_GAMEPAD_BUTTON_DPAD_DOWN, NavigationAction.Down),
        (SDL_GamepadButton.SDL_GAMEPAD_BUTTON_DPAD_LEFT, NavigationAction.Left),
        (SDL_GamepadButton.SDL_GAMEPAD_BUTTON_DPAD_RIGHT, NavigationAction.Right),
        (SDL_GamepadButton.SDL_GAMEPAD_BUTTON_SOUTH, NavigationAction.Accept),
        (SDL_GamepadButton.SDL_GAMEPAD_BUTTON_START, NavigationAction.Accept),
        (SDL_GamepadButton.SDL_GAMEPAD_BUTTON_EAST, NavigationAction.Back)
    };

    private const short StickThreshold = 16000;

    private readonly bool _available;
    private readonly Dictionary<SDL_JoystickID, nint> _open = new Dictionary<SDL_JoystickID, nint>();
    private readonly HashSet<(SDL_JoystickID, SDL_GamepadButton)> _held = new HashSet<(SDL_JoystickID, SDL_GamepadButton)>();

    public List<GamepadInfo> Slots { get; } = Enumerable.Range(1, 4).Select(slot => new GamepadInfo { Slot = slot, Name = Strings.Get("Controllers.Slot", slot) }).ToList();

    public event Action<NavigationAction>? ActionPressed;

    public GamepadService()
    {
        _available = SDL_Init(SDL_InitFlags.SDL_INIT_GAMEPAD);
    }

    public bool AnyConnected => Slots.Any(slot => slot.IsConnected);

    /// <summary>
    /// Opens new pads, closes removed ones, refreshes the slots and raises the actions of newly pressed buttons
    /// </summary>
    public void Poll()
    {
        if (!_available)
        {
            return;
        }
        SDL_UpdateGamepads();
        List<SDL_JoystickID> ids = new List<SDL_JoystickID>();
        using (SDLArray<SDL_JoystickID>? gamepads = SDL_GetGamepads())
        {
            for (int i = 0; gamepads != null && i < gamepads.Count; i++)
            {
                ids.Add(gamepads[i]);
            }
        }
        foreach (SDL_JoystickID id in _open.Keys.Except(ids).ToList())
        {
            SDL_CloseGamepad((SDL_Gamepad*)_open[id]);
            _open.Remove(id);
        }
        for (int slot = 0; slot < Slots.Count; slot++)
        {
            GamepadInfo info = Slots[slot];
            if (slot >= ids.Count)
            {
                info.IsConnected = false;
                info.BatteryPercent = null;
                info.Name = Strings.Get("Controllers.Slot", info.Slot);
                continue;
            }
            SDL_JoystickID id = ids[slot];
            if (!_open.TryGetValue(id, out nint handle))
            {
                handle = (nint)SDL_OpenGamepad(id);
                _open[id] = handle;
            }
            SDL_Gamepad* gamepad = (SDL_Gamepad*)handle;
            int percent;
            SDL_PowerState power = SDL_GetGamepadPowerInfo(gamepad, &percent);
            info.IsConnected = true;
            info.Name = SDL_GetGamepadName(gamepad) ?? Strings.Get("Controllers.Slot", info.Slot);
            info.BatteryPercent = power is SDL_PowerState.SDL_POWERSTATE_ON_BATTERY or SDL_PowerState.SDL_POWERSTATE_CHARGING && percent >= 0 ? percent : null;
            ReadButtons(id, gamepad);
        }
    }

    private void ReadButtons(SDL_JoystickID id, SDL_Gamepad* gamepad)
    {
        short x = SDL_GetGamepadAxis(gamepad, SDL_GamepadAxis.SDL_GAMEPAD_AXIS_LEFTX);
        short y = SDL_GetGamepadAxis(gamepad, SDL_GamepadAxis.SDL_GAMEPAD_AXIS_LEFTY);
        foreach ((SDL_GamepadButton button, NavigationAction action) in ButtonActions)
        {
            bool down = SDL_GetGamepadButton(gamepad, button) || action switch
            {
                NavigationAction.Up => y < -StickThreshold,
                NavigationAction.Down => y > StickThreshold,
                NavigationAction.Left => x < -StickThreshold,
                NavigationAction.Right => x > StickThreshold,
                _ => false
            };
            // Start and A share an action, so a press counts once per button
            if (down && _held.Add((id, button)))
            {
                ActionPressed?.Invoke(action);
            }
            else if (!down)
            {
                _held.Remove((id, button));
            }
        }
    }

    public void Dispose()
    {
        foreach (nint handle in _open.Values)
        {
            SDL_CloseGamepad((SDL_Gamepad*)handle);
        }
        _open.Clear();
    }
}

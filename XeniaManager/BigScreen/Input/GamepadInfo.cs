using CommunityToolkit.Mvvm.ComponentModel;
using FluentIcons.Common;
using XeniaManager.Core;

namespace XeniaManager.BigScreen.Input;

/// <summary>
/// One player slot of the Controllers view: the pad in it, its connection and battery
/// </summary>
public partial class GamepadInfo : ObservableObject
{
    [ObservableProperty] private string _name = "";
    [ObservableProperty] private bool _isConnected;
    [ObservableProperty] private int? _batteryPercent;
    [ObservableProperty] private bool _isSelected;

    public int Slot { get; init; }

    public string StatusLabel => Strings.Get("Controllers.Status");
    public string StatusValue => Strings.Get(IsConnected ? "Controllers.Connected" : "Controllers.Disconnected");
    public string BatteryText => BatteryPercent is { } percent ? $"{percent}%" : Strings.Get("Controllers.NoBattery");

    public Symbol BatteryIcon => BatteryPercent switch
    {
        null => Symbol.Battery0,
        >= 90 => Symbol.Battery10,
        >= 50 => Symbol.Battery6,
        >= 20 => Symbol.Battery3,
        _ => Symbol.BatteryWarning
    };

    partial void OnIsConnectedChanged(bool value) => OnPropertyChanged(nameof(StatusValue));

    partial void OnBatteryPercentChanged(int? value)
    {
        OnPropertyChanged(nameof(BatteryText));
        OnPropertyChanged(nameof(BatteryIcon));
    }
}

namespace XeniaManager.BigScreen.Input;

/// <summary>
/// What a key or pad button asks of Big Screen: arrows or d-pad move, Enter or A accepts, Escape or B goes back
/// </summary>
public enum NavigationAction
{
    Up,
    Down,
    Left,
    Right,
    Accept,
    Back
}

/// <summary>
/// A screen or modal that takes navigation; it returns false for what it leaves to its host
/// </summary>
public interface INavigable
{
    bool Navigate(NavigationAction action);

    /// <summary>An item of the screen was clicked or tapped; screens whose views handle their own clicks ignore it</summary>
    void Choose(object item)
    {
    }
}

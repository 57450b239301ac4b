using CommunityToolkit.Mvvm.ComponentModel;

namespace XeniaManager.BigScreen.ViewModels;

/// <summary>
/// An item that Big Screen's navigation can select
/// </summary>
public partial class SelectableItem : ObservableObject
{
    [ObservableProperty] private bool _isSelected;

    /// <summary>
    /// Moves the selection of a list by an offset, kept inside the list, and returns the new index
    /// </summary>
    public static int Move<T>(IReadOnlyList<T> items, int index, int offset) where T : SelectableItem
    {
        if (items.Count == 0)
        {
            return -1;
        }
        int target = Math.Clamp(index + offset, 0, items.Count - 1);
        for (int i = 0; i < items.Count; i++)
        {
            items[i].IsSelected = i == target;
        }
        return target;
    }
}

/*
 * Code-behind for a library list entry that acts as a button.
 */
using Avalonia.Controls;

namespace XeniaManager.BigScreen.Controls.Cards;

public partial class LibraryListItem : Button
{
    public LibraryListItem()
    {
        // Loads the paired XAML markup so the item's visual content exists.
        InitializeComponent();
    }
}

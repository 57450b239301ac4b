namespace XeniaManager.BigScreen.Controls.Cards;
using Avalonia.Controls;

/// <summary>
/// Represents a UI control for displaying a card in the library interface.
/// </summary>
public partial class LibraryCard : UserControl
{
    public LibraryCard()
    {
        // Loads the AXAML layout; its bindings expect a LibraryGameViewModel DataContext.
        InitializeComponent();
    }
}

/*
 * Button subclass that loads its paired Avalonia XAML layout when constructed.
 */
using Avalonia.Controls;

namespace XeniaManager.BigScreen.Controls.Cards;

public partial class ContentRow : Button
{
    public ContentRow()
    {
        InitializeComponent();
    }
}

/*
 * Button-derived control that loads its markup-defined content on construction.
 */
using Avalonia.Controls;

namespace XeniaManager.BigScreen.Controls.Profiles;

public partial class CreateProfileRow : Button
{
    public CreateProfileRow()
    {
        InitializeComponent();
    }
}

/*
 * A Button subclass whose constructor only loads its paired XAML markup.
 */
using Avalonia.Controls;

namespace XeniaManager.BigScreen.Controls.Settings
{
    public partial class GamepadCard : Button
    {
        public GamepadCard()
        {
            InitializeComponent();
        }
    }
}

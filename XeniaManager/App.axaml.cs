using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Markup.Xaml;
using XeniaManager.BigScreen.Views;
using XeniaManager.Core.Configuration;
using XeniaManager.Views;

namespace XeniaManager;

public partial class App : Application
{
    public override void Initialize() => AvaloniaXamlLoader.Load(this);

    public override void OnFrameworkInitializationCompleted()
    {
        if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
        {
            Settings settings = Settings.Load();
            desktop.MainWindow = desktop.Args?.Contains("--bigscreen") == true ? new BigScreenWindow(settings) : new MainWindow(settings);
        }
        base.OnFrameworkInitializationCompleted();
    }
}

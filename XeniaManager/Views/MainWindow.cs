using Avalonia.Controls;
using Avalonia.Platform.Storage;
using XeniaManager.Core.Configuration;
using XeniaManager.Core.ViewModels;
using XeniaManager.Views.Pages;

namespace XeniaManager.Views;

/// <summary>
/// The desktop window: the Manage page and the About page
/// </summary>
public class MainWindow : Window
{
    public MainWindow(Settings settings)
    {
        Width = 1000;
        Height = 760;
        this.Bind(TitleProperty, this.GetResourceObservable("App.Title"));
        ManagePageViewModel manage = new ManagePageViewModel(settings)
        {
            PickExportPath = async () => (await StorageProvider.SaveFilePickerAsync(new FilePickerSaveOptions
            {
                SuggestedFileName = "logs.zip",
                DefaultExtension = "zip"
            }))?.TryGetLocalPath(),
            PickContentFiles = async () => (await StorageProvider.OpenFilePickerAsync(new FilePickerOpenOptions { AllowMultiple = true }))
                .Select(file => file.TryGetLocalPath()).OfType<string>().ToList()
        };
        AboutPageViewModel about = new AboutPageViewModel(settings);
        Opened += (_, _) => manage.Launcher = about.Launcher = Launcher;

        TabItem manageTab = new TabItem { Content = new ManagePage { DataContext = manage } };
        manageTab.Bind(TabItem.HeaderProperty, this.GetResourceObservable("MainWindow.Manage"));
        TabItem aboutTab = new TabItem { Content = new AboutPage { DataContext = about } };
        aboutTab.Bind(TabItem.HeaderProperty, this.GetResourceObservable("MainWindow.About"));
        Content = new TabControl { Items = { manageTab, aboutTab } };
    }
}

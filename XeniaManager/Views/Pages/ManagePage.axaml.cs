/*
 * Builds the page for managing emulator builds and content in code rather than markup: the
 * constructor stacks a download progress card above a scrolling column of two section cards. Every
 * control gets its data through string-path bindings resolved against the inherited DataContext,
 * so names such as "InstallCanaryCommand" or "IsXeniaInstalled" must exist on whatever object is
 * supplied there; nothing here checks them. Displayed text comes from resource keys through
 * SetResource. CreateVersionCard and CreateActionCard derive binding paths and keys from one short
 * name, so each build or action needs only one call.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Threading;
using CommunityToolkit.Mvvm.Messaging;
using FluentIcons.Avalonia.Fluent;
using FluentIcons.Common;
using XeniaManager.Controls.Cards;
using XeniaManager.Core;
using XeniaManager.Core.Configuration;
using XeniaManager.Core.Models.Files;
using XeniaManager.Core.Models.Files.Account;
using XeniaManager.Core.ViewModels;

namespace XeniaManager.Views.Pages;

/// <summary>
/// Allows to manage the current version of the emulator
/// </summary>
public partial class ManagePage : UserControl
{
    /// <summary>
    /// Icons shared across the cards. Some serve twice: DownloadIcon marks the Install card and
    /// appears inside install buttons, MousehookIcon marks both the Mousehook version card and the
    /// bindings card, and CheckForUpdatesIcon also marks the SDL database card.
    /// </summary>
    private const Symbol EmulatorIcon = Symbol.Apps;
    private const Symbol CanaryIcon = Symbol.XboxController;
    private const Symbol DownloadIcon = Symbol.ArrowDownload;
    private const Symbol UpdateIcon = Symbol.ArrowSyncCircle;
    private const Symbol CheckForUpdatesIcon = Symbol.ArrowSync;
    private const Symbol UninstallIcon = Symbol.UninstallApp;
    private const Symbol NetplayIcon = Symbol.Globe;
    private const Symbol MousehookIcon = Symbol.Keyboard;
    private const Symbol RedownloadIcon = Symbol.ArrowRepeatAll;
    private const Symbol ClearCacheIcon = Symbol.DeleteLines;
    private const Symbol ExportLogsIcon = Symbol.DocumentCopy;
    private const Symbol ManagementIcon = Symbol.Library;
    private const Symbol ProfilesIcon = Symbol.PersonInfo;
    private const Symbol EditConfigIcon = Symbol.Settings;
    private const Symbol SaveBackupIcon = Symbol.PersonWalking;
    private const Symbol UnifiedFolderIcon = Symbol.Folder;

    /// <summary>
    /// The whole tree is built eagerly here and no DataContext is set, so the bindings only resolve
    /// once a parent supplies one.
    /// </summary>
    public ManagePage() => InitializeLayout();

    /// <summary>
    /// Builds the layout of the page
    /// </summary>
    private void InitializeLayout()
    {
        // Row 0 is sized to the progress card and row 1 takes the remaining height, which makes
        // the scroll viewer scroll instead of stretching the page.
        Grid root = new Grid { RowDefinitions = new RowDefinitions("Auto,*") };

        DownloadProgressCard downloadProgress = new DownloadProgressCard { ShowIconBackground = true };
        Grid.SetRow(downloadProgress, 0);
        // The progress card opens and closes with IsDownloading, so it takes space in row 0 only
        // while a download runs.
        downloadProgress.Bind(DownloadProgressCard.IsOpenProperty, new Binding("IsDownloading"));
        downloadProgress.Bind(DownloadProgressCard.StatusTextProperty, new Binding("DownloadProgressStatus"));
        downloadProgress.Bind(DownloadProgressCard.ProgressProperty, new Binding("DownloadProgress"));
        root.Children.Add(downloadProgress);

        StackPanel pageContent = new StackPanel { Spacing = 16, Margin = new Thickness(24) };
        ScrollViewer scrollViewer = new ScrollViewer
        {
            VerticalAlignment = VerticalAlignment.Stretch,
            HorizontalAlignment = HorizontalAlignment.Stretch,
            Content = pageContent
        };
        // Setting the row before adding is enough; without it the scroll viewer would overlap the
        // progress card in row 0.
        Grid.SetRow(scrollViewer, 1);
        root.Children.Add(scrollViewer);

        pageContent.Children.Add(CreateEmulatorSection());
        pageContent.Children.Add(CreateManagementSection());

        Content = root;
    }

    /// <summary>
    /// Section with the emulator builds, add-ons and maintenance actions
    /// </summary>
    private static CustomCard CreateEmulatorSection()
    {
        StackPanel section = new StackPanel { Spacing = 12 };

        // The fixed height of 48 is applied to both section headers so they line up.
        CardHeader header = CreateHeader("ManagePage.Emulator.Manage.Title", EmulatorIcon);
        SetResource(header, CardHeader.DescriptionProperty, "ManagePage.Emulator.Manage.Description");
        header.Height = 48;
        section.Children.Add(header);

        // With variant "Canary" the version card binds commands such as "InstallCanaryCommand" and
        // state paths such as "CanaryInstall". Passing null leaves the header without extra action
        // content.
        section.Children.Add(CreateVersionCard("ManagePage.Emulator.Manage.Canary.Title", "CanaryVersion", CanaryIcon, null, "Canary"));

        ToggleSwitch nightlyToggle = new ToggleSwitch();
        // TwoWay lets flipping the switch write UseNetplayNightly back to the data context rather
        // than only reflecting it.
        nightlyToggle.Bind(ToggleButton.IsCheckedProperty, new Binding("UseNetplayNightly") { Mode = BindingMode.TwoWay });
        SetResource(nightlyToggle, ToolTip.TipProperty, "ManagePage.Emulator.Manage.NightlyBuild.ToolTip");
        // Wrapping the toggle in a right-aligned panel places it at the trailing edge of the
        // Netplay header's action area.
        StackPanel nightlyPanel = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            HorizontalAlignment = HorizontalAlignment.Right,
            VerticalAlignment = VerticalAlignment.Center,
            Spacing = 12
        };
        nightlyPanel.Children.Add(nightlyToggle);
        section.Children.Add(CreateVersionCard("ManagePage.Emulator.Manage.Netplay.Title", "NetplayVersion", NetplayIcon, nightlyPanel, "Netplay"));

        section.Children.Add(CreateVersionCard("ManagePage.Emulator.Manage.Mousehook.Title", "MousehookVersion", MousehookIcon, null, "Mousehook"));

        // With name "RedownloadXenia" the card reads the title key
        // "ManagePage.Content.RedownloadXenia.Title" and its description key. Passing
        // "IsXeniaInstalled" hides the card while that value is false.
        section.Children.Add(CreateActionCard("RedownloadXenia", RedownloadIcon,
            CreateCommandButton("RedownloadXeniaCommand", CreateButtonContent(null, "ManagePage.Content.RedownloadXenia.Button")), "IsXeniaInstalled"));
        section.Children.Add(CreateActionCard("ClearShaderCache", ClearCacheIcon,
            CreateCommandButton("ClearShaderCacheCommand", CreateButtonContent(null, "ManagePage.Content.ClearShaderCache.Button")), "IsXeniaInstalled"));
        section.Children.Add(CreateActionCard("ExportLogs", ExportLogsIcon,
            CreateCommandButton("ExportLogsCommand", CreateButtonContent(null, "ManagePage.Content.ExportLogs.Button")), "IsXeniaInstalled"));
        // Passing a null visibility path leaves this card visible regardless of install state.
        section.Children.Add(CreateActionCard("UpdateSDLDatabase", CheckForUpdatesIcon,
            CreateCommandButton("UpdateSDLDatabaseCommand", CreateButtonContent(null, "ManagePage.Content.UpdateSDLDatabase.Button")), null));
        // The bindings card depends on MousehookInstalled, not IsXeniaInstalled, so it follows the
        // Mousehook build alone.
        section.Children.Add(CreateActionCard("RedownloadBindings", MousehookIcon,
            CreateCommandButton("RedownloadMousehookBindingsCommand", CreateButtonContent(null, "ManagePage.Content.RedownloadBindings.Button")), "MousehookInstalled"));

        return new CustomCard { Content = section };
    }

    /// <summary>
    /// Section with content, profiles and configuration management
    /// </summary>
    private static CustomCard CreateManagementSection()
    {
        StackPanel section = new StackPanel { Spacing = 12 };

        CardHeader header = CreateHeader("ManagePage.Content.Management.Title", ManagementIcon);
        SetResource(header, CardHeader.DescriptionProperty, "ManagePage.Content.Management.Description");
        header.Height = 48;
        section.Children.Add(header);

        // The Install button carries an icon, unlike the text-only maintenance buttons in the
        // emulator section.
        section.Children.Add(CreateActionCard("Install", DownloadIcon,
            CreateCommandButton("InstallContentCommand", CreateButtonContent(DownloadIcon, "ManagePage.Content.Install.Button")), "IsXeniaInstalled"));

        // Content is passed as null so CreateCommandButton leaves it unset. The resource string is
        // then bound straight to Content, giving plain text instead of an icon-and-text panel.
        Button manageProfilesButton = CreateCommandButton("ManageProfilesCommand", null);
        SetResource(manageProfilesButton, ContentControl.ContentProperty, "ManagePage.ManageProfiles.Button");
        section.Children.Add(CreateActionCard("ManageProfiles", ProfilesIcon, manageProfilesButton, "IsXeniaInstalled"));

        Button editConfigButton = CreateCommandButton("EditXConfigCommand", null);
        SetResource(editConfigButton, ContentControl.ContentProperty, "ManagePage.EditXConfig.Button");
        section.Children.Add(CreateActionCard("EditXConfig", EditConfigIcon, editConfigButton, "IsXeniaInstalled"));

        // The typed template hands each ProfileDisplayInfo item to BuildProfileItem, so the list
        // and the selection box show gamertags rather than the item's ToString.
        ComboBox profileSelector = new ComboBox
        {
            VerticalAlignment = VerticalAlignment.Center,
            MinWidth = 150,
            ItemTemplate = new FuncDataTemplate<ProfileDisplayInfo>((profile, _) => BuildProfileItem(profile))
        };
        // Enabled state follows AutomaticSaveBackup, so the profile choice is locked whenever the
        // neighbouring toggle is off.
        profileSelector.Bind(InputElement.IsEnabledProperty, new Binding("AutomaticSaveBackup"));
        profileSelector.Bind(ItemsControl.ItemsSourceProperty, new Binding("Profiles"));
        profileSelector.Bind(SelectingItemsControl.SelectedItemProperty, new Binding("SelectedProfile"));
        // The tip follows the selected profile's DisplayXuid; TargetNullValue supplies the
        // fallback used when there is no selection or no XUID.
        profileSelector.Bind(ToolTip.TipProperty, new Binding("SelectedProfile.DisplayXuid") { TargetNullValue = "" });

        ToggleSwitch saveBackupToggle = new ToggleSwitch { VerticalAlignment = VerticalAlignment.Center };
        saveBackupToggle.Bind(ToggleButton.IsCheckedProperty, new Binding("AutomaticSaveBackup") { Mode = BindingMode.TwoWay });

        StackPanel saveBackupPanel = new StackPanel
        {
            VerticalAlignment = VerticalAlignment.Center,
            Orientation = Orientation.Horizontal,
            Spacing = 12
        };
        saveBackupPanel.Children.Add(profileSelector);
        saveBackupPanel.Children.Add(saveBackupToggle);
        // The selector and the toggle share one action slot, so the card header shows them side by
        // side, selector first.
        section.Children.Add(CreateActionCard("AutomaticSaveBackup", SaveBackupIcon, saveBackupPanel, "IsXeniaInstalled"));

        // Unlike the other cards, this one is a ToggleSwitchCard added directly without a
        // CustomCard wrapper.
        ToggleSwitchCard unifiedFolderCard = new ToggleSwitchCard { Icon = UnifiedFolderIcon, ShowIconBackground = true };
        SetResource(unifiedFolderCard, ToggleSwitchCard.TitleProperty, "ManagePage.Emulator.Settings.UnifiedContentFolder.Title");
        SetResource(unifiedFolderCard, ToggleSwitchCard.DescriptionProperty, "ManagePage.Emulator.Settings.UnifiedContentFolder.Description");
        SetResource(unifiedFolderCard, ToolTip.TipProperty, "ManagePage.Emulator.Settings.UnifiedContentFolder.ToolTip");
        unifiedFolderCard.Bind(ToggleSwitchCard.IsCheckedProperty, new Binding("UnifiedContentFolder") { Mode = BindingMode.TwoWay });
        // Enabled state comes from IsUnifiedContentFolderEnabled, independently of the checked
        // state bound just above.
        unifiedFolderCard.Bind(InputElement.IsEnabledProperty, new Binding("IsUnifiedContentFolderEnabled"));
        // The card also receives UnifyContentFolderCommand; how toggling triggers it is left to
        // ToggleSwitchCard.
        unifiedFolderCard.Bind(ToggleSwitchCard.CommandProperty, new Binding("UnifyContentFolderCommand"));
        section.Children.Add(unifiedFolderCard);

        return new CustomCard { Content = section };
    }

    /// <summary>
    /// Card showing the version of a build with its install, update, check and uninstall buttons
    /// </summary>
    private static CustomCard CreateVersionCard(string titleKey, string versionPath, Symbol icon, Control? actionContent, string variant)
    {
        StackPanel content = new StackPanel { Spacing = 12 };

        CardHeader header = CreateHeader(titleKey, icon);
        // The description binds to the version property itself rather than to a resource key, so
        // it shows whatever text that property holds.
        header.Bind(CardHeader.DescriptionProperty, new Binding(versionPath));
        // ActionContent is only assigned when given, leaving the header's default otherwise.
        if (actionContent != null)
        {
            header.ActionContent = actionContent;
        }
        content.Children.Add(header);

        StackPanel buttons = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            HorizontalAlignment = HorizontalAlignment.Center,
            Spacing = 12
        };
        // Install and Uninstall bind IsEnabled, so they stay in place but grey out. Update and
        // CheckForUpdates bind IsVisible, so they disappear. For variant "Netplay", Install uses
        // "InstallNetplayCommand" and is enabled by "NetplayInstall".
        buttons.Children.Add(CreateCommandButton($"Install{variant}Command",
            CreateButtonContent(DownloadIcon, "ManagePage.Emulator.Manage.Button.Install"), InputElement.IsEnabledProperty, $"{variant}Install"));
        buttons.Children.Add(CreateCommandButton($"Update{variant}Command",
            CreateButtonContent(UpdateIcon, "ManagePage.Emulator.Manage.Button.Update"), Visual.IsVisibleProperty, $"{variant}Update"));
        buttons.Children.Add(CreateCommandButton($"CheckForUpdates{variant}Command",
            CreateButtonContent(CheckForUpdatesIcon, "ManagePage.Emulator.Manage.Button.CheckForUpdates"), Visual.IsVisibleProperty, $"{variant}CheckForUpdates"));
        buttons.Children.Add(CreateCommandButton($"Uninstall{variant}Command",
            CreateButtonContent(UninstallIcon, "ManagePage.Emulator.Manage.Button.Uninstall"), InputElement.IsEnabledProperty, $"{variant}Uninstall"));
        content.Children.Add(buttons);

        return new CustomCard { Content = content };
    }

    /// <summary>
    /// Card with a header and a single action
    /// </summary>
    private static CustomCard CreateActionCard(string name, Symbol icon, Control action, string? visibilityPath)
    {
        // Both keys are derived from name, so adding an action card needs matching
        // "ManagePage.Content.{name}.Title" and ".Description" resources.
        CardHeader header = CreateHeader($"ManagePage.Content.{name}.Title", icon);
        SetResource(header, CardHeader.DescriptionProperty, $"ManagePage.Content.{name}.Description");
        header.ActionContent = action;

        CustomCard card = new CustomCard { Content = header };
        // Visibility is bound on the outer card, so the whole card, not just the header,
        // collapses.
        if (visibilityPath != null)
        {
            card.Bind(Visual.IsVisibleProperty, new Binding(visibilityPath));
        }
        return card;
    }

    /// <summary>
    /// Item of the profile selector: the gamertag, with the XUID as tooltip. The selection box asks
    /// for one with no profile while none is selected.
    /// </summary>
    private static Control BuildProfileItem(ProfileDisplayInfo? profile)
    {
        // The null-conditional reads keep a null profile from throwing, yielding an item with no
        // text and no tip.
        TextBlock gamertag = new TextBlock { Text = profile?.Gamertag, VerticalAlignment = VerticalAlignment.Center };
        ToolTip.SetTip(gamertag, profile?.DisplayXuid);
        return gamertag;
    }

    /// <summary>
    /// Every header built here gets an icon background and a title resolved from the resource key.
    /// Callers add the description themselves, either as a resource or as a data binding.
    /// </summary>
    private static CardHeader CreateHeader(string titleKey, Symbol icon)
    {
        CardHeader header = new CardHeader { Icon = icon, ShowIconBackground = true };
        SetResource(header, CardHeader.TitleProperty, titleKey);
        return header;
    }

    /// <summary>
    /// The state binding is applied only when both the property and the path are given; either one
    /// alone is ignored. A null content leaves Content unset so the caller can bind it instead.
    /// </summary>
    private static Button CreateCommandButton(string commandPath, object? content, AvaloniaProperty? stateProperty = null, string? statePath = null)
    {
        Button button = new Button { Cursor = new Cursor(StandardCursorType.Hand) };
        if (stateProperty != null && statePath != null)
        {
            button.Bind(stateProperty, new Binding(statePath));
        }
        button.Bind(Button.CommandProperty, new Binding(commandPath));
        if (content != null)
        {
            button.Content = content;
        }
        return button;
    }

    /// <summary>
    /// The icon is nullable so the same helper builds text-only content. When present, the icon
    /// always comes before the text.
    /// </summary>
    private static StackPanel CreateButtonContent(Symbol? icon, string textKey)
    {
        StackPanel panel = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 12 };
        if (icon.HasValue)
        {
            panel.Children.Add(new SymbolIcon { Symbol = icon.Value });
        }
        TextBlock text = new TextBlock();
        SetResource(text, TextBlock.TextProperty, textKey);
        panel.Children.Add(text);
        return panel;
    }

    /// <summary>
    /// Binding to the resource observable, instead of reading the resource once, lets the property
    /// follow later changes to that resource. The lookup starts at the target control.
    /// </summary>
    private static void SetResource(Control target, AvaloniaProperty property, string key)
    {
        target.Bind(property, target.GetResourceObservable(key));
    }
}

/*
 * Builds the About page entirely in code: a download-progress card across the top row and, below
 * it, a scrolling column with an application card and a license-and-credits card. Nearly all text
 * and colors come from resource lookups by string key. Download state, the version, the
 * experimental-build toggle, button visibility and all commands are bound by path to the page's
 * inherited DataContext. The static Create* helpers build the tree from the top down and all rely
 * on CreateText, BindResource and BindToViewModel, while credit rows are generated from the two
 * static tables.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Documents;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia.Platform;
using FluentIcons.Avalonia.Fluent;
using FluentIcons.Common;
using System;
using XeniaManager.Controls.Cards;

namespace XeniaManager.Views.Pages;

/// <summary>
/// View for the About page in the navigation menu
/// </summary>
public partial class AboutPage : UserControl
{
    /// <summary>
    /// Theme brush resource keys, resolved at runtime through BindResource rather than read once,
    /// so they follow resource changes.
    /// </summary>
    private const string PrimaryTextBrush = "TextFillColorPrimaryBrush";
    private const string SecondaryTextBrush = "TextFillColorSecondaryBrush";
    private const string CardBackgroundBrush = "CardBackgroundFillColorSecondaryBrush";
    private const string AccentBrush = "SystemAccentColorBrush";
    private const string LinkBrush = "SystemAccentColorLight2Brush";

    /// <summary>
    /// Each entry pairs a link target with a key fragment. CreateCreditRow turns "XeniaCanary" into
    /// "AboutPage.Credits.XeniaCanary.Title" and ".ToolTip", so a new entry needs both resources.
    /// Array order is display order.
    /// </summary>
    private static readonly (string Url, string CreditKey)[] EmulationCredits =
    {
        ("https://github.com/xenia-project/xenia", "XeniaProject"),
        ("https://github.com/xenia-canary/xenia-canary", "XeniaCanary"),
        ("https://netplay-fork.example/xenia-canary", "XeniaNetplay"),
        ("https://mousehook-fork.example/xenia-canary-mousehook", "XeniaMousehook")
    };

    /// <summary>
    /// Same shape and expansion as EmulationCredits, shown under the libraries header.
    /// </summary>
    private static readonly (string Url, string CreditKey)[] LibraryCredits =
    {
        ("https://avaloniaui.net/", "AvaloniaUi"),
        ("https://github.com/amwx/FluentAvalonia/", "FluentAvalonia"),
        ("https://github.com/davidxuang/FluentIcons", "FluentIcons"),
        ("https://github.com/NLog/NLog", "NLog"),
        ("https://github.com/Team-Resurgent/Xbox360Toolkit", "Xbox360Toolkit"),
        ("https://github.com/adamhathcock/sharpcompress", "SharpCompress"),
        ("https://github.com/oleg-st/ZstdSharp", "ZstdSharp")
    };

    /// <summary>
    /// Calls the hand-written builder below, so the whole tree exists once construction finishes.
    /// </summary>
    public AboutPage() => InitializeComponent();

    /// <summary>
    /// Row 0 is sized to the progress card, and row 1 takes the remaining height. That bounded
    /// height is what lets the ScrollViewer scroll instead of growing with its content.
    /// </summary>
    private void InitializeComponent()
    {
        Grid root = new Grid { RowDefinitions = new RowDefinitions("Auto,*") };

        DownloadProgressCard downloadProgress = new DownloadProgressCard { ShowIconBackground = true };
        Grid.SetRow(downloadProgress, 0);
        BindToViewModel(downloadProgress, DownloadProgressCard.IsOpenProperty, "IsDownloading");
        BindToViewModel(downloadProgress, DownloadProgressCard.StatusTextProperty, "DownloadProgressStatus");
        BindToViewModel(downloadProgress, DownloadProgressCard.ProgressProperty, "DownloadProgress");
        root.Children.Add(downloadProgress);

        StackPanel pageContent = new StackPanel
        {
            Spacing = 16,
            Margin = new Thickness(24),
            Children =
            {
                CreateApplicationCard(),
                CreateLicenseCreditsCard()
            }
        };

        ScrollViewer scrollViewer = new ScrollViewer
        {
            VerticalAlignment = VerticalAlignment.Stretch,
            HorizontalAlignment = HorizontalAlignment.Stretch,
            Content = pageContent
        };
        Grid.SetRow(scrollViewer, 1);
        root.Children.Add(scrollViewer);

        Content = root;
    }

    private static Control CreateApplicationCard()
    {
        // Application icon, name and version
        Border iconBorder = new Border
        {
            Width = 64,
            Height = 64,
            Margin = new Thickness(0, 0, 20, 0),
            CornerRadius = new CornerRadius(16),
            Child = new Image
            {
                Width = 48,
                Height = 48,
                Source = new Bitmap(AssetLoader.Open(new Uri("avares://XeniaManager/Assets/icon.ico"))),
                Stretch = Stretch.Uniform
            }
        };
        // The header grid's Auto column fits the 64-pixel box. Its 48-pixel image leaves an
        // 8-pixel accent margin on each side.
        Grid.SetColumn(iconBorder, 0);
        BindResource(iconBorder, Border.BackgroundProperty, AccentBrush);

        // The title and description are resource texts, while the version line below comes from
        // the view model's ApplicationVersion.
        TextBlock title = CreateText("App.Title", PrimaryTextBrush, 28);
        title.FontWeight = FontWeight.SemiBold;

        TextBlock version = new TextBlock
        {
            Margin = new Thickness(0, 4, 0, 0),
            FontSize = 16
        };
        BindResource(version, TextBlock.ForegroundProperty, SecondaryTextBrush);
        BindToViewModel(version, TextBlock.TextProperty, "ApplicationVersion");

        StackPanel titlePanel = new StackPanel
        {
            VerticalAlignment = VerticalAlignment.Center,
            Children = { title, version }
        };
        Grid.SetColumn(titlePanel, 1);

        // The Auto column holds the icon and the star column gives the title panel the rest of the
        // width.
        Grid header = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("Auto,*"),
            Children = { iconBorder, titlePanel }
        };

        // Description
        TextBlock description = CreateText("AboutPage.App.Description", SecondaryTextBrush, 14);
        // Centered and wrapped, so long translations break across lines instead of widening the
        // card.
        description.TextAlignment = TextAlignment.Center;
        description.TextWrapping = TextWrapping.Wrap;

        Border descriptionBorder = new Border
        {
            Padding = new Thickness(20),
            BorderThickness = new Thickness(1),
            CornerRadius = new CornerRadius(8),
            Child = description
        };
        // Resource-bound, so the description box keeps matching the theme.
        BindResource(descriptionBorder, Border.BackgroundProperty, CardBackgroundBrush);
        BindResource(descriptionBorder, Border.BorderBrushProperty, "CardStrokeColorDefaultBrush");

        // Experimental builds toggle
        ToggleSwitchCard experimentalBuilds = new ToggleSwitchCard
        {
            Icon = Symbol.Beaker,
            ShowIconBackground = true
        };
        // The toggle's title and description are resources, not literal strings.
        BindResource(experimentalBuilds, ToggleSwitchCard.TitleProperty, "AboutPage.UseExperimentalBuild.Title");
        BindResource(experimentalBuilds, ToggleSwitchCard.DescriptionProperty, "AboutPage.UseExperimentalBuild.Description");
        // TwoWay, so flipping the switch writes back to UseExperimentalBuilds, not just reflects
        // it.
        BindToViewModel(experimentalBuilds, ToggleSwitchCard.IsCheckedProperty, "UseExperimentalBuilds", BindingMode.TwoWay);

        // Action buttons
        Button websiteButton = CreateActionButton(0, "OpenWebsiteCommand", Symbol.Globe, "AboutPage.WebsiteButton.Text");
        BindResource(websiteButton, ToolTip.TipProperty, "AboutPage.WebsiteButton.ToolTip");

        Button gitHubButton = CreateActionButton(1, "OpenGitHubCommand", Symbol.Code, "AboutPage.GithubButton.Text");
        BindResource(gitHubButton, ToolTip.TipProperty, "AboutPage.GithubButton.ToolTip");

        // This button and the update button share column 2. Their two visibility bindings decide
        // which one shows; if both were visible they would overlap in the same cell.
        Button checkForUpdatesButton = CreateActionButton(2, "CheckForUpdatesCommand", Symbol.ArrowSync, "AboutPage.CheckForUpdatesButton.Text");
        BindToViewModel(checkForUpdatesButton, Visual.IsVisibleProperty, "CheckForUpdatesButtonVisible");

        Button updateButton = CreateActionButton(2, "UpdateXeniaManagerCommand", Symbol.ArrowDownload, "AboutPage.UpdateXeniaManagerButton.Text");
        // The update button gets the accent background to stand out from the others.
        BindResource(updateButton, TemplatedControl.BackgroundProperty, AccentBrush);
        BindToViewModel(updateButton, Visual.IsVisibleProperty, "UpdateManagerButtonVisible");

        // Three equal star columns split the row width evenly among the visible buttons.
        Grid buttons = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("*,*,*"),
            Children = { websiteButton, gitHubButton, checkForUpdatesButton, updateButton }
        };

        StackPanel buttonsPanel = new StackPanel
        {
            Spacing = 12,
            Children = { buttons }
        };

        return new CustomCard
        {
            Content = new StackPanel
            {
                Spacing = 16,
                Children = { header, descriptionBorder, experimentalBuilds, buttonsPanel }
            }
        };
    }

    /// <summary>
    /// Builds a header with icon, title and side text, then a body with license text, the two
    /// credit sections and an italic footer note.
    /// </summary>
    private static Control CreateLicenseCreditsCard()
    {
        // Header
        SymbolIcon headerIcon = new SymbolIcon
        {
            Margin = new Thickness(0, 0, 12, 0),
            VerticalAlignment = VerticalAlignment.Center,
            Symbol = Symbol.Certificate
        };
        Grid.SetColumn(headerIcon, 0);

        TextBlock headerTitle = CreateText("AboutPage.LicenseCredits.Text", PrimaryTextBrush, 18);
        headerTitle.FontWeight = FontWeight.SemiBold;

        StackPanel headerText = new StackPanel
        {
            VerticalAlignment = VerticalAlignment.Center,
            Children =
            {
                headerTitle,
                CreateText("AboutPage.LicenseCredits.SideText", SecondaryTextBrush, 12)
            }
        };
        Grid.SetColumn(headerText, 1);

        Grid header = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("Auto,*"),
            Children = { headerIcon, headerText }
        };

        // Footer note
        TextBlock footerNote = CreateText("AboutPage.FooterNote.Text", "TextFillColorTertiaryBrush", 12);
        // Italic, centered and wrapping, with the tertiary brush from the line above, to set the
        // note apart from the body text.
        footerNote.FontStyle = FontStyle.Italic;
        footerNote.TextAlignment = TextAlignment.Center;
        footerNote.TextWrapping = TextWrapping.Wrap;

        // Children render top to bottom in this order, 16 pixels apart.
        StackPanel body = new StackPanel
        {
            Spacing = 16,
            Children =
            {
                CreateText("AboutPage.License.Text", SecondaryTextBrush, 14),
                CreateCreditSection("AboutPage.Xbox360Emulation.Header", EmulationCredits),
                CreateCreditSection("AboutPage.Libraries.Header", LibraryCredits),
                footerNote
            }
        };

        return new CustomCard
        {
            Content = new StackPanel
            {
                Spacing = 16,
                Children = { header, body }
            }
        };
    }

    /// <summary>
    /// Adds one row per tuple, in array order, under a bold header. An empty array still gives the
    /// header above an empty bordered box.
    /// </summary>
    private static Control CreateCreditSection(string headerKey, (string Url, string CreditKey)[] credits)
    {
        TextBlock sectionHeader = CreateText(headerKey, PrimaryTextBrush, 15);
        sectionHeader.FontWeight = FontWeight.SemiBold;

        StackPanel creditRows = new StackPanel { Spacing = 4 };
        foreach ((string url, string creditKey) in credits)
        {
            creditRows.Children.Add(CreateCreditRow(url, creditKey));
        }

        Border creditsBorder = new Border
        {
            Padding = new Thickness(12),
            CornerRadius = new CornerRadius(4),
            Child = creditRows
        };
        // Shares the secondary card fill with the description box of the application card.
        BindResource(creditsBorder, Border.BackgroundProperty, CardBackgroundBrush);

        return new StackPanel
        {
            Spacing = 8,
            Children = { sectionHeader, creditsBorder }
        };
    }

    /// <summary>
    /// Lays out a bullet, a clickable title and a secondary description side by side, all resource
    /// texts keyed from creditKey.
    /// </summary>
    private static Control CreateCreditRow(string url, string creditKey)
    {
        TextBlock bullet = new TextBlock
        {
            Inlines = new InlineCollection { new Run("• ") }
        };
        BindResource(bullet, TextBlock.ForegroundProperty, SecondaryTextBrush);

        // Zero padding and border with a transparent background make the button read as link text.
        // CommandParameter carries this row's URL, so the single bound OpenUrlCommand knows which
        // address to open.
        Button link = new Button
        {
            Padding = new Thickness(0),
            Background = Brushes.Transparent,
            BorderThickness = new Thickness(0),
            CommandParameter = url,
            Cursor = new Cursor(StandardCursorType.Hand),
            HorizontalAlignment = HorizontalAlignment.Left,
            Content = CreateText($"AboutPage.Credits.{creditKey}.Title")
        };
        // The command path resolves against the inherited DataContext, so every row shares one
        // command and differs only by parameter.
        BindToViewModel(link, Button.CommandProperty, "OpenUrlCommand");
        BindResource(link, TemplatedControl.ForegroundProperty, LinkBrush);

        return new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Children =
            {
                bullet,
                link,
                CreateText($"AboutPage.Credits.{creditKey}.ToolTip", SecondaryTextBrush)
            }
        };
    }

    /// <summary>
    /// Stretches the button across its grid column and centers an icon-and-label pair inside. The
    /// command is bound by path, not passed as an object.
    /// </summary>
    private static Button CreateActionButton(int column, string commandPath, Symbol symbol, string textKey)
    {
        Button button = new Button
        {
            HorizontalAlignment = HorizontalAlignment.Stretch,
            HorizontalContentAlignment = HorizontalAlignment.Center,
            Cursor = new Cursor(StandardCursorType.Hand),
            Content = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                Spacing = 12,
                Children =
                {
                    new SymbolIcon { Symbol = symbol },
                    CreateText(textKey)
                }
            }
        };
        Grid.SetColumn(button, column);
        BindToViewModel(button, Button.CommandProperty, commandPath);
        return button;
    }

    /// <summary>
    /// textKey is always a resource key, never literal text. A null foregroundKey keeps the
    /// inherited foreground, and a null fontSize keeps the default size. So CreateText("X") only
    /// binds the text, while CreateText("X", SecondaryTextBrush, 14) also sets brush and size.
    /// </summary>
    private static TextBlock CreateText(string textKey, string? foregroundKey = null, double? fontSize = null)
    {
        TextBlock textBlock = new TextBlock();
        if (fontSize.HasValue)
        {
            textBlock.FontSize = fontSize.Value;
        }
        if (foregroundKey != null)
        {
            BindResource(textBlock, TextBlock.ForegroundProperty, foregroundKey);
        }
        BindResource(textBlock, TextBlock.TextProperty, textKey);
        return textBlock;
    }

    /// <summary>
    /// GetResourceObservable looks the key up from the control's place in the logical tree and
    /// publishes new values when resources change. Controls built before being attached therefore
    /// resolve once they join the page.
    /// </summary>
    private static void BindResource(Control target, AvaloniaProperty property, string resourceKey)
    {
        target.Bind(property, target.GetResourceObservable(resourceKey));
    }

    /// <summary>
    /// The Binding resolves path against the target's DataContext. BindingMode.Default defers to
    /// the property's own default mode, which is why the toggle passes TwoWay explicitly.
    /// </summary>
    private static void BindToViewModel(Control target, AvaloniaProperty property, string path, BindingMode mode = BindingMode.Default)
    {
        target.Bind(property, new Binding(path) { Mode = mode });
    }
}

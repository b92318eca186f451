/*
 * Owns the notification-area icon. The constructor creates it visible with a context menu,
 * Initialize attaches the icon image once, and Dispose hides and releases it. The menu items bring
 * the main window back into its word view or settings, or close it and shut the application down.
 * Balloon tips go out through ShowNotification.
 */
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows;
using Hardcodet.Wpf.TaskbarNotification;

namespace MinoMex.Desktop.Services;

public sealed class TrayIconService : ITrayIconService, IDisposable
{
    private readonly TaskbarIcon _tray;
    private bool _initialized;

    public TrayIconService()
    {
        _tray = new TaskbarIcon
        {
            ToolTipText = "MinoMex",
            Visibility = Visibility.Visible
        };
        _tray.ContextMenu = BuildContextMenu();
    }

    public void Initialize()
    {
        // Repeated calls are ignored, so the icon image is loaded only once.
        if (_initialized) return;
        _tray.Icon = LoadIcon();
        _initialized = true;
    }

    public void ShowNotification(string title, string body)
        => _tray.ShowBalloonTip(title, body, BalloonIcon.Info);

    private static System.Windows.Controls.ContextMenu BuildContextMenu()
    {
        var menu = new System.Windows.Controls.ContextMenu();
        var show = new System.Windows.Controls.MenuItem { Header = "Kelimeyi Göster" };
        show.Click += (_, _) =>
        {
            var main = System.Windows.Application.Current?.MainWindow;
            if (main is null) return;
            main.Show();
            // Setting the state after Show brings a minimized window back to normal size before it
            // is activated.
            main.WindowState = WindowState.Normal;
            main.Activate();
            if (main is MainWindow mw) mw.ShowShell();
        };
        menu.Items.Add(show);

        var settings = new System.Windows.Controls.MenuItem { Header = "Ayarlar" };
        settings.Click += (_, _) =>
        {
            var main = System.Windows.Application.Current?.MainWindow;
            if (main is null) return;
            main.Show();
            main.WindowState = WindowState.Normal;
            main.Activate();
            if (main is MainWindow mw) mw.ShowSettingsFromTray();
        };
        menu.Items.Add(settings);

        menu.Items.Add(new System.Windows.Controls.Separator());

        var exit = new System.Windows.Controls.MenuItem { Header = "Çıkış" };
        exit.Click += (_, _) =>
        {
            if (System.Windows.Application.Current?.MainWindow is MainWindow mw)
                mw.ForceClose();
            // Shutdown runs even when the main window is not a MainWindow or is absent, since the
            // null-conditional only skips it when there is no Application.
            System.Windows.Application.Current?.Shutdown();
        };
        menu.Items.Add(exit);

        return menu;
    }

    private static Icon LoadIcon()
    {
        var assemblyDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) ?? "";
        var ico = Path.Combine(assemblyDir, "Resources", "tray.ico");
        // A missing icon file is not an error, and the stock application icon is used instead.
        return File.Exists(ico) ? new Icon(ico) : SystemIcons.Application;
    }

    public void Dispose()
    {
        // Collapsing first takes the icon out of the notification area before the underlying icon
        // is disposed.
        _tray.Visibility = Visibility.Collapsed;
        _tray.Dispose();
    }
}

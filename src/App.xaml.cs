/*
 * Starts the program: builds the Generic Host with the services, view models and main window,
 * starts it (which starts the word scheduler), sets up the tray icon and the toast callbacks, and
 * shows the main window. Toast buttons come back here: Next shows the following word, Open brings
 * the main window up on its word view. On exit the host is stopped and disposed, and with it the
 * tray icon and the notifier.
 */
using System.Windows;
using MinoMex.Desktop.Services;
using MinoMex.Desktop.ViewModels;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;

namespace MinoMex.Desktop;

public partial class App : Application
{
    private IHost? _host;

    protected override async void OnStartup(StartupEventArgs e)
    {
        base.OnStartup(e);

        _host = Host.CreateDefaultBuilder(e.Args)
            .ConfigureServices(services =>
            {
                services.AddSingleton<IPreferencesService, PreferencesService>();
                services.AddSingleton<IWordService, WordService>();
                services.AddSingleton<INotificationService, NotificationService>();
                services.AddSingleton<ITrayIconService, TrayIconService>();
                services.AddSingleton<WordSchedulerService>();
                services.AddHostedService(sp => sp.GetRequiredService<WordSchedulerService>());
                services.AddTransient<OnboardingViewModel>();
                services.AddTransient<SettingsViewModel>();
                services.AddSingleton<MainWindow>();
            })
            .Build();

        await _host.StartAsync();

        var services = _host.Services;
        services.GetRequiredService<ITrayIconService>().Initialize();

        var scheduler = services.GetRequiredService<WordSchedulerService>();
        var mainWindow = services.GetRequiredService<MainWindow>();
        var notifier = services.GetRequiredService<INotificationService>();
        notifier.NextRequested += (_, a) => _ = scheduler.ShowTodayAsync(a.Target, a.Native, CancellationToken.None);
        // Toast activations arrive on another thread, so the window is shown on the UI thread.
        notifier.OpenRequested += (_, _) => Dispatcher.Invoke(() =>
        {
            mainWindow.Show();
            mainWindow.WindowState = WindowState.Normal;
            mainWindow.Activate();
            mainWindow.ShowShell();
        });
        notifier.RegisterForActionCallbacks();

        MainWindow = mainWindow;
        mainWindow.Show();
    }

    protected override void OnExit(ExitEventArgs e)
    {
        if (_host is not null)
        {
            _host.StopAsync(TimeSpan.FromSeconds(5)).GetAwaiter().GetResult();
            _host.Dispose();
        }

        base.OnExit(e);
    }
}

/*
 * The main window switches between three views: the onboarding wizard until it is complete, then
 * the word view with the word the last toast showed, and the settings view when the tray asks for
 * it. Closing the window only hides it to the tray; ForceClose closes it for real.
 */
using System.ComponentModel;
using System.Windows;
using MinoMex.Desktop.Models;
using MinoMex.Desktop.Services;
using MinoMex.Desktop.ViewModels;
using MinoMex.Desktop.Views;
using Microsoft.Extensions.DependencyInjection;

namespace MinoMex.Desktop;

public partial class MainWindow : Window
{
    private readonly IPreferencesService _prefs;
    private readonly IWordService _words;
    private readonly IServiceProvider _services;
    private bool _forceClose;

    public MainWindow(
        IPreferencesService prefs,
        IWordService words,
        OnboardingViewModel onboarding,
        IServiceProvider services)
    {
        InitializeComponent();
        _prefs = prefs;
        _words = words;
        _services = services;

        onboarding.OnCompleted += (_, _) => ShowShell();
        if (_prefs.Current.OnboardingComplete)
            ShowShell();
        else
            Content = new OnboardingView { DataContext = onboarding };
    }

    /// <summary>
    /// Shows the word at LastWordIndex, the one the last toast showed; nothing while a language is
    /// unset.
    /// </summary>
    public async void ShowShell()
    {
        var p = _prefs.Current;
        WordEntry? entry = null;
        if (p.Target is { } target && p.Native is { } native)
            entry = await _words.WordAtAsync(target, native, p.LastWordIndex, p.Level);
        Content = new WordView { DataContext = entry };
    }

    /// <summary>
    /// A new SettingsViewModel reads the preferences as they are saved now.
    /// </summary>
    public void ShowSettingsFromTray()
        => Content = new SettingsView { DataContext = _services.GetRequiredService<SettingsViewModel>() };

    public void ForceClose()
    {
        _forceClose = true;
        Close();
    }

    protected override void OnClosing(CancelEventArgs e)
    {
        if (!_forceClose)
        {
            e.Cancel = true;
            Hide();
        }

        base.OnClosing(e);
    }
}

/*
 * Shows the saved user preferences for editing and writes each change back through the preferences
 * service. Sync copies the service's current snapshot into the bindable properties and
 * CustomTimes. It runs at construction and after every language pick, while the other commands set
 * their bound property and save only the field they touch. Custom times are typed as free text,
 * normalized to HH:mm, kept unique and saved together with the Custom frequency. IsCustom and
 * FrequencyDisplayName are computed from Frequency, so they refresh only when a PropertyChanged is
 * raised for them.
 */
using System.Collections.ObjectModel;
using System.Text.RegularExpressions;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using MinoMex.Desktop.Models;
using MinoMex.Desktop.Services;
using Microsoft.Extensions.Logging;

namespace MinoMex.Desktop.ViewModels;

public sealed partial class SettingsViewModel : ObservableObject
{
    /// <summary>
    /// Source of all displayed settings: Current is read only in Sync, and each command writes
    /// through one of its setters.
    /// </summary>
    private readonly IPreferencesService _prefs;
    private readonly ILogger<SettingsViewModel> _logger;

    [ObservableProperty] private string _version = "1.0.0";
    /// <summary>
    /// Text bound to the custom-time input; it is cleared only after a time is accepted.
    /// </summary>
    [ObservableProperty] private string _newCustomTime = string.Empty;

    [ObservableProperty] private Language? _native;
    [ObservableProperty] private Language? _target;
    [ObservableProperty] private NotificationFrequency _frequency;
    [ObservableProperty] private bool _notificationsEnabled;
    [ObservableProperty] private string _selectedLevel;

    public IReadOnlyList<LanguageItem> AllLanguages => LanguageExtensions.All;

    /// <summary>
    /// Mirror of the saved Times list, edited in place so bound lists see each add and remove.
    /// </summary>
    public ObservableCollection<string> CustomTimes { get; } = new();
    public bool IsCustom => Frequency == NotificationFrequency.Custom;
    public string FrequencyDisplayName => Frequency.DisplayName();
    public IReadOnlyList<string> Levels => ["A1", "A2", "B1", "B2", "C1", "C2"];


    public SettingsViewModel(IPreferencesService prefs, ILogger<SettingsViewModel> logger)
    {
        _prefs = prefs;
        _logger = logger;
        Sync();
    }

    /// <summary>
    /// Language picks reload everything from the service rather than setting Native or Target
    /// directly, so the view shows what the service stored.
    /// </summary>
    private void Sync()
    {
        var p = _prefs.Current;

        Native = p.Native;
        Target = p.Target;
        Frequency = p.Frequency;
        NotificationsEnabled = p.NotificationsEnabled;
        SelectedLevel = p.Level;

        RefreshCustomTimes(p.Times);
    }

    private void RefreshCustomTimes(IReadOnlyList<string> times)
    {
        // The list is cleared and refilled rather than replaced, because the property is get-only
        // and bindings hold this one instance.
        CustomTimes.Clear();
        foreach (var t in times) CustomTimes.Add(t);
        OnPropertyChanged(nameof(IsCustom));
    }


    [RelayCommand]
    private async Task PickNativeAsync(Language lang)
    {
        await _prefs.SetNativeAsync(lang);
        Sync();
    }

    [RelayCommand]
    private async Task PickTargetAsync(Language lang)
    {
        await _prefs.SetTargetAsync(lang);
        Sync();
    }

    [RelayCommand]
    private async Task PickFrequencyAsync(NotificationFrequency freq)
    {
        // Custom keeps the times already in the list, and any other frequency saves its own
        // default times. CustomTimes itself is left unchanged until a later Sync reloads it.
        var times = freq == NotificationFrequency.Custom
            ? CustomTimes.ToArray()
            : freq.DefaultTimes();

        await _prefs.SetFrequencyAsync(freq, times);
        Frequency = freq;
        OnPropertyChanged(nameof(IsCustom));
        OnPropertyChanged(nameof(FrequencyDisplayName));
    }

    [RelayCommand]
    private async Task AddCustomTimeAsync()
    {
        // 1) raw al, baştaki ve sondaki boşlukları temizle
        var raw = NewCustomTime?.Trim() ?? string.Empty;

        // 2) '.' ya da ',' gibi olası ayırıcıları ':' ile değiştir
        var normalized = raw
            .Replace('.', ':')    // noktayı iki nokta ile değiştir
            .Replace(',', ':');   // virgülü de iki nokta ile değiştir

        if (string.IsNullOrWhiteSpace(normalized))
        {
            _logger.LogWarning("Boş zaman girildi, ekleme yapılmadı.");
            return;
        }

        // 3) "HH:mm" regex
        //    - ^-$         : tam eşleşme
        //    - (?<hr>0?[0-9]|1[0-9]|2[0-3]) → 0–9 (isteğe bağlı baştaki 0 ile), 10–19, 20–23 arası saat
        //    - (?<min>[0-5][0-9])         → 00–59 arası dakika
        var match = Regex.Match(normalized, @"^(?<hr>0?[0-9]|1[0-9]|2[0-3]):(?<min>[0-5][0-9])$");
        // Examples: "8.30" and "8,30" become "8:30" and pass; "24:00", "8:5" and "8 : 30" fail and
        // are only logged.
        if (!match.Success)
        {
            _logger.LogWarning("Geçersiz zaman formatı: '{Time}' — Örnek: 08:30", normalized);
            return;
        }

        // 4) Saat/min sayısını al, "D2" formatında normalize et
        int hr = int.Parse(match.Groups["hr"].Value);
        int min = int.Parse(match.Groups["min"].Value);
        // "8:30" and "08:30" both end up as "08:30", so the duplicate check compares one canonical
        // form and a repeat is only logged.
        var finalTime = $"{hr:D2}:{min:D2}";  // ör. "08:30"

        // 5) Önceki kayıt var mı diye kontrol et
        if (CustomTimes.Contains(finalTime))
        {
            _logger.LogInformation("Bu saat zaten mevcut: {Time}", finalTime);
            return;
        }

        // 6) Listeye ekle ve girişi temizle
        CustomTimes.Add(finalTime);
        // The input is emptied only on success, so rejected text stays in the box to be corrected.
        NewCustomTime = string.Empty;

        // 7) Özel saatler frekans moduna geç
        if (Frequency != NotificationFrequency.Custom)
        {
            // Assigning Frequency also fires OnFrequencyChanged, which refreshes both derived
            // properties.
            Frequency = NotificationFrequency.Custom;
            OnPropertyChanged(nameof(IsCustom));
        }

        // 8) Preferences kaydı: Custom + CustomTimes listesi
        await _prefs.SetFrequencyAsync(NotificationFrequency.Custom, CustomTimes.ToArray());
        _logger.LogInformation("Özel zaman eklendi: {Time}", finalTime);
    }

    /// <summary>
    /// Removes by exact string, so it expects the stored HH:mm form. A time not in the list changes
    /// nothing, but the list is still saved, under the current frequency rather than Custom.
    /// </summary>
    [RelayCommand]
    private async Task RemoveCustomTimeAsync(string time)
    {
        // Listeden sil
        CustomTimes.Remove(time);
        // Preferences'e yazılsın
        await _prefs.SetFrequencyAsync(Frequency, CustomTimes.ToArray());
    }

    [RelayCommand]
    private async Task PickLevelAsync(string level)
    {
        // The bound value changes before the save finishes, so the view updates at once.
        SelectedLevel = level;
        await _prefs.SetLevelAsync(level);
        _logger.LogInformation("Seviye seçildi: {Level}", level);
    }

    [RelayCommand]
    private async Task ToggleNotificationsAsync()
    {
        // The flipped value is computed from the current property, and the property is set only
        // after the save returns.
        var enabled = !NotificationsEnabled;
        await _prefs.SetEnabledAsync(enabled);
        NotificationsEnabled = enabled;
    }

    /// <summary>
    /// Runs from the generated Frequency setter on every change, including the one in Sync, keeping
    /// IsCustom and FrequencyDisplayName in step.
    /// </summary>
    partial void OnFrequencyChanged(NotificationFrequency value)
    {
        OnPropertyChanged(nameof(IsCustom));
        OnPropertyChanged(nameof(FrequencyDisplayName));
    }

    partial void OnNotificationsEnabledChanged(bool value)
    {
        // Runs on every change of NotificationsEnabled, including assignments from Sync and
        // ToggleNotificationsAsync. The returned task is discarded, so the setter does not wait
        // for the save.
        _ = _prefs.SetEnabledAsync(value);
    }
}

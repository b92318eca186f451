/*
 * Drives a three-step first-run wizard: step 0 picks a native language, step 1 a target language,
 * and step 2 a reminder frequency with its times. The constructor seeds every value from the
 * preferences service's current profile and chooses the starting step from which languages are
 * already set, so a half-finished wizard resumes. The pick commands change only in-memory state,
 * while NextAsync saves the current step's choice before advancing. The last step saves the
 * frequency and times, marks onboarding complete and raises OnCompleted, and CustomTimes is shared
 * by the presets and the add and remove commands.
 */
using System.Collections.ObjectModel;

using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

using MinoMex.Desktop.Models;
using MinoMex.Desktop.Services;

using Microsoft.Extensions.Logging;

namespace MinoMex.Desktop.ViewModels;

/// <summary>
/// İlk-açılış sihirbazının grafiği: 3 adım (Anadil → Öğrenim → Sıklık).
/// </summary>
/// <remarks>
/// <para>
/// Sihirbaz yarıda bırakılırsa tekrar açıldığında aktif profildeki ara değerler
/// (Native/Target'tan biri varsa) başlangıç değerleri olarak kullanılır; böylece
/// kullanıcı kaldığı yerden devam eder.
/// </para>
/// </remarks>
public sealed partial class OnboardingViewModel : ObservableObject
{
    private readonly IPreferencesService _prefs;
    private readonly ILogger<OnboardingViewModel> _logger;

    /// <summary>
    /// Changing Native, Target or Step raises a change notification for CanGoNext, so bound
    /// controls re-read it.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(CanGoNext))]
    private Language? _native;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(CanGoNext))]
    private Language? _target;

    /// <summary>
    /// Each frequency change notifies IsCustom, which switches whether the times list is editable.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsCustom))]
    private NotificationFrequency _frequency = NotificationFrequency.ThreeTimes;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(CanGoNext))]
    private int _step;

    /// <summary>
    /// Holds the text box input for a new time; it is reset to "12:00" only after a successful add.
    /// </summary>
    [ObservableProperty]
    private string _newCustomTime = "12:00";

    /// <summary>Özel saatler listesi (sihirbaz içinde editable).</summary>
    public ObservableCollection<string> CustomTimes { get; } = new();

    public OnboardingViewModel(
        IPreferencesService prefs,
        ILogger<OnboardingViewModel> logger)
    {
        _prefs = prefs;
        _logger = logger;
        // Backing fields are written directly, so no change notifications fire during
        // construction.
        _native = _prefs.Current.Native;
        _target = _prefs.Current.Target;
        _frequency = _prefs.Current.Frequency;
        // Saved times are copied in, so a non-empty saved list keeps PickFrequency from prefilling
        // presets.
        foreach (var t in _prefs.Current.Times)
        {
            CustomTimes.Add(t);
        }

        // Aktif profilde kısmi yanıt varsa (Native var ama Target eksik)
        // o adıma geri atla — yarıda bıraktığın sihirbaz devam etsin.
        _step = _native is null ? 0 : (_target is null ? 1 : 2);
    }

    /// <summary>Tüm diller — adım 0/1'de grid'de gösterilir.</summary>
    public IReadOnlyList<LanguageItem> AllLanguages => LanguageExtensions.All;

    /// <summary>Adımın seçimi yapıldıysa ileri gidilebilir; son adımda her zaman.</summary>
    public bool CanGoNext => Step switch
    {
        0 => Native is not null,
        1 => Target is not null,
        _ => true
    };

    /// <summary>"Custom seçeneği" durumunda Times listesi editable.</summary>
    public bool IsCustom => Frequency == NotificationFrequency.Custom;

    [RelayCommand]
    private void PickNative(Language lang)
    {
        Native = lang;

        // Kullanıcı zaten Target'a bu dili seçtiyse otomatik temizle.
        if (Target == lang)
        {
            Target = null;
        }

        _logger.LogInformation("Native seçildi: {Lang}", lang);
    }

    [RelayCommand]
    private void PickTarget(Language lang)
    {
        // Choosing the native language as the target is ignored, and the current target stays as
        // it was.
        if (lang == Native)
        {
            return;
        }

        Target = lang;
        _logger.LogInformation("Target seçildi: {Lang}", lang);
    }

    [RelayCommand]
    private void PickFrequency(NotificationFrequency freq)
    {
        Frequency = freq;
        // Presets fill the list only when it is empty, so existing entries, including hand-added
        // times, survive a preset switch.
        if (freq != NotificationFrequency.Custom && CustomTimes.Count == 0)
        {
            // Sıklık "Custom" değilse default preset'lerin saatlerini
            // liste olarak ön doldur (kullanıcı sonra düzenleyebilir).
            foreach (var t in freq.DefaultTimes())
            {
                CustomTimes.Add(t);
            }
        }
    }

    [RelayCommand]
    private void AddCustomTime()
    {
        // For example, " 9.05 " becomes "9:05". The pattern accepts hours 0 to 23 with an optional
        // leading zero and minutes 00 to 59, so "24:00" and "9:5" are rejected.
        var candidate = NewCustomTime?.Trim().Replace('.', ':');
        if (string.IsNullOrWhiteSpace(candidate))
        {
            return;
        }

        var match = System.Text.RegularExpressions.Regex.Match(
            candidate, @"^(?<hr>0?[0-9]|1[0-9]|2[0-3]):(?<min>[0-5][0-9])$");
        if (!match.Success)
        {
            // Geçersiz giriş → sessizce atla.
            return;
        }

        var hr = int.Parse(match.Groups["hr"].Value);
        var min = int.Parse(match.Groups["min"].Value);
        // Both parts are padded to two digits, so "9:05" and "09:05" both become "09:05" and the
        // duplicate check catches them.
        var normalized = $"{hr:D2}:{min:D2}";
        // A duplicate leaves the input text and the frequency unchanged.
        if (!CustomTimes.Contains(normalized))
        {
            CustomTimes.Add(normalized);
            NewCustomTime = "12:00";
            // Saat eklemek "Custom mode"'a otomatik geçsin (UX akıcı olsun).
            Frequency = NotificationFrequency.Custom;
        }
    }

    [RelayCommand]
    private void RemoveCustomTime(string time)
    {
        // Frequency is left as it is, even if this empties the list.
        CustomTimes.Remove(time);
    }

    [RelayCommand]
    private async Task NextAsync()
    {
        if (!CanGoNext) return;

        switch (Step)
        {
            case 0 when Native is { } native:
                await _prefs.SetNativeAsync(native);
                break;
            case 1 when Target is { } target:
                await _prefs.SetTargetAsync(target);
                break;
            case 2:
                {
                    // Custom saves the list as edited, while any preset saves its own default
                    // times and ignores edits to the list.
                    var times = Frequency == NotificationFrequency.Custom
                        ? CustomTimes.ToArray()
                        : Frequency.DefaultTimes();
                    await _prefs.SetFrequencyAsync(Frequency, times);
                    await _prefs.SetOnboardingCompleteAsync(true);
                    // Returning here skips Step++, so Step stays at 2 after completion.
                    OnCompleted?.Invoke(this, EventArgs.Empty);
                    return;
                }
        }

        Step++;
    }

    [RelayCommand]
    private void Back()
    {
        // Back only moves the step; values already saved stay saved.
        if (Step > 0) Step--;
    }

    /// <summary>Tüm adımlar tamamlandığında tetiklenir.</summary>
    public event EventHandler? OnCompleted;
}

/*
 * Runs as a hosted background loop that wakes about once a minute, reads the current preferences
 * and decides whether to show the next word. Nothing is shown until notifications are enabled,
 * onboarding is complete and both languages are chosen. Interval frequencies show a word once that
 * many minutes have passed since LastShownAt, and the others match the clock against the listed
 * HH:mm times. ShowTodayAsync stores the advanced index and timestamp through the preferences
 * service, so progress survives restarts.
 */
using MinoMex.Desktop.Models;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace MinoMex.Desktop.Services;

public sealed class WordSchedulerService : BackgroundService
{
    private readonly IPreferencesService _prefs;
    private readonly IWordService _words;
    private readonly INotificationService _notifier;
    private readonly ILogger<WordSchedulerService> _logger;

    public WordSchedulerService(
        IPreferencesService prefs,
        IWordService words,
        INotificationService notifier,
        ILogger<WordSchedulerService> logger)
    {
        _prefs = prefs;
        _words = words;
        _notifier = notifier;
        _logger = logger;
    }

    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        _logger.LogInformation("WordSchedulerService başlatıldı");

        // Remembers the last fired slot and its date so that a slot matched on two consecutive
        // ticks fires once. These live only in this loop and reset when it restarts.
        var lastSlotKey = string.Empty;
        var lastSlotDate = DateOnly.MinValue;

        while (!stoppingToken.IsCancellationRequested)
        {
            try
            {
                var prefs = _prefs.Current;
                if (!prefs.NotificationsEnabled || !prefs.OnboardingComplete
                    || prefs.Target is not { } target || prefs.Native is not { } native)
                {
                    // Hazır değilken kısa aralıklarla yokla.
                    await Task.Delay(TimeSpan.FromMinutes(1), stoppingToken).ConfigureAwait(false);
                    // The one-minute wait has already happened, so continue skips the shared delay
                    // at the bottom.
                    continue;
                }

                var now = DateTime.Now;

                // Interval bazlı
                var interval = prefs.Frequency.IntervalMinutes();
                if (interval > 0)
                {
                    // With no LastShownAt a word is shown at once. For example, with a 60-minute
                    // interval and LastShownAt 10:00, the first tick at or after 11:00 shows one.
                    if (prefs.LastShownAt is null || (DateTimeOffset.Now - prefs.LastShownAt.Value).TotalMinutes >= interval)
                    {
                        await ShowTodayAsync(target, native, stoppingToken).ConfigureAwait(false);
                    }
                }
                else
                {
                    // Times bazlı
                    var today = DateOnly.FromDateTime(now);
                    var currentSlot = prefs.Times.FirstOrDefault(t => IsSlot(now, t));
                    // The window is two minutes and ticks are one minute apart, so 09:00 matches
                    // at 09:00:30 and again at 09:01:30. The key and date check lets only the
                    // first fire, and the same slot fires again the next day.
                    if (currentSlot is not null && (today != lastSlotDate || currentSlot != lastSlotKey))
                    {
                        lastSlotKey = currentSlot;
                        lastSlotDate = today;
                        await ShowTodayAsync(target, native, stoppingToken).ConfigureAwait(false);
                    }
                }
            }
            catch (OperationCanceledException)
            {
                break;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Zamanlayıcı hata");
            }

            try
            {
                await Task.Delay(TimeSpan.FromMinutes(1), stoppingToken).ConfigureAwait(false);
            }
            catch (OperationCanceledException)
            {
                break;
            }
        }
    }

    private static bool IsSlot(DateTime now, string hhmm)
    {
        if (!TimeSpan.TryParse(hhmm, out var t)) return false;
        var diff = now.TimeOfDay - t;
        // True only within slot to slot plus two minutes. Unparseable entries never match.
        return diff >= TimeSpan.Zero && diff < TimeSpan.FromMinutes(2);
    }

    /// <summary>
    /// Günün kelimesini gösterir ve LastWordIndex'i bir ilerletir.
    /// </summary>
    public async Task ShowTodayAsync(Language target, Language native, CancellationToken ct)
    {
        var prefs = _prefs.Current;
        var totalWords = _words.Count(target, native, prefs.Level);
        
        // Advances one past the stored index and wraps, so LastWordIndex 4 with 5 words gives 0.
        // With no words, Math.Max keeps the divisor at 1, WordAt returns null, and nothing is
        // saved.
        var next = (prefs.LastWordIndex + 1) % Math.Max(totalWords, 1);
        var entry = _words.WordAt(target, native, next, prefs.Level);
        if (entry is null)
        {
            _logger.LogWarning("Kelime bulunamadı: {Target}->{Native} (Seviye: {Level})", target, native, prefs.Level);
            return;
        }

        await _notifier.ShowDailyWordAsync(entry, target, native, ct).ConfigureAwait(false);
        await _prefs.SetLastWordIndexAsync(next, ct).ConfigureAwait(false);
        await _prefs.SetLastShownAtAsync(DateTimeOffset.Now, ct).ConfigureAwait(false);
        _logger.LogInformation("Günlük kelime gönderildi: {Word} (#{Index})", entry.Word, next);
    }
}

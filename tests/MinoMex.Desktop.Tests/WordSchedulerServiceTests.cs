/*
 * WordSchedulerService with the shipped packs, a real PreferencesService on a temporary folder and
 * a notifier that records what it is asked to show.
 */
using MinoMex.Desktop.Models;
using MinoMex.Desktop.Services;
using Microsoft.Extensions.Logging.Abstractions;

namespace MinoMex.Desktop.Tests;

public class WordSchedulerServiceTests
{
    /// <summary>
    /// Saves both languages, the frequency and a finished onboarding, so that only the frequency,
    /// times and LastShownAt decide whether a word is due.
    /// </summary>
    private static async Task<PreferencesService> ReadyPrefs(TempFolder folder, NotificationFrequency freq, IReadOnlyList<string>? times = null)
    {
        var prefs = folder.Preferences();
        await prefs.SetNativeAsync(Language.Turkish);
        await prefs.SetTargetAsync(Language.English);
        await prefs.SetFrequencyAsync(freq, times);
        await prefs.SetOnboardingCompleteAsync(true);
        return prefs;
    }

    /// <summary>
    /// The scheduler is built without the host, so each test starts and stops it itself.
    /// </summary>
    private static WordSchedulerService Scheduler(IPreferencesService prefs, IWordService words, INotificationService notifier)
        => new(prefs, words, notifier, NullLogger<WordSchedulerService>.Instance);

    [Fact]
    public async Task ShowToday_shows_the_next_word_and_saves_its_index()
    {
        using var folder = new TempFolder();
        var prefs = await ReadyPrefs(folder, NotificationFrequency.Once);
        // The last shown index is 2, so the next word must come from index 3.
        await prefs.SetLastWordIndexAsync(2);
        var words = new WordService(NullLogger<WordService>.Instance);
        var notifier = new RecordingNotifier();

        await Scheduler(prefs, words, notifier).ShowTodayAsync(Language.English, Language.Turkish, CancellationToken.None);

        // ShowToday moves one past LastWordIndex (2 gives 3), picks from the pack with no level
        // filter, and saves both the new index and LastShownAt.
        Assert.Equal([words.WordAt(Language.English, Language.Turkish, 3)!], notifier.Shown);
        var saved = folder.Preferences().Current;
        Assert.Equal(3, saved.LastWordIndex);
        Assert.NotNull(saved.LastShownAt);
    }

    [Fact]
    public async Task ShowToday_with_no_words_shows_and_saves_nothing()
    {
        using var folder = new TempFolder();
        var prefs = await ReadyPrefs(folder, NotificationFrequency.Once);
        var notifier = new RecordingNotifier();
        // Pointed at the empty temp folder, WordService finds no pack and counts 0 words.
        var noWords = new WordService(NullLogger<WordService>.Instance, folder.Path);

        await Scheduler(prefs, noWords, notifier).ShowTodayAsync(Language.English, Language.Turkish, CancellationToken.None);

        Assert.Empty(notifier.Shown);
        var saved = folder.Preferences().Current;
        // When nothing is shown, nothing is saved: the index stays 0 and LastShownAt stays null.
        Assert.Equal(0, saved.LastWordIndex);
        Assert.Null(saved.LastShownAt);
    }

    [Theory]
    [InlineData(NotificationFrequency.Hourly)]
    [InlineData(NotificationFrequency.Custom)]
    public async Task The_loop_shows_a_word_when_it_is_due(NotificationFrequency freq)
    {
        using var folder = new TempFolder();
        // Hourly with no LastShownAt is due at once; Custom is due at a listed time that is now.
        var prefs = await ReadyPrefs(folder, freq, [DateTime.Now.ToString("HH:mm")]);
        var words = new WordService(NullLogger<WordService>.Instance);
        var notifier = new RecordingNotifier();
        var scheduler = Scheduler(prefs, words, notifier);

        // StartAsync runs the loop in the background; WaitAsync throws a TimeoutException if no
        // word is shown within 10 seconds, which fails the test.
        await scheduler.StartAsync(CancellationToken.None);
        var shown = await notifier.FirstShown.WaitAsync(TimeSpan.FromSeconds(10));
        await scheduler.StopAsync(CancellationToken.None);

        // LastWordIndex starts at 0, so the first word the loop shows is the one at index 1.
        Assert.Equal(words.WordAt(Language.English, Language.Turkish, 1), shown);
    }

    /// <summary>
    /// Each case blocks the show in one way: onboarding not complete, notifications turned off, or
    /// an Hourly word shown just now, which makes the next one due only after 60 minutes.
    /// </summary>
    [Theory]
    [InlineData(false, true, false)]
    [InlineData(true, false, false)]
    [InlineData(true, true, true)]
    public async Task The_loop_shows_nothing_when_it_is_not_due(bool onboardingComplete, bool enabled, bool shownJustNow)
    {
        using var folder = new TempFolder();
        var prefs = await ReadyPrefs(folder, NotificationFrequency.Hourly);
        await prefs.SetOnboardingCompleteAsync(onboardingComplete);
        await prefs.SetEnabledAsync(enabled);
        if (shownJustNow)
            await prefs.SetLastShownAtAsync(DateTimeOffset.Now);
        var notifier = new RecordingNotifier();
        var scheduler = Scheduler(prefs, new WordService(NullLogger<WordService>.Instance), notifier);

        await scheduler.StartAsync(CancellationToken.None);
        // Nothing signals the end of a check here, so the test only proves that no word arrived
        // within this half second.
        await Task.Delay(500);
        await scheduler.StopAsync(CancellationToken.None);

        Assert.Empty(notifier.Shown);
    }
}

/*
 * Keeps the learner's preferences as one immutable record, loaded once from a JSON file in the
 * local app-data folder and rewritten in full on every change. Each setter, one at a time, builds a
 * new record from Current with one field replaced and passes it to SaveAsync. SaveAsync swaps Current, writes
 * the file and raises Changed while holding a single-entry semaphore, so writes never interleave.
 * Readers such as the scheduler just read Current and see the newest record as soon as it is
 * assigned.
 */
using System.IO;
using System.Text.Json;
using MinoMex.Desktop.Models;
using Microsoft.Extensions.Logging;

namespace MinoMex.Desktop.Services;

public sealed class PreferencesService : IPreferencesService
{
    private static readonly JsonSerializerOptions JsonOptions = new(JsonSerializerDefaults.Web) { WriteIndented = true };
    private readonly ILogger<PreferencesService> _logger;
    private readonly string _filePath;
    /// <summary>
    /// Admits one save at a time, because each save truncates and rewrites the same file.
    /// </summary>
    private readonly SemaphoreSlim _gate = new(1, 1);
    /// <summary>
    /// Admits one setter at a time, so each builds its copy from the Current the previous one saved.
    /// </summary>
    private readonly SemaphoreSlim _updateGate = new(1, 1);

    public UserPreferences Current { get; private set; }

    public event EventHandler? Changed;

    public PreferencesService(ILogger<PreferencesService> logger)
        : this(logger, Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "MinoMex"))
    {
    }

    public PreferencesService(ILogger<PreferencesService> logger, string directoryPath)
    {
        _logger = logger;
        Directory.CreateDirectory(directoryPath);
        _filePath = Path.Combine(directoryPath, "preferences.json");
        Current = Load();
    }

    public async Task SaveAsync(UserPreferences prefs, CancellationToken ct = default)
    {
        await _gate.WaitAsync(ct).ConfigureAwait(false);
        try
        {
            // Current is replaced before the file is written, so if the write throws, the
            // in-memory value stays ahead of the file and Changed is not raised.
            Current = prefs;
            await using var stream = File.Create(_filePath);
            await JsonSerializer.SerializeAsync(stream, prefs, JsonOptions, ct).ConfigureAwait(false);
            Changed?.Invoke(this, EventArgs.Empty);
            _logger.LogDebug("Tercihler kaydedildi: {Path}", _filePath);
        }
        finally
        {
            _gate.Release();
        }
    }

    public Task SetNativeAsync(Language lang, CancellationToken ct = default)
        => UpdateAsync(p => p.With(native: lang), ct);

    public Task SetTargetAsync(Language lang, CancellationToken ct = default)
        => UpdateAsync(p => p.With(target: lang), ct);

    /// <summary>
    /// Passing no times resets them to the new frequency's own defaults instead of keeping the old
    /// list.
    /// </summary>
    public Task SetFrequencyAsync(NotificationFrequency freq, IReadOnlyList<string>? times = null, CancellationToken ct = default)
        => UpdateAsync(p => p.With(frequency: freq, times: times ?? freq.DefaultTimes()), ct);

    public Task SetEnabledAsync(bool enabled, CancellationToken ct = default)
        => UpdateAsync(p => p.With(notificationsEnabled: enabled), ct);

    public Task SetOnboardingCompleteAsync(bool complete, CancellationToken ct = default)
        => UpdateAsync(p => p.With(onboardingComplete: complete), ct);

    public Task SetLastWordIndexAsync(int index, CancellationToken ct = default)
        => UpdateAsync(p => p.With(lastWordIndex: index), ct);

    public Task SetLastShownAtAsync(DateTimeOffset when, CancellationToken ct = default)
        => UpdateAsync(p => p.With(lastShownAt: when), ct);

    public Task SetLevelAsync(string? level, CancellationToken ct = default)
    {
        // An empty level is stored as null, and the word service treats both as all levels, so
        // this keeps one form for that choice.
        var normalized = string.IsNullOrEmpty(level) ? null : level;
        return UpdateAsync(p => new UserPreferences(
            p.Native, p.Target, p.Frequency, p.Times,
            p.NotificationsEnabled, p.OnboardingComplete, p.LastWordIndex, p.LastShownAt, normalized), ct);
    }

    private async Task UpdateAsync(Func<UserPreferences, UserPreferences> change, CancellationToken ct)
    {
        await _updateGate.WaitAsync(ct).ConfigureAwait(false);
        try
        {
            await SaveAsync(change(Current), ct).ConfigureAwait(false);
        }
        finally
        {
            _updateGate.Release();
        }
    }

    private UserPreferences Load()
    {
        if (!File.Exists(_filePath))
            return Defaults();

        try
        {
            using var stream = File.OpenRead(_filePath);
            // A file holding the JSON literal null also falls back to defaults. Only JsonException
            // is caught, so I/O errors here escape the constructor.
            return JsonSerializer.Deserialize<UserPreferences>(stream, JsonOptions) ?? Defaults();
        }
        catch (JsonException ex)
        {
            _logger.LogWarning(ex, "Tercihler okunamadı, varsayılana dönülüyor: {Path}", _filePath);
            return Defaults();
        }
    }

    /// <summary>
    /// With no file, both languages are unset and onboarding is incomplete, so the scheduler stays
    /// idle until they are filled in.
    /// </summary>
    private static UserPreferences Defaults() => new(
        null, null,
        NotificationFrequency.ThreeTimes,
        NotificationFrequencyExtensions.DefaultTimes(NotificationFrequency.ThreeTimes),
        notificationsEnabled: true,
        onboardingComplete: false,
        lastWordIndex: 0,
        lastShownAt: null);
}

/*
 * Holds the learner's preferences: Current is the newest snapshot, each setter saves a copy with
 * one field changed, and Changed fires after every save.
 */
using MinoMex.Desktop.Models;

namespace MinoMex.Desktop.Services;

public interface IPreferencesService
{
    UserPreferences Current { get; }

    event EventHandler? Changed;

    Task SaveAsync(UserPreferences prefs, CancellationToken ct = default);
    Task SetNativeAsync(Language lang, CancellationToken ct = default);
    Task SetTargetAsync(Language lang, CancellationToken ct = default);
    Task SetFrequencyAsync(NotificationFrequency freq, IReadOnlyList<string>? times = null, CancellationToken ct = default);
    Task SetEnabledAsync(bool enabled, CancellationToken ct = default);
    Task SetOnboardingCompleteAsync(bool complete, CancellationToken ct = default);
    Task SetLastWordIndexAsync(int index, CancellationToken ct = default);
    Task SetLastShownAtAsync(DateTimeOffset when, CancellationToken ct = default);
    Task SetLevelAsync(string? level, CancellationToken ct = default);
}

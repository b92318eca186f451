/*
 * Immutable snapshot of the user's settings: the properties are init-only, and With returns a
 * changed copy instead of mutating. The parameterless form starts at three notifications a day
 * with that frequency's default times, notifications on and onboarding not done.
 */
namespace MinoMex.Desktop.Services;

public sealed class UserPreferences
{
    public Models.Language? Native { get; init; }
    public Models.Language? Target { get; init; }
    public Models.NotificationFrequency Frequency { get; init; } = Models.NotificationFrequency.ThreeTimes;
    /// <summary>
    /// Defaults to the ThreeTimes list so it matches the default Frequency.
    /// </summary>
    public IReadOnlyList<string> Times { get; init; } = Models.NotificationFrequencyExtensions.DefaultTimes(Models.NotificationFrequency.ThreeTimes);
    public bool NotificationsEnabled { get; init; } = true;
    public bool OnboardingComplete { get; init; }
    public int LastWordIndex { get; init; }
    public DateTimeOffset? LastShownAt { get; init; }
    public string? Level { get; init; }

    public UserPreferences()
    {
    }

    public UserPreferences(
        Models.Language? native,
        Models.Language? target,
        Models.NotificationFrequency frequency,
        IReadOnlyList<string> times,
        bool notificationsEnabled,
        bool onboardingComplete,
        int lastWordIndex,
        DateTimeOffset? lastShownAt,
        string? level = null)
    {
        Native = native;
        Target = target;
        Frequency = frequency;
        Times = times;
        NotificationsEnabled = notificationsEnabled;
        OnboardingComplete = onboardingComplete;
        LastWordIndex = lastWordIndex;
        LastShownAt = lastShownAt;
        Level = level;
    }

    /// <summary>
    /// Every argument left null keeps the current value, so p.With(level: "B1") copies everything
    /// else from p. Because null means keep, With can never reset Native, Target, LastShownAt or
    /// Level back to null.
    /// </summary>
    public UserPreferences With(
        Models.Language? native = null,
        Models.Language? target = null,
        Models.NotificationFrequency? frequency = null,
        IReadOnlyList<string>? times = null,
        bool? notificationsEnabled = null,
        bool? onboardingComplete = null,
        int? lastWordIndex = null,
        DateTimeOffset? lastShownAt = null,
        string? level = null) => new(
            native ?? Native,
            target ?? Target,
            frequency ?? Frequency,
            times ?? Times,
            notificationsEnabled ?? NotificationsEnabled,
            onboardingComplete ?? OnboardingComplete,
            lastWordIndex ?? LastWordIndex,
            lastShownAt ?? LastShownAt,
            level ?? Level);
}

/*
 * How often a word is shown. Once and ThreeTimes fire at listed HH:mm times, Hourly every
 * IntervalMinutes, and Custom at the times the learner typed in.
 */
namespace MinoMex.Desktop.Models;

public enum NotificationFrequency
{
    Once,
    ThreeTimes,
    Hourly,
    Custom
}

public static class NotificationFrequencyExtensions
{
    public static IReadOnlyList<string> DefaultTimes(this NotificationFrequency freq) => freq switch
    {
        NotificationFrequency.Once => ["09:00"],
        NotificationFrequency.ThreeTimes => ["09:00", "14:00", "20:00"],
        _ => []
    };

    /// <summary>
    /// Above 0 the scheduler shows a word every that many minutes instead of at listed times.
    /// </summary>
    public static int IntervalMinutes(this NotificationFrequency freq)
        => freq == NotificationFrequency.Hourly ? 60 : 0;

    public static string DisplayName(this NotificationFrequency freq) => freq switch
    {
        NotificationFrequency.Once => "Günde 1 kez",
        NotificationFrequency.ThreeTimes => "Günde 3 kez",
        NotificationFrequency.Hourly => "Saatte 1 kez",
        _ => "Özel"
    };
}

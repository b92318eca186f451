/*
 * PreferencesService on a temporary folder: what it falls back to and what it stores.
 */
using System.IO;
using MinoMex.Desktop.Models;

namespace MinoMex.Desktop.Tests;

public class PreferencesServiceTests
{
    [Fact]
    public void A_file_that_is_not_json_gives_the_defaults()
    {
        using var folder = new TempFolder();
        // The preferences live in preferences.json inside the given folder; text that is not JSON
        // must not throw.
        File.WriteAllText(Path.Combine(folder.Path, "preferences.json"), "not json {");

        var p = folder.Preferences().Current;

        Assert.Null(p.Native);
        Assert.Null(p.Target);
        // The expected defaults are ThreeTimes with its listed times, notifications on and no
        // languages chosen.
        Assert.Equal(NotificationFrequency.ThreeTimes, p.Frequency);
        Assert.Equal(["09:00", "14:00", "20:00"], p.Times);
        Assert.True(p.NotificationsEnabled);
        Assert.False(p.OnboardingComplete);
    }

    [Fact]
    public async Task An_empty_level_is_stored_as_none()
    {
        using var folder = new TempFolder();
        var prefs = folder.Preferences();
        await prefs.SetLevelAsync("B1");
        // Saving "" after "B1" must clear the level, so a fresh read gives null rather than an
        // empty string.
        await prefs.SetLevelAsync("");

        Assert.Null(folder.Preferences().Current.Level);
    }
}

/*
 * The first-run wizard on a real PreferencesService: each step saves its choice, and the
 * preferences read back from the same folder show them.
 */
using MinoMex.Desktop.Models;
using MinoMex.Desktop.Services;
using MinoMex.Desktop.ViewModels;
using Microsoft.Extensions.Logging.Abstractions;

namespace MinoMex.Desktop.Tests;

public class OnboardingViewModelTests
{
    /// <summary>
    /// Each call builds a new view model on the given service, so the wizard starts from whatever
    /// that service holds at that moment; the resume test relies on this.
    /// </summary>
    private static OnboardingViewModel Wizard(PreferencesService prefs)
        => new(prefs, NullLogger<OnboardingViewModel>.Instance);

    [Fact]
    public async Task Three_steps_save_languages_frequency_and_complete()
    {
        using var folder = new TempFolder();
        var vm = Wizard(folder.Preferences());
        var completed = false;
        vm.OnCompleted += (_, _) => completed = true;

        // With no native language picked yet, Next is not allowed.
        Assert.False(vm.CanGoNext);
        vm.PickNativeCommand.Execute(Language.Turkish);
        await vm.NextCommand.ExecuteAsync(null);
        // The native language cannot also be the target.
        vm.PickTargetCommand.Execute(Language.Turkish);
        // Turkish for both languages leaves Next blocked; picking English on the following line is
        // what enables it.
        Assert.False(vm.CanGoNext);
        vm.PickTargetCommand.Execute(Language.English);
        await vm.NextCommand.ExecuteAsync(null);
        vm.PickFrequencyCommand.Execute(NotificationFrequency.Once);
        await vm.NextCommand.ExecuteAsync(null);

        // A second PreferencesService on the same folder reads the saved file, so these checks
        // prove what reached disk, not only the in-memory snapshot.
        var saved = folder.Preferences().Current;
        Assert.Equal(Language.Turkish, saved.Native);
        Assert.Equal(Language.English, saved.Target);
        Assert.Equal(NotificationFrequency.Once, saved.Frequency);
        // Picking Once with no times of its own is expected to save its default list, ["09:00"].
        Assert.Equal(["09:00"], saved.Times);
        Assert.True(saved.OnboardingComplete);
        Assert.True(completed);
    }

    [Fact]
    public async Task A_half_done_profile_resumes_at_its_step()
    {
        using var folder = new TempFolder();
        var prefs = folder.Preferences();
        await prefs.SetNativeAsync(Language.English);

        // Steps count from 0: a saved native language puts the wizard at step 1, the target step,
        // and with no target yet Next stays blocked.
        var vm = Wizard(folder.Preferences());

        Assert.Equal(1, vm.Step);
        Assert.Equal(Language.English, vm.Native);
        Assert.False(vm.CanGoNext);
    }

    [Fact]
    public async Task Custom_times_are_normalized_and_saved()
    {
        using var folder = new TempFolder();
        var prefs = folder.Preferences();
        await prefs.SetNativeAsync(Language.Turkish);
        await prefs.SetTargetAsync(Language.English);
        await prefs.SetFrequencyAsync(NotificationFrequency.Hourly);
        var vm = Wizard(prefs);
        // With both languages saved the wizard resumes at step 2, the frequency step, even though
        // a frequency was saved too, because onboarding is not complete.
        Assert.Equal(2, vm.Step);

        // The test expects " 9.05 " to be trimmed and read as "09:05", "24:00" to be rejected as
        // out of range, and the second "09:05" to be dropped as a duplicate, leaving one time.
        foreach (var typed in new[] { " 9.05 ", "24:00", "09:05" })
        {
            vm.NewCustomTime = typed;
            vm.AddCustomTimeCommand.Execute(null);
        }
        // Next on the frequency step with custom times saves Custom with those times, replacing
        // the Hourly saved above.
        await vm.NextCommand.ExecuteAsync(null);

        Assert.Equal(["09:05"], vm.CustomTimes);
        var saved = folder.Preferences().Current;
        Assert.Equal(NotificationFrequency.Custom, saved.Frequency);
        Assert.Equal(["09:05"], saved.Times);
    }
}

/*
 * The settings screen on a real PreferencesService: each command changes what the preferences
 * read back from the same folder hold.
 */
using MinoMex.Desktop.Models;
using MinoMex.Desktop.ViewModels;
using Microsoft.Extensions.Logging.Abstractions;

namespace MinoMex.Desktop.Tests;

public class SettingsViewModelTests
{
    [Fact]
    public async Task Every_command_is_saved()
    {
        using var folder = new TempFolder();
        var prefs = folder.Preferences();
        var vm = new SettingsViewModel(prefs, NullLogger<SettingsViewModel>.Instance);

        await vm.PickNativeCommand.ExecuteAsync(Language.English);
        await vm.PickTargetCommand.ExecuteAsync(Language.Turkish);
        await vm.PickFrequencyCommand.ExecuteAsync(NotificationFrequency.Once);
        Assert.Equal("Günde 1 kez", vm.FrequencyDisplayName);
        vm.NewCustomTime = "7,30";
        await vm.AddCustomTimeCommand.ExecuteAsync(null);
        Assert.True(vm.IsCustom);
        await vm.RemoveCustomTimeCommand.ExecuteAsync("09:00");
        await vm.PickLevelCommand.ExecuteAsync("B1");
        await vm.ToggleNotificationsCommand.ExecuteAsync(null);
        // The view model also saves each NotificationsEnabled change without waiting; this save
        // queues behind those, so the file is whole when it is read.
        await prefs.SaveAsync(prefs.Current);

        var saved = folder.Preferences().Current;
        Assert.Equal(Language.English, saved.Native);
        Assert.Equal(Language.Turkish, saved.Target);
        Assert.Equal(NotificationFrequency.Custom, saved.Frequency);
        Assert.Equal(["14:00", "20:00", "07:30"], saved.Times);
        Assert.Equal("B1", saved.Level);
        Assert.False(saved.NotificationsEnabled);
    }
}

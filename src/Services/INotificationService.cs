/*
 * Shows a word as a notification, and after RegisterForActionCallbacks reports its Open and Next
 * buttons as OpenRequested and NextRequested.
 */
using MinoMex.Desktop.Models;

namespace MinoMex.Desktop.Services;

public interface INotificationService
{
    event EventHandler<WordEntryActionEventArgs>? OpenRequested;
    event EventHandler<WordEntryActionEventArgs>? NextRequested;

    Task ShowDailyWordAsync(WordEntry entry, Language target, Language native, CancellationToken ct = default);
    void RegisterForActionCallbacks();
    void UnregisterForActionCallbacks();
}

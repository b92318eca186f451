/*
 * An INotificationService for the tests that shows nothing and records each word it is asked to
 * show; FirstShown completes with the first one.
 */
using MinoMex.Desktop.Models;
using MinoMex.Desktop.Services;

namespace MinoMex.Desktop.Tests;

public sealed class RecordingNotifier : INotificationService
{
    private readonly TaskCompletionSource<WordEntry> _first = new(TaskCreationOptions.RunContinuationsAsynchronously);

    public List<WordEntry> Shown { get; } = [];
    public Task<WordEntry> FirstShown => _first.Task;

    public event EventHandler<WordEntryActionEventArgs>? OpenRequested { add { } remove { } }
    public event EventHandler<WordEntryActionEventArgs>? NextRequested { add { } remove { } }

    public Task ShowDailyWordAsync(WordEntry entry, Language target, Language native, CancellationToken ct = default)
    {
        lock (Shown) Shown.Add(entry);
        _first.TrySetResult(entry);
        return Task.CompletedTask;
    }

    public void RegisterForActionCallbacks() { }
    public void UnregisterForActionCallbacks() { }
}

/*
 * Shows a word as a Windows toast and turns toast activations back into events. ShowDailyWordAsync
 * packs the word id and both language codes into the toast arguments, next to Open and Next
 * buttons. After RegisterForActionCallbacks, OnToastActivated parses the activation argument and
 * raises NextRequested or OpenRequested. Dispose removes that handler.
 */
using MinoMex.Desktop.Models;
using Microsoft.Extensions.Logging;
using Microsoft.Toolkit.Uwp.Notifications;

namespace MinoMex.Desktop.Services;

public sealed class WordEntryActionEventArgs : EventArgs
{
    public WordEntryActionEventArgs(WordEntry entry, Language target, Language native)
    {
        Entry = entry;
        Target = target;
        Native = native;
    }

    public WordEntry Entry { get; }
    public Language Target { get; }
    public Language Native { get; }
}

public sealed class NotificationService : INotificationService, IDisposable
{
    private readonly ILogger<NotificationService> _logger;

    public event EventHandler<WordEntryActionEventArgs>? OpenRequested;
    public event EventHandler<WordEntryActionEventArgs>? NextRequested;

    public NotificationService(ILogger<NotificationService> logger)
    {
        _logger = logger;
    }

    /// <summary>
    /// Builds and shows the toast synchronously and returns an already completed task. Any
    /// exception is logged and swallowed, so callers never see a failure.
    /// </summary>
    public Task ShowDailyWordAsync(
        WordEntry entry,
        Language target,
        Language native,
        CancellationToken ct = default)
    {
        try
        {
            // Example: word "casa" with pronunciation "ka-sa" gives the title "📚 casa (ka-sa)";
            // with no pronunciation the title is just the word.
            var pronPart = string.IsNullOrEmpty(entry.Pronunciation) ? entry.Word : $"{entry.Word} ({entry.Pronunciation})";
            var title = $"📚 {pronPart}";
            var body = $"{entry.Meaning}\n\n🎯 {entry.ExampleTarget}\n💬 {entry.ExampleNative}";

            new ToastContentBuilder()
                .AddArgument("action", "viewWord")
                .AddArgument("wordId", entry.Id.ToString())
                .AddArgument("target", target.Code())
                .AddArgument("native", native.Code())
                .AddText(title)
                .AddText(body)
                .AddAttributionText($"MinoMex • {target.NativeName()} → {native.NativeName()}")
                .AddButton(new ToastButton()
                    .SetContent("Detayı Gör")
                    .AddArgument("action", "open")
                    .SetBackgroundActivation())
                .AddButton(new ToastButton()
                    .SetContent("Sonraki")
                    .AddArgument("action", "next")
                    .SetBackgroundActivation())
                .Show();

            _logger.LogInformation("Toast gösterildi: {Word}", entry.Word);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Toast gösterme hatası");
        }

        return Task.CompletedTask;
    }

    public void RegisterForActionCallbacks()
    {
        // Until this runs, no activation reaches OpenRequested or NextRequested.
        ToastNotificationManagerCompat.OnActivated += OnToastActivated;
    }

    public void UnregisterForActionCallbacks()
    {
        ToastNotificationManagerCompat.OnActivated -= OnToastActivated;
    }

    private void OnToastActivated(ToastNotificationActivatedEventArgsCompat args)
    {
        // Parses ';'-separated key=value pairs, splitting only at the first '=' and dropping parts
        // that lack one; "action=next;wordId=42" gives action→next and wordId→42.
        var dict = args.Argument
            .Split(';', StringSplitOptions.RemoveEmptyEntries)
            .Select(part => part.Split('=', 2))
            .Where(parts => parts.Length == 2)
            .ToDictionary(parts => parts[0].Trim(), parts => parts[1].Trim());

        if (!dict.TryGetValue("wordId", out var wordIdStr) ||
            !int.TryParse(wordIdStr, out var wordId))
        {
            return;
        }

        if (!dict.TryGetValue("target", out var targetCode) ||
            !dict.TryGetValue("native", out var nativeCode))
        {
            return;
        }

        Language target = targetCode.FromCode();
        Language native = nativeCode.FromCode();

        // Only the id comes from the toast, so handlers get an entry whose text fields are fixed
        // "?" values.
        var placeholder = new WordEntry(wordId, "?", "?", "?", "?", "", null);

        // A missing action key counts as open, and so does any value other than "next".
        var action = dict.GetValueOrDefault("action", "open");
        if (action == "next")
        {
            NextRequested?.Invoke(this, new WordEntryActionEventArgs(placeholder, target, native));
            return;
        }

        OpenRequested?.Invoke(this, new WordEntryActionEventArgs(placeholder, target, native));
    }

    public void Dispose()
    {
        UnregisterForActionCallbacks();
    }
}

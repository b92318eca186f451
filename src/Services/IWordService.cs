/*
 * Serves the word packs of each language pair: the words in the day's order, optionally only those
 * of one level, counted or picked by an index that wraps.
 */
using MinoMex.Desktop.Models;

namespace MinoMex.Desktop.Services;

public interface IWordService
{
    Task<WordPack> LoadAsync(Language target, Language native, CancellationToken ct = default);
    Task<int> CountAsync(Language target, Language native, string? level = null, CancellationToken ct = default);
    Task<WordEntry?> WordAtAsync(Language target, Language native, int index, string? level = null, CancellationToken ct = default);
    int Count(Language target, Language native, string? level = null);
    WordEntry? WordAt(Language target, Language native, int index, string? level = null);
}

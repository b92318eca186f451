/*
 * Loads per-language-pair word packs from JSON files under Data/words and serves them in a daily
 * shuffled order, optionally filtered by level. LoadAsync and LoadCached share one pack cache
 * keyed by the pair, and both feed ShuffledWords. The shuffled order is fixed for the UTC day, so
 * an index the scheduler stores points at the same word until the date changes. Count and WordAt
 * use the same filtered list, so a count from one bounds the indexes of the other.
 */
using System.IO;
using System.Text.Json;
using System.Collections.Concurrent;
using MinoMex.Desktop.Models;
using Microsoft.Extensions.Logging;

namespace MinoMex.Desktop.Services;

public sealed class WordService : IWordService
{
    private readonly ILogger<WordService> _logger;
    /// <summary>
    /// Keyed "{target}_for_{native}". Missing or malformed files are stored as the empty pack, so
    /// they are not read again while the process runs.
    /// </summary>
    private readonly ConcurrentDictionary<string, WordPack> _cache = new();
    /// <summary>
    /// Keyed by the pack's languages plus the UTC day's ticks, so each day builds a fresh order.
    /// </summary>
    private readonly ConcurrentDictionary<string, List<WordEntry>> _shuffledCache = new();
    private readonly string _wordsDirectory;
    private readonly JsonSerializerOptions _jsonOptions = new(JsonSerializerDefaults.Web)
    {
        PropertyNameCaseInsensitive = true
    };

    public WordService(ILogger<WordService> logger)
        : this(logger, AppContext.BaseDirectory)
    {
    }

    public WordService(ILogger<WordService> logger, string baseDirectory)
    {
        _logger = logger;
        _wordsDirectory = Path.Combine(baseDirectory, "Data", "words");
    }

    public async Task<WordPack> LoadAsync(Language target, Language native, CancellationToken ct = default)
    {
        var key = $"{target.Code()}_for_{native.Code()}";
        if (_cache.TryGetValue(key, out var cached))
            return cached;

        var path = Path.Combine(_wordsDirectory, $"words_{key}.json");
        if (!File.Exists(path))
        {
            _logger.LogWarning("Kelime paketi bulunamadı: {Path}", path);
            _cache[key] = WordPack.Empty;
            return WordPack.Empty;
        }

        try
        {
            await using var stream = File.OpenRead(path);
            var pack = await JsonSerializer.DeserializeAsync<WordPack>(stream, _jsonOptions, ct).ConfigureAwait(false)
                       ?? WordPack.Empty;
            _cache[key] = pack;
            _logger.LogInformation("Yüklendi: {Path} ({Count} kelime)", path, pack.Count);
            return pack;
        }
        catch (JsonException ex)
        {
            _logger.LogError(ex, "JSON parse hatası: {Path}", path);
            _cache[key] = WordPack.Empty;
            return WordPack.Empty;
        }
    }

    public async Task<int> CountAsync(Language target, Language native, string? level = null, CancellationToken ct = default)
    {
        var pack = await LoadAsync(target, native, ct).ConfigureAwait(false);
        var shuffled = ShuffledWords(pack);
        if (string.IsNullOrEmpty(level))
            return shuffled.Count;
        return shuffled.Count(w => string.Equals(w.Level, level, StringComparison.OrdinalIgnoreCase));
    }

    public async Task<WordEntry?> WordAtAsync(Language target, Language native, int index, string? level = null, CancellationToken ct = default)
    {
        var pack = await LoadAsync(target, native, ct).ConfigureAwait(false);
        var shuffled = ShuffledWords(pack);
        var wordsList = string.IsNullOrEmpty(level) ? shuffled : shuffled.Where(w => string.Equals(w.Level, level, StringComparison.OrdinalIgnoreCase)).ToList();
        if (wordsList.Count == 0) return null;
        // Wraps any index into range, negatives included: index 7 with 5 words gives 2, and index
        // -1 gives 4.
        var safe = ((index % wordsList.Count) + wordsList.Count) % wordsList.Count;
        return wordsList[safe];
    }

    public int Count(Language target, Language native, string? level = null)
    {
        var pack = LoadCached(target, native);
        var shuffled = ShuffledWords(pack);
        if (string.IsNullOrEmpty(level))
            return shuffled.Count;
        return shuffled.Count(w => string.Equals(w.Level, level, StringComparison.OrdinalIgnoreCase));
    }

    public WordEntry? WordAt(Language target, Language native, int index, string? level = null)
    {
        var pack = LoadCached(target, native);
        var shuffled = ShuffledWords(pack);
        var wordsList = string.IsNullOrEmpty(level) ? shuffled : shuffled.Where(w => string.Equals(w.Level, level, StringComparison.OrdinalIgnoreCase)).ToList();
        if (wordsList.Count == 0) return null;
        var safe = ((index % wordsList.Count) + wordsList.Count) % wordsList.Count;
        return wordsList[safe];
    }

    private List<WordEntry> ShuffledWords(WordPack pack)
    {
        // Ticks of midnight UTC stay constant all day, so every call that day gets the same list.
        var todaySeed = DateTime.UtcNow.Date.Ticks;
        var key = $"{pack.TargetLang}_{pack.NativeLang}_{todaySeed}";
        return _shuffledCache.GetOrAdd(key, _ =>
        {
            // Seeding from the day makes the shuffle identical whenever it is rebuilt that day.
            // The seed is reduced modulo int.MaxValue so it fits in an int.
            var rng = new Random((int)(todaySeed % int.MaxValue));
            // Groups by level, with null as empty, and orders the groups by level name, then
            // shuffles only inside each group. One level's words therefore stay contiguous, and a
            // level filter sees just its own shuffled block.
            return pack.Words
                .GroupBy(w => w.Level ?? "")
                .OrderBy(g => g.Key)
                .SelectMany(g => g.OrderBy(_ => rng.Next()))
                .ToList();
        });
    }

    /// <summary>
    /// Synchronous counterpart of LoadAsync, used by Count and WordAt, which the scheduler calls.
    /// It fills the same cache, so whichever path loads a pair first serves the other.
    /// </summary>
    private WordPack LoadCached(Language target, Language native)
    {
        var key = $"{target.Code()}_for_{native.Code()}";
        if (_cache.TryGetValue(key, out var cached))
            return cached;

        var path = Path.Combine(_wordsDirectory, $"words_{key}.json");
        if (!File.Exists(path))
        {
            _logger.LogWarning("Kelime paketi bulunamadı: {Path}", path);
            _cache[key] = WordPack.Empty;
            return WordPack.Empty;
        }

        try
        {
            var json = File.ReadAllText(path);
            var pack = JsonSerializer.Deserialize<WordPack>(json, _jsonOptions) ?? WordPack.Empty;
            _cache[key] = pack;
            _logger.LogInformation("Yüklendi: {Path} ({Count} kelime)", path, pack.Count);
            return pack;
        }
        catch (JsonException ex)
        {
            _logger.LogError(ex, "JSON parse hatası: {Path}", path);
            _cache[key] = WordPack.Empty;
            return WordPack.Empty;
        }
    }
}

/*
 * The words of one language pair as read from Data/words/words_{target}_for_{native}.json, the two
 * languages given by their codes. Empty stands for a missing or unreadable pack.
 */
namespace MinoMex.Desktop.Models;

public sealed class WordPack
{
    public static WordPack Empty { get; } = new();

    public string TargetLang { get; init; } = string.Empty;
    public string NativeLang { get; init; } = string.Empty;
    public IReadOnlyList<WordEntry> Words { get; init; } = [];
    public int Count => Words.Count;
}

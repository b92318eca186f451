/*
 * WordService on the shipped word packs, and on folders with no pack or a broken one.
 */
using System.IO;
using MinoMex.Desktop.Models;
using MinoMex.Desktop.Services;
using Microsoft.Extensions.Logging.Abstractions;

namespace MinoMex.Desktop.Tests;

public class WordServiceTests
{
    [Fact]
    public async Task A_shipped_pack_serves_every_word_by_level_and_wraps()
    {
        // Built with no folder, the service reads the shipped packs.
        var words = new WordService(NullLogger<WordService>.Instance);

        // Both directions of the pair hold 6 words.
        Assert.Equal(6, words.Count(Language.English, Language.Turkish));
        Assert.Equal(6, await words.CountAsync(Language.Turkish, Language.English));
        // The day's order need not follow the Ids, so the Ids are compared after sorting.
        var all = Enumerable.Range(0, 6).Select(i => words.WordAt(Language.English, Language.Turkish, i)!).ToList();
        Assert.Equal([1, 2, 3, 4, 5, 6], all.Select(w => w.Id).Order());
        // Indexes wrap modulo the count: 6 gives index 0 and -1 gives index 5.
        Assert.Equal(all[0], words.WordAt(Language.English, Language.Turkish, 6));
        Assert.Equal(all[5], await words.WordAtAsync(Language.English, Language.Turkish, -1));

        // Level matching ignores case, so "a2" counts the A2 words; indexes 0 to 2 over two A2
        // words wrap, and index 2 is still an A2 word.
        Assert.Equal(2, words.Count(Language.English, Language.Turkish, "a2"));
        Assert.Equal(3, await words.CountAsync(Language.English, Language.Turkish, "A1"));
        for (var i = 0; i < 3; i++)
        {
            Assert.Equal("A2", words.WordAt(Language.English, Language.Turkish, i, "a2")!.Level);
            Assert.Equal("A1", (await words.WordAtAsync(Language.English, Language.Turkish, i, "A1"))!.Level);
        }
    }

    [Theory]
    [InlineData(null)]
    [InlineData("not json {")]
    public async Task A_missing_or_broken_pack_has_no_words(string? content)
    {
        using var folder = new TempFolder();
        // Packs are looked up under Data/words in the given folder, named
        // words_{target}_for_{native}.json, here English for Turkish.
        var wordsFolder = Directory.CreateDirectory(Path.Combine(folder.Path, "Data", "words")).FullName;
        if (content is not null)
            File.WriteAllText(Path.Combine(wordsFolder, "words_en_for_tr.json"), content);

        // Two services, so the synchronous and the async loader each read the file.
        var words = new WordService(NullLogger<WordService>.Instance, folder.Path);
        Assert.Equal(0, words.Count(Language.English, Language.Turkish));
        // A missing or unreadable pack gives a count of 0 and a null word, not an exception.
        Assert.Null(words.WordAt(Language.English, Language.Turkish, 0));
        var wordsAsync = new WordService(NullLogger<WordService>.Instance, folder.Path);
        Assert.Equal(0, await wordsAsync.CountAsync(Language.English, Language.Turkish));
        Assert.Null(await wordsAsync.WordAtAsync(Language.English, Language.Turkish, 0));
    }
}

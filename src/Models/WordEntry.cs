/*
 * One word of a pack: the word in the target language, its meaning and an example sentence in both
 * languages, with an optional pronunciation and level (A1, A2, B1…).
 */
namespace MinoMex.Desktop.Models;

public sealed record WordEntry(
    int Id,
    string Word,
    string Meaning,
    string ExampleTarget,
    string ExampleNative,
    string? Pronunciation,
    string? Level);

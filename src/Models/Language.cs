/*
 * The languages a learner can pick as native or target, with their two-letter codes (used in word
 * pack file names and toast arguments), their names in their own language and their flag emoji.
 * All lists every language for the pickers.
 */
namespace MinoMex.Desktop.Models;

public enum Language
{
    Turkish,
    English
}

public static class LanguageExtensions
{
    public static IReadOnlyList<LanguageItem> All { get; } =
        Enum.GetValues<Language>().Select(l => new LanguageItem(l)).ToArray();

    public static string Code(this Language lang) => lang switch
    {
        Language.Turkish => "tr",
        _ => "en"
    };

    public static string NativeName(this Language lang) => lang switch
    {
        Language.Turkish => "Türkçe",
        _ => "English"
    };

    public static string Flag(this Language lang) => lang switch
    {
        Language.Turkish => "🇹🇷",
        _ => "🇬🇧"
    };

    /// <summary>
    /// The language whose Code is the given one; an unknown code throws.
    /// </summary>
    public static Language FromCode(this string code)
        => All.First(item => item.Code == code).Lang;
}

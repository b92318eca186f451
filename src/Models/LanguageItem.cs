/*
 * Wraps a Language for display, exposing its flag, native name, code and a flag image path under
 * Resources, named by the lowercase code.
 */
using System.IO;

namespace MinoMex.Desktop.Models;

public sealed class LanguageItem
{
    public Language Lang { get; }
    public string Flag => Lang.Flag();
    public string NativeName => Lang.NativeName();
    public string Code => Lang.Code();
    public string FlagPath => Path.Combine(AppContext.BaseDirectory, "Resources", $"flag_{Code.ToLowerInvariant()}.png");

    public LanguageItem(Language lang)
    {
        Lang = lang;
    }
}

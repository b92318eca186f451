/*
 * A fresh folder under the system temp folder for one test, deleted with everything in it on
 * Dispose. Preferences opens a PreferencesService on it, so a second one reads back what the
 * first saved.
 */
using System.IO;
using MinoMex.Desktop.Services;
using Microsoft.Extensions.Logging.Abstractions;

namespace MinoMex.Desktop.Tests;

public sealed class TempFolder : IDisposable
{
    public string Path { get; } = Directory.CreateTempSubdirectory("minomex-").FullName;

    public PreferencesService Preferences() => new(NullLogger<PreferencesService>.Instance, Path);

    public void Dispose() => Directory.Delete(Path, recursive: true);
}

/*
 * A fresh folder under the system temp folder for one test, deleted with everything in it on
 * Dispose.
 */
using System.IO;

namespace MinoMex.Desktop.Tests;

public sealed class TempFolder : IDisposable
{
    public string Path { get; } = Directory.CreateTempSubdirectory("minomex-").FullName;

    public void Dispose() => Directory.Delete(Path, recursive: true);
}

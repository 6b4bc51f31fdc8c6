/*
 * Turns a mix of file and folder paths into a flat list of supported audio files, keeping the
 * order of the inputs. A file is kept, as its full path, only if its extension is supported. A
 * folder is searched recursively, skipping hidden and system entries, and its matches are sorted
 * by path. Blank paths and paths that are neither file nor folder are skipped, and duplicates are
 * kept.
 */
namespace MusicPlayer.Nucleo;

/// <summary>Expande pastas dropadas/abertas em arquivos de áudio suportados.</summary>
public static class ExpansorCaminhos
{
    private static readonly EnumerationOptions OpcoesPasta = new()
    {
        RecurseSubdirectories = true,
        IgnoreInaccessible = true,
        AttributesToSkip = FileAttributes.Hidden | FileAttributes.System
    };

    public static IReadOnlyList<string> Expandir(IEnumerable<string> caminhos)
    {
        ArgumentNullException.ThrowIfNull(caminhos);

        var resultado = new List<string>();

        foreach (var caminho in caminhos)
        {
            if (string.IsNullOrWhiteSpace(caminho))
                continue;

            if (File.Exists(caminho))
            {
                if (FormatosAudio.EhSuportado(caminho))
                    resultado.Add(Path.GetFullPath(caminho));
            }
            else if (Directory.Exists(caminho))
            {
                resultado.AddRange(ListarPasta(caminho));
            }
        }

        return resultado;
    }

    private static List<string> ListarPasta(string pasta)
    {
        try
        {
            return Directory.EnumerateFiles(pasta, "*", OpcoesPasta)
                            .Where(FormatosAudio.EhSuportado)
                            .Order(StringComparer.CurrentCultureIgnoreCase)
                            .ToList();
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            // An error during enumeration drops the whole folder, since the lazy enumeration runs
            // inside ToList within this try.
            return [];
        }
    }
}

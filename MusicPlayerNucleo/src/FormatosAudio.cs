/*
 * Lists the accepted audio extensions and checks a path against them case-insensitively, so
 * "faixa.MP3" is supported while a file with no extension is not.
 */
namespace MusicPlayer.Nucleo;

/// <summary>Extensões de áudio aceitas.</summary>
public static class FormatosAudio
{
    public static IReadOnlyList<string> Extensoes { get; } =
    [
        ".mp3", ".m4a", ".aac", ".wav", ".wma", ".flac", ".alac",
        ".ogg", ".oga", ".opus", ".ac3", ".ec3", ".3gp", ".amr", ".adts"
    ];

    private static readonly HashSet<string> ConjuntoExtensoes = new(Extensoes, StringComparer.OrdinalIgnoreCase);

    public static bool EhSuportado(string caminho)
        => !string.IsNullOrWhiteSpace(caminho) && ConjuntoExtensoes.Contains(Path.GetExtension(caminho));
}

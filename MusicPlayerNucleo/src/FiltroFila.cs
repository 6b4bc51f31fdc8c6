/*
 * Matches queue items against a search typed as space-separated words, ignoring case and accents.
 */
using System.Globalization;

namespace MusicPlayer.Nucleo;

public static class FiltroFila
{
    private const CompareOptions Opcoes = CompareOptions.IgnoreCase | CompareOptions.IgnoreNonSpace;

    /// <summary>
    /// Splits only on spaces; a null or all-blank term gives no words.
    /// </summary>
    public static string[] SepararPalavras(string? termo)
        => termo?.Split(' ', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries) ?? [];

    public static bool Corresponde(ItemFila item, IReadOnlyCollection<string> palavras)
    {
        ArgumentNullException.ThrowIfNull(item);
        ArgumentNullException.ThrowIfNull(palavras);

        var comparador = CultureInfo.CurrentCulture.CompareInfo;
        string[] campos = [item.Titulo, item.Artista, item.Album, item.DuracaoTexto, item.Caminho];

        // Every word must occur in at least one field, so "banda canção" needs both words
        // somewhere; with no words every item matches.
        return palavras.All(palavra => campos.Any(campo => comparador.IndexOf(campo, palavra, Opcoes) >= 0));
    }
}

/*
 * Reads and writes song tags of local files through the Windows storage API and fills in a missing
 * artist and title from the file name. LerAsync opens the file as a StorageFile, reads its music
 * properties and maps them into a TagsMusica, returning null instead of throwing when the file
 * cannot be read. SalvarAsync writes them back the same way and returns the error text instead of
 * throwing, after retrying a file that another program holds. SugerirPeloNome is a separate step
 * with no file access that callers can apply to those tags afterwards. PodeEditar only checks the
 * path's extension against a fixed set.
 */
using System.Runtime.InteropServices;
using Windows.Storage;
using Windows.Storage.FileProperties;

namespace MusicPlayer.Nucleo;

/// <summary>Lê tags de arquivos locais usando o WinRT do próprio Windows.</summary>
public static class EditorMetadados
{
    /// <summary>
    /// Joins the genre list into one string, so two genres come out as "Rock; Pop".
    /// </summary>
    private const string SeparadorGeneros = "; ";

    /// <summary>
    /// Separa artista e título somente quando o separador tem espaços dos dois lados, como em Artista - Música.
    /// Um hífen colado ao texto continua valendo para o Artista-Música comum de nomes de arquivo.
    /// </summary>
    private const string SeparadorNomeComEspacos = " - ";

    private const int TentativasGravacao = 3;
    private const int EsperaEntreTentativasMs = 250;
    private const int ErroCompartilhamento = unchecked((int)0x80070020); // SHARING_VIOLATION

    /// <summary>MP3 usa ID3 e M4A usa metadados MP4, os dois cobertos por MusicProperties.</summary>
    private static readonly HashSet<string> ExtensoesEditaveis = new([".mp3", ".m4a"],
                                                                    StringComparer.OrdinalIgnoreCase);

    /// <summary>
    /// True only for a non-blank path whose extension, compared case-insensitively, is .mp3 or
    /// .m4a; a path with no extension is rejected.
    /// </summary>
    public static bool PodeEditar(string caminho)
        => !string.IsNullOrWhiteSpace(caminho)
           && ExtensoesEditaveis.Contains(Path.GetExtension(caminho));

    /// <summary>Preenche artista e título pelo clássico "Artista - Música" quando a tag veio em branco.</summary>
    public static TagsMusica SugerirPeloNome(string caminho, TagsMusica tags)
    {
        ArgumentNullException.ThrowIfNull(tags);

        // Any existing title or artist wins, so a file tagged with only a title keeps its blank
        // artist.
        if (!string.IsNullOrWhiteSpace(tags.Titulo) || !string.IsNullOrWhiteSpace(tags.Artista))
            return tags;

        var nome = Path.GetFileNameWithoutExtension(caminho);
        var indice = nome.IndexOf(SeparadorNomeComEspacos, StringComparison.Ordinal);
        var tamanhoSeparador = SeparadorNomeComEspacos.Length;

        // The spaced separator is tried first, so "A-B - C" gives artist "A-B" and title "C"; only
        // without it does the first hyphen or underscore split, as in "Banda_Faixa-2" giving
        // "Banda" and "Faixa-2".
        if (indice < 0)
        {
            indice = nome.IndexOfAny(['-', '_']);
            tamanhoSeparador = 1;
        }

        if (indice < 0)
            return tags;

        var artista = nome[..indice].Trim();
        var titulo = nome[(indice + tamanhoSeparador)..].Trim();

        // A separator at either end, as in "-Faixa", leaves one side empty, and the tags come back
        // unchanged.
        return artista.Length > 0 && titulo.Length > 0
            ? tags with { Titulo = titulo, Artista = artista }
            : tags;
    }

    public static async Task<TagsMusica?> LerAsync(string caminho)
    {
        try
        {
            // Blank title, artist and album come back as empty strings rather than null.
            var propriedades = await ObterPropriedadesAsync(caminho);

            return new TagsMusica(Titulo: propriedades.Title ?? string.Empty,
                                  Artista: propriedades.Artist ?? string.Empty,
                                  Album: propriedades.Album ?? string.Empty,
                                  Faixa: propriedades.TrackNumber,
                                  Ano: propriedades.Year,
                                  Genero: string.Join(SeparadorGeneros, propriedades.Genre));
        }
        catch (Exception ex) when (EhErroArquivo(ex))
        {
            // Only the exception types accepted by EhErroArquivo are caught here; any other
            // exception still reaches the caller.
            System.Diagnostics.Trace.TraceWarning($"Tags não lidas de {caminho}: {ex.Message}");
            return null;
        }
    }

    /// <summary>
    /// Grava as tags pelas mesmas MusicProperties da leitura. Devolve null quando grava, ou o texto
    /// do erro para mostrar.
    /// </summary>
    public static async Task<string?> SalvarAsync(string caminho, TagsMusica tags)
    {
        ArgumentNullException.ThrowIfNull(tags);

        for (var tentativa = 1; ; tentativa++)
        {
            try
            {
                var propriedades = await ObterPropriedadesAsync(caminho);
                propriedades.Title = tags.Titulo ?? string.Empty;
                propriedades.Artist = tags.Artista ?? string.Empty;
                propriedades.Album = tags.Album ?? string.Empty;
                propriedades.TrackNumber = tags.Faixa;
                propriedades.Year = tags.Ano;
                // "Rock; Pop" goes back as the two genres it was joined from.
                propriedades.Genre.Clear();
                foreach (var genero in (tags.Genero ?? string.Empty).Split(
                             SeparadorGeneros, StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
                    propriedades.Genre.Add(genero);

                await propriedades.SavePropertiesAsync();
                return null;
            }
            catch (Exception ex) when (ex.HResult == ErroCompartilhamento && tentativa < TentativasGravacao)
            {
                // Another program, such as an indexer, still holds the file: waits and tries again.
                await Task.Delay(EsperaEntreTentativasMs);
            }
            catch (Exception ex) when (EhErroArquivo(ex))
            {
                System.Diagnostics.Trace.TraceWarning($"Tags não gravadas em {caminho}: {ex.Message}");
                return ex.Message;
            }
        }
    }

    private static async Task<MusicProperties> ObterPropriedadesAsync(string caminho)
    {
        var arquivo = await StorageFile.GetFileFromPathAsync(caminho);
        return await arquivo.Properties.GetMusicPropertiesAsync();
    }

    /// <summary>
    /// COMException is included because failures inside the Windows storage calls can surface as
    /// that type.
    /// </summary>
    private static bool EhErroArquivo(Exception ex)
        => ex is IOException or UnauthorizedAccessException or ArgumentException or COMException;
}

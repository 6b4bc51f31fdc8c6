/*
 * Reads music tags through Windows.Storage, either for one path or for every audio file under a
 * folder and its subfolders. Both routes share LerArquivoAsync, which maps the shell's music
 * properties into MetadadosMusica. They also share EhFalhaDeLeitura, which decides which
 * exceptions are logged and swallowed instead of propagated. The folder route builds one query,
 * pulls it in pages of TamanhoPaginaPasta, and yields each file as soon as it is read. A failure
 * at any stage ends only that stage, with null or an empty page, instead of throwing.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;
using Windows.Storage;
using Windows.Storage.FileProperties;
using Windows.Storage.Search;

namespace MusicPlayer.Nucleo;

/// <summary>Leitura lazy dos metadados do Shell do Windows.</summary>
public static class LeitorMetadados
{
    /// <summary>
    /// Page size for the folder query; a page with fewer files than this is taken as the last one.
    /// </summary>
    private const uint TamanhoPaginaPasta = 200;

    /// <summary>
    /// Returns null with a trace warning when the file cannot be opened or its properties read;
    /// exception types outside EhFalhaDeLeitura still propagate.
    /// </summary>
    public static async Task<MetadadosMusica?> LerAsync(string caminho)
    {
        try
        {
            var arquivo = await StorageFile.GetFileFromPathAsync(caminho).AsTask().ConfigureAwait(false);
            return await LerArquivoAsync(arquivo).ConfigureAwait(false);
        }
        catch (Exception ex) when (EhFalhaDeLeitura(ex))
        {
            Trace.TraceWarning($"Metadados não lidos de {caminho}: {ex.Message}");
            return null;
        }
    }

    private static async Task<MetadadosMusica> LerArquivoAsync(StorageFile arquivo)
    {
        // AlbumArtist é fallback quando o arquivo não informa o artista da faixa.
        var propriedades = await arquivo.Properties.GetMusicPropertiesAsync().AsTask().ConfigureAwait(false);
        // An empty or whitespace track artist falls back to the album artist, which may itself be
        // empty.
        string artista = string.IsNullOrWhiteSpace(propriedades.Artist)
            ? propriedades.AlbumArtist : propriedades.Artist;

        // The modification time comes from the file system through File.GetLastWriteTimeUtc, not
        // from the shell properties.
        return new MetadadosMusica(
            propriedades.Title,
            artista,
            propriedades.Album,
            propriedades.Duration,
            File.GetLastWriteTimeUtc(arquivo.Path));
    }

    /// <summary>Uma falha em um arquivo não interrompe a leitura da pasta.</summary>
    private static async Task<(string Caminho, MetadadosMusica Metadados)?> LerArquivoSemFalharAsync(
        StorageFile arquivo)
    {
        try
        {
            return (arquivo.Path, await LerArquivoAsync(arquivo).ConfigureAwait(false));
        }
        catch (Exception ex) when (EhFalhaDeLeitura(ex))
        {
            Trace.TraceWarning($"Metadados não lidos na leitura da pasta: {ex.Message}");
            return null;
        }
    }

    private static async Task<StorageFileQueryResult?> CriarConsultaAsync(string pasta)
    {
        try
        {
            var pastaArmazenamento = await StorageFolder.GetFolderFromPathAsync(pasta).AsTask().ConfigureAwait(false);
            // Searches all subfolders, keeps only file types listed in FormatosAudio.Extensoes,
            // and uses the Windows index when it is available.
            var opcoes = new QueryOptions(CommonFileQuery.DefaultQuery, FormatosAudio.Extensoes)
            {
                FolderDepth = FolderDepth.Deep,
                IndexerOption = IndexerOption.UseIndexerWhenAvailable
            };
            // Asks the query to prefetch music properties along with each file, ahead of the
            // per-file GetMusicPropertiesAsync calls.
            opcoes.SetPropertyPrefetch(PropertyPrefetchOptions.MusicProperties, []);
            return pastaArmazenamento.CreateFileQueryWithOptions(opcoes);
        }
        catch (Exception ex) when (EhFalhaDeLeitura(ex))
        {
            Trace.TraceWarning($"Pasta não consultada {pasta}: {ex.Message}");
            return null;
        }
    }

    /// <summary>
    /// Cada página protege a próxima. Uma falha encerra a pasta, mas não apaga os arquivos já lidos.
    /// </summary>
    private static async Task<IReadOnlyList<StorageFile>> ObterPaginaAsync(StorageFileQueryResult consulta, uint inicio)
    {
        try
        {
            var pagina = await consulta.GetFilesAsync(inicio, TamanhoPaginaPasta).AsTask().ConfigureAwait(false);
            return [.. pagina];
        }
        catch (Exception ex) when (EhFalhaDeLeitura(ex))
        {
            Trace.TraceWarning($"Consulta da pasta interrompida: {ex.Message}");
            // An empty page is shorter than the page size, so LerPastaAsync stops while keeping
            // the files it has already yielded.
            return [];
        }
    }

    /// <summary>
    /// Only these exception types count as read failures; any other type, including cancellation,
    /// escapes to the caller.
    /// </summary>
    private static bool EhFalhaDeLeitura(Exception ex)
        => ex is IOException or UnauthorizedAccessException or ArgumentException or COMException;

    /// <summary>Consulta paginada; cada arquivo chega assim que o Shell o devolve.</summary>
    public static async IAsyncEnumerable<(string Caminho, MetadadosMusica Metadados)> LerPastaAsync(string pasta)
    {
        var consulta = await CriarConsultaAsync(pasta).ConfigureAwait(false);
        if (consulta is null)
        {
            yield break;
        }
        uint inicio = 0;

        while (true)
        {
            var pagina = await ObterPaginaAsync(consulta, inicio).ConfigureAwait(false);
            foreach (var arquivo in pagina)
            {
                // A file that fails to read yields nothing, and the loop moves on to the next file
                // in the page.
                if (await LerArquivoSemFalharAsync(arquivo).ConfigureAwait(false) is { } metadados)
                {
                    yield return metadados;
                }
            }
            // With 450 files, the pages at 0 and 200 are full and the page at 400 holds 50, so the
            // loop ends. With exactly 400 files, one extra query at 400 returns an empty page.
            if (pagina.Count < TamanhoPaginaPasta)
            {
                yield break;
            }
            inicio += TamanhoPaginaPasta;
        }
    }
}

/*
 * Saves the play queue, the index of the current song and the playback position to a JSON file in
 * the app's data folder, and reads them back on the next launch. Capturar takes a snapshot from a
 * FilaReproducao, Salvar writes it, and Carregar reads it, passing the result through Converter to
 * upgrade a file that only held a list of paths. Load and save both log I/O and JSON errors
 * instead of throwing, so a missing or damaged file yields an empty queue.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace MusicPlayer.Nucleo;

/// <summary>Fila e posição da música para restaurar ao relançar o app.</summary>
/// <remarks>
/// Formatos antigos guardavam a fila como lista de caminhos; a conversão os importa sem perder a fila.
/// </remarks>
public sealed class EstadoFila
{
    private static string Arquivo => Path.Combine(PastasAplicativo.Dados, "fila.json");

    public IReadOnlyList<MusicaSalva> Itens
    {
        get => itens;
        // A null list, such as an explicit null in the JSON, is stored as empty, so Itens is never
        // null.
        init => itens = value ?? [];
    }

    /// <summary>Chave do formato antigo, lida apenas para migrar a sessão salva.</summary>
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public IReadOnlyList<string>? Arquivos { get; init; }

    /// <summary>
    /// -1 means no current song.
    /// </summary>
    public int IndiceAtual { get; init; } = -1;

    public double PosicaoSegundos { get; init; }

    public static EstadoFila Capturar(FilaReproducao fila, TimeSpan posicao)
    {
        ArgumentNullException.ThrowIfNull(fila);

        // The position is kept only when a song is current and is never below zero, so -2 s is
        // saved as 0.
        return new EstadoFila
        {
            Itens = fila.Itens.Select(MusicaSalva.De).ToList(),
            IndiceAtual = fila.IndiceAtual,
            PosicaoSegundos = fila.Atual is null ? 0 : Math.Max(0, posicao.TotalSeconds)
        };
    }

    public static EstadoFila Carregar() => Carregar(Arquivo);

    public void Salvar() => Salvar(Arquivo);

    internal static EstadoFila Carregar(string arquivo)
    {
        try
        {
            if (File.Exists(arquivo))
                return Converter(JsonSerializer.Deserialize(File.ReadAllText(arquivo), ContextoJson.Default.EstadoFila));
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException or JsonException or NotSupportedException)
        {
            System.Diagnostics.Trace.TraceError(ex.ToString());
        }

        // Reached when the file does not exist or reading it failed.
        return new EstadoFila();
    }

    /// <summary>Adapta sessões gravadas pela versão em que a fila tinha apenas caminhos.</summary>
    private static EstadoFila Converter(EstadoFila? estado)
    {
        // Only a state with no items and at least one old path is converted; each path becomes a
        // MusicaSalva with only its path filled in, and index and position carry over.
        if (estado is { Itens.Count: 0, Arquivos: [_, ..] caminhos })
            return new EstadoFila
            {
                Itens = caminhos.Select(caminho => new MusicaSalva(caminho, null, null, null, 0, null)).ToList(),
                IndiceAtual = estado.IndiceAtual,
                PosicaoSegundos = estado.PosicaoSegundos
            };

        // A file holding the JSON literal null also yields an empty state.
        return estado ?? new EstadoFila();
    }

    internal void Salvar(string arquivo)
    {
        try
        {
            // Creates the data folder on the first save.
            Directory.CreateDirectory(Path.GetDirectoryName(arquivo)!);
            File.WriteAllText(arquivo, JsonSerializer.Serialize(this, ContextoJson.Default.EstadoFila));
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException or NotSupportedException)
        {
            System.Diagnostics.Trace.TraceError(ex.ToString());
        }
    }

    private readonly IReadOnlyList<MusicaSalva> itens = [];
}

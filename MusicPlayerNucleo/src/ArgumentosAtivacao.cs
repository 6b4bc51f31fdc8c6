/*
 * Reads the arguments of a launch: the paths to open, in their order, and whether the launch asks
 * to add them to the end of the queue (--enfileirar) instead of playing them now.
 */
namespace MusicPlayer.Nucleo;

/// <summary>Caminhos recebidos numa ativação e o destino deles na fila.</summary>
public sealed record ArgumentosAtivacao(IReadOnlyList<string> Caminhos, bool Enfileirar)
{
    private const string OpcaoEnfileirar = "--enfileirar";

    public static ArgumentosAtivacao Interpretar(IEnumerable<string> argumentos)
    {
        ArgumentNullException.ThrowIfNull(argumentos);

        // The option may stand anywhere, so "a.mp3 --enfileirar b.mp3" queues both paths; blank
        // arguments are no paths.
        var caminhos = new List<string>();
        var enfileirar = false;
        foreach (var argumento in argumentos)
        {
            if (string.Equals(argumento, OpcaoEnfileirar, StringComparison.OrdinalIgnoreCase))
                enfileirar = true;
            else if (!string.IsNullOrWhiteSpace(argumento))
                caminhos.Add(argumento);
        }

        return new ArgumentosAtivacao(caminhos, enfileirar);
    }
}

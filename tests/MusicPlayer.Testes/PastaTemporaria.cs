/*
 * Gives each test its own temporary folder, and points the app's data folder
 * (PastasAplicativo.Dados, which follows XDG_DATA_HOME here) at one, so no test touches the
 * user's real data.
 */
using System.Runtime.CompilerServices;

namespace MusicPlayer.Testes;

internal sealed class PastaTemporaria : IDisposable
{
    public string Caminho { get; } = Directory.CreateTempSubdirectory("musicplayer-testes-").FullName;

    public string this[string relativo] => Path.Combine(Caminho, relativo);

    /// <summary>Cria o arquivo, e as pastas dele, com o texto dado.</summary>
    public string Criar(string relativo, string conteudo = "")
    {
        var arquivo = this[relativo];
        Directory.CreateDirectory(Path.GetDirectoryName(arquivo)!);
        File.WriteAllText(arquivo, conteudo);
        return arquivo;
    }

    public void Dispose() => Directory.Delete(Caminho, recursive: true);

    [ModuleInitializer]
    internal static void DesviarPastaDados() =>
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", new PastaTemporaria().Caminho);
}

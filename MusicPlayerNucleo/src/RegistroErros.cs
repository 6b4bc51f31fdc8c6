/*
 * Sends error reports to trace output and appends them to a log in the app data folder. One lock
 * serializes writers, and failures to write are only traced.
 */
namespace MusicPlayer.Nucleo;

using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

/// <summary>
/// Grava diagnóstico técnico local sem interromper o aplicativo.
/// </summary>
public static class RegistroErros
{
    private const long TamanhoMaximo = 1024 * 1024;

    private static readonly Lock Trava = new();

    /// <summary>
    /// Obtém o caminho do log técnico.
    /// </summary>
    public static string Caminho => Path.Combine(PastasAplicativo.Dados, "erros.log");

    /// <summary>
    /// Anota a origem, o tipo da exceção, o HRESULT e o stack trace.
    /// </summary>
    public static void Gravar(string origem, object? erro)
    {
        // Exceptions get their HResult as eight uppercase hex digits (a value of 1 prints
        // 0x00000001) before their text. A null error leaves an empty detail line.
        var detalhe = erro switch
        {
            Exception exception => $"HRESULT 0x{exception.HResult:X8}{Environment.NewLine}{exception}",
            null => null,
            _ => erro.ToString()
        };
        var registro = FormattableString.Invariant(
            $"[{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff}] {origem}{Environment.NewLine}{detalhe}{Environment.NewLine}{Environment.NewLine}");

        Trace.TraceError(registro);

        try
        {
            lock (Trava)
            {
                Directory.CreateDirectory(PastasAplicativo.Dados);

                var arquivo = new FileInfo(Caminho);
                // Past 1 MiB (1,048,576 bytes) the log is deleted and started over. This check
                // runs inside the lock, so no other writer appends between it and the delete.
                if (arquivo.Exists && arquivo.Length > TamanhoMaximo)
                {
                    arquivo.Delete();
                }

                File.AppendAllText(Caminho, registro);
            }
        }
        catch (Exception gravacao) when (gravacao is IOException or UnauthorizedAccessException)
        {
            Trace.TraceError(gravacao.Message);
        }
    }
}

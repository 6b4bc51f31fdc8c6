/*
 * Starts the app with one instance per user. A second launch hands its activation to the first
 * instance and exits. The first instance passes the command-line arguments of every redirected
 * launch to App.ReceberAtivacao and then runs the XAML application, whose OnLaunched reads its own
 * arguments.
 */
using System.Runtime.InteropServices;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;
using Microsoft.Windows.AppLifecycle;
using MusicPlayer.Nucleo;
using Windows.ApplicationModel.Activation;

namespace MusicPlayer;

/// <summary>Ponto de entrada: instância única, repassando as ativações seguintes.</summary>
public static class Programa
{
    private const string ChaveInstancia = "MusicPlayer";

    [STAThread]
    private static void Main()
    {
        WinRT.ComWrappersSupport.InitializeComWrappers();
        var principal = AppInstance.FindOrRegisterForKey(ChaveInstancia);
        if (!principal.IsCurrent)
        {
            // The redirection runs on a pool thread; the STA main thread only waits for it.
            var ativacao = AppInstance.GetCurrent().GetActivatedEventArgs();
            Task.Run(() => principal.RedirectActivationToAsync(ativacao).AsTask()).Wait();
            return;
        }

        // For an unpackaged app the launch arguments are the whole command line, so the first
        // entry, the executable, is skipped as in App.OnLaunched.
        principal.Activated += (_, e) =>
        {
            if (e.Data is ILaunchActivatedEventArgs lancamento)
                App.ReceberAtivacao(ArgumentosAtivacao.Interpretar(SepararLinhaDeComando(lancamento.Arguments).Skip(1)));
        };

        Application.Start(_ =>
        {
            SynchronizationContext.SetSynchronizationContext(
                new DispatcherQueueSynchronizationContext(DispatcherQueue.GetForCurrentThread()));
            new App();
        });
    }

    /// <summary>Separa a linha de comando com as mesmas regras do Windows para o próprio processo.</summary>
    private static string[] SepararLinhaDeComando(string linha)
    {
        var argumentos = CommandLineToArgvW(linha, out var quantidade);
        if (argumentos == IntPtr.Zero)
            return [];
        try
        {
            return Enumerable.Range(0, quantidade)
                .Select(i => Marshal.PtrToStringUni(Marshal.ReadIntPtr(argumentos, i * IntPtr.Size)) ?? string.Empty)
                .ToArray();
        }
        finally
        {
            LocalFree(argumentos);
        }
    }

    [DllImport("shell32.dll", CharSet = CharSet.Unicode, ExactSpelling = true)]
    private static extern IntPtr CommandLineToArgvW(string linha, out int quantidade);

    [DllImport("kernel32.dll", ExactSpelling = true)]
    private static extern IntPtr LocalFree(IntPtr memoria);
}

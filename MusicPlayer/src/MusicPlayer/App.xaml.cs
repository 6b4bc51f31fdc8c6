/*
 * Startup sets the interface language from saved settings, falling back to the system language,
 * then captures the UI thread's dispatcher queue and hooks error logging. OnLaunched builds the
 * main window from the command-line arguments, then replays any activations that arrived before it
 * existed. Later activations come through the static ReceberAtivacao, which moves them onto the UI
 * thread and either queues or delivers them. Unhandled XAML errors are logged and, once the window
 * exists, shown instead of ending the process.
 */
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;
using MusicPlayer.Nucleo;


namespace MusicPlayer
{
    /// <summary>
    /// Provides application-specific behavior to supplement the default Application class.
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Set in the constructor so the static ReceberAtivacao can reach the app; calls made
        /// before that are dropped.
        /// </summary>
        static App? _instancia;

        /// <summary>
        /// Captured on the constructing thread, so _janela and _ativacoesPendentes are only touched
        /// there and the list needs no lock.
        /// </summary>
        readonly DispatcherQueue _filaInterface;
        JanelaPrincipal? _janela;
        readonly List<ArgumentosAtivacao> _ativacoesPendentes = [];

        /// <summary>
        /// Initializes the singleton application object.  This is the first line of authored code
        /// executed, and as such is the logical equivalent of main() or WinMain().
        /// </summary>
        public App()
        {
            // The saved language is used; the system language is used only when the saved setting
            // is null.
            Textos.DefinirIdioma(Configuracoes.Carregar().Idioma ?? Textos.IdiomaDoWindows());
            // Runs before InitializeComponent and window creation, so WinUI resources load in the
            // chosen language.
            DefinirIdiomaDoWinUI(Textos.IdiomaAtual);

            this.InitializeComponent();
            _filaInterface = DispatcherQueue.GetForCurrentThread();
            _instancia = this;
            this.UnhandledException += App_UnhandledException;
            AppDomain.CurrentDomain.UnhandledException += (_, e) => RegistroErros.Gravar(
                "AppDomain.UnhandledException",
                e.ExceptionObject);
            TaskScheduler.UnobservedTaskException += (_, e) => RegistroErros.Gravar("TaskScheduler.UnobservedTaskException", e.Exception);
        }

        /// <summary>
        /// Invoked when the application is launched.
        /// </summary>
        /// <param name="args">Details about the launch request and process.</param>
        protected override void OnLaunched(LaunchActivatedEventArgs args)
        {
            // Repassa os argumentos da linha de comando para JanelaPrincipal
            // e pula o exe path em Args[0].
            ArgumentosAtivacao ativacao = ArgumentosAtivacao.Interpretar(Environment.GetCommandLineArgs().Skip(1));
            _janela = new JanelaPrincipal(ativacao);
            _janela.Activate();

            // Replays queued activations in arrival order and then clears them, so none is
            // delivered twice.
            foreach (ArgumentosAtivacao pendente in _ativacoesPendentes)
            {
                _janela.ReceberAtivacao(pendente);
            }
            _ativacoesPendentes.Clear();
        }

        public static void ReceberAtivacao(ArgumentosAtivacao argumentos)
        {
            if (_instancia is not { } app) return;
            // The lambda runs on the UI thread, where it queues the activation if there is no
            // window yet, or delivers it directly.
            app._filaInterface.TryEnqueue(() =>
            {
                if (app._janela is null)
                {
                    app._ativacoesPendentes.Add(argumentos);
                    return;
                }
                app._janela.ReceberAtivacao(argumentos);
            });
        }

        public static void DefinirIdiomaDoWinUI(string idioma)
        {
            // A failure here is only traced, and startup continues.
            try { Microsoft.Windows.Globalization.ApplicationLanguages.PrimaryLanguageOverride = idioma; }
            catch (Exception e) { System.Diagnostics.Trace.TraceError(e.ToString()); }
        }

        private void App_UnhandledException(object sender, Microsoft.UI.Xaml.UnhandledExceptionEventArgs e)
        {
            RegistroErros.Gravar("Application.UnhandledException", e.Exception);
            // Antes da janela existir (erro no OnLaunched/construtor), deixa WinUI
            // propagar e o processo encerrar — não tem UI disponível.
            if (_janela is null) return;
            // Marking the exception handled keeps the process running.
            e.Handled = true;
            _janela.MostrarErroInesperado(e.Exception);
        }
    }
}

/*
 * Code-behind for the main window: it rebuilds the queue summary line and the window title from
 * the queue's state, shows warnings in the info bar, and on close saves the settings and queue
 * position before stopping playback and the timers. Disparar lets other handlers start a task
 * without awaiting it, while still logging and showing any failure.
 */
using MusicPlayer.Nucleo;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace MusicPlayer;

public sealed partial class JanelaPrincipal : Window
{
    private static readonly TimeSpan IntervaloAtualizacaoFila = TimeSpan.FromMilliseconds(200);
    private static readonly TimeSpan DuracaoGiroReordenar = TimeSpan.FromMilliseconds(700);
    private static readonly TimeSpan AtrasoFiltro = TimeSpan.FromMilliseconds(150);
    private static readonly TimeSpan LimiteReiniciarMusica = TimeSpan.FromSeconds(3);
    private static readonly TimeSpan DuracaoLimiteRolagem = TimeSpan.FromMilliseconds(350);

    private void AtualizarResumoFila()
    {
        var totalFila = _fila.Itens.Count;

        // Order of precedence: an empty queue shows nothing, then fill-by-name progress, then load
        // progress, then the filter count, then the total. For example, 12 tracks with a filter
        // matching 3 show ResumoFiltro with 3 and 12.
        txtResumoFila.Text = totalFila == 0
            ? string.Empty
            : _preenchendo
                ? Textos.Formatar("PreenchendoPeloNome", _concluidosPreenchimento, _totalPreenchimento)
                : EmCarga
                    ? Textos.Formatar("CarregandoFila", _concluidosCarga, _totalCarga)
                    : FiltroAtivo ? Textos.Formatar("ResumoFiltro", _itensFiltrados.Count, totalFila)
                    : totalFila == 1
                        ? Textos.Formatar(
                            "ResumoFilaUma",
                            FormatoTempo.Formatar(_fila.DuracaoTotal))
                        : Textos.Formatar(
                            "ResumoFila",
                            totalFila,
                            FormatoTempo.Formatar(_fila.DuracaoTotal));
    }

    private void AtualizarTitulo()
    {
        var atual = _fila.Atual;
        // With no current track, the plain application name is used.
        var titulo = atual is not null
            ? atual.Titulo + " — " + NomeAplicativo
            : NomeAplicativo;

        Title = titulo;
        // Both the window and the custom title bar get the same text.
        tlbTitulo.Title = titulo;
    }

    private void MostrarAviso(
        string mensagem,
        InfoBarSeverity severidade = InfoBarSeverity.Warning)
    {
        ifbAviso.Severity = severidade;
        ifbAviso.Message = mensagem;
        ifbAviso.IsOpen = true;
    }

    private void JanelaPrincipal_Closed(object sender, WindowEventArgs args)
    {
        // Finalização limpa: salvar o estado, encerrar a reprodução e parar os timers.
        SalvarEstado();
        // Saving comes first, so the position is read before playback is ended.
        EncerrarReproducao();
        _temporizadorAtivacao.Stop();
        _temporizadorFiltro.Stop();
        _temporizadorAtualizacao.Stop();
    }

    private void SalvarEstado()
    {
        // Stored settings are loaded and only these fields are overwritten, so the other saved
        // values are written back unchanged.
        var config = Configuracoes.Carregar();
        config.Volume = sldVolume.Value;
        config.Mudo = _player.IsMuted;
        config.ModoRepeticao = _fila.ModoRepeticao;
        config.PainelTocandoVisivel = _painelTocandoVisivel;
        config.Salvar();

        EstadoFila.Capturar(_fila, _player.PlaybackSession.Position).Salvar();
    }

    /// <summary>
    /// The exception is caught inside this async void method, logged, and shown to the user instead
    /// of escaping.
    /// </summary>
    private async void Disparar(Task tarefa)
    {
        try
        {
            await tarefa;
        }
        catch (Exception erro)
        {
            RegistroErros.Gravar(nameof(Disparar), erro);
            MostrarErroInesperado(erro);
        }
    }
}

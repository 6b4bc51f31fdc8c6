/*
 * Handles three kinds of work for the main window: batching paths from later launches, loading
 * song tags in the background, and accepting files dropped on the window. Paths from launches
 * collect in two lists. A one-shot timer that restarts on every arrival flushes them together, so
 * a quick burst of launches becomes one batch. Tag loading keeps a set of pending items and a
 * queue, drained by up to eight reader loops that prefer rows visible in the list. A generation
 * counter lets cancellation discard reads still in flight. A second one-shot timer merges many
 * completed reads into one refresh of the queue's summary and loading state.
 */
using Windows.ApplicationModel.DataTransfer;
using Windows.Storage.FileProperties;
using Microsoft.UI.Windowing;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using MusicPlayer.Nucleo;
using Windows.Media.Core;
using Windows.Media.Playback;

namespace MusicPlayer;

/// <summary>
/// Janela principal do aplicativo: fila de reprodução e controles compartilhados.
/// </summary>
public sealed partial class JanelaPrincipal : Window
{
    /// <summary>
    /// Debounce window for launch paths, in milliseconds.
    /// </summary>
    private const int IntervaloLoteAtivacaoMs = 400;
    private DispatcherQueueTimer? _temporizadorAtivacao;

    /// <summary>
    /// Upper bound on concurrent reader loops started by CarregarMetadados.
    /// </summary>
    private const int LeiturasSimultaneasMetadados = 8;
    private DispatcherQueueTimer? _temporizadorAtualizacao;
    /// <summary>
    /// Number of running LerPendentesAsync loops, used to decide how many more may start.
    /// </summary>
    private int _leitoresAtivos;
    /// <summary>
    /// Number of tag reads currently awaiting LerAsync, counted separately from pending items so
    /// loading stays busy until the last read returns.
    /// </summary>
    private int _emLeitura;
    /// <summary>
    /// Progress counters for the current load; they accumulate across batches until CancelarCarga
    /// zeroes them.
    /// </summary>
    private int _totalCarga;
    private int _concluidosCarga;
    /// <summary>
    /// Incremented on cancellation; readers compare a captured copy against it to drop stale
    /// results.
    /// </summary>
    private int _geracaoCarga;

    private const string GlifoOrdenar = "\uE8CB";
    private const string GlifoReordenando = "\uE895";
    private const string PropriedadeGiro = "RotationAngleInDegrees";
    private bool _reordenando;

    private DispatcherQueueTimer? _temporizadorFiltro;
    private bool _botaoLimparFiltroLigado;

    private string? _idiomaEscolhido;

    private const int LarguraDialogoMetadados = 420;
    private const double FaixaMaxima = 999;
    private const double AnoMaximo = 9999;
    private bool _preenchendo;
    private int _totalPreenchimento;
    private int _concluidosPreenchimento;

    private const int IntervaloPosicaoMs = 250;
    private const string GlifoTocar = "\uE768";
    private const string GlifoPausar = "\uE769";
    private const string GlifoRepetirTodas = "\uE8EE";
    private const string GlifoRepetirUma = "\uE8ED";
    private const string GlifoVolume = "\uE767";
    private const string GlifoMudo = "\uE74F";
    private MediaPlayer? _player;
    private DispatcherQueueTimer? _temporizadorPosicao;
    private MediaSource? _fonteAtual;
    private StorageItemThumbnail? _capaAtual;
    private int _versaoCarga;
    private TimeSpan? _posicaoPendente;
    private bool _tocarAoAbrir;
    private int _falhasSeguidas;
    private bool _atualizandoPosicao;
    private bool _arrastandoPosicao;
    private bool _atualizandoVolume;

    private const float DeslocamentoLimiteRolagem = 24f;
    private const string PropriedadeDeslocamento = "Translation.Y";
    private const double ToleranciaFimRolagem = 0.5;
    private ScrollViewer? _rolagemFila;

    /// <summary>Prepara o temporizador que agrupa os caminhos recebidos pelas ativações.</summary>
    private void ConfigurarAtivacao()
    {
        _temporizadorAtivacao = _filaInterface.CreateTimer();
        _temporizadorAtivacao.Interval = TimeSpan.FromMilliseconds(IntervaloLoteAtivacaoMs);
        // Non-repeating, so each start of the timer processes the collected paths exactly once.
        _temporizadorAtivacao.IsRepeating = false;
        _temporizadorAtivacao.Tick += (_, _) => Disparar(ProcessarAtivacoesAsync());
    }

    /// <summary>
    /// Recebe os caminhos de uma nova ativação e agenda seu processamento em lote.
    /// </summary>
    public void ReceberAtivacao(ArgumentosAtivacao argumentos)
    {
        ArgumentNullException.ThrowIfNull(argumentos);

        // The window is raised even when the launch carries no paths.
        TrazerParaFrente();
        if (argumentos.Caminhos.Count == 0)
        {
            return;
        }

        (argumentos.Enfileirar ? _recebidosParaEnfileirar : _recebidosParaTocar)
            .AddRange(argumentos.Caminhos);

        // Stop then Start restarts the countdown: paths arriving at 0 ms and 300 ms are processed
        // together at 700 ms.
        _temporizadorAtivacao!.Stop();
        _temporizadorAtivacao.Start();
    }

    /// <summary>Restaura a janela minimizada e a traz para a frente.</summary>
    private void TrazerParaFrente()
    {
        if (AppWindow.Presenter is OverlappedPresenter { State: OverlappedPresenterState.Minimized } presenter)
        {
            presenter.Restore();
        }

        Activate();
    }

    /// <summary>Processa em lote os caminhos recebidos pelas ativações.</summary>
    private async Task ProcessarAtivacoesAsync()
    {
        // Copying and clearing before any await means paths arriving during this run land in fresh
        // lists and start their own timer run.
        List<string> paraTocar = [.. _recebidosParaTocar];
        List<string> paraEnfileirar = [.. _recebidosParaEnfileirar];
        _recebidosParaTocar.Clear();
        _recebidosParaEnfileirar.Clear();

        if (paraTocar.Count > 0)
        {
            (IReadOnlyList<string> arquivos, List<string> pastas) =
                await ExpandirAsync(paraTocar);
            // If expansion finds no files, nothing is inserted and playback does not change.
            if (arquivos.Count > 0)
            {
                // The files go right after the current song, tag reads are started with the
                // folders so whole-folder reads can fill them, and playback starts with the first
                // inserted item.
                IReadOnlyList<ItemFila> itens = _fila.InserirAposAtual(arquivos);
                CarregarMetadados(itens, pastas);
                await TocarAsync(itens[0], true);
            }
        }

        // The play batch is handled before the enqueue batch.
        if (paraEnfileirar.Count > 0)
        {
            await AdicionarAoFimAsync(paraEnfileirar);
        }
    }

    private const string UrlCodigoFonte = "https://code.example/musicplayer";
    private const string NomeAplicativo = "Music Player";
    private const int LarguraInicial = 1000;
    private const int AlturaInicial = 640;
    private const int LarguraMinima = 420;
    private const int AlturaMinima = 480;
    private const double LarguraLayoutEmpilhado = 720;
    private const double LarguraColunaTocando = 320;
    private const double EspacoEntrePaineis = 8;
    private const double LarguraMusicaAtualComCapa = 170;
    private const double LarguraMusicaAtualSoTextos = 100;

    private readonly DispatcherQueue _filaInterface;
    private readonly ArgumentosAtivacao? _argumentosIniciais;
    private bool? _layoutEmpilhado;
    private bool _temMusicaExibida;

    /// <summary>
    /// Indica se ainda há metadados pendentes ou em leitura.
    /// </summary>
    private bool EmCarga => _pendentes.Count > 0 || _emLeitura > 0;

    /// <summary>
    /// Indica se a fila está ocupada com carga, reordenação ou preenchimento.
    /// </summary>
    private bool Ocupado => EmCarga || _reordenando || _preenchendo;

    /// <summary>
    /// Prepara o temporizador que agrupa as atualizações da fila durante a carga.
    /// </summary>
    private void ConfigurarCarga()
    {
        _temporizadorAtualizacao = _filaInterface.CreateTimer();
        _temporizadorAtualizacao.Interval = IntervaloAtualizacaoFila;
        _temporizadorAtualizacao.IsRepeating = false;
        _temporizadorAtualizacao.Tick += (_, _) => AtualizarFilaEmLote();
    }

    /// <summary>Agenda uma atualização da fila, caso ainda não haja uma pendente.</summary>
    private void AgendarAtualizacaoFila()
    {
        // Only the first call in a burst starts the timer; later calls neither restart nor delay
        // it, so many completions within one interval cause a single refresh.
        if (!_temporizadorAtualizacao!.IsRunning)
        {
            _temporizadorAtualizacao.Start();
        }
    }

    /// <summary>Atualiza de uma vez o estado da carga, o resumo e o filtro da fila.</summary>
    private void AtualizarFilaEmLote()
    {
        // Stopping first cancels a pending tick, so a direct call is not followed by a redundant
        // refresh.
        _temporizadorAtualizacao!.Stop();
        AtualizarEstadoCarga();
        AtualizarResumoFila();
        AtualizarPainelVazio();
        // The filter is reapplied only while one is active.
        if (FiltroAtivo)
        {
            AplicarFiltro();
        }
    }

    /// <summary>
    /// Enfileira a leitura dos metadados ainda não carregados e inicia os leitores.
    /// </summary>
    private void CarregarMetadados(IReadOnlyList<ItemFila> itens, IReadOnlyCollection<string>? pastas = null)
    {
        List<ItemFila> novos = [];
        foreach (ItemFila item in itens)
        {
            // Loaded items are skipped, and a failed HashSet Add rejects items already pending, so
            // an item listed twice is counted and queued once.
            if (!item.MetadadosCarregados && _pendentes.Add(item))
            {
                _filaLeitura.Enqueue(item);
                novos.Add(item);
            }
        }

        if (novos.Count == 0)
        {
            return;
        }

        _totalCarga += novos.Count;
        // Starts only enough readers to reach the cap: with 5 active and 10 new items it starts 3,
        // and with 0 active and 2 new it starts 2. Running loops also pick up the new items,
        // because they loop until nothing is pending.
        int leitores = Math.Min(LeiturasSimultaneasMetadados - _leitoresAtivos, novos.Count);
        for (int indice = 0; indice < leitores; indice++)
        {
            _leitoresAtivos++;
            Disparar(LerPendentesAsync());
        }

        if (pastas is not null && pastas.Count > 0)
        {
            // Case-insensitive lookup, so folder results match item paths whatever their case;
            // several items sharing a path are all filled.
            ILookup<string, ItemFila> porCaminho = novos.ToLookup(
                item => item.Caminho, StringComparer.OrdinalIgnoreCase);
            foreach (string pasta in pastas)
            {
                // The current generation is passed so a folder read started before a cancellation
                // stops on its next result.
                Disparar(LerPastaAsync(pasta, porCaminho, _geracaoCarga));
            }
        }

        // Loading state is shown at once, while the summary waits for the batched refresh.
        AtualizarEstadoCarga();
        AgendarAtualizacaoFila();
    }

    /// <summary>Lê, um a um, os metadados dos itens pendentes.</summary>
    private async Task LerPendentesAsync()
    {
        try
        {
            while (ProximoPendente() is { } item)
            {
                // Captured before the await; if CancelarCarga runs during the read, the result is
                // thrown away.
                int geracao = _geracaoCarga;
                _emLeitura++;
                MetadadosMusica metadados;
                try
                {
                    metadados = await LeitorMetadados.LerAsync(item.Caminho);
                }
                finally
                {
                    // The finally keeps the in-flight count right even if LerAsync throws. The
                    // loop then ends, and the outer finally still frees the reader slot.
                    _emLeitura--;
                }

                if (geracao != _geracaoCarga)
                {
                    // A refresh is still scheduled for a discarded read, so the busy state can
                    // clear once in-flight reads finish.
                    AgendarAtualizacaoFila();
                    continue;
                }

                // Tags set by another path while the read was awaited are kept, but the item is
                // still counted as done.
                if (!item.MetadadosCarregados)
                {
                    item.AplicarMetadados(metadados);
                }
                ConcluirLeitura(item);
            }
        }
        finally
        {
            _leitoresAtivos--;
        }
    }

    /// <summary>Aplica os metadados lidos de uma pasta inteira aos itens pendentes.</summary>
    private async Task LerPastaAsync(string pasta, ILookup<string, ItemFila> porCaminho, int geracao)
    {
        await foreach ((string caminho, MetadadosMusica metadados) in LeitorMetadados.LerPastaAsync(pasta))
        {
            // Stops early when the load was cancelled or nothing is left pending.
            if (geracao != _geracaoCarga || _pendentes.Count == 0)
            {
                return;
            }

            foreach (ItemFila item in porCaminho[caminho])
            {
                // Removing from the pending set claims the item, so whichever of the folder read
                // or a per-item reader gets it first applies the tags, and it is counted once.
                if (_pendentes.Remove(item))
                {
                    item.AplicarMetadados(metadados);
                    ConcluirLeitura(item);
                }
            }
        }
    }

    /// <summary>
    /// Escolhe o próximo item a ler, dando preferência aos visíveis na lista.
    /// </summary>
    private ItemFila? ProximoPendente()
    {
        if (_pendentes.Count == 0)
        {
            return null;
        }

        // A negative first index means no visible range is known, so the queue order is used
        // instead.
        if (lvwFila.ItemsPanelRoot is ItemsStackPanel painel && painel.FirstVisibleIndex >= 0)
        {
            // The last visible index is clamped to the item count, so indexing stays in range.
            int ultimo = Math.Min(painel.LastVisibleIndex, lvwFila.Items.Count - 1);
            for (int indice = painel.FirstVisibleIndex; indice <= ultimo; indice++)
            {
                // A visible item taken here stays in the read queue; the dequeue loop later skips
                // it because its Remove fails.
                if (lvwFila.Items[indice] is ItemFila visivel && _pendentes.Remove(visivel))
                {
                    return visivel;
                }
            }
        }

        // Queue entries already claimed elsewhere are discarded until one that is still pending
        // turns up.
        while (_filaLeitura.TryDequeue(out ItemFila? item))
        {
            if (_pendentes.Remove(item))
            {
                return item;
            }
        }

        return null;
    }

    /// <summary>Registra a leitura concluída e atualiza a música exibida.</summary>
    private void ConcluirLeitura(ItemFila item)
    {
        _concluidosCarga++;
        // If the finished item is the current song, the now-playing display is refreshed with its
        // new tags.
        if (item == _fila.Atual)
        {
            ExibirTocandoAgora(item);
        }
        AgendarAtualizacaoFila();
    }

    /// <summary>Conclui um item cujos metadados foram obtidos fora da carga.</summary>
    private void MarcarLidoForaDaCarga(ItemFila item)
    {
        // Counted only while still pending, so an item already claimed by a reader is not counted
        // twice.
        if (_pendentes.Remove(item))
        {
            ConcluirLeitura(item);
        }
    }

    /// <summary>Descarta as leituras pendentes e zera o progresso da carga.</summary>
    private void CancelarCarga()
    {
        // Bumping the generation invalidates in-flight reads and folder streams. The in-flight
        // count is left alone because those reads still decrement it when they return, and reader
        // loops exit once they find the set empty.
        _geracaoCarga++;
        _filaLeitura.Clear();
        _pendentes.Clear();
        _totalCarga = _concluidosCarga = 0;
        AtualizarEstadoCarga();
    }

    /// <summary>
    /// Liga o arrastar e soltar de arquivos e pastas sobre a janela.
    /// </summary>
    private void ConfigurarArrastarSoltar()
    {
        // The handlers are added with handledEventsToo set to true, so they still run when a child
        // element marks the drag event as handled.
        grdRaiz.AllowDrop = true;
        grdRaiz.AddHandler(
            UIElement.DragOverEvent,
            new DragEventHandler(grdRaiz_DragOver),
            true);
        grdRaiz.AddHandler(
            UIElement.DropEvent,
            new DragEventHandler(grdRaiz_Drop),
            true);
    }

    /// <summary>
    /// Anuncia o efeito que será produzido ainda durante o movimento.
    /// </summary>
    private void grdRaiz_DragOver(object sender, DragEventArgs e)
    {
        // Anything other than storage items is ignored, which leaves the drop unaccepted.
        if (!e.DataView.Contains(StandardDataFormats.StorageItems))
        {
            return;
        }

        e.AcceptedOperation = DataPackageOperation.Copy;
        // DragUIOverride can be null, so the caption and glyph are set only when it exists.
        if (e.DragUIOverride is not null)
        {
            e.DragUIOverride.Caption = Textos.Obter("ArrastarAdicionar");
            e.DragUIOverride.IsCaptionVisible = true;
            e.DragUIOverride.IsGlyphVisible = true;
        }
    }

    /// <summary>
    /// Converte os itens recebidos em adições ou em reprodução imediata.
    /// </summary>
    private void grdRaiz_Drop(object sender, DragEventArgs e)
    {
        // The same storage-items check is repeated on drop, since drag-over acceptance does not
        // filter what is actually dropped.
        if (!e.DataView.Contains(StandardDataFormats.StorageItems))
        {
            return;
        }

        // The dropped items are handled asynchronously by SoltarAsync, which receives the event
        // arguments.
        Disparar(SoltarAsync(e));
    }
}

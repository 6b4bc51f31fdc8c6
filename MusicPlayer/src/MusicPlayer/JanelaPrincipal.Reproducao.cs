/*
 * Runs the main window's language switching, tag editing, bulk tag filling from file names and
 * playback of the queue through a single MediaPlayer. Every song load goes through TocarAsync. It
 * bumps _versaoCarga, and each await checks that counter again, so a newer load, a stop or a tag
 * write makes older loads drop their results and dispose what they opened. MediaPlayer events are
 * queued onto _filaInterface, and playback starts in Player_MediaOpened, which applies any pending
 * position first. The current MediaSource and cover thumbnail are owned through TrocarFonte, which
 * disposes whatever it replaces.
 */
using System.Diagnostics;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Automation;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using MusicPlayer.Nucleo;
using Windows.Media.Core;
using Windows.Media.Playback;
using Windows.Storage;
using Windows.Storage.FileProperties;

namespace MusicPlayer
{
    public sealed partial class JanelaPrincipal : Window
    {
        /// <summary>
        /// Handles a language menu item whose Tag holds the culture code, saves the choice to the
        /// settings and relabels the whole window without reopening it.
        /// </summary>
        private void rmiIdioma_Click(object sender, RoutedEventArgs e)
        {
            if (sender is not RadioMenuFlyoutItem item || item.Tag is not string idioma)
                return;

            // An empty Tag stands for following Windows, so it is stored as null rather than as an
            // empty code.
            _idiomaEscolhido = string.IsNullOrEmpty(idioma) ? null : idioma;
            var configuracoes = Configuracoes.Carregar();
            configuracoes.Idioma = _idiomaEscolhido;
            configuracoes.Salvar();
            // A null choice falls back to the Windows language, so Textos always receives a
            // concrete language.
            Textos.DefinirIdioma(_idiomaEscolhido ?? Textos.IdiomaDoWindows());
            App.DefinirIdiomaDoWinUI(Textos.IdiomaAtual);
            AplicarIdioma();
        }

        /// <summary>
        /// Rewrites every visible label, tooltip and accessible name from Textos. Parts whose text
        /// depends on state, such as the play, repeat and volume buttons, the queue summary and the
        /// now-playing area, are refreshed through their own update methods so they pick up the new
        /// language too.
        /// </summary>
        private void AplicarIdioma()
        {
            abbAdicionarArquivos.Label = Textos.Obter("AdicionarArquivos");
            ToolTipService.SetToolTip(abbAdicionarArquivos, Textos.Obter("AdicionarArquivosDica"));
            abbAdicionarPasta.Label = Textos.Obter("AdicionarPasta");
            ToolTipService.SetToolTip(abbAdicionarPasta, Textos.Obter("AdicionarPastaDica"));
            abbOrdenar.Label = Textos.Obter("Ordenar");
            ToolTipService.SetToolTip(abbOrdenar, Textos.Obter("OrdenarDica"));
            mfiOrdenarTitulo.Text = Textos.Obter("OrdenarTitulo");
            mfiOrdenarArtista.Text = Textos.Obter("OrdenarArtista");
            mfiOrdenarNomeArquivo.Text = Textos.Obter("OrdenarNomeArquivo");
            mfiOrdenarPasta.Text = Textos.Obter("OrdenarPasta");
            mfiEmbaralhar.Text = Textos.Obter("Embaralhar");
            abbLimparFila.Label = Textos.Obter("LimparFila");
            ToolTipService.SetToolTip(abbLimparFila, Textos.Obter("LimparFilaDica"));
            abbPreencherPeloNome.Label = Textos.Obter("PreencherPeloNome");
            abbPainelTocando.Label = Textos.Obter("PainelTocando");
            AtualizarDicaPainelTocando();
            abbIdioma.Label = Textos.Obter("Idioma");
            ToolTipService.SetToolTip(abbIdioma, Textos.Obter("IdiomaDica"));
            rmiIdiomaWindows.Text = Textos.Obter("IdiomaWindows");
            MarcarIdiomaEscolhido();
            abbSobre.Label = Textos.Obter("Sobre");
            ToolTipService.SetToolTip(abbSobre, Textos.Obter("SobreDica"));
            txtTituloFila.Text = Textos.Obter("Fila");
            AtualizarEstadoCarga();
            AutomationProperties.SetName(asbFiltro, Textos.Obter("Pesquisar"));
            AtualizarPainelVazio();
            AutomationProperties.SetName(lvwFila, Textos.Obter("Fila"));
            AutomationProperties.SetName(sldPosicao, Textos.Obter("Posicao"));
            AutomationProperties.SetName(sldVolume, Textos.Obter("Volume"));
            AtualizarResumoFila();
            DefinirDica(btnAnterior, Textos.Obter("AnteriorDica"));
            DefinirDica(btnProximo, Textos.Obter("ProximoDica"));
            AtualizarBotaoTocar();
            AtualizarBotaoRepetir();
            AtualizarBotaoVolume();
            ExibirTocandoAgora(_fila.Atual);
        }

        private void MarcarIdiomaEscolhido()
        {
            // Only the item matching the saved choice ends up checked; a null choice checks the
            // Windows item.
            rmiIdiomaWindows.IsChecked = _idiomaEscolhido is null;
            rmiPortugues.IsChecked = _idiomaEscolhido == "pt-BR";
            rmiIngles.IsChecked = _idiomaEscolhido == "en-US";
            rmiEspanhol.IsChecked = _idiomaEscolhido == "es-ES";
        }

        /// <summary>
        /// Opens the tag editor only when exactly one queue item is selected and its file can be
        /// edited; other selections do nothing.
        /// </summary>
        private void EditarMetadadosSelecionado()
        {
            if (lvwFila.SelectedItems.Count == 1
                && lvwFila.SelectedItems[0] is ItemFila item
                && EditorMetadados.PodeEditar(item.Caminho))
            {
                Disparar(EditarMetadadosAsync(item));
            }
        }

        /// <summary>
        /// Reads the tags, shows the edit dialog and writes the result. It stops with a warning
        /// when reading fails, and stops silently when the dialog is cancelled or returns values
        /// equal to the ones read.
        /// </summary>
        private async Task EditarMetadadosAsync(ItemFila item)
        {
            var tags = await EditorMetadados.LerAsync(item.Caminho);
            if (tags is null)
            {
                MostrarAviso(Textos.Formatar("ErroLerMetadados", item.NomeArquivo), InfoBarSeverity.Warning);
                return;
            }

            var novas = await MostrarEdicaoTagsAsync(item, tags);
            if (novas is null || novas == tags)
                return;

            var erro = await GravarTagsAsync(item, novas);
            if (erro is not null)
                MostrarAviso(Textos.Formatar("ErroSalvarMetadados", item.NomeArquivo, erro), InfoBarSeverity.Warning);
        }

        private static TextBox CriarCampoTexto(string chaveRotulo, string valor)
        {
            return new TextBox { Header = Textos.Obter(chaveRotulo), Text = valor };
        }

        /// <summary>
        /// Zero means the tag is absent, so it is shown as an empty box (NaN) instead of "0". The
        /// formatter shows whole numbers without grouping, so a year reads 2024 and not 2,024.
        /// </summary>
        private static NumberBox CriarCampoNumero(string chaveRotulo, uint valor, double maximo)
        {
            return new NumberBox
            {
                Header = Textos.Obter(chaveRotulo),
                Minimum = 0,
                Maximum = maximo,
                Value = valor > 0 ? valor : double.NaN,
                SpinButtonPlacementMode = NumberBoxSpinButtonPlacementMode.Hidden,
                ValidationMode = NumberBoxValidationMode.InvalidInputOverwritten,
                NumberFormatter = new Windows.Globalization.NumberFormatting.DecimalFormatter
                {
                    FractionDigits = 0,
                    IntegerDigits = 1,
                    IsGrouped = false,
                    NumberRounder = new Windows.Globalization.NumberFormatting.IncrementNumberRounder { Increment = 1 },
                },
            };
        }

        private static uint ValorNumero(NumberBox campo)
        {
            // Maps an empty or sub-1 value back to 0 (absent) and rounds the rest, so 12.6 becomes
            // 13 and a cleared box becomes 0.
            return double.IsNaN(campo.Value) || campo.Value < 1 ? 0 : (uint)Math.Round(campo.Value);
        }

        private void abbPreencherPeloNome_Click(object sender, RoutedEventArgs e)
        {
            Disparar(PreencherPeloNomeAsync());
        }

        /// <summary>
        /// Fills tags for every eligible queue item from its file name, one file at a time, and
        /// then reports how many were updated and how many failed.
        /// </summary>
        private async Task PreencherPeloNomeAsync()
        {
            // Ocupado is checked here and again after the confirmation, because another operation
            // may start while the dialog is open.
            if (Ocupado)
                return;

            var candidatos = _fila.Itens.Where(PodePreencherPeloNome).ToList();
            if (candidatos.Count < 1)
            {
                await AvisarAsync(Textos.Obter("PreencherPeloNomeNenhum"));
                return;
            }

            if (!await ConfirmarAsync(
                    Textos.Formatar("ConfirmarPreencherPeloNome", candidatos.Count),
                    Textos.Obter("Atualizar")) || Ocupado)
            {
                return;
            }

            // Remembers the current load generation so the loop can stop if _geracaoCarga changes
            // while it runs.
            var geracao = _geracaoCarga;
            var atualizados = 0;
            var falhas = 0;
            // The progress fields are set before the load state and queue summary are refreshed,
            // and the finally block resets them, so an exception still leaves the window out of
            // its busy state.
            _preenchendo = true;
            _totalPreenchimento = candidatos.Count;
            _concluidosPreenchimento = 0;
            AtualizarEstadoCarga();
            AtualizarResumoFila();
            try
            {
                foreach (var item in candidatos)
                {
                    if (geracao != _geracaoCarga)
                        break;

                    var tags = await EditorMetadados.LerAsync(item.Caminho);
                    if (tags is null)
                        falhas++;
                    else
                    {
                        // When the suggestion equals the tags already in the file, nothing is
                        // written and the item counts as neither updated nor failed. Example: 5
                        // candidates with 1 read failure, 1 unchanged file and 3 successful writes
                        // give 3 updated and 1 failure, which shows the warning message.
                        var sugeridas = EditorMetadados.SugerirPeloNome(item.Caminho, tags);
                        if (sugeridas != tags)
                        {
                            if (await GravarTagsAsync(item, sugeridas) is null)
                                atualizados++;
                            else
                                falhas++;
                        }
                    }

                    _concluidosPreenchimento++;
                    AgendarAtualizacaoFila();
                }
            }
            finally
            {
                _preenchendo = false;
                _concluidosPreenchimento = _totalPreenchimento = 0;
                AtualizarEstadoCarga();
                AtualizarResumoFila();
            }

            if (falhas > 0)
                MostrarAviso(Textos.Formatar("PreencherPeloNomeResultadoErros", atualizados, falhas), InfoBarSeverity.Warning);
            else
                MostrarAviso(Textos.Formatar("PreencherPeloNomeResultado", atualizados), InfoBarSeverity.Success);
        }

        /// <summary>
        /// Accepts an item only when its file is editable, it has no artist and its title still
        /// equals the file name without extension. A path like "Song.mp3" with title "Song"
        /// qualifies only if a suggestion from empty tags yields something.
        /// </summary>
        private static bool PodePreencherPeloNome(ItemFila item)
        {
            if (!EditorMetadados.PodeEditar(item.Caminho)
                || item.Artista.Length > 0
                || item.Titulo != Path.GetFileNameWithoutExtension(item.Caminho))
            {
                return false;
            }
            var vazio = new TagsMusica(string.Empty, string.Empty, string.Empty, 0, 0, string.Empty);
            return EditorMetadados.SugerirPeloNome(item.Caminho, vazio) != vazio;
        }

        /// <summary>
        /// Writes the tags, re-reads them into the item and returns the error text, or null on
        /// success. If the item is the one loaded in the player, playback is torn down first and
        /// then restored at the same position and play state.
        /// </summary>
        private async Task<string?> GravarTagsAsync(ItemFila item, TagsMusica tags)
        {
            // The playback state, position and _ocioso are captured before the source is released,
            // because releasing it would reset them.
            var recarregar = item == _fila.Atual && _player.Source != null;
            var posicao = _player.PlaybackSession.Position;
            var estado = _player.PlaybackSession.PlaybackState;
            var tocava = estado is MediaPlaybackState.Playing or MediaPlaybackState.Buffering;
            var ocioso = _ocioso;
            var versao = _versaoCarga;
            if (recarregar)
            {
                // Bumping the load version also makes any in-flight TocarAsync discard its result.
                versao = ++_versaoCarga;
                _player.Pause();
                _player.Source = null;
                TrocarFonte(null, null);
            }

            var erro = await EditorMetadados.SalvarAsync(item.Caminho, tags);
            // Metadata is re-read even when the save returned an error, so the item shows what the
            // file actually holds.
            item.AplicarMetadados(await LeitorMetadados.LerAsync(item.Caminho));
            MarcarLidoForaDaCarga(item);
            AgendarAtualizacaoFila();

            // The song is reloaded only if no other load, stop or tag write has changed the
            // version during the save; otherwise only the now-playing display is refreshed when
            // the item is current.
            if (recarregar && versao == _versaoCarga)
            {
                await TocarAsync(item, tocava, posicao);
                // TocarAsync clears _ocioso, so the captured value is put back to keep a finished
                // queue idle after the reload.
                _ocioso = ocioso;
            }
            else if (item == _fila.Atual)
            {
                ExibirTocandoAgora(item);
            }
            return erro;
        }

        /// <summary>
        /// Creates the player from the saved settings, connects its events and the position timer,
        /// and primes the controls. The settings volume runs from 0 to 100 and the player uses 0 to
        /// 1, so 75 becomes 0.75.
        /// </summary>
        private void ConfigurarReproducao(Configuracoes configuracoes)
        {
            _player = new MediaPlayer
            {
                AudioCategory = MediaPlayerAudioCategory.Media,
                AutoPlay = false,
                Volume = configuracoes.Volume / 100.0,
                IsMuted = configuracoes.Mudo,
            };
            // MediaPlayer raises these events off the UI thread, so each handler only queues its
            // work onto _filaInterface. AutoPlay is off because Player_MediaOpened decides whether
            // to start.
            _player.MediaOpened += delegate { _filaInterface.TryEnqueue(Player_MediaOpened); };
            // A natural end advances with automatico set to true, which lets TocarProximo finish
            // the queue when nothing follows.
            _player.MediaEnded += delegate { _filaInterface.TryEnqueue(delegate { TocarProximo(true); }); };
            _player.MediaFailed += delegate(MediaPlayer _, MediaPlayerFailedEventArgs e)
            {
                _filaInterface.TryEnqueue(delegate { TratarFalhaReproducao(e.ErrorMessage); });
            };
            _player.PlaybackSession.PlaybackStateChanged += delegate { _filaInterface.TryEnqueue(AtualizarBotaoTocar); };

            var comandos = _player.CommandManager;
            // With the Always rule, the system media controls keep Next and Previous enabled.
            // Marking the commands handled makes the queue logic drive them.
            comandos.NextBehavior.EnablingRule = MediaCommandEnablingRule.Always;
            comandos.PreviousBehavior.EnablingRule = MediaCommandEnablingRule.Always;
            comandos.NextReceived += delegate(MediaPlaybackCommandManager _, MediaPlaybackCommandManagerNextReceivedEventArgs e)
            {
                e.Handled = true;
                _filaInterface.TryEnqueue(delegate { TocarProximo(false); });
            };
            comandos.PreviousReceived += delegate(MediaPlaybackCommandManager _, MediaPlaybackCommandManagerPreviousReceivedEventArgs e)
            {
                e.Handled = true;
                _filaInterface.TryEnqueue(TocarAnterior);
            };

            // Refreshes the position display four times a second for as long as the window runs.
            _temporizadorPosicao = _filaInterface.CreateTimer();
            _temporizadorPosicao.Interval = TimeSpan.FromMilliseconds(IntervaloPosicaoMs);
            _temporizadorPosicao.IsRepeating = true;
            _temporizadorPosicao.Tick += delegate { AtualizarPosicao(); };
            _temporizadorPosicao.Start();

            // Passing true also receives pointer events the slider has already handled itself, so
            // the drag flag is reliably set and cleared. Losing capture ends a drag the same way a
            // release does.
            sldPosicao.AddHandler(UIElement.PointerPressedEvent,
                new PointerEventHandler(delegate { _arrastandoPosicao = true; }), true);
            sldPosicao.AddHandler(UIElement.PointerReleasedEvent,
                new PointerEventHandler(delegate { ConcluirArrastePosicao(); }), true);
            sldPosicao.AddHandler(UIElement.PointerCaptureLostEvent,
                new PointerEventHandler(delegate { ConcluirArrastePosicao(); }), true);

            // The guard flag stays set while the slider is assigned, so code watching the volume
            // slider can tell the change came from setup.
            _atualizandoVolume = true;
            sldVolume.Value = configuracoes.Volume;
            _atualizandoVolume = false;
            AtualizarBotaoTocar();
            AtualizarBotaoRepetir();
            AtualizarBotaoVolume();
            ExibirTocandoAgora(null);
        }

        /// <summary>
        /// Rebuilds the queue saved last time, keeping only files that still exist, and loads the
        /// saved current song paused at its saved position.
        /// </summary>
        private async Task RestaurarFilaAsync()
        {
            var estado = EstadoFila.Carregar();
            var salvos = estado.Itens;
            // An out-of-range saved index means no song is restored as current.
            var atual = estado.IndiceAtual >= 0 && estado.IndiceAtual < salvos.Count
                ? salvos[estado.IndiceAtual].Caminho : null;

            // File existence and cached metadata are checked on a pool thread. Cached metadata is
            // used only if ObterMetadadosValidos accepts it for the file's current last-write
            // time.
            var existentes = await Task.Run(() => salvos
                .Select(salvo => (salvo, arquivo: new FileInfo(salvo.Caminho)))
                .Where(par => par.arquivo.Exists)
                .Select(par => (
                    par.salvo,
                    metadados: par.salvo.ObterMetadadosValidos(par.arquivo.LastWriteTimeUtc)))
                .ToList());
            if (existentes.Count == 0)
                return;

            var itens = _fila.Adicionar(existentes.Select(par => par.salvo.Caminho));
            // Cached metadata is paired with the added items by index, in the order the paths were
            // passed to Adicionar.
            for (var i = 0; i < itens.Count; i ++)
            {
                var metadados = existentes[i].metadados;
                if (metadados is not null)
                    itens[i].AplicarMetadados(metadados);
            }
            CarregarMetadados(itens);
            // The current song is matched by path without regard to letter case.
            var restaurado = atual is null
                ? null
                : itens.FirstOrDefault(i => string.Equals(i.Caminho, atual, StringComparison.OrdinalIgnoreCase));
            if (restaurado is not null)
                await TocarAsync(restaurado, false, TimeSpan.FromSeconds(estado.PosicaoSegundos));
        }

        /// <summary>
        /// Loads an item into the player and, by default, plays it. A position, if given, is
        /// applied once the media opens.
        /// </summary>
        private async Task TocarAsync(ItemFila item, bool iniciar = true, TimeSpan? posicao = null)
        {
            // A missing file is removed, and the item now sitting at its old index is tried
            // instead, or the last item if it was the last. Removing index 4 of 5 items leaves 4
            // and tries index 3. This repeats until an existing file is found or the queue is
            // empty.
            if (!File.Exists(item.Caminho))
            {
                var itens = _fila.Itens;
                var indice = itens.IndexOf(item);
                _fila.Remover([item]);
                if (itens.Count > 0)
                {
                    var proximo = itens[Math.Min(indice, itens.Count - 1)];
                    await TocarAsync(proximo, iniciar);
                }
                else
                {
                    PararEDescarregar();
                }
                AgendarAtualizacaoFila();
                return;
            }

            // Each call takes a new version. After every await, a mismatch means a newer load,
            // stop or tag write has happened, so this call disposes what it opened and returns.
            var versao = ++_versaoCarga;
            _arrastandoPosicao = false;
            _posicaoPendente = posicao;
            StorageFile? arquivo = null;
            MediaSource? source = null;
            var erro = string.Empty;
            try
            {
                arquivo = await StorageFile.GetFileFromPathAsync(item.Caminho);
                source = MediaSource.CreateFromStorageFile(arquivo);
                await source.OpenAsync();
                if (versao != _versaoCarga)
                {
                    source.Dispose();
                    return;
                }

                var capa = await ObterMiniaturaAsync(arquivo);
                if (versao != _versaoCarga)
                {
                    source.Dispose();
                    capa?.Dispose();
                    return;
                }

                _tocarAoAbrir = iniciar;
                // Only the load that wins the version checks makes its item the current one.
                _fila.DefinirAtual(item);
                TrocarFonte(source, capa);
                // Position is reset before the new source is attached; the pending position is
                // applied later, when the media opens.
                _player.PlaybackSession.Position = TimeSpan.Zero;
                _player.Source = _fonteAtual;
                _ocioso = false;
                // The cover is shown only when the loaded item is still the queue's current one.
                await DefinirCapaAsync(item == _fila.Atual ? _capaAtual : null);
                ExibirTocandoAgora(_fila.Atual);
                AtualizarPosicao();
            }
            catch (Exception ex)
            {
                Trace.TraceWarning("Falha ao abrir " + item.Caminho + ": " + ex.Message);
                // A source that never became the current one is released here.
                if (source != _fonteAtual)
                    source?.Dispose();
                erro = Textos.Formatar("ErroReproduzir", item.NomeArquivo);
            }
            // The error is shown only if this load was not superseded, so a stale failure never
            // overwrites newer state.
            if (erro.Length > 0 && versao == _versaoCarga)
                MostrarAviso(erro, InfoBarSeverity.Error);
        }

        /// <summary>
        /// Runs on the UI thread once the media is ready. It clears the consecutive failure count
        /// and applies the pending position only if that position falls before the end, so a saved
        /// 300 s on a 200 s song starts at 0.
        /// </summary>
        private void Player_MediaOpened()
        {
            _falhasSeguidas = 0;
            sldPosicao.IsEnabled = btnAnterior.IsEnabled = btnProximo.IsEnabled = true;
            if (_posicaoPendente is { } posicao && posicao < _player.PlaybackSession.NaturalDuration)
                _player.PlaybackSession.Position = posicao;
            _posicaoPendente = null;
            if (_tocarAoAbrir)
                _player.Play();
            AtualizarPosicao();
        }

        /// <summary>
        /// Advances to the next item; automatico is true only for a natural end.
        /// </summary>
        private void TocarProximo(bool automatico)
        {
            var item = _fila.ObterProximo(automatico);
            if (item is null)
            {
                // A manual skip past the end does nothing, while a natural end rewinds and idles
                // the player.
                if (automatico)
                    ConcluirFila();
                return;
            }
            // When the next item is the one already loaded, it is restarted in place without
            // reopening the file.
            if (item == _fila.Atual && _player.Source != null)
            {
                _player.PlaybackSession.Position = TimeSpan.Zero;
                _player.Play();
            }
            else
            {
                Disparar(TocarAsync(item));
            }
        }

        private void TocarAnterior()
        {
            // Past LimiteReiniciarMusica, Previous restarts the current song instead of moving
            // back.
            if (_player.Source != null && _player.PlaybackSession.Position > LimiteReiniciarMusica)
            {
                _player.PlaybackSession.Position = TimeSpan.Zero;
                return;
            }

            var item = _fila.ObterAnterior();
            if (item is null || item == _fila.Atual)
            {
                if (_player.Source != null)
                    _player.PlaybackSession.Position = TimeSpan.Zero;
                return;
            }
            Disparar(TocarAsync(item));
        }

        private void AlternarTocarPausar()
        {
            // With nothing loaded, or after the queue has finished, the toggle loads the current
            // item, or the first item when none is current.
            if (_player.Source is null || _ocioso)
            {
                var item = _fila.Atual ?? _fila.Itens.FirstOrDefault();
                if (item != null)
                    Disparar(TocarAsync(item));
                return;
            }

            if (_player.PlaybackSession.PlaybackState == MediaPlaybackState.Playing)
                _player.Pause();
            else
                _player.Play();
        }

        /// <summary>
        /// Keeps the last source loaded but rewinds it and marks the player idle, so the next play
        /// request reloads through TocarAsync.
        /// </summary>
        private void ConcluirFila()
        {
            _player.Pause();
            _player.PlaybackSession.Position = TimeSpan.Zero;
            _ocioso = true;
            AtualizarPosicao();
        }

        private void PararEDescarregar()
        {
            // Bumping the version cancels any load in progress before the source is released.
            _versaoCarga++;
            _player.Pause();
            _player.Source = null;
            TrocarFonte(null, null);
            _ocioso = true;
            sldPosicao.IsEnabled = btnAnterior.IsEnabled = btnProximo.IsEnabled = false;
            ExibirTocandoAgora(null);
            _ = DefinirCapaAsync(null);
            AtualizarPosicao();
            AtualizarBotaoTocar();
        }

        private void TratarFalhaReproducao(string detalhe)
        {
            Trace.TraceWarning("Falha ao reproduzir " + (_fila.Atual?.Caminho ?? string.Empty) + ": " + detalhe);
            MostrarAviso(Textos.Formatar("ErroReproduzir", _fila.Atual?.NomeArquivo ?? string.Empty), InfoBarSeverity.Warning);
            // Counts consecutive failures and stops once they reach the queue length. With 3 items
            // that all fail, the third failure stops playback instead of looping forever.
            // Player_MediaOpened resets the count on any success.
            if (++_falhasSeguidas >= _fila.Itens.Count)
            {
                _falhasSeguidas = 0;
                PararEDescarregar();
                return;
            }

            var item = _fila.ObterProximo(false);
            if (item is null)
            {
                PararEDescarregar();
                return;
            }
            // The next attempt keeps the auto-start choice of the load that failed.
            Disparar(TocarAsync(item, _tocarAoAbrir));
        }

        /// <summary>
        /// Takes ownership of the new source and cover and disposes the previous ones only when a
        /// different object replaces them, so passing the current objects again keeps them alive.
        /// </summary>
        private void TrocarFonte(MediaSource? fonte, StorageItemThumbnail? capa)
        {
            if (_fonteAtual != fonte)
                _fonteAtual?.Dispose();
            _fonteAtual = fonte;
            if (_capaAtual != capa)
                _capaAtual?.Dispose();
            _capaAtual = capa;
        }

        private static async Task<StorageItemThumbnail?> ObterCapaAsync(StorageFile arquivo)
        {
            try
            {
                // Requests a 256-pixel music-view thumbnail. Any failure is logged and yields
                // null, so a missing cover never stops playback.
                return await arquivo.GetThumbnailAsync(ThumbnailMode.MusicView, 256);
            }
            catch (Exception ex)
            {
                Trace.TraceWarning(ex.ToString());
                return null;
            }
        }
    }
}

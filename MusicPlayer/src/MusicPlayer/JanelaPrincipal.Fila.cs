/*
 * Drives the main window's queue view: adding files or folders, sorting and shuffling, the context
 * menu, confirmations and notices, and the live text filter. Additions are expanded off the UI
 * thread, appended to `_fila`, then handed to metadata loading, and playback starts when the
 * player is idle. `AtualizarEstadoCarga` is the common refresh point that keeps the filter box,
 * list, buttons and progress bar in step with the busy flags. The list shows either `_fila.Itens`
 * itself or `_itensFiltrados`, which is kept in queue order and updated in place. Reordering and
 * the filter both depend on `lvwFila` reflecting whichever source is currently bound.
 */
using System.Diagnostics;

using Microsoft.UI.Composition;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Hosting;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;

using Windows.Media.Playback;
using Windows.System;
using Windows.UI.ViewManagement;

using MusicPlayer.Nucleo;

namespace MusicPlayer;

public sealed partial class JanelaPrincipal : Window
{
    private void AtualizarEstadoCarga()
    {
        // The busy value is read once so that the filter box, its placeholder and the buttons all
        // use the same value in this pass.
        var ocupado = Ocupado;
        if (ocupado && FiltroAtivo)
        {
            // O filtro esconde arquivos demais durante a operação, e limpar ao terminar parece perda
            // inesperada do estado de busca enquanto a fila ainda prepara os metadados.
            LimparFiltro();
        }

        asbFiltro.IsEnabled = !ocupado;
        asbFiltro.PlaceholderText = Textos.Obter(ocupado ? "PesquisarAguarde" : "Pesquisar");
        // The list is disabled only while `_preenchendo` is set, not for every `Ocupado` state, so
        // the queue stays usable during other busy work.
        lvwFila.IsEnabled = !_preenchendo;
        AtualizarBotoesOcupado();

        var carregando = EmCarga;
        // `_preenchendo` wins over an ordinary load when both are set. `Math.Max(1, …)` keeps the
        // maximum above zero: with a total of 0, Maximum becomes 1 and Value stays 0.
        prbCarga.Visibility = carregando || _preenchendo ? Visibility.Visible : Visibility.Collapsed;
        if (_preenchendo)
        {
            prbCarga.Maximum = Math.Max(1, _totalPreenchimento);
            prbCarga.Value = _concluidosPreenchimento;
        }
        else if (carregando)
        {
            prbCarga.Maximum = Math.Max(1, _totalCarga);
            prbCarga.Value = _concluidosCarga;
        }

        // Counters are zeroed once loading ends, so the next load's progress starts from an empty
        // bar instead of adding to the old totals.
        if (!carregando)
        {
            _totalCarga = _concluidosCarga = 0;
        }
    }

    private void AtualizarBotoesOcupado()
    {
        // Sorting needs at least two items, which matches the early return in `ReordenarAsync`.
        // Fill-by-name needs at least one item.
        abbOrdenar.IsEnabled = !EmCarga && !_preenchendo && _fila.Itens.Count > 1;
        abbPreencherPeloNome.IsEnabled = !Ocupado && _fila.Itens.Count > 0;
    }

    /// <summary>Mostra no cromado um aviso que desaparece sozinho; superfície normal por ser não bloqueante.</summary>
    private async Task AvisarAsync(string mensagem)
    {
        btnAviso.Content = mensagem;
        btnAviso.Visibility = Visibility.Visible;
        // The caller's await lasts the full three seconds before the notice is collapsed.
        await Task.Delay(TimeSpan.FromSeconds(3));
        btnAviso.Visibility = Visibility.Collapsed;
    }

    /// <summary>
    /// Returns true only when the primary button is chosen. The close button and dismissal both
    /// give false, and the default button is Close, so Enter cancels. In WinUI 3 a ContentDialog
    /// needs a XamlRoot to be shown.
    /// </summary>
    private async Task<bool> ConfirmarAsync(string mensagem, string textoConfirmar)
    {
        var dialogo = new ContentDialog
        {
            Title = Textos.Obter("ApplicationName"),
            Content = mensagem,
            PrimaryButtonText = textoConfirmar,
            CloseButtonText = Textos.Obter("BotaoCancelar"),
            DefaultButton = ContentDialogButton.Close,
            XamlRoot = grdRaiz.XamlRoot
        };
        return await dialogo.ShowAsync() == ContentDialogResult.Primary;
    }

    /// <summary>
    /// Public entry point that returns immediately and hands the notice task to `Disparar`.
    /// </summary>
    public void MostrarErroInesperado(Exception ex) =>
        Disparar(MostrarErroInesperadoAsync(ex));

    private async Task MostrarErroInesperadoAsync(Exception ex)
    {
        try
        {
            await AvisarAsync(Textos.Formatar("ErroInesperado", ex.Message));
        }
        catch (Exception exPainel)
        {
            // If showing the notice fails, the error is only traced, so reporting one error cannot
            // raise a second unhandled one.
            Trace.TraceError(exPainel.ToString());
        }
    }

    /// <summary>
    /// Wires the handlers once and fixes the menu order: play, separator, edit tags, open location,
    /// remove. The texts are set later, each time the menu opens.
    /// </summary>
    private void ConfigurarMenuFila()
    {
        _mfiTocar.Click += (_, _) => TocarSelecionado();
        _mfiRemover.Click += (_, _) => RemoverSelecionados();
        _mfiAbrirLocal.Click += (_, _) => AbrirLocalSelecionado();
        _mfiEditarMetadados.Click += (_, _) => EditarMetadadosSelecionado();
        _mfoFila.Items.Add(_mfiTocar);
        _mfoFila.Items.Add(new MenuFlyoutSeparator());
        _mfoFila.Items.Add(_mfiEditarMetadados);
        _mfoFila.Items.Add(_mfiAbrirLocal);
        _mfoFila.Items.Add(_mfiRemover);
    }

    private async Task AdicionarAoFimAsync(IEnumerable<string> caminhos)
    {
        // Path expansion and folder detection run on a worker thread so that large folders do not
        // block the UI.
        var (arquivos, pastas) = await ExpandirAsync(caminhos);
        if (arquivos.Count == 0)
        {
            MostrarAviso(Textos.Obter("NenhumArquivoSuportado"), InfoBarSeverity.Warning);
            return;
        }

        // `Adicionar` returns only the newly appended items, so metadata loading and the autoplay
        // choice deal with just this batch.
        var itens = _fila.Adicionar(arquivos);
        CarregarMetadados(itens, pastas);
        // Playback of the first new item starts only when the player is idle, so adding tracks
        // never interrupts a track that is already loaded.
        if (_ocioso)
        {
            await TocarAsync(itens[0], iniciar: true);
        }
    }

    private static Task<(IReadOnlyList<string> Arquivos, List<string> Pastas)> ExpandirAsync(IEnumerable<string> caminhos)
    {
        // The input is copied to a list first, so the background work enumerates a fixed snapshot.
        // Both results come from that same list, and `Directory.Exists` picks out which entries
        // were folders.
        var lista = caminhos.ToList();
        return Task.Run(() => (ExpansorCaminhos.Expandir(lista), lista.Where(Directory.Exists).ToList()));
    }

    private void abbAdicionarArquivos_Click(object sender, RoutedEventArgs e) => Disparar(AdicionarArquivosAsync());

    private void abbAdicionarPasta_Click(object sender, RoutedEventArgs e) => Disparar(AdicionarPastaAsync());

    private void mfiEmbaralhar_Click(object sender, RoutedEventArgs e) =>
        Disparar(ReordenarAsync(_fila.SortearOrdem, rolarParaAtual: false));

    private void mfiOrdenar_Click(object sender, RoutedEventArgs e)
    {
        // The sort criterion comes from the menu item's string `Tag`. A tag that does not parse to
        // `CriterioOrdenacao` does nothing.
        if (sender is FrameworkElement { Tag: string { } tag } &&
            Enum.TryParse<CriterioOrdenacao>(tag, out var criterio))
        {
            Disparar(ReordenarAsync(() => _fila.OrdenarPor(criterio), rolarParaAtual: true));
        }
    }

    private async Task ReordenarAsync(Func<IReadOnlyList<ItemFila>> obterOrdem, bool rolarParaAtual)
    {
        // The `_reordenando` flag stops a second reorder from starting while one is running. With
        // fewer than two items there is nothing to reorder.
        if (_reordenando || _fila.Itens.Count < 2)
        {
            return;
        }

        _reordenando = true;
        var inicio = Stopwatch.StartNew();
        try
        {
            AtualizarEstadoCarga();
            var animado = IniciarGiroReordenar();
            // This short pause lets the UI draw the spinning icon before the synchronous moves
            // below take up the thread.
            await Task.Delay(TimeSpan.FromMilliseconds(32));
            var posicao = 0;
            // `posicao` advances only when `MoverPara` reports success. For a wanted order [C, A,
            // B], C goes to slot 0, A to 1 and B to 2. If a move fails, the next item is tried for
            // the same slot.
            foreach (var item in obterOrdem())
            {
                if (_fila.MoverPara(item, posicao))
                {
                    posicao++;
                }
            }

            // A sort scrolls to the current track. A shuffle, or a sort with no current track,
            // scrolls to the new first item.
            var selecionado = rolarParaAtual ? _fila.Atual : null;
            selecionado ??= _fila.Itens.FirstOrDefault();
            if (selecionado is not null)
            {
                lvwFila.ScrollIntoView(selecionado);
            }

            // The spin is kept for at least one full turn. With a turn of 700 ms and 300 ms
            // already spent, it waits 400 ms more. When animations are off, it does not wait.
            var restante = DuracaoGiroReordenar - inicio.Elapsed;
            if (animado && restante > TimeSpan.Zero)
            {
                await Task.Delay(restante);
            }
        }
        finally
        {
            // The `finally` block restores the icon, releases the flag and refreshes the controls
            // even if reordering throws.
            PararGiroReordenar();
            _reordenando = false;
            AtualizarEstadoCarga();
        }
    }

    private bool IniciarGiroReordenar()
    {
        // The glyph is swapped whether or not the rotation runs, so a user who disabled animations
        // still sees a static busy icon.
        fntOrdenar.Glyph = GlifoReordenando;
        if (!new UISettings().AnimationsEnabled)
        {
            // Reduzir animações no Windows deve deixar o ícone parado.
            return false;
        }

        var visual = ElementCompositionPreview.GetElementVisual(fntOrdenar);
        var compositor = visual.Compositor;
        var animacao = compositor.CreateScalarKeyFrameAnimation();
        animacao.InsertKeyFrame(0, 0);
        // A linear 0→360 keyframe repeated forever gives a steady rotation with no easing pause at
        // each turn.
        animacao.InsertKeyFrame(1, 360, compositor.CreateLinearEasingFunction());
        animacao.Duration = DuracaoGiroReordenar;
        animacao.IterationBehavior = AnimationIterationBehavior.Forever;
        // The pivot is set to half the icon's laid-out size so the glyph turns around its own
        // centre.
        visual.CenterPoint = new System.Numerics.Vector3(
            (float)(fntOrdenar.ActualWidth / 2),
            (float)(fntOrdenar.ActualHeight / 2),
            0);
        visual.StartAnimation(PropriedadeGiro, animacao);
        return true;
    }

    private void PararGiroReordenar()
    {
        var visual = ElementCompositionPreview.GetElementVisual(fntOrdenar);
        visual.StopAnimation(PropriedadeGiro);
        // Stopping the animation alone could leave the icon at an angle, so the angle is reset to
        // 0.
        visual.RotationAngleInDegrees = 0;
        fntOrdenar.Glyph = GlifoOrdenar;
    }

    private void abbLimparFila_Click(object sender, RoutedEventArgs e) => Disparar(LimparFilaAsync());

    private async Task LimparFilaAsync()
    {
        if (!await ConfirmarAsync(Textos.Obter("ConfirmarLimparFila"), Textos.Obter("LimparFila")))
        {
            return;
        }

        // Playback is stopped and pending metadata loading is cancelled before the items they use
        // are cleared.
        PararEDescarregar();
        CancelarCarga();
        _fila.Limpar();
    }

    private void lvwFila_DoubleTapped(object sender, DoubleTappedRoutedEventArgs e)
    {
        // The visual tree is walked up from the tapped element. Taps that do not land on a row do
        // nothing.
        if (ItemDoElemento(e.OriginalSource as DependencyObject) is { } item)
        {
            Disparar(TocarAsync(item, iniciar: true));
        }
    }

    private void lvwFila_KeyDown(object sender, KeyRoutedEventArgs e)
    {
        switch (e.Key)
        {
            case VirtualKey.Enter:
                TocarSelecionado();
                // Marking the key as handled keeps the ListView from also acting on Enter or
                // Delete.
                e.Handled = true;
                break;
            case VirtualKey.Delete:
                RemoverSelecionados();
                e.Handled = true;
                break;
        }
    }

    private void lvwFila_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        var unico = lvwFila.SelectedItems.Count == 1;
        _mfiTocar.IsEnabled = unico;
        _mfiAbrirLocal.IsEnabled = unico;
        // Editing additionally requires `EditorMetadados.PodeEditar` to accept the single selected
        // file's path.
        _mfiEditarMetadados.IsEnabled = unico && lvwFila.SelectedItems[0] is ItemFila selecionado &&
            EditorMetadados.PodeEditar(selecionado.Caminho);
    }

    private void lvwFila_ContextRequested(UIElement sender, ContextRequestedEventArgs e)
    {
        // Right-clicking a row outside the selection replaces the selection with that row.
        // Right-clicking inside a multi-selection keeps it, so the remove command applies to all
        // selected rows.
        if (ItemDoElemento(e.OriginalSource as DependencyObject) is { } sob &&
            !lvwFila.SelectedItems.Contains(sob))
        {
            lvwFila.SelectedItems.Clear();
            lvwFila.SelectedItems.Add(sob);
        }

        if (lvwFila.SelectedItems.Count == 0)
        {
            return;
        }

        _mfiTocar.Text = Textos.Obter("MenuTocar");
        _mfiRemover.Text = Textos.Obter(lvwFila.SelectedItems.Count == 1 ? "MenuRemover" : "MenuRemoverSelecionadas");
        _mfiAbrirLocal.Text = Textos.Obter("MenuAbrirLocal");
        _mfiEditarMetadados.Text = Textos.Obter("MenuEditarMetadados");

        var opcoes = new FlyoutShowOptions();
        // When the request has no position, for example when it comes from the keyboard, the
        // flyout uses its default placement on the list.
        if (e.TryGetPosition(lvwFila, out var ponto))
        {
            opcoes.Position = ponto;
        }

        _mfoFila.ShowAt(lvwFila, opcoes);
        e.Handled = true;
    }

    private ItemFila? ItemDoElemento(DependencyObject? elemento)
    {
        // The walk climbs parents until it reaches the row container or runs out of parents. It
        // gives null for anything that is not inside a row.
        while (elemento is not null and not ListViewItem)
        {
            elemento = VisualTreeHelper.GetParent(elemento);
        }

        return elemento is ListViewItem conteiner ? lvwFila.ItemFromContainer(conteiner) as ItemFila : null;
    }

    private void TocarSelecionado()
    {
        if (lvwFila.SelectedItems.Count == 1 && lvwFila.SelectedItems[0] is ItemFila item)
        {
            Disparar(TocarAsync(item, iniciar: true));
        }
    }

    private void RemoverSelecionados()
    {
        var selecionados = lvwFila.SelectedItems.OfType<ItemFila>().ToList();
        if (selecionados.Count == 0)
        {
            return;
        }

        // The playing state is captured before removal, because removing the current track can
        // change the player's state.
        var reproduzindo = !_ocioso && _player.PlaybackSession.PlaybackState == MediaPlaybackState.Playing;
        var resultado = _fila.Remover(selecionados);
        // If the current track survives, playback is left untouched. Otherwise the successor is
        // loaded and resumes only if playback was running, and with no successor the player is
        // stopped and unloaded.
        if (!resultado.AtualRemovido)
        {
            return;
        }

        if (resultado.Seguinte is { } seguinte)
        {
            Disparar(TocarAsync(seguinte, reproduzindo));
        }
        else
        {
            PararEDescarregar();
        }
    }

    private void AbrirLocalSelecionado()
    {
        if (lvwFila.SelectedItems.Count != 1 || lvwFila.SelectedItems[0] is not ItemFila item)
        {
            return;
        }

        try
        {
            // Explorer opens with the file selected, and the path is quoted so that spaces
            // survive. `using` releases the returned process handle at once, and launch failures
            // become a warning notice.
            using var explorador = Process.Start(new ProcessStartInfo("explorer.exe", $"/select,\"{item.Caminho}\"")
            {
                UseShellExecute = true
            });
        }
        catch (Exception ex) when (ex is System.ComponentModel.Win32Exception or InvalidOperationException)
        {
            MostrarAviso(ex.Message, InfoBarSeverity.Warning);
        }
    }

    /// <summary>
    /// The filter counts as active as soon as the typed text has produced at least one word.
    /// </summary>
    private bool FiltroAtivo => _palavrasFiltro.Length != 0;

    private void ConfigurarFiltro()
    {
        // A non-repeating timer debounces typing, so the filter is applied once after
        // `AtrasoFiltro` with no further keystrokes.
        _temporizadorFiltro = _filaInterface.CreateTimer();
        _temporizadorFiltro.Interval = AtrasoFiltro;
        _temporizadorFiltro.IsRepeating = false;
        _temporizadorFiltro.Tick += (_, _) => AplicarFiltro();

        var atalho = new KeyboardAccelerator { Key = VirtualKey.F, Modifiers = VirtualKeyModifiers.Control };
        atalho.Invoked += (_, e) =>
        {
            asbFiltro.Focus(FocusState.Keyboard);
            e.Handled = true;
        };
        grdRaiz.KeyboardAccelerators.Add(atalho);
        // Ctrl+F moves focus to the filter box, and hidden placement keeps the shortcut from
        // appearing in tooltips.
        grdRaiz.KeyboardAcceleratorPlacementMode = KeyboardAcceleratorPlacementMode.Hidden;

        asbFiltro.Loaded += (_, _) => AtualizarBotaoLimparFiltro();
    }

    private void asbFiltro_TextChanged(AutoSuggestBox sender, AutoSuggestBoxTextChangedEventArgs args)
    {
        // The words are updated on every keystroke, so `FiltroAtivo` matches the text at once,
        // while the costly filtering waits for the timer to fire.
        _palavrasFiltro = FiltroFila.SepararPalavras(sender.Text);
        _temporizadorFiltro.Stop();
        _temporizadorFiltro.Start();
        AtualizarBotaoLimparFiltro();
    }

    /// <summary>
    /// Looks up the box's template delete button, which may not exist until the template is
    /// applied. The flag makes sure the click handler is attached only once.
    /// </summary>
    private void AtualizarBotaoLimparFiltro()
    {
        var botao = ProcurarDescendente(asbFiltro, "DeleteButton") as Button;
        if (botao is null)
        {
            return;
        }

        if (!_botaoLimparFiltroLigado)
        {
            botao.Click += (_, _) => LimparFiltro();
            _botaoLimparFiltroLigado = true;
        }

        if (asbFiltro.Text.Length > 0)
        {
            botao.Visibility = Visibility.Visible;
        }
        else
        {
            // Clearing the local value returns visibility to the template's own visual states
            // instead of forcing it hidden.
            botao.ClearValue(UIElement.VisibilityProperty);
        }
    }

    /// <summary>Primeiro descendente com o `x:Name` dado; `null` se o template ainda não o materializou.</summary>
    private static FrameworkElement? ProcurarDescendente(DependencyObject raiz, string nome) =>
        ProcurarDescendente(raiz, filho => filho is FrameworkElement elemento && elemento.Name == nome) as FrameworkElement;

    /// <summary>Primeiro descendente do tipo dado; `null` se o template ainda não o materializou.</summary>
    private static T? ProcurarDescendentePorTipo<T>(DependencyObject raiz) where T : DependencyObject =>
        ProcurarDescendente(raiz, filho => filho is T) as T;

    private static DependencyObject? ProcurarDescendente(DependencyObject raiz, Func<DependencyObject, bool> procurado)
    {
        for (var i = 0; i < VisualTreeHelper.GetChildrenCount(raiz); i++)
        {
            var filho = VisualTreeHelper.GetChild(raiz, i);
            if (procurado(filho))
            {
                return filho;
            }

            // The search is depth-first: a child's whole subtree is searched before that child's
            // later siblings.
            if (ProcurarDescendente(filho, procurado) is { } achado)
            {
                return achado;
            }
        }

        return null;
    }

    private void asbFiltro_KeyDown(object sender, KeyRoutedEventArgs e)
    {
        // Escape is consumed only when there is text to clear. Otherwise it passes on to other
        // handlers.
        if (e.Key == VirtualKey.Escape && asbFiltro.Text.Length > 0)
        {
            LimparFiltro();
            e.Handled = true;
        }
    }

    private void LimparFiltro()
    {
        asbFiltro.Text = string.Empty;
        _palavrasFiltro = [];
        // The filter is applied immediately rather than through the debounce timer, so the full
        // queue comes back at once.
        AplicarFiltro();
    }

    private void AplicarFiltro()
    {
        _temporizadorFiltro.Stop();
        if (!FiltroAtivo)
        {
            // Switching back to the full queue reselects and scrolls to the current track, and
            // empties the filtered copy so it holds no stale items.
            if (!ReferenceEquals(lvwFila.ItemsSource, _fila.Itens))
            {
                lvwFila.ItemsSource = _fila.Itens;
                _itensFiltrados.Clear();

                if (_fila.Atual is { } atual)
                {
                    lvwFila.SelectedItem = atual;
                    lvwFila.ScrollIntoView(atual);
                }
            }

            // Drag reordering is allowed only while the full queue is bound, never on the filtered
            // subset.
            lvwFila.CanReorderItems = lvwFila.CanDragItems = lvwFila.AllowDrop = true;
        }
        else
        {
            // Matches are taken in queue order, so the filtered view keeps the queue's sequence.
            var visiveis = _fila.Itens.Where(
                    item => FiltroFila.Corresponde(item, _palavrasFiltro))
                .ToList();
            SincronizarFiltrados(visiveis);

            if (!ReferenceEquals(lvwFila.ItemsSource, _itensFiltrados))
            {
                lvwFila.ItemsSource = _itensFiltrados;
            }

            lvwFila.CanReorderItems = lvwFila.CanDragItems = lvwFila.AllowDrop = false;
        }

        AtualizarResumoFila();
        AtualizarPainelVazio();
    }

    private void SincronizarFiltrados(List<ItemFila> desejados)
    {
        // The bound collection is updated in place rather than replaced. First, rows no longer
        // wanted are removed. Then each position is corrected by moving or inserting items. For
        // [A, B, C] and a wanted [C, A], B is removed to give [A, C], then C moves from 1 to 0 to
        // give [C, A], and A already matches.
        var conjuntoDesejados = desejados.ToHashSet();
        for (var i = _itensFiltrados.Count - 1; i >= 0; i--)
        {
            if (!conjuntoDesejados.Contains(_itensFiltrados[i]))
            {
                _itensFiltrados.RemoveAt(i);
            }
        }

        for (var posicao = 0; posicao < desejados.Count; posicao++)
        {
            var item = desejados[posicao];
            if (posicao >= _itensFiltrados.Count || !ReferenceEquals(_itensFiltrados[posicao], item))
            {
                var atual = _itensFiltrados.IndexOf(item);
                if (atual >= 0)
                {
                    _itensFiltrados.Move(atual, posicao);
                }
                else
                {
                    _itensFiltrados.Insert(posicao, item);
                }
            }
        }
    }

    private void RolarAteItem(ItemFila item)
    {
        // Scrolling is skipped for an item hidden by the filter, because it is not in the bound
        // list.
        if (!FiltroAtivo || _itensFiltrados.Contains(item))
        {
            lvwFila.ScrollIntoView(item);
        }
    }

    private void AtualizarPainelVazio()
    {
        var semItens = _fila.Itens.Count == 0;
        // An empty queue and a filter with no matches show the same panel with different text and
        // glyph. An empty queue takes priority.
        var semResultado = !semItens && FiltroAtivo && _itensFiltrados.Count == 0;
        pnlFilaVazia.Visibility = semItens || semResultado ? Visibility.Visible : Visibility.Collapsed;
        fntFilaVazia.Glyph = semResultado ? "\uE721" : "\uE896";
        txtFilaVazia.Text = Textos.Obter(semResultado ? "FiltroSemResultado" : "FilaVazia");
    }

    private void btnMusicaAtual_Click(object sender, RoutedEventArgs e)
    {
        if (_fila.Atual is not { } atual)
        {
            return;
        }

        // A current track hidden by the filter clears the filter. `AplicarFiltro` then selects the
        // current track and scrolls to it when the full queue is rebound.
        if (FiltroAtivo && !_itensFiltrados.Contains(atual))
        {
            LimparFiltro();
            return;
        }

        lvwFila.SelectedItem = atual;
        lvwFila.ScrollIntoView(atual);
    }
}

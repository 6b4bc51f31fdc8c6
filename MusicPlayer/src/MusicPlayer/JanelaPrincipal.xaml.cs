/*
 * Drives the main window of a music player. It lays out the queue list beside a now-playing panel,
 * and switches to a stacked layout below a width threshold. Playback state from the shared _player
 * feeds the play button, the position slider, the volume controls and the repeat button. Queue
 * changes from the shared FilaReproducao refresh the toolbar and empty-state. The constructor must
 * run InitializeComponent, load the settings and wire the handlers before grdRaiz's Loaded event,
 * which sizes the window and then restores the saved queue before handling files passed at launch.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Numerics;
using System.Reflection;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Automation;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Hosting;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Markup;
using Microsoft.UI.Xaml.Media.Imaging;
using MusicPlayer.Nucleo;
using Windows.ApplicationModel.DataTransfer;
using Windows.Media.Playback;
using Windows.System;
using Windows.UI.ViewManagement;

namespace MusicPlayer;

public sealed partial class JanelaPrincipal : Window
{
    private readonly List<string> _recebidosParaTocar = [];
    private readonly List<string> _recebidosParaEnfileirar = [];
    private readonly Queue<ItemFila> _filaLeitura = new();
    private readonly HashSet<ItemFila> _pendentes = [];
    /// <summary>
    /// Semaphore with one slot and a maximum of one, so at most one caller holds it at a time.
    /// </summary>
    private readonly SemaphoreSlim _filaDialogos = new(1, 1);
    private readonly MenuFlyout _mfoFila = new();
    /// <summary>
    /// Context-menu items for queue rows are built in code with their icons; their text is not set
    /// here.
    /// </summary>
    private readonly MenuFlyoutItem _mfiTocar = new() { Icon = new FontIcon { Glyph = GlifoTocar } };
    private readonly MenuFlyoutItem _mfiRemover = new() { Icon = new FontIcon { Glyph = "\uE74D" } };
    private readonly MenuFlyoutItem _mfiAbrirLocal = new() { Icon = new FontIcon { Glyph = "\uE838" } };
    private readonly MenuFlyoutItem _mfiEditarMetadados = new() { Icon = new FontIcon { Glyph = "\uE70F" } };
    private readonly ObservableCollection<ItemFila> _itensFiltrados = [];
    private string[] _palavrasFiltro = [];
    private bool _ocioso = true;
    private readonly UISettings _configuracoesInterface = new();
    private readonly FilaReproducao _fila = new();
    private bool _painelTocandoVisivel = true;
    private bool _musicaAtualCabe = true;

    /// <summary>
    /// Named elements are only usable after InitializeComponent, so every later step depends on it
    /// running first.
    /// </summary>
    public JanelaPrincipal(ArgumentosAtivacao argumentosIniciais)
    {
        this.InitializeComponent();
        _argumentosIniciais = argumentosIniciais;
        _filaInterface = DispatcherQueue;
        ExtendsContentIntoTitleBar = true;
        SetTitleBar(tlbTitulo);
        AppWindow.SetIcon(Path.Combine(AppContext.BaseDirectory, "Assets", "MusicPlayer.ico"));
        Closed += JanelaPrincipal_Closed;

        var configuracoes = Configuracoes.Carregar();
        // A saved language that is missing or not in Textos.IdiomasSuportados becomes null rather
        // than an invalid choice.
        _idiomaEscolhido = configuracoes.Idioma is { } idioma && Textos.IdiomasSuportados.Contains(idioma)
            ? idioma : null;
        _fila.ModoRepeticao = configuracoes.ModoRepeticao;
        _painelTocandoVisivel = configuracoes.PainelTocandoVisivel;
        // The panel visibility must be known before any layout pass, since AplicarLayout reads
        // _painelTocandoVisivel to size the column.
        AplicarPainelTocando();
        lvwFila.ItemsSource = _fila.Itens;
        // Subscribing keeps the clear-queue button, the busy buttons and the empty panel in step
        // with every add, remove or reset.
        _fila.Itens.CollectionChanged += Itens_CollectionChanged;
        ConfigurarReproducao(configuracoes);
        ConfigurarAtivacao();
        ConfigurarMenuFila();
        ConfigurarArrastarSoltar();
        ConfigurarFiltro();
        ConfigurarCarga();
        ConfigurarRolagem();
        // handledEventsToo lets the Space shortcut be seen even when a child control has already
        // marked the key handled.
        grdRaiz.AddHandler(UIElement.PreviewKeyDownEvent, new KeyEventHandler(grdRaiz_PreviewKeyDown), handledEventsToo: true);
        grdCorpo.SizeChanged += (_, e) => AplicarLayout(e.NewSize.Width);
        grdMusicaAtual.SizeChanged += (_, e) => AplicarLarguraMusicaAtual(e.NewSize.Width);
        
        AplicarIdioma();

        grdRaiz.Loaded += grdRaiz_Loaded;
    }

    /// <summary>
    /// The handler removes itself so the window is sized and the queue restored only once, even if
    /// the root loads again.
    /// </summary>
    private void grdRaiz_Loaded(object sender, RoutedEventArgs e)
    {
        grdRaiz.Loaded -= grdRaiz_Loaded;
        AjustarTamanhoJanela();
        Disparar(IniciarAsync());
    }

    private async Task IniciarAsync()
    {
        // The saved queue is restored first, so files passed at launch are added after it rather
        // than being replaced by it.
        await RestaurarFilaAsync();
        if (_argumentosIniciais.Caminhos.Count > 0)
            ReceberAtivacao(_argumentosIniciais);
    }

    private void AjustarTamanhoJanela()
    {
        // AppWindow.Resize works in physical pixels, so sizes are scaled. At 150% the window
        // becomes 1500×960 with a 630×720 minimum. Without a XamlRoot the scale falls back to 1.
        var escala = grdRaiz.XamlRoot?.RasterizationScale ?? 1;
        AppWindow.Resize(new Windows.Graphics.SizeInt32(
            (int)(LarguraInicial * escala), (int)(AlturaInicial * escala)));
        if (AppWindow.Presenter is OverlappedPresenter presenter)
        {
            presenter.PreferredMinimumWidth = (int)(LarguraMinima * escala);
            presenter.PreferredMinimumHeight = (int)(AlturaMinima * escala);
        }
    }

    private void AplicarLayout(double largura)
    {
        // Returns early when the mode is unchanged, so the grid is rebuilt only when the width
        // crosses LarguraLayoutEmpilhado, not on every resize.
        var empilhado = largura < LarguraLayoutEmpilhado;
        if (_layoutEmpilhado == empilhado)
            return;
        _layoutEmpilhado = empilhado;
        if (empilhado)
        {
            // In stacked mode the now-playing panel becomes a short horizontal strip on top (Auto
            // row) and the queue moves below it into the star row.
            colTocando.Width = new GridLength(1, GridUnitType.Star);
            colFila.Width = new GridLength(0);
            rowSuperior.Height = GridLength.Auto;
            rowInferior.Height = new GridLength(1, GridUnitType.Star);
            Grid.SetColumn(brdFila, 0);
            Grid.SetRow(brdFila, 1);
            brdTocando.Padding = new Thickness(16);
            pnlTocando.Orientation = Orientation.Horizontal;
            pnlTextosTocando.VerticalAlignment = VerticalAlignment.Center;
            grdCapa.Width = grdCapa.Height = 96;
            fntCapaPadrao.FontSize = 36;
            AlinharTextosTocando(HorizontalAlignment.Left, TextAlignment.Left);
        }
        else
        {
            // Side-by-side mode gives the now-playing column a fixed width, or zero when the panel
            // is hidden, and gives the queue the remaining star width.
            colTocando.Width = new GridLength(_painelTocandoVisivel
                ? LarguraColunaTocando : 0);
            colFila.Width = new GridLength(1, GridUnitType.Star);
            rowSuperior.Height = new GridLength(1, GridUnitType.Star);
            rowInferior.Height = new GridLength(0);
            Grid.SetColumn(brdFila, 1);
            Grid.SetRow(brdFila, 0);
            brdTocando.Padding = new Thickness(24);
            pnlTocando.Orientation = Orientation.Vertical;
            pnlTextosTocando.VerticalAlignment = VerticalAlignment.Top;
            grdCapa.Width = grdCapa.Height = 240;
            fntCapaPadrao.FontSize = 72;
            AlinharTextosTocando(HorizontalAlignment.Center, TextAlignment.Center);
        }
    }

    private void AplicarLarguraMusicaAtual(double largura)
    {
        // Two thresholds apply. Below LarguraMusicaAtualComCapa the mini cover and its spacing are
        // dropped. Below LarguraMusicaAtualSoTextos the whole button is hidden via
        // _musicaAtualCabe.
        var comCapa = largura >= LarguraMusicaAtualComCapa;
        grdMiniCapa.Visibility = comCapa
            ? Visibility.Visible : Visibility.Collapsed;
        grdMiniConteudo.ColumnSpacing = comCapa ? 12 : 0;
        _musicaAtualCabe = largura >= LarguraMusicaAtualSoTextos;
        AtualizarVisibilidadeMusicaAtual();
    }

    /// <summary>
    /// The button shows only when a track is displayed and there is room. Both flags are set
    /// elsewhere, so each setter calls this to recombine them.
    /// </summary>
    private void AtualizarVisibilidadeMusicaAtual() =>
        btnMusicaAtual.Visibility = _temMusicaExibida && _musicaAtualCabe
            ? Visibility.Visible : Visibility.Collapsed;

    /// <summary>
    /// The same image goes to the large and mini covers. A null image hides both images and shows
    /// the default icons instead.
    /// </summary>
    private void MostrarImagemCapa(BitmapImage? imagem)
    {
        var temImagem = imagem is not null;
        foreach (var (imagemCapa, iconePadrao) in new[]
        {
            (imgCapa, fntCapaPadrao), (imgMiniCapa, fntMiniCapaPadrao)
        })
        {
            imagemCapa.Source = imagem;
            imagemCapa.Visibility = temImagem
                ? Visibility.Visible : Visibility.Collapsed;
            iconePadrao.Visibility = temImagem
                ? Visibility.Collapsed : Visibility.Visible;
        }
    }

    /// <summary>
    /// A null item shows the localized "no music" title and blanks the other fields. Artist and
    /// album collapse when empty so no blank line remains.
    /// </summary>
    private void ExibirTocandoAgora(ItemFila? item)
    {
        txtTitulo.Text = item?.Titulo ?? Textos.Obter("NenhumaMusica");
        txtArtista.Text = item?.Artista ?? string.Empty;
        txtAlbum.Text = item?.Album ?? string.Empty;
        txtArtista.Visibility = string.IsNullOrEmpty(txtArtista.Text)
            ? Visibility.Collapsed : Visibility.Visible;
        txtAlbum.Visibility = string.IsNullOrEmpty(txtAlbum.Text)
            ? Visibility.Collapsed : Visibility.Visible;
        _temMusicaExibida = item is not null;
        AtualizarVisibilidadeMusicaAtual();
        txtMiniTitulo.Text = item?.Titulo ?? string.Empty;
        txtMiniArtista.Text = item?.Artista ?? string.Empty;
        // The mini artist line copies the large one's visibility, since both hide exactly when the
        // artist is empty.
        txtMiniArtista.Visibility = txtArtista.Visibility;
        DefinirDica(btnMusicaAtual, item is null
            ? Textos.Obter("MostrarNaFilaDica")
            : Textos.Formatar("MostrarNaFilaMusicaDica", item.Titulo));
        AtualizarTitulo();
    }

    private void AtualizarPosicao()
    {
        var sessao = _player.PlaybackSession;
        // With no source, duration and position are forced to zero instead of reading a session
        // that has nothing loaded.
        var duracao = _player.Source is null ? TimeSpan.Zero : sessao.NaturalDuration;
        var posicao = _player.Source is null ? TimeSpan.Zero : sessao.Position;
        txtDuracao.Text = FormatoTempo.Formatar(duracao);
        // While the user drags, the thumb and elapsed text are left alone so the timer does not
        // pull them back. Only the duration text updates.
        if (_arrastandoPosicao)
            return;
        // The flag makes sldPosicao_ValueChanged ignore these programmatic changes, which would
        // otherwise seek to where playback already is.
        _atualizandoPosicao = true;
        // Maximum never drops below 1, so an unknown zero duration still gives a usable range. A
        // position of 200s with a 180s duration is clamped to 180.
        sldPosicao.Maximum = Math.Max(1, duracao.TotalSeconds);
        sldPosicao.Value = Math.Min(posicao.TotalSeconds, sldPosicao.Maximum);
        _atualizandoPosicao = false;
        txtDecorrido.Text = FormatoTempo.Formatar(posicao);
    }

    private void sldPosicao_ValueChanged(object sender, RangeBaseValueChangedEventArgs e)
    {
        if (_atualizandoPosicao)
            return;
        // During a drag only the elapsed label follows the thumb. The actual seek waits for
        // ConcluirArrastePosicao, so playback is not jumped on every small move.
        if (_arrastandoPosicao)
        {
            txtDecorrido.Text = FormatoTempo.Formatar(TimeSpan.FromSeconds(e.NewValue));
            return;
        }
        BuscarPosicao(e.NewValue);
    }

    private void ConcluirArrastePosicao()
    {
        if (!_arrastandoPosicao)
            return;
        _arrastandoPosicao = false;
        BuscarPosicao(sldPosicao.Value);
    }

    /// <summary>
    /// Seeks are dropped when nothing is loaded or the session reports it cannot seek. Otherwise
    /// the display refreshes at once instead of waiting for the next timer tick.
    /// </summary>
    private void BuscarPosicao(double segundos)
    {
        if (_player.Source is null || !_player.PlaybackSession.CanSeek)
            return;
        _player.PlaybackSession.Position = TimeSpan.FromSeconds(segundos);
        AtualizarPosicao();
    }

    private void btnTocarPausar_Click(object sender, RoutedEventArgs e) => AlternarTocarPausar();

    private void btnProximo_Click(object sender, RoutedEventArgs e) => TocarProximo(false);

    private void btnAnterior_Click(object sender, RoutedEventArgs e) => TocarAnterior();

    private void btnRepetir_Click(object sender, RoutedEventArgs e)
    {
        // Cycles Desligado → Todas → Uma → Desligado; any other value also returns to Desligado.
        _fila.ModoRepeticao = _fila.ModoRepeticao switch
        {
            ModoRepeticao.Desligado => ModoRepeticao.Todas,
            ModoRepeticao.Todas => ModoRepeticao.Uma,
            _ => ModoRepeticao.Desligado
        };
        AtualizarBotaoRepetir();
    }

    private void btnMudo_Click(object sender, RoutedEventArgs e)
    {
        _player.IsMuted = !_player.IsMuted;
        AtualizarBotaoVolume();
    }

    private void sldVolume_ValueChanged(object sender, RangeBaseValueChangedEventArgs e)
    {
        if (_atualizandoVolume || _player is null)
            return;
        _player.Volume = e.NewValue / 100.0;
        if (_player.IsMuted && e.NewValue > 0)
            _player.IsMuted = false;
        AtualizarBotaoVolume();
    }

    private void AtualizarBotaoTocar()
    {
        var estado = _player.PlaybackSession.PlaybackState;
        // Opening counts as playing only when _tocarAoAbrir is set, so a track loading in order to
        // play already shows the pause state.
        var tocando = estado is MediaPlaybackState.Buffering or MediaPlaybackState.Playing
            || (estado == MediaPlaybackState.Opening && _tocarAoAbrir);
        fntTocarPausar.Glyph = tocando ? GlifoPausar : GlifoTocar;
        DefinirDica(btnTocarPausar, Textos.Obter(tocando ? "PausarDica" : "TocarDica"));
    }

    private void AtualizarBotaoRepetir()
    {
        fntRepetir.Glyph = _fila.ModoRepeticao == ModoRepeticao.Uma ? GlifoRepetirUma : GlifoRepetirTodas;
        fntRepetir.Opacity = _fila.ModoRepeticao == ModoRepeticao.Desligado ? 0.45 : 1;
        DefinirDica(btnRepetir, Textos.Obter(_fila.ModoRepeticao switch
        {
            ModoRepeticao.Todas => "RepetirTodasDica",
            ModoRepeticao.Uma => "RepetirUmaDica",
            _ => "RepetirDesligadoDica"
        }));
    }

    private void AtualizarBotaoVolume()
    {
        // The speaker shows silent either when muted or when the slider sits at zero. The mute
        // button reflects only the mute flag. The tooltip rounds, so 37.6 reads as 38.
        var semSom = _player.IsMuted || sldVolume.Value <= 0;
        fntVolume.Glyph = semSom ? GlifoMudo : GlifoVolume;
        fntMudo.Glyph = _player.IsMuted ? GlifoVolume : GlifoMudo;
        DefinirDica(btnVolume, Textos.Formatar("VolumeDica", (int)Math.Round(sldVolume.Value)));
        DefinirDica(btnMudo, Textos.Obter(_player.IsMuted ? "ReativarSomDica" : "MudoDica"));
    }

    /// <summary>
    /// Tooltip and automation name get the same text, so screen readers announce what sighted users
    /// see on hover.
    /// </summary>
    private static void DefinirDica(FrameworkElement elemento, string texto)
    {
        ToolTipService.SetToolTip(elemento, texto);
        AutomationProperties.SetName(elemento, texto);
    }

    /// <summary>
    /// The timer stops first so no tick reads the player after disposal. The source is cleared
    /// before Dispose.
    /// </summary>
    private void EncerrarReproducao()
    {
        _temporizadorPosicao.Stop();
        _player.Pause();
        _player.Source = null;
        TrocarFonte(null, null);
        _player.Dispose();
    }

    private void ConfigurarRolagem()
    {
        // handledEventsToo is needed because the list's own scrolling marks wheel events handled
        // before they reach this handler.
        lvwFila.AddHandler(UIElement.PointerWheelChangedEvent, new PointerEventHandler(lvwFila_PointerWheelChanged), handledEventsToo: true);
        // The ScrollViewer lives inside the list's template and exists only once it has loaded.
        // ??= keeps the first one found.
        lvwFila.Loaded += (_, _) => _rolagemFila ??= ProcurarDescendentePorTipo<ScrollViewer>(lvwFila);
    }

    private void lvwFila_PointerWheelChanged(object sender, PointerRoutedEventArgs e)
    {
        if (_rolagemFila is null || lvwFila.Items.Count == 0 || !lvwFila.IsEnabled)
            return;
        var propriedades = e.GetCurrentPoint(lvwFila).Properties;
        if (propriedades.IsHorizontalMouseWheel || propriedades.MouseWheelDelta == 0)
            return;
        float direcao;
        // A positive delta at the top bounces with direction 1, and a negative delta at the bottom
        // with -1. The 0.5 tolerance treats an offset of 399.8 against a ScrollableHeight of 400.2
        // as the bottom.
        if (propriedades.MouseWheelDelta > 0 && _rolagemFila.VerticalOffset <= 0)
            direcao = 1;
        else if (propriedades.MouseWheelDelta < 0 && _rolagemFila.VerticalOffset >= _rolagemFila.ScrollableHeight - ToleranciaFimRolagem)
            direcao = -1;
        else
            return;
        AnimarLimiteRolagem(direcao);
    }

    private void AnimarLimiteRolagem(float direcao)
    {
        // No bounce when the system turns animations off, or before the items panel exists.
        if (!_configuracoesInterface.AnimationsEnabled || lvwFila.ItemsPanelRoot is not { } painel)
            return;
        // Enabling translation lets a composition animation move the panel visually without
        // changing its layout or scroll offset.
        ElementCompositionPreview.SetIsTranslationEnabled(painel, true);
        var visual = ElementCompositionPreview.GetElementVisual(painel);
        var compositor = visual.Compositor;
        var animacao = compositor.CreateScalarKeyFrameAnimation();
        // Starting from the current value lets a second wheel tick during a bounce continue
        // smoothly instead of snapping. The panel eases out to direcao × DeslocamentoLimiteRolagem
        // by 30% of the time, then settles back to 0.
        animacao.InsertExpressionKeyFrame(0f, "this.StartingValue");
        animacao.InsertKeyFrame(0.3f, direcao * DeslocamentoLimiteRolagem,
            compositor.CreateCubicBezierEasingFunction(new Vector2(0.2f, 0.8f), new Vector2(0.4f, 1f)));
        animacao.InsertKeyFrame(1f, 0f,
            compositor.CreateCubicBezierEasingFunction(new Vector2(0.4f, 0f), new Vector2(0.2f, 1f)));
        animacao.Duration = DuracaoLimiteRolagem;
        visual.StartAnimation(PropriedadeDeslocamento, animacao);
    }

    private void abbSobre_Click(object sender, RoutedEventArgs e) => Disparar(MostrarSobreAsync());

    private void AplicarPainelTocando()
    {
        abbPainelTocando.IsChecked = _painelTocandoVisivel;
        brdTocando.Visibility = _painelTocandoVisivel
            ? Visibility.Visible : Visibility.Collapsed;
        // Spacing drops to zero when the panel is hidden, so no gap is left where it was.
        grdCorpo.ColumnSpacing = grdCorpo.RowSpacing = _painelTocandoVisivel ? EspacoEntrePaineis : 0;
        // The column width is only touched outside stacked mode, where AplicarLayout has already
        // given that column the full star width.
        if (_layoutEmpilhado != true)
            colTocando.Width = new GridLength(_painelTocandoVisivel
                ? LarguraColunaTocando : 0);
    }

    private void abbPainelTocando_Click(object sender, RoutedEventArgs e)
    {
        // "== true" treats an indeterminate (null) check state as hidden.
        _painelTocandoVisivel = abbPainelTocando.IsChecked == true;
        AplicarPainelTocando();
        AtualizarDicaPainelTocando();
    }

    private void AtualizarDicaPainelTocando() =>
        ToolTipService.SetToolTip(abbPainelTocando,
            Textos.Obter(_painelTocandoVisivel ? "OcultarPainelDica" : "MostrarPainelDica"));

    private void AlinharTextosTocando(HorizontalAlignment alinhamento, TextAlignment texto)
    {
        foreach (var textBlock in new[] { txtTitulo, txtArtista, txtAlbum })
        {
            textBlock.HorizontalAlignment = alinhamento;
            textBlock.HorizontalTextAlignment = texto;
        }
    }

    private void grdRaiz_PreviewKeyDown(object sender, KeyRoutedEventArgs e)
    {
        // Only Space that nobody handled and that did not come from a text-entry control toggles
        // playback.
        if (e.Key != VirtualKey.Space || e.Handled ||
            !EspacoEhDoPlayer(e.OriginalSource as DependencyObject))
            return;
        e.Handled = true;
        AlternarTocarPausar();
    }

    /// <summary>
    /// Walks up the visual parents. Text-entry controls keep Space for typing. A null origin counts
    /// as the player's. A chain that ends without reaching grdRaiz does not.
    /// </summary>
    private bool EspacoEhDoPlayer(DependencyObject? origem)
    {
        if (origem is null)
            return true;
        for (var atual = origem; atual is not null; atual = VisualTreeHelper.GetParent(atual))
        {
            if (atual is TextBox or PasswordBox or RichEditBox or AutoSuggestBox or NumberBox)
                return false;
            if (atual == grdRaiz)
                return true;
        }
        return false;
    }

    private void Itens_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        abbLimparFila.IsEnabled = _fila.Itens.Count > 0;
        AtualizarBotoesOcupado();
        AtualizarPainelVazio();
        AgendarAtualizacaoFila();
    }

    private static string VersaoAplicativo(Assembly assembly)
    {
        // Prefers the informational version, then the assembly version, then the localized unknown
        // text. Anything after '+' is cut, so "1.4.0+abc123" becomes "1.4.0".
        var versao = assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion
            ?? assembly.GetName().Version?.ToString()
            ?? Textos.Obter("SobreDesconhecida");
        var indiceMais = versao.IndexOf('+', StringComparison.Ordinal);
        return indiceMais < 0 ? versao : versao[..indiceMais];
    }

    private static string VersaoWindowsAppSdk() => "2.6.5";

    private static bool CopiarInformacoes(string texto)
    {
        try
        {
            var pacote = new DataPackage();
            pacote.SetText(texto);
            Clipboard.SetContent(pacote);
            // Flush keeps the copied text on the clipboard after the app closes. Any failure is
            // traced and reported as false rather than thrown.
            Clipboard.Flush();
            return true;
        }
        catch (Exception erro)
        {
            Trace.TraceError(erro.ToString());
            return false;
        }
    }

    /// <summary>
    /// Parsed from XAML because the ThemeResource reference for the secondary text brush can only
    /// be written in markup.
    /// </summary>
    private static TextBlock CriarTextoSecundario() =>
        (TextBlock)XamlReader.Load(
            "<TextBlock xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\" "
            + "Foreground=\"{ThemeResource TextFillColorSecondaryBrush}\"/>");
}

/*
 * Builds the main window's dialogs and file intake: an about box with version, runtime and folder
 * details plus a button that copies them as plain text, a tag editor whose title and artist start
 * from a suggestion taken from the file path, a thumbnail loader that only hands back real image
 * thumbnails, and a drop handler that appends dropped paths to the queue. Both dialogs build their
 * content first and then pass through the shared _filaDialogos gate, waiting before they are
 * created and releasing in a finally block.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Documents;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Imaging;
using MusicPlayer.Nucleo;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using Windows.ApplicationModel.DataTransfer;
using Windows.Storage;
using Windows.Storage.FileProperties;

namespace MusicPlayer
{
    public sealed partial class JanelaPrincipal : Window
    {
        /// <summary>
        /// All content and the copyable text are built before waiting on the dialog gate, so the
        /// wait covers only creating and showing the dialog.
        /// </summary>
        private async Task MostrarSobreAsync()
        {
            Assembly assemblyApp = typeof(App).Assembly;
            // Falls back to NomeAplicativo when the App assembly carries no product attribute.
            string produto = assemblyApp.GetCustomAttribute<AssemblyProductAttribute>()?.Product ?? NomeAplicativo;
            string? copyright = assemblyApp.GetCustomAttribute<AssemblyCopyrightAttribute>()?.Copyright;
            // Each tuple is (label, value), and this order sets both the grid row order and the
            // line order of the copied text.
            var informacoes = new[]
            {
                (Textos.Obter("SobreVersao"), VersaoAplicativo(assemblyApp)),
                (Textos.Obter("SobreArquitetura"), RuntimeInformation.ProcessArchitecture.ToString()),
                (".NET", RuntimeInformation.FrameworkDescription),
                ("Windows App SDK", VersaoWindowsAppSdk()),
                ("Windows", Environment.OSVersion.Version.ToString()),
                (Textos.Obter("SobreFormatos"), string.Join(' ', FormatosAudio.Extensoes)),
                (Textos.Obter("SobreInstaladoEm"), Path.TrimEndingDirectorySeparator(AppContext.BaseDirectory)),
                (Textos.Obter("SobreDados"), PastasAplicativo.Dados),
                (Textos.Obter("SobreCodigoFonte"), UrlCodigoFonte)
            };
            var conteudo = new StackPanel { Spacing = 16 };

            var cabecalho = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 12 };
            cabecalho.Children.Add(new Image
            {
                Width = 48,
                Height = 48,
                VerticalAlignment = VerticalAlignment.Center,
                Source = new BitmapImage(new Uri("ms-appx:///Assets/MusicPlayer.ico"))
            });
            cabecalho.Children.Add(new TextBlock
            {
                Text = produto,
                VerticalAlignment = VerticalAlignment.Center,
                Style = (Style)Application.Current.Resources["SubtitleTextBlockStyle"]
            });
            conteudo.Children.Add(cabecalho);
            conteudo.Children.Add(new TextBlock
            {
                Text = Textos.Obter("DescricaoSobre"),
                TextWrapping = TextWrapping.Wrap,
                IsTextSelectionEnabled = true
            });
            var slogan = CriarTextoSecundario();
            slogan.Text = Textos.Obter("SobreSlogan");
            slogan.TextWrapping = TextWrapping.Wrap;
            slogan.FontStyle = Windows.UI.Text.FontStyle.Italic;
            conteudo.Children.Add(slogan);

            // The Auto column takes the width of the widest label, and the star column gets the
            // rest so long values such as install paths wrap instead of widening the dialog.
            var grid = new Grid { ColumnSpacing = 16, RowSpacing = 4 };
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            // Row i is added in the same pass that places its label and value, so the
            // RowDefinitions always match the informacoes entries.
            for (int i = 0; i < informacoes.Length; i++)
            {
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                var rotulo = CriarTextoSecundario();
                rotulo.Text = informacoes[i].Item1;
                Grid.SetRow(rotulo, i);
                grid.Children.Add(rotulo);

                var valor = new TextBlock
                {
                    TextWrapping = TextWrapping.Wrap,
                    IsTextSelectionEnabled = true
                };
                // The source-code row is detected by comparing its value with UrlCodigoFonte and
                // shown as a clickable Hyperlink, while every other value is shown as selectable
                // text.
                if (informacoes[i].Item2 == UrlCodigoFonte)
                {
                    var link = new Hyperlink { NavigateUri = new Uri(UrlCodigoFonte) };
                    link.Inlines.Add(new Run { Text = UrlCodigoFonte });
                    valor.Inlines.Add(link);
                }
                else
                {
                    valor.Text = informacoes[i].Item2;
                }
                Grid.SetRow(valor, i);
                Grid.SetColumn(valor, 1);
                grid.Children.Add(valor);
            }
            conteudo.Children.Add(grid);
            if (string.IsNullOrEmpty(copyright) is false)
            {
                var rodape = CriarTextoSecundario();
                rodape.Text = copyright;
                rodape.Style = (Style)Application.Current.Resources["CaptionTextBlockStyle"];
                conteudo.Children.Add(rodape);
            }

            // The copied text is the product name on the first line, then one "label: value" line
            // per entry, for example "Windows: " followed by the OS version string.
            var texto = new StringBuilder();
            texto.AppendLine(produto);
            foreach ((string nome, string valorInformacao) in informacoes)
            {
                texto.AppendLine(CultureInfo.CurrentCulture, $"{nome}: {valorInformacao}");
            }

            await _filaDialogos.WaitAsync();
            try
            {
                var dialogo = new ContentDialog
                {
                    XamlRoot = grdRaiz.XamlRoot,
                    Style = (Style)Application.Current.Resources["DefaultContentDialogStyle"],
                    RequestedTheme = grdRaiz.ActualTheme,
                    Title = Textos.Obter("Sobre"),
                    Content = new ScrollViewer { Content = conteudo },
                    PrimaryButtonText = Textos.Obter("SobreCopiarInformacoes"),
                    CloseButtonText = Textos.Obter("Ok"),
                    DefaultButton = ContentDialogButton.Close
                };
                // After this handler the dialog still closes as usual, because the click is never
                // cancelled, so copying also dismisses the about box.
                dialogo.PrimaryButtonClick += (_, e) =>
                {
                    var pacote = new DataPackage();
                    pacote.SetText(texto.ToString());
                    Clipboard.SetContent(pacote);
                };
                await dialogo.ShowAsync();
            }
            finally
            {
                // Releasing in finally frees the gate even when ShowAsync throws, so later dialogs
                // are not blocked.
                _filaDialogos.Release();
            }
        }

        /// <summary>
        /// Returns null when the user cancels; otherwise returns a new TagsMusica built from the
        /// edited fields.
        /// </summary>
        private async Task<TagsMusica?> MostrarEdicaoTagsAsync(ItemFila item, TagsMusica tags)
        {
            // Only title and artist use the name-based suggestion, while album, track, year and
            // genre start from the existing tags unchanged.
            var sugestao = EditorMetadados.SugerirPeloNome(item.Caminho, tags);
            var txbTitulo = CriarCampoTexto("CampoTitulo", sugestao.Titulo);
            var txbArtista = CriarCampoTexto("CampoArtista", sugestao.Artista);
            var txbAlbum = CriarCampoTexto("CampoAlbum", tags.Album);
            // The number fields are capped at FaixaMaxima and AnoMaximo, and ValorNumero turns
            // them back into values when the dialog is saved.
            var nmbFaixa = CriarCampoNumero("CampoFaixa", tags.Faixa, FaixaMaxima);
            var nmbAno = CriarCampoNumero("CampoAno", tags.Ano, AnoMaximo);
            var txbGenero = CriarCampoTexto("CampoGenero", tags.Genero);
            txbGenero.PlaceholderText = Textos.Obter("GeneroExemplo");
            var numeros = new Grid { ColumnSpacing = 12 };
            numeros.ColumnDefinitions.Add(new ColumnDefinition());
            numeros.ColumnDefinitions.Add(new ColumnDefinition());
            // Track stays in the default column 0 and year moves to column 1, so the two fields
            // share one row.
            Grid.SetColumn(nmbAno, 1);
            numeros.Children.Add(nmbFaixa);
            numeros.Children.Add(nmbAno);

            var conteudo = new StackPanel { Width = LarguraDialogoMetadados, Spacing = 12 };
            conteudo.Children.Add(new TextBlock
            {
                Text = item.NomeArquivo,
                Style = (Style)Application.Current.Resources["CaptionTextBlockStyle"],
                Foreground = (Brush)Application.Current.Resources["TextFillColorSecondaryBrush"],
                IsTextSelectionEnabled = true,
                TextWrapping = TextWrapping.Wrap
            });
            conteudo.Children.Add(txbTitulo);
            conteudo.Children.Add(txbArtista);
            conteudo.Children.Add(txbAlbum);
            conteudo.Children.Add(numeros);
            conteudo.Children.Add(txbGenero);

            await _filaDialogos.WaitAsync();
            try
            {
                var dialogo = new ContentDialog
                {
                    XamlRoot = grdRaiz.XamlRoot,
                    Style = (Style)Application.Current.Resources["DefaultContentDialogStyle"],
                    RequestedTheme = grdRaiz.ActualTheme,
                    Title = Textos.Obter("EditarMetadadosTitulo"),
                    Content = conteudo,
                    PrimaryButtonText = Textos.Obter("Salvar"),
                    CloseButtonText = Textos.Obter("Cancelar"),
                    DefaultButton = ContentDialogButton.Primary
                };
                // Focus goes to the title once the dialog is open, because the field cannot take
                // focus before it is part of the visual tree.
                dialogo.Opened += (_, e) => txbTitulo.Focus(FocusState.Programmatic);
                // Any result other than Primary, including the close button or Escape, returns
                // null without reading the fields, and the finally block still releases the gate.
                if (await dialogo.ShowAsync() != ContentDialogResult.Primary)
                {
                    return null;
                }
            }
            finally
            {
                _filaDialogos.Release();
            }

            // The fields are read after the gate is released, and every text is trimmed, so a
            // field holding only spaces is saved as an empty string.
            return new TagsMusica(
                txbTitulo.Text.Trim(),
                txbArtista.Text.Trim(),
                txbAlbum.Text.Trim(),
                ValorNumero(nmbFaixa),
                ValorNumero(nmbAno),
                txbGenero.Text.Trim());
        }

        private async Task<StorageItemThumbnail?> ObterMiniaturaAsync(StorageFile arquivo)
        {
            try
            {
                // Asks for a music-view thumbnail of about 512 pixels at the current display
                // scale.
                StorageItemThumbnail? miniatura = await arquivo.GetThumbnailAsync(ThumbnailMode.MusicView, 512, ThumbnailOptions.UseCurrentScale);
                // This check also catches a null result, since null?.Type is not Image. A
                // thumbnail of any other type, such as an icon fallback, is disposed and null is
                // returned, and the caller owns and must dispose any thumbnail it gets.
                if (miniatura?.Type != ThumbnailType.Image)
                {
                    miniatura?.Dispose();
                    return null;
                }
                return miniatura;
            }
            catch (Exception e)
            {
                // Any failure is logged as a warning and turned into null, so a file with no
                // readable art never throws to the caller.
                Trace.TraceWarning(e.Message);
                return null;
            }
        }
        private async Task SoltarAsync(DragEventArgs e)
        {
            // The deferral keeps the drop operation open while the storage items and the queue
            // append are awaited; grdRaiz_Drop hands this task to Disparar.
            DragOperationDeferral deferral = e.GetDeferral();
            try
            {
                IReadOnlyList<IStorageItem> itens = await e.DataView.GetStorageItemsAsync();
                // Items with a null or empty Path are left out, so three dropped items where one
                // has no file-system path give two paths.
                var caminhos = itens.Select(i => i.Path).Where(p => string.IsNullOrEmpty(p) is false).ToList();
                // The queue is left untouched when no usable path was dropped.
                if (caminhos.Count > 0)
                {
                    await AdicionarAoFimAsync(caminhos);
                }
            }
            finally
            {
                // Completing in finally ends the drop even if reading items or queueing throws; that
                // exception still reaches Disparar, which logs and shows it.
                deferral.Complete();
            }
        }
    }
}

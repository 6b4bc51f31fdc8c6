/*
 * Gathers audio paths from system pickers, loads cover thumbnails into a bitmap and shows message
 * dialogs. File and folder picks both end in AdicionarAoFimAsync, which receives plain path
 * strings. Cover loading checks _capaAtual after decoding, so a thumbnail replaced during the
 * await is not shown. Both dialog methods hold _filaDialogos from creation until the dialog
 * closes.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media.Imaging;
using Microsoft.Windows.Storage.Pickers;
using MusicPlayer.Nucleo;
using System.Diagnostics;
using Windows.Storage.FileProperties;
using Windows.Storage.Streams;

namespace MusicPlayer
{
    public sealed partial class JanelaPrincipal : Window
    {
        #region ---------------------------------------------------------------- Métodos privados

        #region -------- Seleção de arquivos e pastas

        private async Task AdicionarArquivosAsync()
        {
            // Passing AppWindow.Id binds the picker to this window.
            FileOpenPicker seletor = new(AppWindow.Id)
            {
                SuggestedStartLocation = PickerLocationId.MusicLibrary,
                ViewMode = PickerViewMode.List
            };

            // The picker lists only files whose extensions appear in FormatosAudio.Extensoes.
            foreach (string extensao in FormatosAudio.Extensoes)
                seletor.FileTypeFilter.Add(extensao);

            IReadOnlyList<PickFileResult> resultados = await seletor.PickMultipleFilesAsync();
            // Cancelling yields null or an empty list, and then the queue is left untouched.
            if (resultados is null || resultados.Count <= 0)
                return;

            // Only the paths are passed on; the pick results themselves are not kept.
            await AdicionarAoFimAsync(resultados.Select(r => r.Path));
        }

        private async Task AdicionarPastaAsync()
        {
            FolderPicker seletor = new(AppWindow.Id)
            {
                SuggestedStartLocation = PickerLocationId.MusicLibrary
            };

            PickFolderResult resultado = await seletor.PickSingleFolderAsync();
            if (resultado is null)
                return;

            // The folder path goes through the same method as file paths, wrapped as a one-element
            // collection.
            await AdicionarAoFimAsync([resultado.Path]);
        }

        #endregion

        #region -------- Capa

        private async Task DefinirCapaAsync(StorageItemThumbnail? capa)
        {
            // A null thumbnail clears the displayed cover instead of leaving the previous one.
            if (capa is null)
            {
                MostrarImagemCapa(null);
                return;
            }

            try
            {
                BitmapImage bitmapCapaAtual = new();

                // The cloned stream is disposed once decoding finishes.
                using (IRandomAccessStream stream = capa.CloneStream())
                {
                    await bitmapCapaAtual.SetSourceAsync(stream);
                }

                // Another cover may have become current while SetSourceAsync ran. If the reference
                // no longer matches, the decoded bitmap is dropped so the newer cover is not
                // overwritten.
                if (!ReferenceEquals(capa, _capaAtual))
                    return;

                MostrarImagemCapa(bitmapCapaAtual);
            }
            catch (Exception erro)
            {
                // A decode failure is logged and the cover cleared, so no outdated image remains,
                // unless a newer cover has become current meanwhile.
                Trace.TraceWarning(erro.Message);
                if (ReferenceEquals(capa, _capaAtual))
                    MostrarImagemCapa(null);
            }
        }

        #endregion

        #endregion

        #region -------- Métodos públicos

        #region -------- Caixa de diálogo

        public async Task MostrarMessageBoxAsync(string mensagem)
        {
            // A second caller waits here until the open dialog closes.
            await _filaDialogos.WaitAsync();

            try
            {
                ContentDialog dialog = new()
                {
                    XamlRoot = grdRaiz.XamlRoot,
                    Style = (Style)Application.Current.Resources["DefaultContentDialogStyle"],
                    RequestedTheme = grdRaiz.ActualTheme
                };

                dialog.Title = NomeAplicativo;
                // Selectable text lets the user copy the message.
                dialog.Content = new TextBlock
                {
                    Text = mensagem,
                    TextWrapping = TextWrapping.Wrap,
                    IsTextSelectionEnabled = true
                };
                dialog.CloseButtonText = Textos.Obter("Ok");
                dialog.DefaultButton = ContentDialogButton.Close;

                await dialog.ShowAsync();
            }
            finally
            {
                // Releasing in finally means a failing ShowAsync does not block later dialogs.
                _filaDialogos.Release();
            }
        }

        public async Task<bool> MostrarMessageBoxConfirmacaoAsync(string mensagem, string textoConfirmar)
        {
            await _filaDialogos.WaitAsync();

            try
            {
                ContentDialog dialog = new()
                {
                    XamlRoot = grdRaiz.XamlRoot,
                    Style = (Style)Application.Current.Resources["DefaultContentDialogStyle"],
                    RequestedTheme = grdRaiz.ActualTheme
                };

                dialog.Title = NomeAplicativo;
                dialog.Content = new TextBlock
                {
                    Text = mensagem,
                    TextWrapping = TextWrapping.Wrap
                };
                dialog.PrimaryButtonText = textoConfirmar;
                dialog.CloseButtonText = Textos.Obter("Cancelar");
                // Making Close the default means pressing Enter cancels rather than confirms.
                dialog.DefaultButton = ContentDialogButton.Close;

                // Only the confirm button gives true. Cancel or any other dismissal gives false.
                return await dialog.ShowAsync() == ContentDialogResult.Primary;
            }
            finally
            {
                _filaDialogos.Release();
            }
        }

        #endregion

        #endregion
    }
}

/*
 * Lists the fields the queue can be sorted by.
 */
namespace MusicPlayer.Nucleo;

/// <summary>
/// Define os campos de ordenação da fila.
/// </summary>
public enum CriterioOrdenacao
{
    Titulo,
    Artista,
    NomeArquivo,
    Pasta
}

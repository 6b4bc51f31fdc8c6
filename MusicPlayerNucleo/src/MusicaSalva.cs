/*
 * Turns a queue item into a cache entry and gives its track details back only while the file's
 * modification time matches exactly. De makes the entry, and ObterMetadadosValidos is later given
 * the file's current time.
 */
namespace MusicPlayer.Nucleo;

using System;

/// <summary>
/// Representa uma entrada já processada do cache de músicas.
/// </summary>
public sealed record MusicaSalva(
    string Caminho,
    string? Titulo,
    string? Artista,
    string? Album,
    double DuracaoSegundos,
    DateTime? ModificadoUtc)
{
    /// <summary>
    /// Cria uma entrada de cache a partir do item atual da fila.
    /// </summary>
    public static MusicaSalva De(ItemFila item)
    {
        ArgumentNullException.ThrowIfNull(item);

        // Items without loaded details or a modification time keep only their path. Their stored
        // null time never equals a real time, so they are never reused.
        if (!item.MetadadosCarregados || item.ModificadoUtc is not { } modificadoUtc)
        {
            return new MusicaSalva(item.Caminho, null, null, null, 0, null);
        }

        return new(
            item.Caminho,
            item.Titulo,
            item.Artista,
            item.Album,
            item.Duracao.TotalSeconds,
            modificadoUtc);
    }

    /// <summary>
    /// Reaproveita os metadados apenas quando a data de modificação ainda corresponde ao arquivo.
    /// </summary>
    public MetadadosMusica? ObterMetadadosValidos(DateTime modificadoAtualUtc)
    {
        return ModificadoUtc == modificadoAtualUtc
            ? new(Titulo, Artista, Album, TimeSpan.FromSeconds(DuracaoSegundos), ModificadoUtc)
            : null;
    }
}

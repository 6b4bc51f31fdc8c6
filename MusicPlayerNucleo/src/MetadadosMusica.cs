/*
 * Carries the tags read for one track from LeitorMetadados to ItemFila.AplicarMetadados.
 */
namespace MusicPlayer.Nucleo;

public sealed record MetadadosMusica(
    string? Titulo,
    string? Artista,
    string? Album,
    TimeSpan Duracao,
    DateTime? ModificadoUtc = null);

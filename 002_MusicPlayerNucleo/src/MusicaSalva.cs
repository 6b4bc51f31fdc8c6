using System;

namespace MusicPlayer.Nucleo
{
    /// <summary>
    /// Item serializavel de uma playlist ou da interface.
    /// </summary>
    public sealed record MusicaSalva(
        string Caminho,
        string? Titulo,
        string? Artista,
        string? Album,
        double DuracaoSegundos,
        DateTime? ModificadoUtc);
}

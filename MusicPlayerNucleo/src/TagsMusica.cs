namespace MusicPlayer.Nucleo;

/// <summary>
/// Contém os metadados lidos da tag do arquivo de áudio.
/// </summary>
public sealed record TagsMusica(
    string? Titulo,
    string? Artista,
    string? Album,
    uint Faixa,
    uint Ano,
    string? Genero);

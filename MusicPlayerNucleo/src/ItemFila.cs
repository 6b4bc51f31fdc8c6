/*
 * Holds one queue entry's display state. The path is fixed at construction. Title, artist, album
 * and duration start from defaults derived from the file name and are overwritten once by
 * AplicarMetadados. The generated observable properties raise change notifications. Artist, album
 * and duration also notify the derived PrefixoSubtitulo and DuracaoTexto, so bound views refresh
 * both.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace MusicPlayer.Nucleo;

/// <summary>Uma faixa da reprodução. Metadados leem-se sob demanda, nunca na carga da pasta.</summary>
public sealed partial class ItemFila : ObservableObject
{
    public ItemFila(string caminho)
    {
        // Rejects null, empty or whitespace paths before any state is set, so Caminho and the
        // fallback title always have a value to derive from.
        ArgumentException.ThrowIfNullOrWhiteSpace(caminho);
        Caminho = caminho;
        // A UI precisa sempre de um rótulo legível mesmo com metadados ausentes.
        Titulo = Path.GetFileNameWithoutExtension(caminho);
        Artista = string.Empty;
        Album = string.Empty;
    }

    public string Caminho { get; }
    public string NomeArquivo => Path.GetFileName(Caminho);

    [ObservableProperty]
    public partial string Titulo { get; set; }

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(PrefixoSubtitulo))]
    public partial string Artista { get; set; }

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(PrefixoSubtitulo))]
    public partial string Album { get; set; }

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(DuracaoTexto))]
    public partial TimeSpan Duracao { get; set; }

    [ObservableProperty]
    public partial bool EhAtual { get; set; }

    /// <summary>Evita reler arquivos quando o composto visível muda.</summary>
    public bool MetadadosCarregados { get; private set; }
    public DateTime? ModificadoUtc { get; private set; }
    public string PrefixoSubtitulo
    {
        get
        {
            // Drops empty parts so a missing artist or album leaves no stray separator: artist "A"
            // with no album gives "A · ", and both empty gives an empty string.
            var partes = new[] { Artista, Album }.Where(parte => !string.IsNullOrEmpty(parte));
            string resumo = string.Join(" · ", partes);
            return resumo.Length == 0 ? string.Empty : $"{resumo} · ";
        }
    }

    /// <summary>
    /// A zero duration, which is the default until metadata supplies one, shows as blank instead of
    /// as a formatted time.
    /// </summary>
    public string DuracaoTexto => Duracao > TimeSpan.Zero ? FormatoTempo.Formatar(Duracao) : string.Empty;

    public void AplicarMetadados(MetadadosMusica? metadados)
    {
        // Set before the null check, so a failed read also counts as loaded and is not retried,
        // and the constructor's defaults stay in place.
        MetadadosCarregados = true;
        if (metadados is null)
        {
            return;
        }

        ModificadoUtc = metadados.ModificadoUtc;
        Titulo = string.IsNullOrWhiteSpace(metadados.Titulo)
            ? Path.GetFileNameWithoutExtension(Caminho) : metadados.Titulo.Trim();
        Artista = metadados.Artista?.Trim() ?? string.Empty;
        Album = metadados.Album?.Trim() ?? string.Empty;
        // A zero duration from the shell leaves any previously set value untouched.
        if (metadados.Duracao > TimeSpan.Zero)
        {
            Duracao = metadados.Duracao;
        }
    }
}

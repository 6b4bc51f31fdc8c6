/*
 * Unit tests of the smaller core helpers: the queue search filter, time formatting, expansion of
 * given paths into audio files, metadata fallback on ItemFila, guessing artist and title from a
 * file name, which files EditorMetadados accepts, and parsing of launch arguments. File-system
 * cases run inside a PastaTemporaria that is deleted at the end of the test.
 */
using MusicPlayer.Nucleo;

namespace MusicPlayer.Testes;

public class NucleoTestes
{
    [Fact]
    public void FiltroFila_ExigeTodasAsPalavrasSemCaixaNemAcentos()
    {
        var item = new ItemFila(Path.Combine("pasta", "faixa.mp3"));
        item.AplicarMetadados(new MetadadosMusica("Canção", "Banda", "Disco", TimeSpan.FromSeconds(65)));

        // SepararPalavras splits on runs of whitespace and gives no words for null. Corresponde
        // needs every word to occur, ignoring case and accents, so cancao finds Canção. It also
        // searches the duration text 1:05 and the folder name, and an empty word list matches any
        // item.
        Assert.Equal(["banda", "cancao"], FiltroFila.SepararPalavras("  banda   cancao "));
        Assert.Empty(FiltroFila.SepararPalavras(null));
        Assert.True(FiltroFila.Corresponde(item, FiltroFila.SepararPalavras("BANDA cancao")));
        Assert.True(FiltroFila.Corresponde(item, ["1:05", "pasta"]));
        Assert.False(FiltroFila.Corresponde(item, ["banda", "outra"]));
        Assert.True(FiltroFila.Corresponde(item, []));
    }

    /// <summary>
    /// Times below an hour show only minutes. Hours past 24 are not folded into days, so 90000 s is
    /// 25:00:00, and a negative time shows 0:00.
    /// </summary>
    [Theory]
    [InlineData(185, "3:05")]
    [InlineData(3723, "1:02:03")]
    [InlineData(90000, "25:00:00")]
    [InlineData(-2, "0:00")]
    public void FormatoTempo_MinutosOuHoras(int segundos, string esperado)
    {
        Assert.Equal(esperado, FormatoTempo.Formatar(TimeSpan.FromSeconds(segundos)));
    }

    [Fact]
    public void ExpansorCaminhos_ArquivosSuportadosEPastasRecursivasSemOcultos()
    {
        using var pasta = new PastaTemporaria();
        var solto = pasta.Criar("solto.MP3");
        pasta.Criar("solto.txt");
        pasta.Criar(Path.Combine("album", "b.flac"));
        pasta.Criar(Path.Combine("album", "a.mp3"));
        pasta.Criar(Path.Combine("album", "capa.jpg"));
        pasta.Criar(Path.Combine("album", ".oculto.mp3"));
        pasta.Criar(Path.Combine("album", "cd2", "c.ogg"));
        pasta.Criar(Path.Combine("album", ".oculta", "d.mp3"));

        // The input mixes a folder, an empty string, an unsupported file, a missing path and a
        // loose file with an upper-case extension. The folder's audio files come first, in name
        // order and including the subfolder cd2. Names and folders starting with a dot are
        // skipped, as are non-audio files. The loose file comes last, and the other inputs are
        // dropped.
        var resultado = ExpansorCaminhos.Expandir(
            [pasta["album"], "", pasta["solto.txt"], pasta["nao-existe.mp3"], solto]);

        Assert.Equal(
            [pasta[Path.Combine("album", "a.mp3")], pasta[Path.Combine("album", "b.flac")],
             pasta[Path.Combine("album", "cd2", "c.ogg")], solto],
            resultado);
    }

    [Fact]
    public void ItemFila_AplicarMetadadosUsaONomeDoArquivoNaFalta()
    {
        var item = new ItemFila(Path.Combine("pasta", "Minha Faixa.mp3"));
        // Title and artist are trimmed. PrefixoSubtitulo is the artist followed by " · ".
        item.AplicarMetadados(new MetadadosMusica("  Título  ", " Banda ", null, TimeSpan.FromMinutes(3)));
        Assert.Equal(("Título", "Banda", "", "3:00", "Banda · "), (item.Titulo, item.Artista, item.Album, item.DuracaoTexto, item.PrefixoSubtitulo));

        // A blank title falls back to the file name without its extension. A zero duration keeps
        // the earlier 3:00. With no artist, the prefix uses the album.
        item.AplicarMetadados(new MetadadosMusica(" ", null, "Disco", TimeSpan.Zero));
        Assert.Equal(("Minha Faixa", "", "Disco", "3:00", "Disco · "), (item.Titulo, item.Artista, item.Album, item.DuracaoTexto, item.PrefixoSubtitulo));

        // A null read still marks the metadata as loaded and leaves the prefix and duration texts
        // empty.
        var semLeitura = new ItemFila("Outra.mp3");
        semLeitura.AplicarMetadados(null);
        Assert.True(semLeitura.MetadadosCarregados);
        Assert.Equal(("Outra", "", ""), (semLeitura.Titulo, semLeitura.PrefixoSubtitulo, semLeitura.DuracaoTexto));
    }

    /// <summary>
    /// " - " separates artist and title even when the artist itself has a hyphen. Banda_Faixa-2
    /// splits at the underscore. A leading dash or no separator gives an empty guess. Only Artista
    /// and Titulo change; every other field keeps its value.
    /// </summary>
    [Theory]
    [InlineData("Banda - Música.mp3", "Banda", "Música")]
    [InlineData("A-B - C.mp3", "A-B", "C")]
    [InlineData("Banda_Faixa-2.m4a", "Banda", "Faixa-2")]
    [InlineData("-Faixa.mp3", "", "")]
    [InlineData("Faixa.mp3", "", "")]
    public void SugerirPeloNome_SeparaArtistaETitulo(string arquivo, string artista, string titulo)
    {
        var vazio = new TagsMusica("", "", "Disco", 3, 2001, "Rock");

        var sugestao = EditorMetadados.SugerirPeloNome(Path.Combine("pasta", arquivo), vazio);

        Assert.Equal(vazio with { Artista = artista, Titulo = titulo }, sugestao);
    }

    [Fact]
    public void SugerirPeloNome_MantemTagsJaPreenchidas()
    {
        var soTitulo = new TagsMusica("Título", null, null, 0, 0, null);

        // When a title is already filled in, the same instance comes back unchanged, even though
        // the name could supply an artist.
        Assert.Same(soTitulo, EditorMetadados.SugerirPeloNome("Banda - Outro.mp3", soTitulo));
    }

    /// <summary>
    /// Only .mp3 and .m4a qualify, in any letter case. A bare "mp3" with no extension and a blank
    /// path do not.
    /// </summary>
    [Theory]
    [InlineData("faixa.MP3", true)]
    [InlineData("faixa.m4a", true)]
    [InlineData("faixa.flac", false)]
    [InlineData("mp3", false)]
    [InlineData(" ", false)]
    public void PodeEditar_SoMp3EM4a(string caminho, bool esperado)
    {
        Assert.Equal(esperado, EditorMetadados.PodeEditar(caminho));
    }

    [Fact]
    public void ArgumentosAtivacao_SeparaCaminhosDaOpcaoDeEnfileirar()
    {
        // The empty argument is dropped, and the path order is kept around the option.
        var tocar = ArgumentosAtivacao.Interpretar(["a.mp3", "", "Pasta"]);
        var enfileirar = ArgumentosAtivacao.Interpretar(["a.mp3", "--enfileirar", "b.mp3"]);

        Assert.Equal(["a.mp3", "Pasta"], tocar.Caminhos);
        Assert.False(tocar.Enfileirar);
        Assert.Equal(["a.mp3", "b.mp3"], enfileirar.Caminhos);
        Assert.True(enfileirar.Enfileirar);
    }
}

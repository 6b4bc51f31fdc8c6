/*
 * Round-trip and failure tests for the saved files: settings through GerenciadorConfiguracoes, the
 * queue snapshot through EstadoFila, per-track cached metadata in MusicaSalva and the error log in
 * RegistroErros. Each file test writes inside its own PastaTemporaria. The log test relies on
 * XDG_DATA_HOME having been pointed at a temporary folder for the whole test run.
 */
using MusicPlayer.Nucleo;

namespace MusicPlayer.Testes;

public class PersistenciaTestes
{
    [Fact]
    public void Configuracoes_SalvarECarregar()
    {
        using var pasta = new PastaTemporaria();
        // The "nova" folder does not exist yet, so Salvar has to create it.
        var gerenciador = new GerenciadorConfiguracoes(pasta[Path.Combine("nova", "configuracoes.json")]);

        // A null Idioma survives the round trip instead of being replaced by the default, and the
        // repeat mode is written as its name "Uma", not as a number.
        gerenciador.Salvar(new Configuracoes { Idioma = null, Volume = 35, Mudo = true, ModoRepeticao = ModoRepeticao.Uma, PainelTocandoVisivel = false });
        var lida = gerenciador.Carregar();

        Assert.Equal((null, 35d, true, ModoRepeticao.Uma, false), (lida.Idioma, lida.Volume, lida.Mudo, lida.ModoRepeticao, lida.PainelTocandoVisivel));
        Assert.Contains("\"Uma\"", File.ReadAllText(pasta[Path.Combine("nova", "configuracoes.json")]));
    }

    /// <summary>
    /// Each row must load exactly a fresh Configuracoes: a missing file, the JSON literal null,
    /// broken JSON, and a valid object whose enum name "Nenhum" is unknown. In that last case the
    /// file's mudo value is discarded too.
    /// </summary>
    [Theory]
    [InlineData(null)]
    [InlineData("null")]
    [InlineData("{ quebrado")]
    [InlineData("{\"mudo\": true, \"modoRepeticao\": \"Nenhum\"}")]
    public void Configuracoes_ArquivoAusenteOuInvalidoDaOPadrao(string? conteudo)
    {
        using var pasta = new PastaTemporaria();
        var arquivo = conteudo is null ? pasta["ausente.json"] : pasta.Criar("configuracoes.json", conteudo);

        var lida = new GerenciadorConfiguracoes(arquivo).Carregar();

        var padrao = new Configuracoes();
        Assert.Equal((padrao.Idioma, padrao.Volume, padrao.Mudo, padrao.ModoRepeticao, padrao.PainelTocandoVisivel),
                     (lida.Idioma, lida.Volume, lida.Mudo, lida.ModoRepeticao, lida.PainelTocandoVisivel));
        // These assertions pin the default values themselves, so the comparison above is against
        // known values.
        Assert.Equal(("pt-BR", 80d, ModoRepeticao.Desligado, true), (padrao.Idioma, padrao.Volume, padrao.ModoRepeticao, padrao.PainelTocandoVisivel));
    }

    [Fact]
    public void EstadoFila_CapturarSalvarECarregar()
    {
        using var pasta = new PastaTemporaria();
        var arquivo = pasta[Path.Combine("dados", "fila.json")];
        var fila = new FilaReproducao();
        fila.Adicionar(["a.mp3", "b.mp3"]);
        var modificado = new DateTime(2024, 5, 6, 7, 8, 9, DateTimeKind.Utc);
        // Track b gets full metadata and a modification time, while a gets none.
        fila.Itens[1].AplicarMetadados(new MetadadosMusica("Título", "Banda", "Disco", TimeSpan.FromSeconds(200), modificado));
        fila.DefinirAtual(fila.Itens[1]);

        // After the round trip, a keeps only its path and b keeps every field, with the duration
        // stored as 200 seconds. The current index, the 42.5 s position and a null old-format
        // Arquivos also come back.
        EstadoFila.Capturar(fila, TimeSpan.FromSeconds(42.5)).Salvar(arquivo);
        var lido = EstadoFila.Carregar(arquivo);

        Assert.Equal(1, lido.IndiceAtual);
        Assert.Equal(42.5, lido.PosicaoSegundos);
        Assert.Equal(
            [new MusicaSalva("a.mp3", null, null, null, 0, null),
             new MusicaSalva("b.mp3", "Título", "Banda", "Disco", 200, modificado)],
            lido.Itens);
        Assert.Null(lido.Arquivos);
    }

    [Fact]
    public void EstadoFila_SemAtualNaoGuardaPosicao()
    {
        var fila = new FilaReproducao();
        fila.Adicionar(["a.mp3"]);

        var estado = EstadoFila.Capturar(fila, TimeSpan.FromSeconds(30));

        // With no current song, IndiceAtual is -1 and the 30 s position is dropped.
        Assert.Equal((-1, 0d), (estado.IndiceAtual, estado.PosicaoSegundos));
        fila.DefinirAtual(fila.Itens[0]);
        Assert.Equal(0d, EstadoFila.Capturar(fila, TimeSpan.FromSeconds(-2)).PosicaoSegundos);
    }

    [Fact]
    public void EstadoFila_FormatoAntigoComSoCaminhosEConvertido()
    {
        using var pasta = new PastaTemporaria();
        // The old format holds only an "arquivos" list. Each path becomes a MusicaSalva without a
        // modification time, while index 1 and position 7 carry over.
        var arquivo = pasta.Criar("fila.json", "{\"arquivos\": [\"a.mp3\", \"b.mp3\"], \"indiceAtual\": 1, \"posicaoSegundos\": 7}");

        var lido = EstadoFila.Carregar(arquivo);

        Assert.Equal(["a.mp3", "b.mp3"], lido.Itens.Select(m => m.Caminho));
        Assert.All(lido.Itens, m => Assert.Null(m.ModificadoUtc));
        Assert.Equal((1, 7d), (lido.IndiceAtual, lido.PosicaoSegundos));
    }

    /// <summary>
    /// A missing file, the JSON literal null, an explicit null list and broken JSON all load as an
    /// empty queue instead of throwing.
    /// </summary>
    [Theory]
    [InlineData(null)]
    [InlineData("null")]
    [InlineData("{\"itens\": null}")]
    [InlineData("[ quebrado")]
    public void EstadoFila_ArquivoAusenteOuQuebradoDaFilaVazia(string? conteudo)
    {
        using var pasta = new PastaTemporaria();
        var arquivo = conteudo is null ? pasta["ausente.json"] : pasta.Criar("fila.json", conteudo);

        var lido = EstadoFila.Carregar(arquivo);

        Assert.Empty(lido.Itens);
    }

    [Fact]
    public void MusicaSalva_SoReaproveitaComAMesmaDataDeModificacao()
    {
        var modificado = new DateTime(2024, 1, 2, 3, 4, 5, DateTimeKind.Utc);
        var item = new ItemFila("a.mp3");
        item.AplicarMetadados(new MetadadosMusica("T", "A", "D", TimeSpan.FromSeconds(61), modificado));

        var salva = MusicaSalva.De(item);

        // Cached metadata comes back only for the exact modification time it was saved with; one
        // second later gives null.
        Assert.Equal(new MetadadosMusica("T", "A", "D", TimeSpan.FromSeconds(61), modificado), salva.ObterMetadadosValidos(modificado));
        Assert.Null(salva.ObterMetadadosValidos(modificado.AddSeconds(1)));
        var naoLida = MusicaSalva.De(new ItemFila("b.mp3"));
        Assert.Equal(new MusicaSalva("b.mp3", null, null, null, 0, null), naoLida);
        // An item that was never read saves only its path and never yields metadata.
        Assert.Null(naoLida.ObterMetadadosValidos(modificado));
    }

    [Fact]
    public void RegistroErros_AcrescentaAoLog()
    {
        // Gravar also accepts a null exception. The log must hold the first entry's source,
        // HRESULT and message.
        RegistroErros.Gravar("Primeira origem", new InvalidOperationException("falha de teste"));
        RegistroErros.Gravar("Segunda origem", null);

        var log = File.ReadAllText(RegistroErros.Caminho);
        Assert.Contains("Primeira origem", log);
        Assert.Contains("HRESULT 0x80131509", log);
        Assert.Contains("falha de teste", log);
        Assert.True(log.IndexOf("Segunda origem") > log.IndexOf("Primeira origem"));
        // The second entry must follow the first in the same file, and the log path must lie under
        // the redirected XDG_DATA_HOME.
        Assert.StartsWith(Environment.GetEnvironmentVariable("XDG_DATA_HOME")!, RegistroErros.Caminho);
    }
}

/*
 * Unit tests of FilaReproducao's queue rules: adding and inserting tracks, marking one current
 * item, choosing the next and previous track under each ModoRepeticao, removing items with a
 * successor hint, shuffling, sorting, moving and clearing. Each test builds a fresh queue and then
 * checks titles, IndiceAtual and the items' EhAtual flags together. The current item carries its
 * own flag alongside the queue's index, so both have to follow it through inserts, moves and
 * removals.
 */
using MusicPlayer.Nucleo;

namespace MusicPlayer.Testes;

public class FilaReproducaoTestes
{
    /// <summary>
    /// Paths go under a "musicas" folder, and the tests expect titles with no folder or extension,
    /// so "A" becomes musicas/A.mp3 and its Titulo reads "A".
    /// </summary>
    private static FilaReproducao CriarFila(params string[] nomes)
    {
        var fila = new FilaReproducao();
        fila.Adicionar(nomes.Select(n => Path.Combine("musicas", n + ".mp3")));
        return fila;
    }

    private static string[] Titulos(IEnumerable<ItemFila> itens) => itens.Select(i => i.Titulo).ToArray();

    [Fact]
    public void Adicionar_PoeNoFimEDevolveSoOsNovos()
    {
        var fila = CriarFila("A");

        // The returned list holds only the two new items, not "A", while the queue holds all three
        // in the order they were added.
        var novos = fila.Adicionar(["B.mp3", "C.mp3"]);

        Assert.Equal(["B", "C"], Titulos(novos));
        Assert.Equal(["A", "B", "C"], Titulos(fila.Itens));
    }

    [Fact]
    public void InserirAposAtual_PoeLogoDepoisDaAtualOuNoInicio()
    {
        var fila = CriarFila("A", "B", "C");
        // With no current item, InserirAposAtual puts the new items at the front, so X lands
        // before A.
        fila.InserirAposAtual(["X.mp3"]);
        Assert.Equal(["X", "A", "B", "C"], Titulos(fila.Itens));

        // Once A, now at index 1, is current, Y and Z go right after it in their given order and
        // ahead of B.
        fila.DefinirAtual(fila.Itens[1]);
        fila.InserirAposAtual(["Y.mp3", "Z.mp3"]);
        Assert.Equal(["X", "A", "Y", "Z", "B", "C"], Titulos(fila.Itens));
    }

    [Fact]
    public void DefinirAtual_MarcaSoUmItemERecusaItemDeFora()
    {
        var fila = CriarFila("A", "B");
        // Marking a second item must clear the first item's flag, leaving one EhAtual true and
        // IndiceAtual at 1.
        fila.DefinirAtual(fila.Itens[0]);
        fila.DefinirAtual(fila.Itens[1]);

        Assert.Equal([false, true], fila.Itens.Select(i => i.EhAtual));
        Assert.Equal(1, fila.IndiceAtual);
        // An item built apart from the queue is rejected with ArgumentException, even though it
        // has a valid file path.
        Assert.Throws<ArgumentException>(() => fila.DefinirAtual(new ItemFila("fora.mp3")));
    }

    /// <summary>
    /// The rows trace A, B, C. Under Desligado the last item has no successor, whether or not
    /// playback ended by itself. Todas wraps from C to A. Uma repeats B only when automatico is
    /// true; a manual skip moves on to C and still stops after the last item.
    /// </summary>
    [Theory]
    [InlineData(ModoRepeticao.Desligado, 1, false, "C")]
    [InlineData(ModoRepeticao.Desligado, 2, false, null)]
    [InlineData(ModoRepeticao.Desligado, 2, true, null)]
    [InlineData(ModoRepeticao.Todas, 2, true, "A")]
    [InlineData(ModoRepeticao.Uma, 1, true, "B")]
    [InlineData(ModoRepeticao.Uma, 1, false, "C")]
    [InlineData(ModoRepeticao.Uma, 2, false, null)]
    public void ObterProximo_SegueOModoDeRepeticao(ModoRepeticao modo, int atual, bool automatico, string? esperado)
    {
        var fila = CriarFila("A", "B", "C");
        fila.ModoRepeticao = modo;
        fila.DefinirAtual(fila.Itens[atual]);

        Assert.Equal(esperado, fila.ObterProximo(automatico)?.Titulo);
    }

    /// <summary>
    /// Only Todas wraps backward, giving C from A. Desligado and Uma give null at the first item,
    /// and Desligado steps from B back to A.
    /// </summary>
    [Theory]
    [InlineData(ModoRepeticao.Desligado, 1, "A")]
    [InlineData(ModoRepeticao.Desligado, 0, null)]
    [InlineData(ModoRepeticao.Uma, 0, null)]
    [InlineData(ModoRepeticao.Todas, 0, "C")]
    public void ObterAnterior_SoDaAVoltaComTodas(ModoRepeticao modo, int atual, string? esperado)
    {
        var fila = CriarFila("A", "B", "C");
        fila.ModoRepeticao = modo;
        fila.DefinirAtual(fila.Itens[atual]);

        Assert.Equal(esperado, fila.ObterAnterior()?.Titulo);
    }

    [Fact]
    public void SemAtual_ProximoEAnteriorComecamPeloPrimeiro()
    {
        var fila = CriarFila("A", "B");

        // With no current item, both directions start at the first track, and an empty queue gives
        // null.
        Assert.Equal("A", fila.ObterProximo(automatico: true)?.Titulo);
        Assert.Equal("A", fila.ObterAnterior()?.Titulo);
        Assert.Null(new FilaReproducao().ObterProximo(false));
    }

    /// <summary>
    /// B, at index 1, is current in A, B, C, D. Removing B and C leaves D as the successor.
    /// Removing B, C and D leaves none under Desligado but wraps to A under Todas.
    /// </summary>
    [Theory]
    [InlineData(ModoRepeticao.Desligado, new[] { 1, 2 }, "D")]
    [InlineData(ModoRepeticao.Desligado, new[] { 1, 2, 3 }, null)]
    [InlineData(ModoRepeticao.Todas, new[] { 1, 2, 3 }, "A")]
    public void Remover_AtualIndicaOSucessorSemOTornarAtual(ModoRepeticao modo, int[] indices, string? sucessor)
    {
        var fila = CriarFila("A", "B", "C", "D");
        fila.ModoRepeticao = modo;
        var atual = fila.Itens[1];
        fila.DefinirAtual(atual);

        // In every row the successor is only reported: Atual becomes null and B's flag is cleared.
        var resultado = fila.Remover(indices.Select(i => fila.Itens[i]).ToList());

        Assert.True(resultado.AtualRemovido);
        Assert.Equal(sucessor, resultado.Seguinte?.Titulo);
        Assert.Null(fila.Atual);
        Assert.False(atual.EhAtual);
        Assert.Equal(4 - indices.Length, fila.Itens.Count);
    }

    [Fact]
    public void Remover_OutrosItensMantemAAtual()
    {
        var fila = CriarFila("A", "B", "C");
        fila.DefinirAtual(fila.Itens[0]);

        // Removing C together with an item that is not in the queue reports neither a current
        // removal nor a successor, and A stays current at index 0.
        var resultado = fila.Remover([fila.Itens[2], new ItemFila("fora.mp3")]);

        Assert.Equal(new ResultadoRemocao(false, null), resultado);
        Assert.Equal(["A", "B"], Titulos(fila.Itens));
        Assert.Equal(0, fila.IndiceAtual);
        // Removing only a foreign item is not a current removal either.
        Assert.False(fila.Remover([new ItemFila("fora.mp3")]).AtualRemovido);
    }

    [Fact]
    public void SortearOrdem_MantemAAtualNaFrenteSemMexerNaFila()
    {
        var fila = CriarFila("A", "B", "C", "D", "E");
        var atual = fila.Itens[3];
        fila.DefinirAtual(atual);

        // SortearOrdem returns a separate list that starts with the current item D and holds the
        // same five items. The queue's own order is left unchanged.
        var ordem = fila.SortearOrdem();

        Assert.Same(atual, ordem[0]);
        Assert.Equal(fila.Itens.OrderBy(i => i.Titulo), ordem.OrderBy(i => i.Titulo));
        Assert.Equal(["A", "B", "C", "D", "E"], Titulos(fila.Itens));
    }

    [Fact]
    public void OrdenarPorTitulo_ComparaNumerosESemAcentos()
    {
        // The expected order shows that numbers compare by value, so Faixa 2 comes before Faixa
        // 10, and that accents are ignored, so Água sorts as if it were Agua, before Azul.
        var fila = CriarFila("Faixa 10", "Zebra", "Água", "Faixa 2", "Azul");

        Assert.Equal(["Água", "Azul", "Faixa 2", "Faixa 10", "Zebra"], Titulos(fila.OrdenarPor(CriterioOrdenacao.Titulo)));
    }

    [Fact]
    public void OrdenarPorArtista_DeixaSemArtistaNoFimEDesempataPorAlbum()
    {
        var fila = CriarFila("1", "2", "3", "4");
        // Each pair is artist and album. The expected order is 4, 3, 2, 1. Ábaco sorts first with
        // its accent ignored. "banda" and "Banda" tie regardless of case, and album A puts 3
        // before 2. Item 1, whose artist is empty, goes last.
        string?[][] tags = [["", "X"], ["Banda", "B"], ["banda", "A"], ["Ábaco", ""]];
        for (var i = 0; i < tags.Length; i++)
            fila.Itens[i].AplicarMetadados(new MetadadosMusica(null, tags[i][0], tags[i][1], TimeSpan.Zero));

        Assert.Equal(["4", "3", "2", "1"], Titulos(fila.OrdenarPor(CriterioOrdenacao.Artista)));
    }

    [Fact]
    public void OrdenarPorNomeEPorPasta()
    {
        var fila = new FilaReproducao();
        // The paths are b/1, a/2 and a/10. By file name the numbers sort by value: 1, 2, 10. By
        // folder, a comes before b, and inside a, 2 precedes 10. OrdenarPor leaves Itens in the
        // order they were added.
        fila.Adicionar([Path.Combine("b", "1.mp3"), Path.Combine("a", "2.mp3"), Path.Combine("a", "10.mp3")]);

        Assert.Equal(["1", "2", "10"], Titulos(fila.OrdenarPor(CriterioOrdenacao.NomeArquivo)));
        Assert.Equal(["2", "10", "1"], Titulos(fila.OrdenarPor(CriterioOrdenacao.Pasta)));
        Assert.Equal(["1", "2", "10"], Titulos(fila.Itens));
    }

    /// <summary>
    /// A is current at index 0 in A through E. A destination past the end (9) is clamped to the
    /// last slot and -3 to the first, where A already is; 2 puts A at index 2. In each row
    /// IndiceAtual must follow A.
    /// </summary>
    [Theory]
    [InlineData(9, new[] { "B", "C", "D", "E", "A" })]
    [InlineData(-3, new[] { "A", "B", "C", "D", "E" })]
    [InlineData(2, new[] { "B", "C", "A", "D", "E" })]
    public void MoverPara_LevaOItemParaDentroDosLimites(int destino, string[] esperado)
    {
        var fila = CriarFila("A", "B", "C", "D", "E");
        fila.DefinirAtual(fila.Itens[0]);

        Assert.True(fila.MoverPara(fila.Itens[0], destino));
        Assert.Equal(esperado, Titulos(fila.Itens));
        Assert.Equal(Array.IndexOf(esperado, "A"), fila.IndiceAtual);
    }

    [Fact]
    public void MoverPara_ItemDeForaNaoMexe()
    {
        // MoverPara returns false for an item that is not in the queue.
        Assert.False(new FilaReproducao().MoverPara(new ItemFila("fora.mp3"), 0));
    }

    [Fact]
    public void Limpar_EsvaziaEDesmarcaAAtual()
    {
        var fila = CriarFila("A", "B");
        var atual = fila.Itens[0];
        fila.DefinirAtual(atual);

        // Limpar also clears the current item's EhAtual, so a reference the caller kept reads
        // false afterwards.
        fila.Limpar();

        Assert.Empty(fila.Itens);
        Assert.Null(fila.Atual);
        Assert.False(atual.EhAtual);
    }
}

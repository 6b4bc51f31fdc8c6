/*
 * Holds the play queue as an observable list plus a reference to the current item, and works out
 * what plays next or previous under the repeat mode. The current item is tracked by reference and
 * its index is looked up in Itens on every read, so moves and removals never leave a stale index.
 * Navigation, shuffle and sort methods only compute and return items or orders; the caller applies
 * them, for example through DefinirAtual or MoverPara.
 */
using System.Collections.ObjectModel;
using System.Globalization;
using System.Security.Cryptography;

namespace MusicPlayer.Nucleo;

public sealed class FilaReproducao
{
    public ObservableCollection<ItemFila> Itens { get; } = [];

    public ItemFila? Atual { get; private set; }

    public ModoRepeticao ModoRepeticao { get; set; }

    public int IndiceAtual => Atual is null ? -1 : Itens.IndexOf(Atual);

    public TimeSpan DuracaoTotal => Itens.Aggregate(TimeSpan.Zero, (total, item) => total + item.Duracao);

    public IReadOnlyList<ItemFila> Adicionar(IEnumerable<string> caminhos)
    {
        ArgumentNullException.ThrowIfNull(caminhos);

        // The input is read once before any change, and the created items are returned so the
        // caller can act on exactly these.
        var novos = caminhos.Select(c => new ItemFila(c)).ToList();
        foreach (var item in novos)
            Itens.Add(item);

        return novos;
    }

    public IReadOnlyList<ItemFila> InserirAposAtual(IEnumerable<string> caminhos)
    {
        ArgumentNullException.ThrowIfNull(caminhos);

        var novos = caminhos.Select(c => new ItemFila(c)).ToList();
        // With no current item this is 0, so new items go to the front; with the current at index
        // 2, two new items land at 3 and 4 in their given order.
        var indice = IndiceAtual + 1;
        foreach (var item in novos)
            Itens.Insert(indice++, item);

        return novos;
    }

    public void DefinirAtual(ItemFila? item)
    {
        if (item is not null && !Itens.Contains(item))
            throw new ArgumentException("O item não pertence à fila.", nameof(item));

        if (ReferenceEquals(Atual, item))
            return;

        // The old current is cleared before the new one is marked, so at most one item has EhAtual
        // set.
        if (Atual is not null)
            Atual.EhAtual = false;

        Atual = item;

        if (Atual is not null)
            Atual.EhAtual = true;
    }

    /// <remarks>Sob repetição de uma, fim de faixa automático mantém a mesma faixa.</remarks>
    public ItemFila? ObterProximo(bool automatico)
    {
        if (Itens.Count == 0)
            return null;

        var indice = IndiceAtual;
        if (indice < 0)
            return Itens[0];

        // Only an automatic end of track repeats under Uma; a manual skip moves on as in any other
        // mode.
        if (automatico && ModoRepeticao == ModoRepeticao.Uma)
            return Atual;

        if (indice + 1 < Itens.Count)
            return Itens[indice + 1];

        // Past the last item it wraps to the first only under Todas, so with three items and the
        // current at index 2 the result is null under any other mode.
        return ModoRepeticao == ModoRepeticao.Todas ? Itens[0] : null;
    }

    public ItemFila? ObterAnterior()
    {
        if (Itens.Count == 0)
            return null;

        var indice = IndiceAtual;
        if (indice < 0)
            return Itens[0];

        if (indice > 0)
            return Itens[indice - 1];

        // From the first item it wraps to the last only under Todas; unlike ObterProximo there is
        // no repeat-one case.
        return ModoRepeticao == ModoRepeticao.Todas ? Itens[^1] : null;
    }

    public ResultadoRemocao Remover(IEnumerable<ItemFila> itens)
    {
        ArgumentNullException.ThrowIfNull(itens);

        // Only items actually in the queue count, and the set drops duplicates.
        var remover = itens.Where(Itens.Contains).ToHashSet();
        if (remover.Count == 0)
            return new ResultadoRemocao(false, null);

        var removerAtual = Atual is not null && remover.Contains(Atual);
        ItemFila? sucessor = null;

        if (removerAtual)
        {
            // The successor is picked before anything is removed, while IndiceAtual still points
            // at the current item: with A B C D and B current, removing B and C gives D, and
            // removing B, C and D gives A under Todas and null otherwise.
            sucessor = Itens.Skip(IndiceAtual + 1).FirstOrDefault(i => !remover.Contains(i));

            if (sucessor is null && ModoRepeticao == ModoRepeticao.Todas)
                sucessor = Itens.FirstOrDefault(i => !remover.Contains(i));

            // The current item is cleared first so its EhAtual flag is reset; the successor is
            // only reported, not made current.
            DefinirAtual(null);
        }

        foreach (var item in remover)
            Itens.Remove(item);

        return new ResultadoRemocao(removerAtual, sucessor);
    }

    public IReadOnlyList<ItemFila> SortearOrdem()
    {
        // Excludes the current item by reference and shuffles the rest with a cryptographic RNG;
        // Itens itself is not reordered.
        var restantes = Itens.Where(i => !ReferenceEquals(i, Atual)).ToArray();
        RandomNumberGenerator.Shuffle(restantes.AsSpan());

        // Preserva a atual à frente.
        return Atual is null ? restantes : [Atual, .. restantes];
    }

    /// <remarks>Empates nunca ficam ao sabor do algoritmo de ordenação: caminho é o último critério.</remarks>
    public IReadOnlyList<ItemFila> OrdenarPor(CriterioOrdenacao criterio)
    {
        var comparador = ComparadorTexto.Instancia;

        // Each sort is stable and uses the comparer below, and the result is a new read-only list;
        // Itens is left as it is.
        return criterio switch
        {
            CriterioOrdenacao.Titulo => new ReadOnlyCollection<ItemFila>(
                [.. Itens.OrderBy(i => i.Titulo, comparador)
                         .ThenBy(i => i.Artista, comparador)
                         .ThenBy(i => i.Caminho, comparador)]),

            CriterioOrdenacao.Artista => new ReadOnlyCollection<ItemFila>(
                [.. Itens.OrderBy(i => i.Artista, comparador)
                         .ThenBy(i => i.Album, comparador)
                         .ThenBy(i => i.NomeArquivo, comparador)
                         .ThenBy(i => i.Caminho, comparador)]),

            CriterioOrdenacao.NomeArquivo => new ReadOnlyCollection<ItemFila>(
                [.. Itens.OrderBy(i => i.NomeArquivo, comparador).ThenBy(i => i.Caminho, comparador)]),

            CriterioOrdenacao.Pasta => new ReadOnlyCollection<ItemFila>(
                [.. Itens.OrderBy(i => Path.GetDirectoryName(i.Caminho), comparador)
                         .ThenBy(i => i.NomeArquivo, comparador)]),

            _ => throw new ArgumentOutOfRangeException(nameof(criterio))
        };
    }

    public bool MoverPara(ItemFila item, int destino)
    {
        var origem = Itens.IndexOf(item);
        // Returning here also keeps Math.Clamp from getting a maximum of -1 on an empty queue,
        // which would throw.
        if (origem < 0)
            return false;

        // Out-of-range targets are pulled into range: with five items, 9 becomes 4 and -3 becomes
        // 0.
        destino = Math.Clamp(destino, 0, Itens.Count - 1);
        if (origem != destino)
            Itens.Move(origem, destino);

        return true;
    }

    public void Limpar()
    {
        // Clears the current item first so its EhAtual flag is reset.
        DefinirAtual(null);
        Itens.Clear();
    }

    /// <summary>
    /// Numérico e insensível a caixa e acentos, para "10. Faixa" vir depois da "2."; textos vazios ficam no fim.
    /// </summary>
    private sealed class ComparadorTexto : IComparer<string>
    {
        private const CompareOptions Opcoes = CompareOptions.IgnoreCase
                                              | CompareOptions.IgnoreNonSpace
                                              | CompareOptions.NumericOrdering;

        public static readonly ComparadorTexto Instancia = new();

        public int Compare(string? x, string? y)
        {
            var xVazio = string.IsNullOrWhiteSpace(x);
            var yVazio = string.IsNullOrWhiteSpace(y);

            // A blank string sorts after any non-blank one because false compares below true; two
            // blanks are equal.
            if (xVazio | yVazio)
                return xVazio.CompareTo(yVazio);

            // NumericOrdering compares digit runs as numbers, and IgnoreNonSpace together with
            // IgnoreCase makes "Água" equal "agua".
            return CultureInfo.CurrentCulture.CompareInfo.Compare(x, y, Opcoes);
        }
    }
}

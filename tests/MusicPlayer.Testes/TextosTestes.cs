/*
 * Checks that each supported language has its own translation of every key the UI uses, and that
 * switching languages changes what Textos returns and how it formats. It also checks how the
 * Windows UI culture maps to a supported language. Textos holds the current language as shared
 * static state, so each test sets the language or culture it needs before asserting.
 */
using System.Collections;
using System.Globalization;
using System.Resources;
using System.Text.RegularExpressions;

namespace MusicPlayer.Testes;

public class TextosTestes
{
    /// <summary>Every key that the window and App ask Textos for.</summary>
    public static readonly string[] Chaves =
    [
        "AdicionarArquivos", "AdicionarArquivosDica", "AdicionarPasta", "AdicionarPastaDica", "AnteriorDica",
        "ApplicationName", "ArrastarAdicionar", "Atualizar", "BotaoCancelar", "Cancelar", "CampoAlbum", "CampoAno",
        "CampoArtista", "CampoFaixa", "CampoGenero", "CampoTitulo", "CarregandoFila", "ConfirmarLimparFila",
        "ConfirmarPreencherPeloNome", "DescricaoSobre", "EditarMetadadosTitulo", "Embaralhar", "ErroInesperado",
        "ErroLerMetadados", "ErroReproduzir", "ErroSalvarMetadados", "Fila", "FilaVazia", "FiltroSemResultado",
        "GeneroExemplo", "Idioma", "IdiomaDica", "IdiomaWindows", "LimparFila", "LimparFilaDica", "MenuAbrirLocal",
        "MenuEditarMetadados", "MenuRemover", "MenuRemoverSelecionadas", "MenuTocar", "MostrarNaFilaDica",
        "MostrarNaFilaMusicaDica", "MostrarPainelDica", "MudoDica", "NenhumArquivoSuportado", "NenhumaMusica",
        "OcultarPainelDica", "Ok", "Ordenar", "OrdenarArtista", "OrdenarDica", "OrdenarNomeArquivo", "OrdenarPasta",
        "OrdenarTitulo", "PainelTocando", "PausarDica", "Pesquisar", "PesquisarAguarde", "Posicao",
        "PreenchendoPeloNome", "PreencherPeloNome", "PreencherPeloNomeNenhum", "PreencherPeloNomeResultado",
        "PreencherPeloNomeResultadoErros", "ProximoDica", "ReativarSomDica", "RepetirDesligadoDica",
        "RepetirTodasDica", "RepetirUmaDica", "ResumoFila", "ResumoFilaUma", "ResumoFiltro", "Salvar", "Sobre",
        "SobreArquitetura", "SobreCodigoFonte", "SobreCopiarInformacoes", "SobreDados", "SobreDesconhecida",
        "SobreDica", "SobreFormatos", "SobreInstaladoEm", "SobreSlogan", "SobreVersao", "TocarDica", "Volume",
        "VolumeDica"
    ];

    /// <summary>The texts written for one language only, without falling back to Portuguese.</summary>
    private static Dictionary<string, string> TextosDoIdioma(string idioma)
    {
        // Portuguese texts live in the neutral (invariant) resources, while other languages are
        // read from the parent culture, such as "en" for "en-US".
        var cultura = CultureInfo.GetCultureInfo(idioma);
        // tryParents: false loads only that one set, so a key missing from it stays missing
        // instead of being filled in from Portuguese.
        var conjunto = new ResourceManager(typeof(Textos)).GetResourceSet(
            cultura.Name.StartsWith("pt") ? CultureInfo.InvariantCulture : cultura.Parent, createIfNotExists: true, tryParents: false)!;
        // The resource set is flattened into a key-to-text map so that presence, emptiness and
        // content can be checked per key.
        return conjunto.Cast<DictionaryEntry>().ToDictionary(e => (string)e.Key, e => (string)e.Value!);
    }

    /// <summary>
    /// Returns the distinct {n} placeholders in sorted order, so "{1} de {0} {1}" gives ["{0}",
    /// "{1}"] however often or in whatever order they appear.
    /// </summary>
    private static string[] Marcadores(string texto) =>
        Regex.Matches(texto, @"\{\d+\}").Select(m => m.Value).Distinct().Order().ToArray();

    [Fact]
    public void CadaIdiomaTemTextoProprioParaCadaChave()
    {
        // Portuguese is the reference for which placeholders each key must carry.
        var portugues = TextosDoIdioma("pt-BR");
        foreach (var idioma in Textos.IdiomasSuportados)
        {
            var textos = TextosDoIdioma(idioma);
            Textos.DefinirIdioma(idioma);
            Assert.All(Chaves, chave =>
            {
                // Each key must exist, be non-blank and match what Obter returns once the language
                // is set.
                Assert.True(textos.ContainsKey(chave), $"{idioma} sem {chave}");
                Assert.False(string.IsNullOrWhiteSpace(textos[chave]), $"{idioma}: {chave} vazio");
                Assert.Equal(textos[chave], Textos.Obter(chave));
                // Matching placeholder sets keep Formatar arguments lined up with every
                // translation.
                Assert.Equal(Marcadores(portugues[chave]), Marcadores(textos[chave]));
            });
        }
    }

    [Fact]
    public void DefinirIdiomaTrocaOsTextosEFormataNaCulturaDoIdioma()
    {
        // Each switch is checked through both IdiomaAtual and a translated string.
        Textos.DefinirIdioma("en-US");
        Assert.Equal(("en-US", "Add files"), (Textos.IdiomaAtual, Textos.Obter("AdicionarArquivos")));
        Assert.Equal("Volume: 38%", Textos.Formatar("VolumeDica", 38));

        Textos.DefinirIdioma("es-ES");
        Assert.Equal(("es-ES", "Añadir archivos"), (Textos.IdiomaAtual, Textos.Obter("AdicionarArquivos")));

        // The test ends on pt-BR, leaving the shared language back at Portuguese.
        Textos.DefinirIdioma("pt-BR");
        Assert.Equal("Adicionar arquivos", Textos.Obter("AdicionarArquivos"));
        Assert.Equal("3 músicas · 1:02", Textos.Formatar("ResumoFila", 3, "1:02"));
        // A key with no text comes back unchanged from Obter instead of throwing.
        Assert.Equal("ChaveInexistente", Textos.Obter("ChaveInexistente"));
    }

    /// <summary>
    /// The cases cover a regional variant, a different casing, an unsupported language and the
    /// invariant culture; the last two fall back to pt-BR.
    /// </summary>
    [Theory]
    [InlineData("es-MX", "es-ES")]
    [InlineData("en-GB", "en-US")]
    [InlineData("PT-br", "pt-BR")]
    [InlineData("de-DE", "pt-BR")]
    [InlineData("", "pt-BR")]
    public void IdiomaDoWindowsEhOSuportadoMaisProximo(string idiomaDoSistema, string esperado)
    {
        // This changes the UI culture of the current thread, which is what IdiomaDoWindows reads.
        CultureInfo.CurrentUICulture = CultureInfo.GetCultureInfo(idiomaDoSistema);

        Assert.Equal(esperado, Textos.IdiomaDoWindows());
        Assert.Contains(Textos.IdiomaDoWindows(), Textos.IdiomasSuportados);
    }
}

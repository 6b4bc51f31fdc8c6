/*
 * Gives the interface texts in the chosen language. The texts live in Textos.resx (Portuguese, the
 * neutral language) and in Textos.en.resx and Textos.es.resx, read through a ResourceManager; a
 * text missing from a language falls back to the Portuguese one. Any language asked for is
 * brought to the closest supported one, so an "es-MX" system gets "es-ES" and a language with no
 * texts gets Portuguese.
 */
using System.Globalization;
using System.Resources;

namespace MusicPlayer;

/// <summary>Textos da interface em português, inglês e espanhol.</summary>
public static class Textos
{
    private static readonly ResourceManager Recursos = new(typeof(Textos));

    private static CultureInfo _cultura = CultureInfo.GetCultureInfo("pt-BR");

    public static IReadOnlyList<string> IdiomasSuportados { get; } = ["pt-BR", "en-US", "es-ES"];

    /// <summary>Código da cultura em uso, sempre um de <see cref="IdiomasSuportados"/>.</summary>
    public static string IdiomaAtual => _cultura.Name;

    public static void DefinirIdioma(string idioma) => _cultura = CultureInfo.GetCultureInfo(MaisProximo(idioma));

    /// <summary>O idioma suportado mais próximo do idioma da interface do Windows.</summary>
    public static string IdiomaDoWindows() => MaisProximo(CultureInfo.CurrentUICulture.Name);

    /// <summary>O texto da chave; a própria chave quando não há texto para ela.</summary>
    public static string Obter(string chave) => Recursos.GetString(chave, _cultura) ?? chave;

    public static string Formatar(string chave, params object[] argumentos) =>
        string.Format(_cultura, Obter(chave), argumentos);

    /// <summary>The same code first, then the same language, then Portuguese.</summary>
    private static string MaisProximo(string idioma)
    {
        var lingua = idioma.Split('-')[0];
        return IdiomasSuportados.FirstOrDefault(s => s.Equals(idioma, StringComparison.OrdinalIgnoreCase))
            ?? IdiomasSuportados.FirstOrDefault(s => s.StartsWith(lingua + "-", StringComparison.OrdinalIgnoreCase))
            ?? IdiomasSuportados[0];
    }
}

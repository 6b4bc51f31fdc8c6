/*
 * Holds the user preferences with their defaults (pt-BR, volume 80 of 100, mute off, no repeat,
 * playing panel shown) and loads and saves them as JSON through the source-generated context, by
 * default in configuracoes.json in the app's data folder. Carregar never returns null: a missing
 * file, a literal null, unreadable text or invalid JSON each give a new default instance. Salvar
 * creates the parent folder first and ignores any failure silently.
 */
using System.Text.Json;

namespace MusicPlayer.Nucleo
{
    /// <summary>
    /// Configuracoes persistidas entre sessoes do aplicativo.
    /// </summary>
    public sealed class Configuracoes
    {
        /// <summary>
        /// Null means following the Windows language.
        /// </summary>
        public string? Idioma { get; set; } = "pt-BR";

        /// <summary>
        /// From 0 to 100, as the volume slider shows it.
        /// </summary>
        public double Volume { get; set; } = 80;

        public bool Mudo { get; set; }

        public ModoRepeticao ModoRepeticao { get; set; } = ModoRepeticao.Desligado;

        public bool PainelTocandoVisivel { get; set; } = true;

        private static string Arquivo => Path.Combine(PastasAplicativo.Dados, "configuracoes.json");

        public static Configuracoes Carregar() => new GerenciadorConfiguracoes(Arquivo).Carregar();

        public void Salvar() => new GerenciadorConfiguracoes(Arquivo).Salvar(this);
    }

    /// <summary>
    /// Persistencia simples das configuracoes do aplicativo.
    /// </summary>
    public sealed class GerenciadorConfiguracoes
    {
        private readonly string _caminho;

        public GerenciadorConfiguracoes(string caminho)
        {
            _caminho = caminho;
        }

        public Configuracoes Carregar()
        {
            try
            {
                if (!File.Exists(_caminho))
                {
                    return new Configuracoes();
                }

                var conteudo = File.ReadAllText(_caminho);
                // Properties missing from the JSON keep the values from the property initializers,
                // because deserialization starts from a new instance.
                var carregada = JsonSerializer.Deserialize(conteudo, ContextoJson.Default.Configuracoes);

                if (carregada is null)
                {
                    return new Configuracoes();
                }

                return carregada;
            }
            catch
            {
                return new Configuracoes();
            }
        }

        public void Salvar(Configuracoes config)
        {
            try
            {
                var dir = Path.GetDirectoryName(_caminho);
                // For a bare file name GetDirectoryName gives an empty string, so no folder is
                // created and the relative path is used as it is.
                if (!string.IsNullOrEmpty(dir))
                {
                    Directory.CreateDirectory(dir);
                }

                var conteudo = JsonSerializer.Serialize(config, ContextoJson.Default.Configuracoes);
                File.WriteAllText(_caminho, conteudo);
            }
            catch
            {
            }
        }
    }
}

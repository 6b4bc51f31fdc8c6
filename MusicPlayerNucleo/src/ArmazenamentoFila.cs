/*
 * Reads and writes a snapshot of the playback queue (an EstadoFila: saved tracks, current index
 * and position) as JSON at one fixed path, using the source-generated context. Carregar returns null
 * when the file is missing, unreadable or not valid JSON, so callers can read null as "no saved
 * queue". Salvar deletes the file rather than writing a null state or an empty queue. Every
 * file-system or serialization error is swallowed, so neither method throws to its caller.
 */
using System.Text.Json;

namespace MusicPlayer.Nucleo
{
    /// <summary>
    /// Persistencia do <see cref="EstadoFila"/> em JSON na pasta de configuracao.
    /// </summary>
    public sealed class ArmazenamentoFila
    {
        private readonly string _caminho;

        public ArmazenamentoFila(string caminho)
        {
            _caminho = caminho;
        }

        public EstadoFila? Carregar()
        {
            try
            {
                if (!File.Exists(_caminho))
                {
                    return null;
                }

                var conteudo = File.ReadAllText(_caminho);
                // A file whose whole content is the JSON literal null deserializes to null, which
                // reaches the caller the same way as a missing file.
                return JsonSerializer.Deserialize(conteudo, ContextoJson.Default.EstadoFila);
            }
            catch
            {
                return null;
            }
        }

        public void Salvar(EstadoFila? estado)
        {
            try
            {
                var dir = Path.GetDirectoryName(_caminho);
                if (!string.IsNullOrEmpty(dir))
                {
                    Directory.CreateDirectory(dir);
                }

                // A null state or zero items removes any earlier file, so the next Carregar
                // returns null instead of an empty queue.
                if (estado is null || estado.Itens.Count == 0)
                {
                    if (File.Exists(_caminho))
                    {
                        File.Delete(_caminho);
                    }

                    return;
                }

                var conteudo = JsonSerializer.Serialize(estado, ContextoJson.Default.EstadoFila);
                File.WriteAllText(_caminho, conteudo);
            }
            catch
            {
            }
        }

        public void Limpar()
        {
            try
            {
                if (File.Exists(_caminho))
                {
                    File.Delete(_caminho);
                }
            }
            catch
            {
            }
        }
    }
}

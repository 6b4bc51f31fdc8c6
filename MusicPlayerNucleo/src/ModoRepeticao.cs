/*
 * The attribute makes JSON store these modes by name, such as "Todas", not by number.
 */
namespace MusicPlayer.Nucleo;

using System.Text.Json.Serialization;

/// <summary>
/// Define os três modos de repetição da reprodução.
/// </summary>
[JsonConverter(typeof(JsonStringEnumConverter<ModoRepeticao>))]
public enum ModoRepeticao
{
    Desligado,
    Todas,
    Uma
}

namespace MusicPlayer.Nucleo;

using System;
using System.IO;

/// <summary>
/// Define os locais usados pelo aplicativo no Windows.
/// </summary>
public static class PastasAplicativo
{
    /// <summary>
    /// Obtém a pasta de dados privada do aplicativo.
    /// </summary>
    public static string Dados => Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
        "MusicPlayer");
}

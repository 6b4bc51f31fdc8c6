/*
 * Formats a duration as m:ss, or as h:mm:ss from one hour up, in invariant culture.
 */
using System.Globalization;

namespace MusicPlayer.Nucleo;

public static class FormatoTempo
{
    public static string Formatar(TimeSpan tempo)
    {
        if (tempo < TimeSpan.Zero)
            tempo = TimeSpan.Zero;

        // 3 min 5 s gives "3:05" and 1 h 2 min 3 s gives "1:02:03"; hours are not capped at 24.
        return tempo.TotalHours >= 1
            ? string.Create(CultureInfo.InvariantCulture, $"{(int)tempo.TotalHours}:{tempo.Minutes:00}:{tempo.Seconds:00}")
            : string.Create(CultureInfo.InvariantCulture, $"{tempo.Minutes}:{tempo.Seconds:00}");
    }
}

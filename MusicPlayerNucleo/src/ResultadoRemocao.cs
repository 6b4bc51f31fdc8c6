namespace MusicPlayer.Nucleo;

/// <summary>
/// Informa se a reprodução atual foi removida e qual faixa deve tocar em seguida.
/// </summary>
public sealed record ResultadoRemocao(bool AtualRemovido, ItemFila? Seguinte);

/// <summary>
/// The alliance emblem on a city's banner on the kingdom map: the same flag, shield and pattern,
/// set from the same symbol code, as the dialogs' AllianceSymbol.
/// </summary>
public class PVPAllianceSymbol : AllianceSymbol
{
}

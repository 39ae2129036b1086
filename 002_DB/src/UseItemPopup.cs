/// <summary>
/// The use-or-buy popup opened for an item that the player owns (the caller shows it only then):
/// its button uses one, the caller's callback hears the answer, and it closes on success.
/// </summary>
public class UseItemPopup : UseOrBuyAndUseItemPopup
{
}

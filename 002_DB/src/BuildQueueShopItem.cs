/*
 * Fills one shop row with time text, a price parsed by int.Parse, and its index.
 */
using UnityEngine;

public class BuildQueueShopItem : MonoBehaviour
{

    public UILabel time;
    public UILabel gold;

    public int index;

    public void UpdateUI(string time, string gold, int index)
    {
        this.time.text = time;
        Utils.SetPriceToLabel(this.gold, int.Parse(gold));
        this.index = index;
    }
}

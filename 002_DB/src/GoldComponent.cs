/*
 * Shows the host player's gold, set when enabled and refreshed from user-data updates while it
 * stays enabled.
 */
using UnityEngine;
using DB;

public class GoldComponent : MonoBehaviour {
    public UILabel current;

    void OnEnable()
    {
        current.text = string.Format("{0}", Utils.FormatThousands(PlayerData.inst.hostPlayer.Currency.ToString()));
        // Subscribing here and unsubscribing in OnDisable keeps exactly one handler per enable.
        DBManager.inst.DB_User.onDataUpdate += OnPlayerStatChanged;
    }

	void OnDisable()
	{
        DBManager.inst.DB_User.onDataUpdate -= OnPlayerStatChanged;
	}

    void OnPlayerStatChanged(long uid)
    {
        // Updates for other user ids are ignored.
        if (uid == (long)PlayerData.inst.uid) {
            var userData = DBManager.inst.DB_User.Get (PlayerData.inst.uid);
			current.text = Utils.FormatThousands (userData.currency.gold.ToString ());
		}
    }

    /// <summary>
    /// 到官方商店
    /// (目前什么都不做)
    /// </summary>
    public void OnClick()
    {
        Utils.PopUpCommingSoon();
    }
}

/*
 * Shows the player's steel currency. It refreshes on enable and whenever DB_User reports an update
 * for the local player's uid. The handler is subscribed only while the component is enabled.
 */
using UnityEngine;

public class SteelComponent : MonoBehaviour
{
    public UILabel current;

    private void OnEnable()
    {
        current.text = Utils.FormatThousands(PlayerData.inst.userData.currency.steel.ToString());
        // Subscribes on every enable; OnDisable removes the handler again.
        DB.DBManager.inst.DB_User.onDataUpdate += OnPlayerStatChanged;
    }

    private void OnDisable()
    {
        DB.DBManager.inst.DB_User.onDataUpdate -= OnPlayerStatChanged;
    }

    private void OnDestroy()
    {
    }

    private void OnPlayerStatChanged(long uid)
    {
        // Updates for other users leave the label alone.
        if (uid == PlayerData.inst.uid)
        {
            current.text = Utils.FormatThousands(PlayerData.inst.userData.currency.steel.ToString());
        }
    }

    public void OnClick()
    {
    }
}

/*
 * Renders a player card from DefaultPlayerComponentData: portrait, world coordinates, name with
 * alliance acronym, level, city defence and, when present, troop amount. A click handler jumps to
 * the player's position on the world map.
 */
using UI;
using UnityEngine;

public class DefaultPlayerComponent : ComponentRenderBase {
    public UITexture iconTexture;

    public UILabel kxyLabel;

    public UILabel cityDefenceLabel;


    public UILabel playerLabel;

    public UILabel lvLabel;

    public UILabel troopAmountLabel;

    private DefaultPlayerComponentData d;

    public string lv;
    public string cityDefence;

    public override void Init()
    {
        base.Init();
        d = data as DefaultPlayerComponentData;

        // Missing data, or data of another type, hides the whole card.
        if (d == null)
        {
            gameObject.SetActive(false);
            return;
        }

        // portrait must parse as an int, or int.Parse throws.
        BuilderFactory.Instance.HandyBuild(iconTexture, DB.UserData.BuildPortraitPath(int.Parse(d.portrait)), null, true);
        // Whether the coordinate link shows depends only on k, though the text prints x and y.
        if (!string.IsNullOrEmpty(d.k))
        {
            kxyLabel.text = string.Format("[u]X:{0} Y:{1}[-]", d.x, d.y);
        }
        else
        {
            kxyLabel.text = string.Empty;
        }
        cityDefenceLabel.text = d.city_defence;
        // Acronym "ABC" with name "Name" gives "(ABC)Name"; an empty acronym gives just "Name".
        playerLabel.text = string.Format("{0}{1}", string.IsNullOrEmpty(d.acronym) ? string.Empty : "(" + d.acronym + ")", d.user_name);
        lvLabel.text = lv;
        // This replaces the d.city_defence text set above with the component's own cityDefence
        // field.
        cityDefenceLabel.text = cityDefence;

        if(!string.IsNullOrEmpty(d.troopAmount) && troopAmountLabel != null)
        {
            troopAmountLabel.text = "Troop Amount: " + d.troopAmount;
        }
    }

    public void OnGotoOwnerClick()
    {
        // Uses d from the last Init; k, x and y must all parse as ints. The target is queued, the
        // world map is loaded only when not already in PVP mode, then popups and the dialog close.
        PVPMap.PendingGotoRequest = new Coordinate(int.Parse(d.k), int.Parse(d.x), int.Parse(d.y));
        if (GameEngine.Instance.CurrentGameMode != GameEngine.GameMode.PVPMode)
        {
            CitadelSystem.inst.OnLoadWorldMap();
        }
        UIManager.inst.CloseAllPopup();
        UIManager.inst.CloseDlg();
    }
}

public class DefaultPlayerComponentData:IComponentData
{
    public string k;//世界坐标 k
    public string x;//世界坐标 x
    public string y;//世界坐标 y
    public string user_name;
    public string acronym;
    public string portrait;
    public string power;
    public string city_defence;
    public string troopAmount;
}

/*
 * Shows one row of the alliance city list for a single fortress building. SetData stores the
 * building id and dialog parameter and fills the row through Refresh. When the alliance already
 * has a fortress, it also hooks Refresh to Oscillator's per-second event so the interpolated
 * durability keeps moving. Clear disposes the icon, resets the icon flag and unhooks the event,
 * and must run before a pooled row is reused. The row's buttons either move the map to the placed
 * fortress or start fortress placement.
 */
using System.Collections.Generic;
using UI;
using UnityEngine;

public class AllianceBuildingItem : MonoBehaviour
{
    /// <summary>
    /// Set once the icon has been given its data, so per-second refreshes don't reload it; Clear
    /// resets it for the next SetData.
    /// </summary>
    private bool isInit;
    const string iconpath = "Texture/Alliance/tiles_alliance_fortress";
    public Icon icon;
    public UILabel stateLabel;
    public UILabel lockLabel;
    public UIButton button;
    public UILabel coordinatesLabel;
    public UILabel durability;
    public GameObject iconContainer;
    public UILabel fortressName;
    private int buildingId;
    private AllianceCityDlg.Parameter m_Parameter;
    
    public void SetData(int buildingId, AllianceCityDlg.Parameter parameter)
    {
        this.buildingId = buildingId;
        m_Parameter = parameter;
        Refresh();
        if (AllianceBuildUtils.CheckBuildIsPlace())
        {
            AddEventHandler();
        }
    }

    public void Clear()
    {
        icon.Dispose();
        isInit = false;
        RemoveEventHandler();
    }
    private void Refresh()
    {
        AllianceBuildingStaticInfo building = ConfigManager.inst.DB_AllianceBuildings.Get(buildingId);

        // Exactly one of the lock text and the state text is visible, chosen by the alliance-level
        // lock.
        NGUITools.SetActive(lockLabel.gameObject, AllianceBuildUtils.CheckBuildIsLock(buildingId));
        NGUITools.SetActive(stateLabel.gameObject, !AllianceBuildUtils.CheckBuildIsLock(buildingId));
        Alliance_LevelInfo allianceLevelInfo = ConfigManager.inst.DB_Alliance_Level.GetData(building.ReqAllianceLev);

        Dictionary<string, string> dic = new Dictionary<string, string>();
        // Fills parameter 0 of the lock text with the alliance level needed to unlock the
        // building.
        dic.Add("0", allianceLevelInfo.Alliance_Level.ToString());
        string lockedTips = I2.Loc.ScriptLocalization.GetWithPara("alliance_fort_status_not_unlocked", dic);
        lockLabel.text = lockedTips;
        stateLabel.text = AllianceBuildUtils.GetBuildStateDesc(buildingId);
        coordinatesLabel.text = AllianceBuildUtils.GetBuildCoordinatesDesc(buildingId);
        NGUITools.SetActive(coordinatesLabel.gameObject, AllianceBuildUtils.CheckAllianceBuildingIsPlace(buildingId));
        // The place button shows only for an unlocked building while the alliance has no fortress.
        NGUITools.SetActive(button.gameObject, AllianceBuildUtils.CheckBuildCanBuild(buildingId));

        durability.text = AllianceBuildUtils.CalcCurrentFortressDurability(buildingId).ToString();

        if (!isInit)
        {
            isInit = true;
            icon.SetData(iconpath, new string[] { AllianceBuildUtils.GetBuildName(buildingId) });
        }

        fortressName.text = AllianceBuildUtils.GetBuildName(buildingId);

        if (AllianceBuildUtils.CheckBuildIsLock(buildingId))
        {
            GreyUtility.Grey(iconContainer);
        }
        else
        {
            GreyUtility.Normal(iconContainer);
        }
    }

   

    private void UpdateDurability(int time) {
        Refresh();
    }

 

    private void AddEventHandler() {
        Oscillator.Instance.secondEvent += UpdateDurability;
    }

    private void RemoveEventHandler()
    {
        Oscillator.Instance.secondEvent -= UpdateDurability;
    }

    public void OnGotoClick()
    {

        // Does nothing without a PVP system or a placed fortress. Otherwise it closes the dialog
        // and moves the map to the fortress's K, X and Y.
        if (PVPSystem.inst != null)
        {
            DB.AllianceFortressData afd = DB.DBManager.inst.DB_AllianceFortress.GetMyFortressData();
            if (AllianceBuildUtils.CheckBuildIsPlace())
            {
                UIManager.inst.CloseDlg(null);
                LPTile tile = new LPTile();
                tile.k = afd.Location.K;
                tile.x = afd.Location.X;
                tile.y = afd.Location.Y;
                LinkerHub.Instance.LHGotoTile(tile);
            }
        }
    }
    public void OnBuildBtPressHandler()
    {
        // Only R5 members may place a fortress; anyone else gets a four-second toast and nothing
        // else happens.
        if (!Utils.IsR5Member())
        {
            string leaderMsg = I2.Loc.ScriptLocalization.Get("toast_alliance_fort_only_leader_can_place", false);
            UIManager.inst.toast.Show(leaderMsg, null, 4.0f, false);
            return;
        }

        // Outside PVP mode, the switch to PVP and the entry into placement mode run inside the
        // cloud-cover callback; in PVP mode, placement starts at once. Placement centres on the
        // parameter's targetLocation, or on the player's city when the dialog was opened without a
        // parameter.
        if (GameEngine.Instance.CurrentGameMode != GameEngine.GameMode.PVPMode)
        {
            UIManager.inst.cloud.CoverCloud(delegate() {
                GameEngine.Instance.CurrentGameMode = GameEngine.GameMode.PVPMode;
                PVPSystem.inst.Map.EnterTeleportMode((m_Parameter == null ? PlayerData.inst.playerCityData.cityLocation : m_Parameter.targetLocation), TeleportMode.PLACE_FORTRESS);
            });
        }
        else
        {
            PVPSystem.inst.Map.EnterTeleportMode((m_Parameter == null ? PlayerData.inst.playerCityData.cityLocation : m_Parameter.targetLocation), TeleportMode.PLACE_FORTRESS);
        }
        UIManager.inst.CloseDlg(null);
    }
}

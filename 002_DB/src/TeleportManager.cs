/*
 * Reacts to cities changing location by moving the view and playing teleport effects, and starts
 * the alliance teleport flow near the alliance creator's city. The single instance is created on
 * first access. Initialize hooks the teleport push and city data changes, and Dispose must remove
 * the same handlers. When a city's isLocationChanged flag is set, the player's own city closes all
 * UI, switches to PVP mode if needed and moves the view before the effects run; other cities play
 * effects only in PVP mode. OnInviteTeleport stores the mode, then SwitchUI and
 * OnEnterKingdomBlock open teleport mode on an empty tile near the creator's city.
 */
using UnityEngine;
using System.Collections;
using UI;

public class TeleportManager
{
    /// <summary>
    /// Seconds between starting the source and target effects and removing them, clearing the old
    /// tiles and playing the smoke.
    /// </summary>
    public const float TELEPORT_DELAY = 3.0f;
    private const string TELEPORT_SOURCE_EFFECT = "Prefab/VFX/fx_teleport_source";
    private const string TELEPORT_TARGET_EFFECT = "Prefab/VFX/fx_teleport_target";
    private const string TELEPORT_SMOKE_EFFECT = "Prefab/VFX/fx_teleport_smoke";    
    
    private static TeleportManager m_Instance = null;
    private TeleportMode m_TeleportMode;

    private TeleportManager()
    {

    }

    public static TeleportManager Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = new TeleportManager();
            }

            return m_Instance;
        }
    }

    public void CheckCityState()
    {
        DB.CityData cityData = PlayerData.inst.playerCityData;
        if (cityData.clearAway == 1)
        {//需要进入限时建造城堡界面
            UIManager.inst.priorityPopupQueue.OpenPopup("Teleport/RebuildPopup");
        }
    }
    
    public void Initialize()
    {
        MessageHub.inst.GetPortByAction("teleport").AddEvent(OnPushTeleport);
        
        DB.DBManager.inst.DB_City.onDataChanged += OnCityDataChanged;
    }

    public void Dispose()
    {
    	MessageHub.inst.GetPortByAction("teleport").RemoveEvent(OnPushTeleport);
        
        DB.DBManager.inst.DB_City.onDataChanged -= OnCityDataChanged;        
    }

    /// <summary>
    /// The push payload is not read; the handler only re-checks the player's city state and calls
    /// WatchtowerUtilities.Update.
    /// </summary>
    private void OnPushTeleport(object data)
    {
        CheckCityState();
        WatchtowerUtilities.Update();
    }

    /// <summary>
    /// The flag is cleared before anything else, so a later change event for the same city does not
    /// replay the move.
    /// </summary>
    void OnCityDataChanged(long cityid)
    {
        DB.CityData cityData = DB.DBManager.inst.DB_City.Get(cityid);
        if (cityData != null && cityData.isLocationChanged)
        {
            cityData.isLocationChanged = false;
            if (cityData.cityId == PlayerData.inst.cityId)
            {
                // Close ui.
                UIManager.inst.CloseAllPopup();
                UIManager.inst.CloseDlg();
                if (GameEngine.Instance.CurrentGameMode != GameEngine.GameMode.PVPMode)
                {
                    // Outside PVP mode, the mode switch, view move and effects all run inside the
                    // cloud cover callback.
                    UIManager.inst.cloud.CoverCloud(() =>
                    {
                        GameEngine.Instance.CurrentGameMode = GameEngine.GameMode.PVPMode;
                        // Update view.
                        PVPSystem.inst.Map.GotoLocation(cityData.cityLocation);
                        // Play teleport movie effect.
                        PlayTeleprotMovie(cityData);
                    });
                }
                else
                {
                    // Update view.
                    PVPSystem.inst.Map.GotoLocation(cityData.cityLocation);
                    // Play teleport movie effect.
                    PlayTeleprotMovie(cityData);
                }
            }
            else
            {
                if (GameEngine.Instance.CurrentGameMode == GameEngine.GameMode.PVPMode)
                {
                    PlayTeleprotMovie(cityData);
                }
            }
        }
    }

    /// <summary>
    /// teleporting stays true for TELEPORT_DELAY seconds; the target tile is hidden meanwhile and
    /// shown again by ClearWasCityFlag.
    /// </summary>
    private void PlayTeleprotMovie(DB.CityData cityData)
    {
        cityData.teleporting = true;
        long sourceId = PlayVisualEffectAtLocation(TELEPORT_SOURCE_EFFECT, cityData.lastCityLocation);
        long targetId = PlayVisualEffectAtLocation(TELEPORT_TARGET_EFFECT, cityData.cityLocation);
        var tile = PVPMapData.Instance.GetPVPTile(cityData.cityLocation);
        if (tile != null)
        {
            tile.Hide();
        }

        Utils.ExecuteInSecs(TELEPORT_DELAY, delegate()
        {
            VfxManager.Instance.Delete(sourceId);
            VfxManager.Instance.Delete(targetId);
            cityData.teleporting = false;
            
            // These four tiles match the footprint TeleportHighlight colors: the target plus left
            // (X-1, Y+1), right (X+1, Y+1) and behind (X, Y+2).
            Coordinate target = cityData.cityLocation;
            Coordinate left = new Coordinate(target.K, target.X - 1, target.Y + 1);
            Coordinate right = new Coordinate(target.K, target.X + 1, target.Y + 1);
            Coordinate behind = new Coordinate(target.K, target.X, target.Y + 2);
            
            ClearWasCityFlag(target);
            ClearWasCityFlag(left);
            ClearWasCityFlag(right);
            ClearWasCityFlag(behind);
            
            // Smoke and sound are skipped if the player left PVP mode during the delay.
            if (GameEngine.Instance.CurrentGameMode == GameEngine.GameMode.PVPMode)
            {
                PlayVisualEffectAtLocation(TELEPORT_SMOKE_EFFECT, cityData.cityLocation);

                PlaySoundEffectAtLocation("sfx_teleport", cityData.cityLocation);   
            }
        });
    }

    private void ClearWasCityFlag(Coordinate location)
    {
        var tileData = PVPMapData.Instance.GetTileAt(location);
        if (tileData != null)
        {
            tileData.WasCity = false;
            tileData.Show();    
        }
    }

    /// <summary>
    /// Plays only when the tile's pixel position lies inside the map's clip viewport; passing true
    /// for allowInverse lets Contains accept a rectangle with negative width or height.
    /// </summary>
    private static void PlaySoundEffectAtLocation(string sfxName, Coordinate location)
    {
        Rect port = PVPSystem.inst.Map.GetClipViewport();
        Vector3 position = PVPMapData.ConvertTileKXYToPixelPosition(location);
        if (port.Contains(position, true))
        {
            AudioManager.Instance.PlaySound(sfxName);
        }
    }

    /// <summary>
    /// Returns 0 when the location is outside the clip viewport and no effect is created. Otherwise
    /// it returns the id of the effect, which is parented to the map and moved to the tile's pixel
    /// position.
    /// </summary>
    private long PlayVisualEffectAtLocation(string vfxName, Coordinate location)
    {
        long uid = 0;
        Rect port = PVPSystem.inst.Map.GetClipViewport();
        Vector3 position = PVPMapData.ConvertTileKXYToPixelPosition(location);
        if (port.Contains(position, true))
        {
            uid = VfxManager.Instance.CreateAndPlay(vfxName, PVPSystem.inst.Map.transform);
            var vfx = VfxManager.Instance.Get(uid);
            vfx.gameObject.transform.localPosition = position;
        }

        return uid;
    }

    /// <summary>
    /// The mode is kept in a field because OnEnterKingdomBlock, which runs later, needs it. If the
    /// creator's city is not cached, alliance member info is requested and the lookup is repeated
    /// in the callback.
    /// </summary>
    public void OnInviteTeleport(TeleportMode teleportMode)
    {
        m_TeleportMode = teleportMode;

        var alliance = PlayerData.inst.allianceData;
        if (alliance != null)
        {
            DB.CityData creatorCityData = DB.DBManager.inst.DB_City.GetByUid(PlayerData.inst.allianceData.creatorId);
            if (creatorCityData == null)
            {
                Hashtable postData = new Hashtable();
                postData["alliance_id"] = PlayerData.inst.allianceId;
                MessageHub.inst.GetPortByAction("Alliance:getAllianceMemberInfo").SendRequest(postData, (rs, orgData) =>
                    {
                        creatorCityData = DB.DBManager.inst.DB_City.GetByUid(PlayerData.inst.allianceData.creatorId);
                        SwitchUI(creatorCityData);
                    }, true);
            }
            else
            {
                SwitchUI(creatorCityData);
            }
        }
        else
        {
            var messageBoxParameter = new MessageBoxWith1Button.Parameter();
            messageBoxParameter.Title = Utils.XLAT("id_uppercase_warning");
            messageBoxParameter.Content = Utils.XLAT("alliance_teleport_not_in_alliance_warning");
            messageBoxParameter.Okay = Utils.XLAT("id_uppercase_okay");
            messageBoxParameter.OkayCallback = null;
            UIManager.inst.OpenPopup("MessageBoxWith1Button", messageBoxParameter);
        }
    }

    /// <summary>
    /// The handler is added before GotoLocation so the block-entered event raised by loading
    /// reaches it, and the manual blocker stays up until OnEnterKingdomBlock hides it. When no
    /// kingdom request is needed, the next step runs right away. The dialog is closed in every
    /// case.
    /// </summary>
    private void SwitchUI(DB.CityData cityData)
    {
        if (GameEngine.Instance.CurrentGameMode != GameEngine.GameMode.PVPMode)
        {
            UIManager.inst.cloud.CoverCloud(() =>
            {
                UIManager.inst.ShowManualBlocker();
                GameEngine.Instance.CurrentGameMode = GameEngine.GameMode.PVPMode;
                PVPMapData.Instance.onEnterKingdomBlock += OnEnterKingdomBlock;
                PVPSystem.inst.Map.GotoLocation(cityData.cityLocation);
            });
        }
        else
        {
            if (PVPMapData.Instance.NeedRequestEnterKingdom(cityData.cityLocation))
            {
                UIManager.inst.ShowManualBlocker();
                PVPMapData.Instance.onEnterKingdomBlock += OnEnterKingdomBlock;
                PVPSystem.inst.Map.GotoLocation(cityData.cityLocation);
            }
            else
            {
                OnEnterKingdomBlock();
            }

        }

        UIManager.inst.CloseDlg();
    }

    /// <summary>
    /// Removes itself from the event so it runs once per SwitchUI. The view then goes one row below
    /// the chosen tile, the middle row of the footprint that spans Y to Y+2.
    /// </summary>
    private void OnEnterKingdomBlock()
    {
        UIManager.inst.HideManualBlocker();
        PVPMapData.Instance.onEnterKingdomBlock -= OnEnterKingdomBlock;
        var alliance = PlayerData.inst.allianceData;
        var creatorCityData = DB.DBManager.inst.DB_City.GetByUid(alliance.creatorId);
        var targetTileData = PVPMapData.Instance.GetNearEmptyTileForCity(creatorCityData.cityLocation);
        if (targetTileData != null)
        {
            PVPSystem.inst.Map.EnterTeleportMode(targetTileData.Location, m_TeleportMode);
            var lookAtLocation = targetTileData.Location;
            lookAtLocation.Y++;
            PVPSystem.inst.Map.GotoLocation(lookAtLocation);
        }
    }
}

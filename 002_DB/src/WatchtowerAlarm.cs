/*
 * Shows a countdown and a tinted warning sprite for one watched march or rally, and drives a red
 * screen flash and a coloured smoke effect on the watchtower building. UpdateEntity activates the
 * object, stores the entity and sets the sprite colour. While the object is enabled,
 * OnSecondHandler runs on every Oscillator second: it refreshes the remaining-time label, then
 * updates both effects. Each smoke colour is created once, on first use, and reused after that.
 * The building effect is only swapped when the computed colour changes.
 */
using System;
using UnityEngine;
using UI;

public class WatchtowerAlarm : MonoBehaviour
{
	#region UI
	public UISprite m_WarningSprite;
	public UILabel m_LeftTimeLabel;
	#endregion

	#region private data

	private bool m_Start;
	private WatchEntity m_Entity;
    private IVfx currentScreenVfx = null;
    private IVfx currentBuildingVfx = null;
    private IVfx redSmokeVfx = null;
    private IVfx greenSmokeVfx = null;
    private IVfx blueSmokeVfx = null;

    /// <summary>
    /// Lazily created on the first read and cached, so later reads return the same effect instance.
    /// The green and blue properties work the same way.
    /// </summary>
    public IVfx RedSmokeVfx
    {
        get
        {
            if (redSmokeVfx == null)
            {
                redSmokeVfx = VfxManager.Instance.Create("Prefab/VFX/fx_red_smoke");
            }
            return redSmokeVfx;
        }
    }

    public IVfx GreenSmokeVfx
    {
        get
        {
            if (greenSmokeVfx == null)
            {
                greenSmokeVfx = VfxManager.Instance.Create("Prefab/VFX/fx_green_smoke");
            }
            return greenSmokeVfx;
        }
    }

    public IVfx BlueSmokeVfx
    {
        get
        {
            if (blueSmokeVfx == null)
            {
                blueSmokeVfx = VfxManager.Instance.Create("Prefab/VFX/fx_blue_smoke");
            }
            return blueSmokeVfx;
        }
    }
	#endregion

    #region UI
	public void UpdateEntity(WatchEntity entity)
	{
		gameObject.SetActive (true);
		m_Entity = entity;
		UpdateTimer (entity);
		ChangeColor (entity);
	}

    public void AddScreenVfx(WatchEntity entity)
    {
        if (currentScreenVfx == null)
        {
            currentScreenVfx = VfxManager.Instance.Create("Prefab/VFX/flash_red");
        }
        // Entities flagged in IgnorMap stop the flash. All others play it on the 2D UI camera,
        // tinted with the entity's colour.
        if (!WatchtowerUtilities.IgnorMap[entity])
        {
            currentScreenVfx.Play(UIManager.inst.ui2DCamera.transform);
            currentScreenVfx.gameObject.GetComponentInChildren<UISprite>().color = ConfigColor(entity);
        }
        else
        {
            currentScreenVfx.Stop();
        }
    }

    public void AddBuildingVfx(WatchEntity entity)
    {
        IVfx newVfx = null;
        Color vfxColor = ConfigColor(entity);
        // A smoke effect is picked only when the colour equals Unity's red, blue or green
        // constant. Any other colour leaves newVfx null, which stops the current smoke and plays
        // nothing.
        if (vfxColor == Color.red)
        {
            newVfx = RedSmokeVfx;
        }
        else if (vfxColor == Color.blue)
        {
            newVfx = BlueSmokeVfx;
        }
        else if (vfxColor == Color.green)
        {
            newVfx = GreenSmokeVfx;
        }
        // The old effect is stopped before the swap. The IsPlaying check below stops the
        // per-second calls from restarting an effect that is already running.
        if(this.currentBuildingVfx != newVfx)
        {
            StopBuildingVfx();
            currentBuildingVfx = newVfx;
        }
        if(currentBuildingVfx != null && CitadelSystem.inst.WatchTower != null && !currentBuildingVfx.IsPlaying)
        {
            currentBuildingVfx.Play(CitadelSystem.inst.WatchTower.transform);
        }
    }

    public void StopBuildingVfx()
    {
        if(currentBuildingVfx != null && currentBuildingVfx.IsAlive && currentBuildingVfx.gameObject != null)
        {
            currentBuildingVfx.Stop();
        }
    }

    public void StopVfx()
    {
        if (currentScreenVfx != null && currentScreenVfx.IsAlive)
        {
            currentScreenVfx.Stop();
        }
    }
	#endregion

	#region private method
	private void UpdateTimer(WatchEntity entity)
	{
		if (m_LeftTimeLabel != null) {
			int level = WatchtowerUtilities.GetWatchtowerLevel();
			// The remaining-time label is visible only at watchtower level 3 or above.
			if (level >= 3) {
				m_LeftTimeLabel.gameObject.SetActive(true);
			} else {
				m_LeftTimeLabel.gameObject.SetActive(false);
			}
		}
	}

	private void ChangeColor(WatchEntity entity)
	{
		// For marches, the sprite is coloured by march type, with isNormalAttack tested before
		// rally_attack. If the march data is missing or no case matches, the colour is left
		// unchanged. Non-march entities get the rally colour. Unlike ConfigColor, this method has
		// a case for fortress_attack.
		if (entity.m_Type == WatchType.March) {
			DB.MarchData dbData = DB.DBManager.inst.DB_March.Get (entity.m_Id);
			if (dbData != null) {
				if (dbData.type == DB.MarchData.MarchType.trade) {
					m_WarningSprite.color = WatchtowerUtilities.TRADE_COLOR;
				}
				else if (dbData.type == DB.MarchData.MarchType.reinforce) {
					m_WarningSprite.color = WatchtowerUtilities.REINFORCE_COLOR;
				}
				else if (dbData.type == DB.MarchData.MarchType.fortress_reinforce) {
					m_WarningSprite.color = WatchtowerUtilities.REINFORCE_COLOR;
				}
				else if (dbData.type == DB.MarchData.MarchType.fortress_attack) {
					m_WarningSprite.color = WatchtowerUtilities.ATTACK_COLOR;
				}
				else if (dbData.type == DB.MarchData.MarchType.scout)
				{
					m_WarningSprite.color = WatchtowerUtilities.SCOUT_COLOR;
				}
				else if (dbData.isNormalAttack) {
					m_WarningSprite.color = WatchtowerUtilities.ATTACK_COLOR;
 				}
				else if (dbData.type == DB.MarchData.MarchType.rally_attack)
				{
					m_WarningSprite.color = WatchtowerUtilities.RALLY_COLOR;
				}
			}
		}
		else {
			m_WarningSprite.color = WatchtowerUtilities.RALLY_COLOR;
		}
	}

	/// <summary>
	/// Returns the colour used by both effects. Non-march entities, missing march data and any
	/// unmatched type all fall through to RALLY_COLOR.
	/// </summary>
	private Color ConfigColor(WatchEntity entity)
	{
		if (entity.m_Type == WatchType.March) {
			DB.MarchData dbData = DB.DBManager.inst.DB_March.Get (entity.m_Id);
			if (dbData != null) {
				if (dbData.type == DB.MarchData.MarchType.trade) {
					return WatchtowerUtilities.TRADE_COLOR;
				}
				if (dbData.type == DB.MarchData.MarchType.reinforce) {
					return WatchtowerUtilities.REINFORCE_COLOR;
				}
				if (dbData.type == DB.MarchData.MarchType.fortress_reinforce) {
					return WatchtowerUtilities.REINFORCE_COLOR;
				}
				if (dbData.type == DB.MarchData.MarchType.scout) {
					return WatchtowerUtilities.SCOUT_COLOR;
				}
				if (dbData.isNormalAttack) {
					return WatchtowerUtilities.ATTACK_COLOR;
				}
				if (dbData.type == DB.MarchData.MarchType.rally_attack) {
					return WatchtowerUtilities.RALLY_COLOR;
				}
			}
		}
		return WatchtowerUtilities.RALLY_COLOR;
	}
	#endregion

	#region monobehaviours
	void OnEnable ()
	{
		// Subscribing here and unsubscribing in OnDisable means only active alarms receive ticks.
		Oscillator.Instance.secondEvent += OnSecondHandler;

		if (m_Start) {
			OnSecondHandler(NetServerTime.inst.ServerTimestamp);
		}
	}
	
	void OnDisable ()
	{
		Oscillator.Instance.secondEvent -= OnSecondHandler;
	}

	void OnSecondHandler (int timeStamp)
	{
		// Entity ids of zero or below are skipped entirely, so neither the label nor the effects
		// update.
		if (m_Entity.m_Id <= 0) {
			return;
		}

		UpdateTimer (m_Entity);
		if (m_Entity.m_Type == WatchType.March) {
			DB.MarchData dbData = DB.DBManager.inst.DB_March.Get (m_Entity.m_Id);
			int watchLevel = WatchtowerUtilities.GetWatchtowerLevel();
			if (dbData != null && watchLevel >= 0) {
				int endTime = dbData.endTime;
				// Negative remaining time is clamped to zero, for example endTime 1000 at
				// timestamp 1010 gives -10 and displays as zero.
				int leftTime = endTime - timeStamp;
				m_LeftTimeLabel.text = Utils.FormatTime (leftTime > 0 ? leftTime : 0, false);
			} 
			else {
				m_LeftTimeLabel.text = string.Empty;
			}
		}
		else {
			DB.RallyData dbData = DB.DBManager.inst.DB_Rally.Get(m_Entity.m_Id);
			int watchLevel = WatchtowerUtilities.GetWatchtowerLevel();
			if (dbData != null && watchLevel >= 0) {
				// Rallies count down to the end of their waiting period rather than to a march end
				// time.
				int endTime = dbData.waitTimeDuration.endTime;
				int leftTime = endTime - timeStamp;
				m_LeftTimeLabel.text = Utils.FormatTime (leftTime > 0 ? leftTime : 0, false);
			} 
			else {
				m_LeftTimeLabel.text = string.Empty;
			}
		}

        AddScreenVfx(m_Entity);
        AddBuildingVfx(m_Entity);
    }
	#endregion
}

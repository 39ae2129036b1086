/*
 * Runs the dragon info dialog and its power/experience panel. DragonPowerItem shows dragon power,
 * experience progress within the current level and a dark/light ratio bar. DragonPropertyDlg
 * mounts a DragonView under dragonRoot on open. On show it subscribes to dragon DB changes and
 * UICamera drag/click events and redraws through UpdateUI. On hide it unsubscribes, and on close
 * it disposes the view. UpdateUI refreshes the labels, skill containers and power item, reloads
 * the model in its idle animation and shows the background matching the dragon's tendency.
 * Dragging on dragonTexture spins dragonRoot.
 */
using UnityEngine;
using DB;
using UI;
using I2.Loc;

public class DragonPowerItem : MonoBehaviour{

    public UILabel              power;
    public UISprite             darkSprite;
    public UISprite             lightSprite;
    public UIProgressBar        expBar;
    public UILabel              exp;
    public UILabel              level;
    public UITexture            powerIcon;
    public UIProgressBar        progressBar;

    public void Clear()
    {
        // Releases the power icon texture that Refresh builds.
        BuilderFactory.Instance.Release(powerIcon);
    }

    public void Refresh()
    {
        power.text = PlayerData.inst.userData.dragon_power.ToString();
        string path = "Texture/Dragon/icon_dragon_power_dark_light_ratio";
        BuilderFactory.Instance.HandyBuild(powerIcon, path, null);

        DragonInfo info = ConfigManager.inst.DB_ConfigDragon.GetDragonInfoByLevel(PlayerData.inst.dragonData.Level);   
        if(expBar != null)
        {
            DragonInfo nextInfo = ConfigManager.inst.DB_ConfigDragon.GetDragonInfoByLevel(PlayerData.inst.dragonData.Level + 1);
            NGUITools.SetActive(expBar.gameObject, true);
            if(nextInfo != null)
            {
                // Experience thresholds in the config are cumulative, so progress is measured from
                // the current level's threshold. For example, info.exp 1000, nextInfo.exp 1500 and
                // Xp 1200 give 200/500 and a bar value of 0.4.
                long curexp = PlayerData.inst.dragonData.Xp - info.exp;
                long nextExp = nextInfo.exp - info.exp;
                float change = (float)curexp / (float)nextExp;
                expBar.value = change;
                exp.text = curexp.ToString() + "/" + nextExp.ToString();
            }
            else
            {
                expBar.value = 1f;
                exp.text = ScriptLocalization.Get("dragon_max_level");
            }
            // Sits inside the expBar check, so the level label updates only when expBar is
            // assigned.
            if(level != null)
                level.text = PlayerData.inst.dragonData.Level.ToString();
        }
        // Shows the complement of the dark progress; a Dark_Progress of 0.3 gives a bar at 0.7.
        progressBar.value = 1f -  PlayerData.inst.dragonData.Skill_cost.Dark_Progress;
    }
}

public class DragonPropertyDlg : Dialog
{
    public UILabel title;
    public UILabel dragonName;
    public UILabel dragonDesc;
    public DragonSkillContainer[] container;
    public DragonPowerItem powerItem;
    public UITexture renameIcon;
    public UITexture dragonTexture;
    public GameObject dragonRoot;
    /// <summary>
    /// Divisor applied to horizontal drag: a delta.x of 10 with factor 2 turns the dragon 5
    /// degrees. Larger values make it turn slower.
    /// </summary>
    public float dragonRotateFactor = 1f;

    private DragonView _dragonView;
    public GameObject nomarlBg;
    public GameObject light_01_bg;
    public GameObject light_02_bg;
    public GameObject dark_01_bg;
    public GameObject dark_02_bg;
    public DragonTendencySkilBar tendencySkillBar;
    /// <summary>
    /// The view is mounted once here, with a scale of 400 and the root's render layer. The model
    /// itself is loaded later in UpdateUI. With no dragonRoot, _dragonView stays null and every
    /// later model call is skipped.
    /// </summary>
    public override void OnOpen(UIControler.UIParameter orgParam)
    {
        base.OnOpen(orgParam);

        if (dragonRoot != null)
        {
            _dragonView = new DragonView();
            _dragonView.Mount(dragonRoot.transform);
            _dragonView.SetPosition(Vector3.zero);

            _dragonView.SetRotation(Quaternion.identity);
            _dragonView.SetScale(new Vector3(400f, 400f, 400f));
            _dragonView.SetRendererLayer(dragonRoot.layer);
        }
    }

    /// <summary>
    /// Hides all five backgrounds, then shows the one matching the tendency. A tendency outside
    /// these cases leaves all five hidden.
    /// </summary>
    private void PlayDragonBg()
    {
        NGUITools.SetActive(nomarlBg, false);
        NGUITools.SetActive(light_01_bg, false);
        NGUITools.SetActive(light_02_bg, false);
        NGUITools.SetActive(dark_01_bg, false);
        NGUITools.SetActive(dark_02_bg, false);
        switch (PlayerData.inst.dragonData.tendency)
        {
            case DragonData.Tendency.normal:
                NGUITools.SetActive(nomarlBg, true);
                break;
            case DragonData.Tendency.pure:
                NGUITools.SetActive(light_01_bg, true);
                break;
            case DragonData.Tendency.shine:
                NGUITools.SetActive(light_02_bg, true);
                break;
            case DragonData.Tendency.swift:
                NGUITools.SetActive(dark_01_bg, true);
                break;
            case DragonData.Tendency.ferocious:
                NGUITools.SetActive(dark_02_bg, true);
                break;
        }
    }


    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        // Handlers are attached before the first UpdateUI, so data changes arriving after this
        // point redraw the dialog.
        AddEventHandler();

        UpdateUI();
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);
        // Detaches the drag, click and data handlers so a hidden dialog no longer reacts to them.
        RemoveEventHandler();
    }

    public override void OnClose(UIControler.UIParameter orgParam)
    {
        if (_dragonView != null)
        {
            _dragonView.Dispose();
            // Setting the field to null makes later null checks in UpdateUI and OnDragonDataChange
            // skip the model.
            _dragonView = null;
        }
        base.OnClose(orgParam);
    }

    private void UpdateUI()
    {
        
        title.text = ScriptLocalization.Get("dragon_info_title");
        dragonName.text = PlayerData.inst.dragonData.Name;
        dragonDesc.text = Utils.GetDragonTendencyDesc(PlayerData.inst.dragonData);
        powerItem.Refresh();
        // Builds the rename icon path from Utils.GetUITextPath plus the item name.
        BuilderFactory.Instance.HandyBuild(renameIcon,Utils.GetUITextPath() +"item_dragon_rename", null, true);
        for(int i = 0; i < container.Length; i++)
        {
            container[i].Refresh();
        }

        powerItem.Refresh();

        if (_dragonView != null)
        {
            // The extra argument 1 is passed to the view-data builder here and in
            // OnDragonDataChange, but not in the popups.
            var vda = DragonUtils.GetDragonViewData(PlayerData.inst.dragonData, 1);
            _dragonView.Load(vda);
            _dragonView.PlayAnimation("idle", 0f);
        }
        PlayDragonBg();
        tendencySkillBar.UpdateUI();
    }

    /// <summary>
    /// Detaches handlers and releases the textures held by the skill containers, the power item and
    /// the rename icon.
    /// </summary>
    private void Clear()
    {
        RemoveEventHandler();

        for(int i = 0; i < container.Length; i++)
        {
            container[i].Clear();
        }
        powerItem.Clear();
        BuilderFactory.Instance.Release(renameIcon);
    }

    public void ResetSkill()
    {
    }

    private void AddEventHandler()
    {
        DBManager.inst.DB_Dragon.onDataChanged += OnDataChanged;
        UICamera.onDrag += OnDragEvent;
        UICamera.onClick += OnClickEvent;
    }

    private void OnDragonDataChange()
    {
        if (_dragonView != null)
        {
            var vda = DragonUtils.GetDragonViewData(PlayerData.inst.dragonData, 1);
            _dragonView.Load(vda);
            _dragonView.PlayAnimation("idle", 0f);
        }
    }

    /// <summary>
    /// The id is ignored: any change to the dragon table redraws the whole dialog.
    /// </summary>
    private void OnDataChanged(long id)
    {
        UpdateUI();
    }

    private void RemoveEventHandler()
    {
        
        // Removal mirrors AddEventHandler. Removing a handler that isn't attached leaves a C#
        // event unchanged, so OnHide can run without a prior OnShow.
        UICamera.onClick -= OnClickEvent;
        UICamera.onDrag -= OnDragEvent;
        DBManager.inst.DB_Dragon.onDataChanged -= OnDataChanged;
    }

    /// <summary>
    /// UICamera.onDrag fires for drags anywhere, so only drags that start on dragonTexture rotate
    /// the model. The angle is -delta.x / dragonRotateFactor around the up axis.
    /// </summary>
    private void OnDragEvent(GameObject go, Vector2 delta)
    {
        if (go != dragonTexture.gameObject)
            return;
        dragonRoot.transform.Rotate(Vector3.up, -delta.x/dragonRotateFactor);
    }

    private void OnClickEvent(GameObject go)
    {
        if (go != dragonTexture.gameObject)
        {
            return;
        }
        if (_dragonView != null)
        {
        }
    }

   public void ChangeDragonName()
    {
        UIManager.inst.OpenPopup("Dragon/DragonRenamePopup");
    }

    public void OnDragonStatsInfoClick(){
        // Passes the config row for the dragon's current level to the stats popup.
        UIManager.inst.OpenPopup(DragonStatsInfoPopup.DRAGON_STATS_INFO_POPUP, new DragonStatsInfoPopup.Parameter{
            dragonInfo = ConfigManager.inst.DB_ConfigDragon.GetDragonInfoByLevel(PlayerData.inst.dragonData.Level)
        });
    }

}

/*
 * Main dragon skill dialog showing the dragon's name, tendency text, power, a 3D model, one
 * DragonSkillContainer per usability and the tendency skill bar. OnOpen creates and mounts the
 * DragonView, subscribes to dragon and dragon-skill data changes and to drags, then draws
 * everything; OnClose disposes the view, clears the containers and unsubscribes. Data-change
 * events only set needRefresh and Update redraws on the next frame, so several changes in one
 * frame cause a single redraw. Dragging on dragonTexture turns dragonRoot about the up axis, while
 * the reset and assign buttons open the item popup and the config dialog.
 */
using DB;
using I2.Loc;
using UI;
using UnityEngine;

public class DragonSkillDlg : Dialog
{
    public UILabel           title;
    public UILabel           dragonName;
    public UILabel           dragonDesc;
    public UITexture         renameIcon;
    public DragonSkillContainer[]  container;
    public DragonPowerItem   powerItem;
    public GameObject        dragonRoot;
    /// <summary>
    /// Created in OnOpen only when dragonRoot is set; every use checks for null.
    /// </summary>
    private DragonView       _dragonView;
    public UITexture         dragonTexture;

    public GameObject        nomarlBg;
    public GameObject        light_01_bg;
    public GameObject        light_02_bg;
    public GameObject        dark_01_bg;
    public GameObject        dark_02_bg;
    public GameObject        resetSkillEffect;
    public UIButton          resetButton;
    public UIButton          assignButton;
    public DragonTendencySkilBar tendencySkillBar;

    /// <summary>
    /// Set by data-change events and cleared at the start of UpdateUI.
    /// </summary>
    private bool             needRefresh;

    /// <summary>
    /// Divisor for drag rotation: with 2, a drag delta.x of 30 turns dragonRoot by -15 degrees
    /// about the up axis.
    /// </summary>
    public float             dragonRotateFactor = 1f;//龙转动速度系数

    /// <summary>
    /// Hides all five backgrounds first and then shows only the one for the dragon's tendency; a
    /// tendency not listed leaves all of them hidden.
    /// </summary>
    void PlayDragonBg()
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

    public override void OnOpen(UIControler.UIParameter orgParam)
    {
        base.OnOpen(orgParam);

        if (dragonRoot != null)
        {
            _dragonView = new DragonView();
            _dragonView.Mount(dragonRoot.transform);
            _dragonView.SetPosition(Vector3.zero);
            _dragonView.SetRotation(Quaternion.identity);
            _dragonView.SetScale(new Vector3(400, 400, 400));
            _dragonView.SetRendererLayer("UI3D");
        }
        
        AddEventHandler();

        UpdateUI();
        
        // One-time guide: a hint is mounted on the assign button and the flag is cleared so it is
        // not mounted again.
        if(LinkerHub.Instance.NeedGuide)
        {
            LinkerHub.Instance.MountHint(assignButton.transform, 0);
            LinkerHub.Instance.NeedGuide = false;
        }
    }

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        // Reloads the model on every show, not only on open, so it matches the current dragon
        // data.
        RefreshDragon();
    }
    public override void OnClose(UIControler.UIParameter orgParam)
    {
        if (_dragonView != null)
        {
            _dragonView.Dispose();
            _dragonView = null;
        }
        base.OnClose(orgParam);
        Clear();
        RemoveEventHandler();
    }

    void Update()
    {
        if (needRefresh)
        {
            UpdateUI();
        }
    }

    void UpdateUI()
    {
        // Cleared first so a change event raised during the redraw still triggers another redraw
        // next frame.
        needRefresh = false;
        // Hidden on every redraw; ResetEffect replays it after a successful reset item use.
        NGUITools.SetActive(resetSkillEffect, false);
        BuilderFactory.Instance.HandyBuild(renameIcon, Utils.GetUITextPath() + "item_dragon_rename", null);
        title.text = ScriptLocalization.Get("dragon_skill_title");
        dragonName.text = PlayerData.inst.dragonData.Name;
        dragonDesc.text = Utils.GetDragonTendencyDesc(PlayerData.inst.dragonData);
        powerItem.Refresh();
        for (int i = 0; i < container.Length; i++)
        {
            container[i].Refresh();
        }

        powerItem.Refresh();

        if (_dragonView != null)
        {
            DragonViewData viewData = DragonUtils.GetDragonViewData(PlayerData.inst.dragonData, 1);
            _dragonView.Load(viewData, true, true);
            _dragonView.PlayAnimation("idle", 0f);
        }
        // The reset button is usable only when the skill DB reports that all skills can be reset.
        resetButton.isEnabled = DBManager.inst.DB_DragonSkill.CanResetAllSKill();

        PlayDragonBg();

        tendencySkillBar.UpdateUI();
    }

    void RefreshDragon()
    {
        if (_dragonView != null)
        {
            DragonViewData viewData = DragonUtils.GetDragonViewData(PlayerData.inst.dragonData, 1);
            _dragonView.Load(viewData, true, true);
            _dragonView.PlayAnimation("idle", 0f);
        }
    }

    private void Clear()
    {
        for (int i = 0; i < container.Length; i++)
        {
            container[i].Clear();
        }
        powerItem.Clear();
        BuilderFactory.Instance.Release(renameIcon);
    }

    void ResetEffect()
    {
        if (resetSkillEffect != null)
        {
            NGUITools.SetActive(resetSkillEffect, false);
            // Switching off then on restarts the effect even when it was already active.
            NGUITools.SetActive(resetSkillEffect, true);
        }
    }

    public void ResetSkill()
    {
        // The reset item comes from this shop entry; the popup lets the player use it or buy and
        // use it.
        ShopStaticInfo shopInfo = ConfigManager.inst.DB_Shop.GetShopData("shopitem_dragon_skill_reset_all");
        UseOrBuyAndUseItemPopup.Parameter param = new UseOrBuyAndUseItemPopup.Parameter();
        param.itemStaticInfo = ConfigManager.inst.DB_Items.GetItem(shopInfo.Item_InternalId);
        param.callback = UseItemCallBack;
        param.titleText = Utils.XLAT("dragon_skill_reset_skill_title");
        param.btnText = Utils.XLAT("dragon_skill_reset_skill_button");
        UIManager.inst.OpenPopup("UseOrBuyAndUseItemPopup", param);
    }

    void UseItemCallBack(bool success, object result)
    {
        // Effect and sound play only when the item use succeeded.
        if (success)
        {
            ResetEffect();
            AudioManager.Instance.PlaySound("sfx_city_dragon_skill_reset_all");
        }
    }

    public void OnHelpBtClick()
    {
        UIManager.inst.OpenPopup("HelpPopup", new HelpPopup.Parameter() { id = "help_dragon_skill" });
    }

    public void DistributeSkill()
    {
        // Removes the guide hint mounted in OnOpen, then opens the config dialog with no
        // parameter, which starts it on tab 0.
        LinkerHub.Instance.DisposeHint(assignButton.transform);
        UIManager.inst.OpenDlg("Dragon/DragonSkillConfigDialog", null, true, true, true);
    }

    void AddEventHandler()
    {
        DBManager.inst.DB_Dragon.onDataChanged += OnDataChanged;
        DBManager.inst.DB_DragonSkill.onDataChanged += OnDataChanged;
        UICamera.onDrag += OnDragEvent;
    }

    void OnDataChanged(long id)
    {
        needRefresh = true;
    }

    void RemoveEventHandler()
    {
        UICamera.onDrag -= OnDragEvent;
        DBManager.inst.DB_Dragon.onDataChanged -= OnDataChanged;
        DBManager.inst.DB_DragonSkill.onDataChanged -= OnDataChanged;
    }

    private void OnDragEvent(GameObject go, Vector2 delta)
    {
        // Drags on any other object are ignored.
        if (go != dragonTexture.gameObject)
        {
            return;
        }

        dragonRoot.transform.Rotate(Vector3.up, -delta.x / dragonRotateFactor);
    }

    public void ChangeDragonName()
    {
        UIManager.inst.OpenPopup("Dragon/DragonRenamePopup", null);
    }
}

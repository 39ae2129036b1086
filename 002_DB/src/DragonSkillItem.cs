/*
 * Drives one dragon skill slot in the UI. SetData fills it from skill config and the shared icon
 * builder. Reresh updates only the level text when another skill of the same group arrives. Empty,
 * Lock, MarkMask and DisplayUpgrade switch the slot between its other looks, and most of them
 * first reset every child through NormalHide. The stored skill_id gates the upgrade arrow and the
 * click, which opens the upgrade popup for the skill's group.
 */
using UnityEngine;
using UI;
using System.Collections.Generic;

public class DragonSkillItem : MonoBehaviour {
    private const string IMAGE_PATH = "Texture/Dragon/";

    public UISprite bg;

    public GameObject lockContent;
    public GameObject skillContent;
    public GameObject levContent;
    public GameObject stateContent;
    public GameObject maskContent;
    
    public UILabel requireLabel;
    public UISprite upgradeArrow;

    public UITexture emptyIcon;
    public UITexture dragonKillIcon;
    public UILabel skillLev;
    public UILabel skillLevState;

    public int GroupId { get; set; }
    /// <summary>
    /// A value of 0 means no skill has been set yet, so the next Reresh takes the full SetData
    /// path.
    /// </summary>
    private long skill_id = 0;

    public bool showState;

    /// <summary>
    /// Reresh only rewrites the level label when the id changes within the same group, for example
    /// 101 to 102 in one group; the icon and state label are left as they are. Ids from a group
    /// whose internalId differs from GroupId are ignored and leave the stored id untouched.
    /// </summary>
    public void Reresh(int skill_id)
    {
        if (this.skill_id == 0)
        {
            SetData(skill_id);
            return;
        }
        if (skill_id == this.skill_id)
        {
            return;
        }
        ConfigDragonSkillMainInfo skillinfo = ConfigManager.inst.DB_ConfigDragonSkillMain.GetSkillMainInfo(skill_id);
        ConfigDragonSkillGroupInfo skillgroupinfo = ConfigManager.inst.DB_ConifgDragonSkillGroup.GetDragonSkillGroupInfo(skillinfo.group_id);
        if (GroupId != skillgroupinfo.internalId) return;

        this.skill_id = skill_id;
        skillLev.text = skillinfo.level.ToString();
    }

    public void SetData(int skill_id)
    {
        // Releases old icons and restores full alpha before anything else, so a slot reused after
        // MarkMask or Empty starts from a known state.
        Clear();
        NormalHide();
        // For a zero or negative id the slot stays fully hidden and the stored skill_id keeps
        // whatever value it had before.
        if (skill_id <= 0) return;

        this.skill_id = skill_id;

        ConfigDragonSkillMainInfo skillinfo = ConfigManager.inst.DB_ConfigDragonSkillMain.GetSkillMainInfo(skill_id);
        ConfigDragonSkillGroupInfo skillgroupinfo = ConfigManager.inst.DB_ConifgDragonSkillGroup.GetDragonSkillGroupInfo(skillinfo.group_id);
        skillLev.text = skillinfo.level.ToString();
        // GroupId is taken from the skill's group_id here, and later Reresh calls compare against
        // it.
        GroupId = skillinfo.group_id;
        // The state label is only written when showState is on and IsForgoten is true: level 0
        // shows "Forgoten" and any other level clears the text. Otherwise the label keeps its
        // previous text.
        if (showState && IsForgoten())
        {
            if (skillinfo.level == 0)
            {
                skillLevState.text = "Forgoten";
            }
            else
            {
                skillLevState.text = string.Empty;
            }
        }
        SetChildVisable(skillContent, true);
        SetChildVisable(levContent, true);

        BuilderFactory.Instance.HandyBuild(dragonKillIcon, skillgroupinfo.IconPath,null);
    }

    /// <summary>
    /// Asks the player's dragon skill data whether the stored id is a set-up skill; the long id is
    /// narrowed to int for that call.
    /// </summary>
    private bool IsForgoten()
    {

        return PlayerData.inst.dragonData.Skills.IsSetupSkill((int)skill_id);
    }

    /// <summary>
    /// Besides freeing both icon textures, this undoes the 0.3 alpha that MarkMask applies to the
    /// slot's own widget.
    /// </summary>
    public void Clear()
    {
        BuilderFactory.Instance.Release(dragonKillIcon);
        BuilderFactory.Instance.Release(emptyIcon);

        var widget = gameObject.GetComponent<UIWidget>();
        if (widget != null)
        {
            widget.alpha = 1f;
        }
    }
   
    /// <summary>
    /// Shows the arrow only for a slot that has been given a positive skill id.
    /// </summary>
    public void DisplayUpgrade() {
        if (skill_id > 0)
        {
            SetChildVisable(upgradeArrow, true);
        }
    }

    /// <summary>
    /// Shows the placeholder icon for a slot type. Each of the four known type strings appends its
    /// icon name to the Texture/Dragon/ folder, and any other string leaves the path as the bare
    /// folder prefix.
    /// </summary>
    public void Empty(string type) {
        NormalHide();
        string path = IMAGE_PATH;
        switch (type)
        {
            case "attack":
                path += "icon_dragon_skill_attack";
                break;

            case "defend":
                path += "icon_dragon_skill_defense";
                break;

            case "gather":
                path += "icon_dragon_skill_gather";
                break;

            case "attack_monster":
                path += "icon_dragon_skill_monster";
                break;
        }
        SetChildVisable(emptyIcon, true);

        BuilderFactory.Instance.HandyBuild(emptyIcon, path, null);
     
    }

    /// <summary>
    /// Dims the slot's widget and hides the level row without hiding the skill icon; call SetData
    /// or Clear to restore alpha.
    /// </summary>
    public void MarkMask() {

        var widget = gameObject.GetComponent<UIWidget>();
        if (widget != null) {
            widget.alpha = 0.3f;
        }

        SetChildVisable(levContent, false);
    }

    /// <summary>
    /// With reqLev above 0 the label shows the localized "dragon_skill_require" text with {num} set
    /// to the level, for example reqLev 12 gives num "12". With 0 or less the label is emptied and
    /// hidden.
    /// </summary>
    public void Lock(int reqLev = 0)
    {
        NormalHide();

        SetChildVisable(requireLabel,reqLev > 0);
        if (requireLabel != null) {
            if (reqLev > 0)
            {
                Dictionary<string, string> param = new Dictionary<string, string>();
                param.Add("num", reqLev.ToString());
                requireLabel.text = I2.Loc.ScriptLocalization.GetWithPara("dragon_skill_require", param);
            }
            else {
                requireLabel.text = string.Empty;
            }
        }
        SetChildVisable(lockContent, true);
    }

    /// <summary>
    /// Resets every optional child to hidden, except stateContent, which follows showState.
    /// </summary>
    private void NormalHide()
    {
        SetChildVisable(emptyIcon, false);
        SetChildVisable(upgradeArrow,false);
        SetChildVisable(levContent,false);
        SetChildVisable(skillContent, false);
        SetChildVisable(levContent, false);
        SetChildVisable(stateContent, showState);
        SetChildVisable(maskContent, false);
        SetChildVisable(requireLabel, false);
        SetChildVisable(lockContent, false);
    }

    /// <summary>
    /// Both overloads accept null references, so slots whose prefab lacks some child still work.
    /// </summary>
    private void SetChildVisable(UIWidget widget, bool visiable = false)
    {
        if (widget != null)
        {
            SetChildVisable(widget.gameObject,visiable);
        }
    }

    private void SetChildVisable(GameObject widget, bool visiable = false)
    {
        if (widget != null)
        {
            NGUITools.SetActive(widget,visiable);
        }
    }

    /// <summary>
    /// Opens the upgrade popup for the skill's whole group, not for the individual level id.
    /// </summary>
    public void OnDragonSkillClick()
    {
        if (skill_id > 0)
        {
            ConfigDragonSkillMainInfo skillinfo = ConfigManager.inst.DB_ConfigDragonSkillMain.GetSkillMainInfo((int)skill_id);
            DragonSkillUpgradePopup.Parameter param = new DragonSkillUpgradePopup.Parameter();
            param.dragonSkillGroupID = skillinfo.group_id;
            UIManager.inst.OpenPopup("Dragon/DragonSkillUpgradePopup", param);
        }
    }
}

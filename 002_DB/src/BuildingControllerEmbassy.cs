/*
 * Keeps a help-collection bubble over the embassy in step with the alliance's pending help
 * requests, and adds the embassy's own ring buttons. OnHelpChanged runs once in Start, again on
 * each AllianceManager onHelpChanged event, and on every later OnEnable. It opens a collection UI
 * when the player is in an alliance with valid helps and none exists, and closes the first one
 * found otherwise. Tapping the bubble calls HelpAll, and its callback plays a sound and shows a
 * success toast.
 */
using UnityEngine;
using System.Collections.Generic;
using MilitaryAffair;
using I2.Loc;
using UI;

public class BuildingControllerEmbassy : BuildingControllerNew
{
    /// <summary>
    /// OnEnable runs before Start on first activation, so this flag keeps that first OnEnable from
    /// refreshing and leaves the initial refresh to Start.
    /// </summary>
    private bool m_Start = false;

    private void Start()
    {
        m_Start = true;

        OnHelpChanged();

        // The refresh above runs before subscribing, so the bubble matches the current state even
        // if no help event ever fires.
        AllianceManager.Instance.onHelpChanged += OnHelpChanged;
    }

    private void OnDestroy()
    {
        AllianceManager.Instance.onHelpChanged -= OnHelpChanged;
    }

    private void OnEnable()
    {
        if(m_Start)
        {
            OnHelpChanged();
        }
    }

    private void OnHelpChanged()
    {
        // Inactive children are included, so a hidden bubble still counts as existing and no
        // second one is opened.
        CollectionUI[] cs = GetComponentsInChildren<CollectionUI>(true);

        if(PlayerData.inst.allianceId > 0)
        {
            int helpCount = PlayerData.inst.allianceData.helps.GetValidHelpCount();

            if (helpCount > 0)
            {
                // A bubble is only opened when none exists, so repeated help events do not stack
                // bubbles.
                if (cs.Length == 0)
                {
                    CityCircleBtnPara ccbPara = new CityCircleBtnPara(AtlasType.Gui_2, "icon_alliance_help", "id_train", new EventDelegate(() =>
                    {
                        AllianceManager.Instance.HelpAll((result, orgData) =>
                        {
                            AudioManager.Instance.StopAndPlaySound("sfx_alliance_help_request");
                            string text = ScriptLocalization.Get("toast_help_success", false);
                            UIManager.inst.toast.Show(text, null, 4f, false);
                        });
                    }), true);
                    CollectionUIManager.Instance.OpenCollectionUI(this.transform, ccbPara, CollectionUIManager.CollectionType.CollectionRes);
                }
            }
            else
            {
                if (cs.Length > 0)
                {
                    cs[0].Close();
                }
            }
        }
        else
        {
            if (cs.Length > 0)
            {
                cs[0].Close();
            }
        }
    }

    public override void AddActionButton(ref List<CityCircleBtnPara> ftl)
    {
        base.AddActionButton(ref ftl);

        ftl.Add(CCBPair["buildingreinforce"]);
        CityCircleBtnPara ccb = new CityCircleBtnPara(AtlasType.Gui_2, "icon_alliance_help", "id_help", new EventDelegate(() =>
            {
                if(PlayerData.inst.allianceId > 0)
                {
                    UIManager.inst.OpenDlg("Alliance/AllianceHelpRequestsDlg",new AllianceHelpRequestDlg.Parameter(){
                        showBack=true,
                    },true,true,true);
                }
                else
                {
                    // Outside an alliance the same help button falls back to the HUD's reinforce
                    // handler instead of the help requests dialog.
                    UIManager.inst.publicHUD.OnReinforceBtnPressed();
                }

            }), true);
        ftl.Add(ccb);
    }
}

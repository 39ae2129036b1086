/*
 * HUD tip for the recommended quest: shows its name and a finished mark, and hides itself when no
 * quest is recommended. While enabled, it refreshes on recommended-quest and quest-data changes.
 * On a claim it plays a claim effect plus a flying effect toward each resource target the reward
 * includes. Clicking a status-0 quest follows its HUD link, and clicking a status-1 quest claims
 * it.
 */
using UnityEngine;
using I2.Loc;

public class QuestTipDlg : MonoBehaviour
{
    private const string hasQuest_vfxPath = "Prefab/VFX/fx_TIps_02";
    private const string claim_vfxPath = "Prefab/VFX/fx_Tip_03";

   
    private const string food_vfxPath = "Prefab/VFX/fx_fly";
    private const string wood_vfxPath = "Prefab/VFX/fx_fly";
    private const string ore_vfxPath = "Prefab/VFX/fx_fly";
    private const string silver_vfxPath = "Prefab/VFX/fx_fly";


    private DB.QuestData2 quest;
    public UILabel questName;
    public UISprite finish;
    public UISprite questIcon;
    private long hasId;
    private IVfx cliamEffect;
    public Transform foodTarget;
    public Transform woodTarget;
    public Transform oreTarget;
    public Transform silverTarget;

    public GameObject hadQuest;
    private IVfx foodEffect;
    private IVfx woodEffect;
    private IVfx oreEffect;
    private IVfx silverEffect;

    /// <summary>
    /// Each of the four resource kinds is checked separately, so one claim can launch several
    /// flying effects.
    /// </summary>
    private void PlayEffect(QuestRewardAgent agent)
    {
        if (agent.HadFoodReward())
        {
            PlayEffect(ref foodEffect, food_vfxPath, foodTarget);
        }
        if (agent.HadOreReward())
        {
            PlayEffect(ref oreEffect, ore_vfxPath, oreTarget);
        }

        if (agent.HadWoodReward())
        {
            PlayEffect(ref woodEffect, wood_vfxPath, woodTarget);
        }
        if (agent.HadSilverReward())
        {
            PlayEffect(ref silverEffect, silver_vfxPath, silverTarget);
        }
    }

    private void StopEffect()
    {
        if (foodEffect != null)
        {
            foodEffect.Stop();
        }
        if (woodEffect != null)
        {
            woodEffect.Stop();
        }
        if (oreEffect != null)
        {
            oreEffect.Stop();
        }
        if (silverEffect != null)
        {
            silverEffect.Stop();
        }
    }

    /// <summary>
    /// Reuses the stored effect when it exists and is idle; otherwise it creates a new one. A new
    /// effect is stored only if the slot was empty, so effects created while the stored one plays
    /// are not kept.
    /// </summary>
    private void PlayEffect(ref IVfx effect, string path, Transform to)
    {
        if (effect != null && !effect.IsPlaying)
        {
            effect.Play(transform);
        }
        else
        {
            MoveVfx moveVfx = null; ;
            moveVfx = VfxManager.Instance.Create(path) as MoveVfx;
            // The effect flies from its own transform to the target, and on arrival OnVfxComplete
            // animates the target's HUDResource.
            moveVfx.from = moveVfx.transform;
            moveVfx.to = to;
            moveVfx.OnMoveCompleteHandler = OnVfxComplete;
            if (effect == null)
            {
                effect = moveVfx;
            }
            moveVfx.Play(this.transform);
        }
    }

    void OnVfxComplete(MoveVfx vfx)
    {
        // Targets without a HUDResource get no animation.
        HUDResource hUDResource = vfx.to.GetComponent<HUDResource>();
        if (hUDResource != null)
            hUDResource.PlayAnimation();
    }

    private void Start()
    {
        Refresh();
    }

    private void OnEnable()
    {
        AddEventHandler();
        Refresh();
    }

    private void OnRecommendChangedHandler(long questId)
    {
        Refresh();
    }

    private void OnDisable()
    {
        if (GameEngine.IsReady())
        {
            RemoveEventHandler();
            StopEffect();
            if (cliamEffect != null)
            {
                cliamEffect.Stop();
            }
        }
    }

    void Refresh()
    {
        if (DB.DBManager.inst.DB_Quest.RecommendQuest != null)
        {
            quest = DB.DBManager.inst.DB_Quest.RecommendQuest;
            UpdateUI();
            VfxManager.Instance.Delete(hasId);
            NGUITools.SetActive(hadQuest, true);
        }
        else
        {
            // With no recommended quest, the handlers are removed and the tip disables itself;
            // OnEnable subscribes again when it is shown.
            RemoveEventHandler();
            gameObject.SetActive(false);
            NGUITools.SetActive(hadQuest, false);
        }
    }

    void AddEventHandler()
    {
        // Removing first keeps each handler subscribed once, even if OnEnable runs repeatedly.
        RemoveEventHandler();
        PlayerData.inst.QuestManager.OnRecommendQuestChanged += OnRecommendChangedHandler;
        DB.DBManager.inst.DB_Quest.onDataChanged += OnRecommendChangedHandler;

        PlayerData.inst.QuestManager.OnQuestClaimed += OnFinishTask;
    }

    private void OnFinishTask(QuestRewardAgent agent)
    {
        // The claim effect is created once and replayed on later claims.
        if (cliamEffect == null)
        {
            cliamEffect = VfxManager.Instance.Create(claim_vfxPath);
        }
        cliamEffect.Play(transform);
        PlayEffect(agent);
    }

    void RemoveEventHandler()
    {
        PlayerData.inst.QuestManager.OnRecommendQuestChanged -= OnRecommendChangedHandler;
        DB.DBManager.inst.DB_Quest.onDataChanged -= OnRecommendChangedHandler;
        PlayerData.inst.QuestManager.OnQuestClaimed -= OnFinishTask;
    }

    private void UpdateUI()
    {
        if (quest.Info != null)
        {
            questName.text = ScriptLocalization.Get(quest.Info.Loc_Name, false);
        }
        else
        {
            questName.text = string.Empty;
        }
        // Status 1 shows the finished mark.
        NGUITools.SetActive(finish.gameObject, quest.Status == 1);
    }

    public void OnClickHandler()
    {
        long idx = quest.QuestID;
        if (quest.Status == 0)
        {
            // A missing link entry does nothing.
            var linkHUD = ConfigManager.inst.DB_QuestLinkHud.GetQuestLinkHudInfo(quest.Info.LinkHudId);
            if (linkHUD != null)
            {
                LinkerHub.Instance.Distribute(linkHUD.Param);
            }
        }
        else if (quest.Status == 1)
        {
            PlayerData.inst.QuestManager.ClaimQuest(idx);
        }
    }
}

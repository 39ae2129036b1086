/*
 * Fills one reward slot with a sprite icon, the amount in short-thousands format and a localized
 * reward name. Rewards matched by IsTexture show a loaded texture instead of the sprite, and Clear
 * releases that texture.
 */
using System;
using UnityEngine;
using I2.Loc;


public class QuestRewardSlotEmpire : MonoBehaviour {
    private QuestReward _reward;
	[SerializeField]
	private Panel panel;



	[Serializable]
	protected class Panel
	{
		public UISprite icon;
		public UILabel type;
		public UILabel amount;
       
        public UISprite big_icon;
        public UITexture itemIcon; 
        public UILabel rewardName;
	}

    public void Setup(QuestReward reward)
    {
        // Must be stored first, because IsTexture reads _reward.
        _reward = reward;
        panel.icon.spriteName = reward.GetRewardIconName();
        panel.amount.text = Utils.FormatShortThousands(reward.GetValue());
        panel.rewardName.text = ScriptLocalization.Get(reward.GetRewardTypeName(), false);
        if (IsTexture)
        {
            BuilderFactory.Instance.HandyBuild(panel.itemIcon, reward.GetRewardIconName());
            NGUITools.SetActive(panel.icon.gameObject, false);
            NGUITools.SetActive(panel.itemIcon.gameObject, true);
        }
        else
        {
            NGUITools.SetActive(panel.icon.gameObject, true);
            NGUITools.SetActive(panel.itemIcon.gameObject, false);
        }
    }

    private bool IsTexture
    {
        get
        {
            // These five reward types use a texture; any other type, or null, uses the sprite.
            return _reward is ConsumableReward || _reward is ExperienceReward || _reward is AllianceFundReward || _reward is AllianceXPReward || _reward is AllianceHonourReward;
        }
    }
    public void Clear()
    {
        BuilderFactory.Instance.Release(panel.itemIcon);
    }
}

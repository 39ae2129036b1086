/*
 * Fills one reward row from a QuestReward: sprite icon, localized type and value text. Consumable
 * rewards show a texture loaded from the icon name instead of the sprite, and Clear releases that
 * texture.
 */
using System;
using UnityEngine;
using I2.Loc;


public class QuestRewardSlot : MonoBehaviour {

	[SerializeField]
	private Panel panel;



	/// <summary>
	/// Serialized group of the row's widgets, set in the inspector through the private panel field.
	/// </summary>
	[Serializable]
	protected class Panel
	{
		public UISprite icon;
		public UILabel type;
		public UILabel amount;
		public UITexture itemIcon;
	}

    public void Setup(QuestReward reward)
    {
        panel.icon.spriteName = reward.GetRewardIconName();
		panel.type.text = ScriptLocalization.Get(reward.GetRewardTypeName(), false);
		panel.amount.text =reward.GetValueText();
        if (reward is ConsumableReward)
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

    public void Clear()
    {
        BuilderFactory.Instance.Release(panel.itemIcon);
    }
}

using System.Collections.Generic;
using UnityEngine;

namespace UICompnent
{
	/// <summary>
	/// Lists what a task needs (RequireComponentData), one icon a requirement with its name and
	/// amount: the forge queue, steel, or an item. An element with showOwnMessage shows what the
	/// player has against what is needed, in red while it falls short; any other shows the amount
	/// needed.
	/// </summary>
	public class RequireComponent : ComponentRenderBase
	{
		private const string SHORT_COLOR = "[e71200]";
		private const string COLOR_END = "[-]";

		public IconGroup iconGroup;

		public override void Init()
		{
			RequireComponentData requireData = data as RequireComponentData;
			List<IconData> icons = new List<IconData>();
			for (int i = 0; i < requireData.requirements.Count; i++)
			{
				RequireComponentData.RequireElement element = requireData.requirements[i];
				icons.Add(new IconData(GetImagePath(element), GetName(element), GetAmountText(element)));
			}
			iconGroup.CreateIcon(icons);
		}

		public override void Dispose()
		{
			iconGroup.Clear();
		}

		private static string GetImagePath(RequireComponentData.RequireElement element)
		{
			switch (element.type)
			{
				case RequireComponentData.Requirement.QUEUE:
					return "Texture/BuildingConstruction/item_speed_ups";
				case RequireComponentData.Requirement.STEEL:
					return "Texture/BuildingConstruction/steel_icon";
				default:
					return ConfigManager.inst.DB_Items.GetItem(element.internalId).ImagePath;
			}
		}

		private static string GetName(RequireComponentData.RequireElement element)
		{
			switch (element.type)
			{
				case RequireComponentData.Requirement.QUEUE:
					return Utils.XLAT("id_uppercase_queue");
				case RequireComponentData.Requirement.STEEL:
					return Utils.XLAT("id_uppercase_steel");
				default:
					return ConfigManager.inst.DB_Items.GetItem(element.internalId).LocName;
			}
		}

		/// <summary>
		/// The free forge queues, the user's steel, or the count of the item in the bag.
		/// </summary>
		private static long GetOwn(RequireComponentData.RequireElement element)
		{
			switch (element.type)
			{
				case RequireComponentData.Requirement.QUEUE:
					return EquipmentManager.Instance.GetOwnForgeQueue();
				case RequireComponentData.Requirement.STEEL:
					return PlayerData.inst.userData.currency.steel;
				default:
					return ItemBag.Instance.GetItemCount(element.internalId);
			}
		}

		/// <summary>
		/// "own/need", e.g. "[e71200]3[-]/5" for 3 of 5; just "5" without showOwnMessage.
		/// </summary>
		private static string GetAmountText(RequireComponentData.RequireElement element)
		{
			long need = (long)Mathf.Ceil(element.need);
			string needText = Utils.ConvertNumberToNormalString(need);
			if (!element.showOwnMessage)
			{
				return needText;
			}
			long own = GetOwn(element);
			string ownText = Utils.ConvertNumberToNormalString(own);
			if (own < need)
			{
				ownText = SHORT_COLOR + ownText + COLOR_END;
			}
			return ownText + "/" + needText;
		}
	}
}

using System;
using UnityEngine;

/// <summary>
/// Grid cell for one forge scroll: its icon in the frame of its quality, its name and how many the
/// bag holds. A click reports the cell through OnSelectedHandler.
/// </summary>
public class EquipmentScrollComponent : ComponentRenderBase
{
	public Action<EquipmentScrollComponent> OnSelectedHandler;

	public UITexture icon;

	public UITexture background;

	public UILabel nameLabel;

	public UILabel amount;

	public GameObject selected;

	public ConfigEquipmentScrollInfo scrollInfo;

	public override void Init()
	{
		EquipmentScrollComponetData scrollData = data as EquipmentScrollComponetData;
		scrollInfo = scrollData.scrollInfo;
		BuilderFactory.Instance.Build(icon, scrollData.ItemInfo.ImagePath, null, true);
		BuilderFactory.Instance.Build(background, ConfigEquipmentMainInfo.FRAME_PATH_PREFIX + scrollInfo.quality, null, true);
		if (nameLabel != null)
		{
			nameLabel.text = scrollData.ItemInfo.LocName;
		}
		if (amount != null)
		{
			amount.text = ItemBag.Instance.GetItemCount(scrollInfo.itemID).ToString();
		}
		Select = false;
	}

	public override void Dispose()
	{
		BuilderFactory.Instance.Release(icon);
		BuilderFactory.Instance.Release(background);
	}

	public bool Select
	{
		set
		{
			if (selected != null)
			{
				selected.SetActive(value);
			}
		}
	}

	public void OnClick()
	{
		if (OnSelectedHandler != null)
		{
			OnSelectedHandler(this);
		}
	}
}

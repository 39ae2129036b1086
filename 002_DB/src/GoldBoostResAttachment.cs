using UnityEngine;

/// <summary>
/// City circle-button attachment that shows a gold amount: the text it is given, or the gold that
/// finishes the remaining time at once, counted down each second while the circle is open.
/// </summary>
public class GoldBoostResAttachment : CityTouchCircleBtnAttachment
{
	public class GBRAData : CityTouchCircleBtnAttachment.AttachmentData
	{
		public string content;
		public int remainTime;
	}

	public UILabel cost;

	private float _endTime = -1f;

	public override void SeedData(AttachmentData ad)
	{
		// Data of any other type is ignored and leaves the label unchanged.
		GBRAData data = ad as GBRAData;
		if (data == null)
		{
			return;
		}
		if (!string.IsNullOrEmpty(data.content))
		{
			_endTime = -1f;
			cost.text = data.content;
		}
		else
		{
			_endTime = Time.time + data.remainTime;
			ShowCost();
		}
	}

	void Update()
	{
		if (_endTime >= 0f)
		{
			ShowCost();
		}
	}

	private void ShowCost()
	{
		int left = Mathf.CeilToInt(_endTime - Time.time);
		cost.text = ItemBag.CalculateCost(left).ToString();
	}
}

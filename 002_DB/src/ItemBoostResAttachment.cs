/*
 * A circle-button attachment that shows a header text and a type sprite taken from IBRAData; other
 * data types leave it unchanged.
 */
using UnityEngine;

public class ItemBoostResAttachment : CityTouchCircleBtnAttachment
{
	public class IBRAData : CityTouchCircleBtnAttachment.AttachmentData
	{
		public string content;
		public string typename;
	}

	public UILabel header;
	public UISprite type;

    public override void SeedData(AttachmentData ad)
    {
        IBRAData data = ad as IBRAData;
		if (data != null)
		{
			header.text = data.content;
			type.spriteName = data.typename;
		}
    }
}

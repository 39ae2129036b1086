using UnityEngine;

/// <summary>
/// Base of the views hung on a city circle button (a cost, a boost text...): the button seeds its
/// attachment with the data its parameter carries.
/// </summary>
public abstract class CityTouchCircleBtnAttachment : MonoBehaviour
{
	public class AttachmentData
	{
	}

	public abstract void SeedData(AttachmentData ad);
}

/// <summary>
/// One button of the circle around a city building, or of a building's collection prompt: its icon,
/// its label's localization key, what a tap does, whether it can be tapped, and an optional
/// attachment view seeded with its data. isActive off leaves it out of the circle; needEffect marks
/// the button a hint points at; a button with a refreshTime above 0 gives its place to refreshPara
/// once that many seconds have passed.
/// </summary>
public class CityCircleBtnPara
{
	public AtlasType atlasType;
	public string spriteName;
	public string locKey;
	public EventDelegate ed;
	public bool enable;
	public string subLocKey;
	public UnityEngine.GameObject attachment;
	public CityTouchCircleBtnAttachment.AttachmentData attachmentData;
	public bool isActive = true;
	public bool needEffect;
	public float refreshTime;
	public CityCircleBtnPara refreshPara;

	public CityCircleBtnPara(AtlasType atlasType, string spriteName, string locKey, EventDelegate ed, bool enable, string subLocKey = null, UnityEngine.GameObject attachment = null, CityTouchCircleBtnAttachment.AttachmentData attachmentData = null)
	{
		this.atlasType = atlasType;
		this.spriteName = spriteName;
		this.locKey = locKey;
		this.ed = ed;
		this.enable = enable;
		this.subLocKey = subLocKey;
		this.attachment = attachment;
		this.attachmentData = attachmentData;
	}
}

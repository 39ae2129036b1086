using UnityEngine;

/// <summary>
/// One row of the notification settings: the category's title and description and a toggle that
/// switches that notification type on or off. A change of the toggle that differs from the saved
/// setting is sent through NotificationManager.
/// </summary>
public class NotificationSettingItem : MonoBehaviour
{
	public UILabel title;
	public UILabel desc;
	public UIToggle toggle;

	/// <summary>
	/// The notification type of this row (1 war, 2 train, 3 mail, 4 alliance, 5 misc, 6 alliance
	/// chat, 7 GVE).
	/// </summary>
	public int type;

	public bool Selected
	{
		get
		{
			return toggle.value;
		}
		set
		{
			toggle.value = value;
		}
	}

	void Start()
	{
		EventDelegate.Add(toggle.onChange, OnToggleChanged);
	}

	/// <summary>
	/// The toggle may report its first state, which matches the saved setting, so only a change
	/// by the player is saved.
	/// </summary>
	void OnToggleChanged()
	{
		bool isOpen = toggle.value;
		if (isOpen != NotificationManager.Instance.IsOpen(type))
		{
			NotificationManager.Instance.SaveSetting(type, isOpen);
		}
	}
}

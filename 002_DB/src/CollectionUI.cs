using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The prompt floating over a city building that has something to collect: a tap runs the
/// button's action and closes the prompt.
/// </summary>
public class CollectionUI : MonoBehaviour
{
	public UISprite icon;
	public UIButton button;

	private CityCircleBtnPara _para;

	public void SetData(CityCircleBtnPara para)
	{
		_para = para;
		icon.spriteName = para.spriteName;
		button.isEnabled = para.enable;
		button.onClick.Clear();
		button.onClick.Add(new EventDelegate(OnCollect));
	}

	private void OnCollect()
	{
		if (_para.ed != null)
		{
			EventDelegate.Execute(new List<EventDelegate> { _para.ed });
		}
		Close();
	}

	public void Close()
	{
		CollectionUIManager.Instance.OnClosed(this);
		Destroy(gameObject);
	}
}

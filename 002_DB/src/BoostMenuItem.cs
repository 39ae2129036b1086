using UnityEngine;

/// <summary>
/// One row of a BoostContainer: a boost type's icon and name and, while a boost of that type
/// runs, its remaining time and the share of it left. A click opens the type's boost items
/// through the owning container.
/// </summary>
public class BoostMenuItem : MonoBehaviour
{
	public UITexture icon;
	public UILabel boostName;
	public UIProgressBar progressBar;
	public UILabel remainTime;
	public GameObject line;

	[HideInInspector]
	public BoostContainer ower;

	private BoostStaticInfo _info;
	private BoostContainerData _data;

	public void SetBoostItem(BoostStaticInfo info, BoostContainerData data)
	{
		_info = info;
		_data = data;
		BuilderFactory.Instance.HandyBuild(icon, Utils.GetUITextPath() + data.GetIcon(info.Type), null);
		boostName.text = data.GetName(info.Type);
		RefreshState();
	}

	public void SetLineVisiable(bool visible)
	{
		NGUITools.SetActive(line, visible);
	}

	public void Clear()
	{
		BuilderFactory.Instance.Release(icon);
		_info = null;
		_data = null;
	}

	private void Update()
	{
		if (_data != null)
		{
			RefreshState();
		}
	}

	private void RefreshState()
	{
		bool started = _data.CheckBoostIsStart(_info.Type);
		NGUITools.SetActive(progressBar.gameObject, started);
		NGUITools.SetActive(remainTime.gameObject, started);
		if (started)
		{
			progressBar.value = _data.GetProgreeValue(_info.Type);
			remainTime.text = Utils.FormatTime(_data.GetBoostRemainTime(_info.Type));
		}
	}

	private void OnClick()
	{
		if (_info != null && ower != null && ower.OnBoostContainerClick != null)
		{
			ower.OnBoostContainerClick(_data.Type, _info.Type);
		}
	}
}

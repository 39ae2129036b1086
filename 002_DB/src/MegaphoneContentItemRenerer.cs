/*
 * Shows one chat line that scrolls sideways when too long and removes itself after a set number of
 * Oscillator ticks. SetData sizes the clip region, measures the content, reads the lifetime from
 * the megaphone_duration config (20 when absent), starts MoveContent and subscribes Process. When
 * the count reaches zero, or when OnCloseHandler is called, FadeOut stops the tween and
 * OnFinishHandler unsubscribes and hands the item to OnFinish.
 */
using System;
using UnityEngine;

public class MegaphoneContentItemRenerer : MonoBehaviour
{
	public UILabel userName;

	public UILabel content;

	public UIPanel panel;

	public UISprite bg;

	public Action<MegaphoneContentItemRenerer> OnFinish;

	public Vector3 startPos = new Vector3(660f, 0f, 0f);

	private int lifeTime = 20;

	private int duration = 10;

	private Vector2 ContentSize = Vector2.zero;

	private void AddEventHandler()
	{
		Oscillator.Instance.secondEvent += Process;
	}

	private void RemoveEventHandler()
	{
		Oscillator.Instance.secondEvent -= Process;
	}

	private void Process(int time)
	{
		lifeTime--;
		if (lifeTime <= 0)
		{
			RemoveEventHandler();
			FadeOut();
		}
	}

	private void OnFinishHandler()
	{
		RemoveEventHandler();
		if (OnFinish != null)
		{
			OnFinish(this);
			base.gameObject.transform.localScale = Vector3.one;
		}
	}

	private void ResetScrollView()
	{
		Vector4 baseClipRegion = panel.baseClipRegion;
		// The clip width is what remains of the background after subtracting 180 and the name
		// width. A background of 800 and a name of 120 give 500, centred at x 250.
		int num = bg.width - 180;
		num -= userName.width;
		baseClipRegion.z = num;
		baseClipRegion.x = num / 2;
		panel.baseClipRegion = baseClipRegion;
	}

	public void SetData(MegaphoneContent data)
	{
		userName.text = data.UserName + " : ";
		ResetScrollView();
		content.text = data.Content;
		Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(content.transform, true);
		ContentSize.x = bounds.size.x;
		ContentSize.y = bounds.size.y;
		GameConfigInfo data2 = ConfigManager.inst.DB_GameConfig.GetData("megaphone_duration");
		if (data2 != null)
		{
			lifeTime = data2.ValueInt;
		}
		else
		{
			lifeTime = 20;
		}
		MoveContent();
		AddEventHandler();
	}

	public void OnCloseHandler()
	{
		FadeOut();
	}

	private void FadeOut()
	{
		iTween.Stop(content.gameObject);
		OnFinishHandler();
	}

	private void OnCompleteHandler()
	{
		MoveContent();
	}

	public void MoveContent()
	{
		// Text wider than the clip starts at the clip's right edge and slides linearly for
		// duration seconds to startPos.x minus its width. iTween's oncomplete then calls
		// OnCompleteHandler, which restarts the slide, so it loops until FadeOut stops it.
		if (ContentSize.x > panel.baseClipRegion.z)
		{
			Vector3 localPosition = startPos;
			localPosition.x = panel.baseClipRegion.z;
			content.transform.localPosition = localPosition;
			Vector3 vector = startPos;
			vector.x = startPos.x - ContentSize.x;
			iTween.MoveTo(content.gameObject, iTween.Hash("x", vector.x, "time", duration, "easetype", "Linear", "isLocal", true, "oncompletetarget", base.gameObject, "oncomplete", "OnCompleteHandler"));
		}
		else
		{
			Vector3 localPosition2 = content.transform.localPosition;
			localPosition2.x = startPos.x;
			content.transform.localPosition = localPosition2;
		}
	}
}

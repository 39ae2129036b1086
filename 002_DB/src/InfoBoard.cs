/*
 * A banner that repeatedly slides in a localized message and hides it again. Init sizes the board
 * to the printed text plus padding and hooks a per-second tick. Every showtime plus hidetime
 * ticks, the banner is shown and widened by a tween over showtime minus 3 seconds; HideHint then
 * hides it 3 seconds later.
 */
using UnityEngine;
using System.Collections;
using I2.Loc;

public class InfoBoard : MonoBehaviour
{
	public UILabel banner;
	public UISprite board;

	public int showtime;
	public int hidetime;

	private int boardwidth;

	private int tick;
	public void Init(string content)
	{
		banner.text = ScriptLocalization.Get(content, false);
		boardwidth = (int)banner.printedSize.x;
		board.width = boardwidth + 85;
		Oscillator.Instance.secondEvent -= Ticks;
		Oscillator.Instance.secondEvent += Ticks;
		OnShiftComplete();
	}

	void Ticks(int obj)
	{
		tick++;
		// E.g. showtime 10 and hidetime 20 show the banner every 30 ticks, widening it over 7
		// seconds.
		if (tick % (hidetime + showtime) == 0)
		{
			banner.gameObject.SetActive(true);
			banner.width = 0;
			board.gameObject.SetActive(true);
			Hashtable tableArgs = iTween.Hash("from", 0, "to", 1, "time", showtime - 3, "onupdate", "Shift", "oncomplete", "OnShiftComplete", "easetype", "Linear");
			iTween.ValueTo(this.gameObject, tableArgs);
		}
	}

	private void Shift(float value)
	{
		banner.width = (int)(boardwidth*value);
	}

	void OnShiftComplete()
	{
		StartCoroutine(HideHint());
	}

	void OnDestroy()
	{
		Oscillator.Instance.secondEvent -= Ticks;
	}

	IEnumerator HideHint()
	{
		yield return new WaitForSeconds(3f);
		banner.gameObject.SetActive(false);
		board.gameObject.SetActive(false);
	}
}

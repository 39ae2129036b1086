/*
 * Fills one row of the alliance donation ranking from an AllianceDonateRankItemData and picks its
 * background: a medal background for ranks 1 to 3, or one of two plain backgrounds chosen by list
 * position for later ranks.
 */
using UnityEngine;

public class AllianceDonateRankItem : MonoBehaviour
{
	public UITexture playerIcon;
	public UISprite normalBg_1;
	public UISprite normalBg_2;
	public UISprite firstBg;
	public UISprite secondBg;
	public UISprite thirthBg;

	public UILabel rank;
	public UILabel playerName;
	public UILabel donation;
	public UILabel contruction;
	public UILabel honor;
	public void SetData(AllianceDonateRankItemData data,int index)
	{
		BuilderFactory.Instance.HandyBuild(playerIcon, "Texture/Hero/Portrait_Icon/player_portrait_icon_" + data.Portrait);
		playerName.text = data.Name;
		donation.text = Utils.FormatThousands(data.Donation.ToString());
		honor.text = Utils.FormatThousands(data.Honor.ToString());
		contruction.text = Utils.FormatThousands(data.Alliance_EXP.ToString());
		rank.text = data.Rank.ToString ();
		// All five backgrounds are hidden first so a reused row never keeps the background of its
		// previous rank.
		HideBg ();
		if (data.Rank > 3)
		{
            // Rows past rank 3 alternate by index parity: index 4 shows normalBg_1 and index 5
            // shows normalBg_2. A rank of 0 or below matches no branch and is left with no
            // background.
            NGUITools.SetActive(normalBg_1.gameObject, index % 2 == 0);
            NGUITools.SetActive(normalBg_2.gameObject, index % 2 > 0);
		}
		else
		{
			if(data.Rank==1)
                NGUITools.SetActive(firstBg.gameObject, true);
			else if(data.Rank==2)
                NGUITools.SetActive(secondBg.gameObject, true);
			else if(data.Rank==3)
                NGUITools.SetActive(thirthBg.gameObject, true);
		}
	}

	public void Clear()
	{
		BuilderFactory.Instance.Release (playerIcon);
	}

	private void HideBg()
	{
        NGUITools.SetActive(normalBg_1.gameObject, false);
        NGUITools.SetActive(normalBg_2.gameObject, false);
        NGUITools.SetActive(firstBg.gameObject, false);
        NGUITools.SetActive(secondBg.gameObject, false);
        NGUITools.SetActive(thirthBg.gameObject, false);
	}
}

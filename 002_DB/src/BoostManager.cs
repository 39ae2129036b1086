/*
 * Lazily created singleton for boost helpers. It lists the on-sale boost configs of a category,
 * checks the player's peace shield, and puts actions that would break the shield behind a
 * confirmation. The item-id overloads at the end return false or zero for any id.
 */
using System;
using System.Collections.Generic;
using UI;
using I2.Loc;

public class BoostManager
{
	static BoostManager _instance;
	public static BoostManager Instance
	{
		get
		{
			if(_instance == null)
				_instance = new BoostManager ();
			return _instance;
		}
	}

	public List<BoostStaticInfo>  GetBoostStaticInfoByCategory(BoostCategory category)
	{
		List<BoostStaticInfo> list = new List<BoostStaticInfo> ();
		foreach(BoostStaticInfo info in ConfigManager.inst.DB_Boosts.Item2Boosts.Values)
		{
			if (info.Category == category && info.OnSale) {
				list.Add (info);
			}
		}

		return list;
	}

	public bool HadPeaceShield()
	{
		// A non-zero peace-shield job id counts as an active shield.
		return PlayerData.inst.playerCityData.peaceShieldJobId != 0;
	}

	public void ShowPeaceShieldWarning(Action callBack)
	{
		// With a shield, callBack runs only if the player presses the right (yes) button; the left
		// button does nothing. Without a shield, callBack runs at once.
		if(PlayerData.inst.playerCityData.peaceShieldJobId != 0)
		{
			UIManager.inst.OpenPopup("ConfirmWithPeaceShield", new DoubleButtonPopup.Parameter
				{
					setType = DoubleButtonPopup.SetType.Title | DoubleButtonPopup.SetType.Description | DoubleButtonPopup.SetType.LeftButton | DoubleButtonPopup.SetType.RightButton,
					title = ScriptLocalization.Get("id_uppercase_confirm",false),
					description = ScriptLocalization.Get("item_boost_peaceshield_break_confirm_description",false),
					leftButtonText = ScriptLocalization.Get("id_uppercase_no",false),
					rightButtonText = ScriptLocalization.Get("id_uppercase_yes",false),
					leftButtonClickEvent = null,
					rightButtonClickEvent = () =>
						{
							 if(callBack != null)
								callBack ();
						}
				});
		}
		else
		{
			if(callBack != null)
				callBack();
		}
	}

	public bool CheckBoostIsStart(int item_internalId)
	{
		return false;
	}

	public float GetProgreeValue(int item_internalId)
	{
		return 0;
	}

	public int GetBoostRemainTime(int item_internalId)
	{
		return 0;
	}

}

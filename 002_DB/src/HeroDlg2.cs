/*
 * Hero dialog window that switches a left area (item info or production stats) and a right area
 * (item inventory or combat stats) by enum, with none on both sides as the default view. The none
 * state shows the 3D hero model, the UI 3D camera and the main hero panel, and resets the tabs to
 * the first one. OnCreate initializes the main panel and the hero model once, and each OnOpen
 * returns to the default view.
 */
using UnityEngine;
using DB;
using UI;
using Data;

public class HeroDlg2 : Dialog
{
	public enum HeroLeftType
	{
		none,
		itemInfo,
		heroStats
	}

	public enum HeroRightType
	{
		none,
		itemInventory,
		heroStats
	}

	public GameObject leftArea;
	public GameObject rightArea;
	public GameObject equipmentGrid;
	public GameObject backButton;
	public HeroInformationDlg infoDlg;
	public HeroStatDlg leftStatDlg;
	public HeroStatDlg rightStatDlg;
	public HeroModelDlg heroModelDlg;

	public UILabel leftFrameTitle;
	public UILabel rightFrameTitle;
	const string _leftStatText = "PRODUCTION BOOSTS";
	const string _leftItemText = "SELECT AN ITEM";
	const string _rightStatText = "COMBAT BOOSTS";

	public GameObject titleBar;
	public HeroMainDlg mainDlg;
	public HeroItemFilter equipmentFilter;
	public PageTabsMonitor tabs;

	/// <summary>
	/// Left view last chosen through SelectLeftArea; ClickStatistics reads it to toggle, and the
	/// right side keeps no such record.
	/// </summary>
	HeroLeftType _currentLeftType;

	public void Init()
	{
		mainDlg.Init();
		heroModelDlg.Init();
	}

	public void EnableStatsTab()
	{
		mainDlg.gameObject.SetActive(false);
		SelectLeftArea(HeroLeftType.heroStats);
		SelectRightArea(HeroRightType.heroStats);
	}

	public void EnableMainTab()
	{
		mainDlg.gameObject.SetActive(true);
		SelectLeftArea(HeroLeftType.none);
		SelectRightArea(HeroRightType.none);
	}

	public void OnEnable()
	{
		
	}

	public void OnDisable()
	{
		
	}

	public void SelectLeftArea(HeroLeftType selectedType)
	{
		leftArea.SetActive(!(selectedType == HeroLeftType.none));

		_SetLeftDlg(selectedType);

		_currentLeftType = selectedType;
	}

	public void SelectRightArea(HeroRightType selectedType)
	{
		rightArea.SetActive(!(selectedType == HeroRightType.none));

		_SetRightDlg(selectedType);
	}

	private void _SetLeftDlg(HeroLeftType dialog)
	{
		leftArea.SetActive(!(dialog == HeroLeftType.none));
		heroModelDlg.gameObject.SetActive(dialog == HeroLeftType.none);

		//reset main menu tabs since you cannot enter into the inventory from other tabs
		if (dialog == HeroLeftType.none)
		{
			tabs.SetCurrentTab(0, true);
		}

		// The 3D camera runs only while the hero model is shown.
		UIManager.inst.ui3DCamera.gameObject.SetActive(dialog == HeroLeftType.none);

		//statistics dlg
		leftStatDlg.gameObject.SetActive(dialog == HeroLeftType.heroStats);

		//titles
		if(dialog == HeroLeftType.heroStats)
		{
			// The stats view gets "PRODUCTION BOOSTS"; every other left view, none included, gets
			// "SELECT AN ITEM".
			leftFrameTitle.text = _leftStatText;
		}
		else if (leftFrameTitle != null)
		{
			leftFrameTitle.text = _leftItemText;
		}

		//item info
		infoDlg.gameObject.SetActive(dialog == HeroLeftType.itemInfo);
		titleBar.SetActive(dialog == HeroLeftType.itemInfo);
		
	}

	private void _SetRightDlg(HeroRightType dialog)
	{
		rightArea.SetActive(!(dialog == HeroRightType.none));

		//main hero dialog (editing/equip items)
		mainDlg.gameObject.SetActive(dialog == HeroRightType.none);

		// Back to the normal main panel: refresh it, show the tabs and hide the equipment grid and
		// the back button.
		if(dialog == HeroRightType.none)
		{
			//switch main dlg to normal view
			mainDlg.Fresh();

			//toggle equipment slot activation
			tabs.gameObject.SetActive(true);
			equipmentGrid.SetActive(false);
			backButton.SetActive(false);
		}

		//equipment inventory
		equipmentFilter.gameObject.SetActive(dialog == HeroRightType.itemInventory);
		equipmentFilter.filterArrows.SetActive(dialog == HeroRightType.itemInventory);

		//statistics dlg
		rightStatDlg.gameObject.SetActive(dialog == HeroRightType.heroStats);

		// The right title changes only for stats; other views keep whatever text it already had.
		if (dialog == HeroRightType.heroStats)
		{
			rightFrameTitle.text = _rightStatText;
		}
	}

	public void SelectDefaultDlg()
	{
		SelectLeftArea(HeroLeftType.none);
		SelectRightArea(HeroRightType.none);
	}

	/// <summary>
	/// Toggles the left stats view on and off; from item info it switches to stats.
	/// </summary>
	public void ClickStatistics()
	{
		if (_currentLeftType != HeroLeftType.heroStats)
		{
			SelectLeftArea(HeroLeftType.heroStats);
		}
		else
		{
			SelectLeftArea(HeroLeftType.none);
		}
	}

	public override void OnCreate(UIControler.UIParameter orgParam = null)
	{
		base.OnCreate(orgParam);

		Init();
	}

	public override void OnOpen(UIControler.UIParameter orgParam = null)
	{
		base.OnOpen(null);

		SelectDefaultDlg();
	}

	/// <summary>
	/// Closing and going back are both handled by the shared UIManager instance.
	/// </summary>
	public void CloseDlg()
	{
		UIManager.inst.CloseDlg();
	}

	public void BackDlg()
	{
		UIManager.inst.BackToPreDlg();
	}
}

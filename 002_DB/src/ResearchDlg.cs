/*
 * Detail panel for one tech. Pressing a tech button stores its internal id, then UpdateDetailPanel
 * gathers that tech's levels, finds the last completed and the first uncompleted one, and fills
 * the labels. While enabled, the dialog also refreshes whenever research state changes.
 */
using UnityEngine;
using System.Collections.Generic;

public class ResearchDlg : UI.Dialog
{
    public UIButton researchButton;
    public UIScrollView scrollView;
    public UIPanel detailPanel;
	public UIPanel detailPanel_Blank;
    public UILabel techName;
    public UILabel techDesc;
    public UISprite techImage;
    public UILabel rankLabel1;
    public UILabel rankLabel2;
    public UILabel effectTargetName;
    public UISprite effectTargetImage;
    public UISprite effectPropertyImage;
    public UILabel effectValueNow;
    public UILabel effectValueNext;
    public UISprite effectArrow;
    public UILabel costLabel;
    public UISprite costImage;
	public GameObject costPanel;


    private int _techInternalID;
    private TechLevel _techLevel;
    private TechLevel _nextTechLevel;

    private List<TechLevel> _levelsForTech = new List<TechLevel>();

    void Start()
    {
        researchButton.isEnabled = false;
    }
    void OnEnable()
    {
		// Subscribing and unsubscribing are both skipped when the engine is unavailable, shutting
		// down, or has no UI manager.
		if (GameEngine.IsAvailable && !GameEngine.IsShuttingDown && UI.UIManager.inst != null) {
			GameEngine.Instance.events.onResearchStateChanged += OnResearchStateChanged;
		}
    }

    void OnDisable()
    {
		if (GameEngine.IsAvailable && !GameEngine.IsShuttingDown && UI.UIManager.inst != null) {
			GameEngine.Instance.events.onResearchStateChanged -= OnResearchStateChanged;
		}
    }
	public void OnCloseButtonPressed() {
		UI.UIManager.inst.CloseDlg();
	}

    public void OnBackButtonPressed()
    {
		UI.UIManager.inst.BackToPreDlg();
    }

	public void OnResearchButtonPressed(){
		// Marks the next level in progress and disables the button. Only a later UpdateDetailPanel
		// can enable it again.
		if(_nextTechLevel != null){
			researchButton.isEnabled = false;
			_nextTechLevel.State = TechLevel.ResearchState.InProgress;
		}
 	}

    private void OnResearchStateChanged(Events.ResearchStateChangedEventArgs args)
    {
        UpdateDetailPanel();
    }


    public void OnTechButtonPressed(string techID)
    {
        _techInternalID = ConfigManager.inst.DB_Techs[techID].InternalID;
        UpdateDetailPanel();
    }


    private void UpdateDetailPanel()
    {
        // While the object is inactive, refreshes are skipped, so state events that arrive then
        // leave the panel as it was.
        if (!gameObject.activeSelf)
        {
            return;
        }
		
		_levelsForTech.Clear();
        foreach(var level in ResearchManager.inst.TechLevels)
        {
            if(level.Value.Tech.InternalID == _techInternalID)
            {
                _levelsForTech.Add(level.Value);
            }   
        }
        // The sort uses TechLevel's own comparison, and the scans below take list order as
        // progression order.
        _levelsForTech.Sort();

        if (_levelsForTech.Count == 0)
        {
            // A tech with no levels shows the blank panel instead.
            detailPanel.gameObject.SetActive(false);
			detailPanel_Blank.gameObject.SetActive(true);
            return;
        }

        // Find most advanced research this player has completed
        _techLevel = _levelsForTech[0];
        for(int i = 0; i < _levelsForTech.Count; ++i)
        {
            if(_levelsForTech[i].IsCompleted)
            {
                _techLevel = _levelsForTech[i];
            }
        }
        // Rank is the highest completed level number, or 0. Example: five levels with 1 and 2
        // completed gives "2/5", next level 3 and "Rank 3".
        int rank = ResearchManager.inst.Rank(_techLevel.Tech);

        _nextTechLevel = null;
        for(int i = 0; i < _levelsForTech.Count; ++i)
        {
            if(!_levelsForTech[i].IsCompleted)
            {
                _nextTechLevel = _levelsForTech[i];
                break;
            }
        }

        techName.text = _techLevel.Tech.Name;
        techDesc.text = _techLevel.Desc;
        techImage.spriteName = _techLevel.Tech.Image;
        rankLabel1.text = string.Format("{0}/{1}", rank, _levelsForTech.Count);
        rankLabel2.text = string.Format("Rank {0}", _nextTechLevel != null ? _nextTechLevel.Level : _techLevel.Level);

        if (_nextTechLevel != null)
        {
        }
        else
        {
            // With every level completed there is no next cost, so a dash is shown.
            costLabel.text = "-";
        }
		// The button is enabled only when no research is running, a next level exists and its
		// prerequisites are met.
		researchButton.isEnabled = (ResearchManager.inst.CurrentResearch == null) && _nextTechLevel != null && _nextTechLevel.PlayerHasPrereqs;

		if(detailPanel_Blank.gameObject.activeSelf) {
			detailPanel_Blank.gameObject.SetActive(false);
		}
		if(detailPanel.gameObject.activeSelf == false) {
			detailPanel.gameObject.SetActive(true);
		}
		if(costPanel.gameObject.activeSelf == false){
			costPanel.gameObject.SetActive(true);
		}
    }
}

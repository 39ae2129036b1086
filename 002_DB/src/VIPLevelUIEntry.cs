/*
 * One selectable VIP level cell that shows its number in a large and a small label and toggles a
 * lock and a highlight. Clicks report the stored level to the parent dialog.
 */
using UnityEngine;

public class VIPLevelUIEntry : MonoBehaviour
{
    public UILabel levelLabel;
    public UILabel bigLevelLabel;
    public UISprite lockSprite;
    public UISprite highlightBackground;
    public GameObject largeTextContainer;
    public GameObject smallTextContainer;
    
    public VIPDlg parentDlg;
    private int vipLevel = 0;
    
    public void SetHighlighted(bool selected)
    {
        highlightBackground.gameObject.SetActive(selected);
    }
    
    public void SetActiveState(bool active)
    {
        // An active level shows the large text. An inactive one shows the lock icon and the small
        // text instead.
        lockSprite.gameObject.SetActive(!active);
        largeTextContainer.SetActive(active);
        smallTextContainer.SetActive(!active);
    }
    
    public void SetLevel(int level)
    {
        vipLevel = level;
        string levelInfo = level.ToString();
        // Both labels always carry the same text, and SetActiveState decides which is visible.
        this.levelLabel.text = this.bigLevelLabel.text = levelInfo;
    }
    
    public void OnClick()
    {
        // Sends the level last given to SetLevel, which is 0 if SetLevel was never called.
        parentDlg.OnClickLevelEntry(vipLevel);
    }
}

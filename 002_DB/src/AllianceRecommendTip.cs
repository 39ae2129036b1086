/*
 * Temporary banner recommending one alliance, showing its creator's portrait and its tagged name,
 * with a join button. Show stores the data and the onHide action and starts a five-minute
 * coroutine that closes the tip. Hide is reached through close, a successful join or that timeout;
 * it deactivates the tip, stops the timer and calls onHide.
 */
using System;
using System.Collections;
using UnityEngine;
using UI;

public class AllianceRecommendTip : MonoBehaviour
{
    const float FIVE_MINUTES = 5 * 60f;

    public UITexture m_Portrait;
    public UILabel m_AllianceName;

    private AllianceSearchItemData m_ItemData;
    private Coroutine m_AutoCloseCoroutine;
    private Action m_OnHide;

    public void Show(AllianceSearchItemData itemData, Action onHide)
    {
        m_ItemData = itemData;
        m_OnHide = onHide;

        gameObject.SetActive(true);
        m_AutoCloseCoroutine = StartCoroutine(AutoCloseJob());

        // The name shows as [tag]name, and the portrait path is the fixed prefix plus
        // creatorPortrait.
        m_AllianceName.text = string.Format("[{0}]{1}", m_ItemData.tag, m_ItemData.name);

        BuilderFactory.Instance.HandyBuild(m_Portrait, "Texture/Hero/Portrait_Icon/player_portrait_icon_" + m_ItemData.creatorPortrait, null, true);
    }

    public void OnClosePressed()
    {
        Hide();
    }

    public void OnJoinPressed()
    {
        // On a successful join the tip closes and the alliance dialog opens; on failure the tip
        // stays.
        AllianceManager.Instance.JoinAlliance(m_ItemData.allianceID, (ret, data) =>
        {
            if (ret)
            {
                Hide();
                UIManager.inst.OpenDlg("Alliance/AllianceDlg", null, true, true, true);
            }
        });
    }

    private IEnumerator AutoCloseJob()
    {
        yield return new WaitForSeconds(FIVE_MINUTES);
        // The handle is cleared first so Hide does not try to stop the coroutine that is calling
        // it.
        m_AutoCloseCoroutine = null;
        Hide();
    }

    public void Hide()
    {
        gameObject.SetActive(false);

        if (m_AutoCloseCoroutine != null)
        {
            StopCoroutine(m_AutoCloseCoroutine);
            m_AutoCloseCoroutine = null;
        }

        if (m_OnHide != null)
        {
            m_OnHide();
        }
    }
}

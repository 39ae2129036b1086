/*
 * Shows the seven-day sign-in calendar and sends the daily sign-in request. UpdateUI fills each
 * SignSlot from the sign-in table and marks it past, current or upcoming from the sign-in day
 * count and today's status. The collect button is enabled only for an unsigned current day. After
 * a successful request the calendar is redrawn and the returned items are passed to the rewards
 * animator. The tutorial is paused while the popup is shown and resumed when it closes.
 */
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using UI;

/// <summary>
/// SignPopup.
/// </summary>
public class SignPopup : Popup
{
    public SignSlot[] m_Slots;
    public UIButton m_Collect;
    public UILabel m_Tip;


    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        TutorialManager.Instance.Pause();
        UpdateUI();
    }

    public override void OnClose(UIControler.UIParameter orgParam)
    {
        base.OnClose(orgParam);
        TutorialManager.Instance.Resume();
    }

    public void OnCloseButtonPressed()
    {
        UIManager.inst.ClosePopup(ID);
    }

    public void OnCollectButtonPressed()
    {
        MessageHub.inst.GetPortByAction("Player:signIn").SendRequest(null, (ret, data) =>
        {
            if (ret)
            {
                AudioManager.Instance.StopAndPlaySound("sfx_ui_signin");
                UpdateUI();
                
                // The reply is read as a map from item id to count, both as text that int.Parse
                // must accept. The animator list is cleared first, so only this reply's items
                // play.
                Hashtable items = data as Hashtable;
                IDictionaryEnumerator enumerator = items.GetEnumerator();
                RewardsCollectionAnimator.Instance.Clear();
                while (enumerator.MoveNext())
                {
                    int itemId = int.Parse(enumerator.Key.ToString());
                    int itemCount = int.Parse(enumerator.Value.ToString());
                    ItemStaticInfo itemStaticInfo = ConfigManager.inst.DB_Items.GetItem(itemId);
                    ItemRewardInfo.Data temp = new ItemRewardInfo.Data();
                    temp.count=itemCount;
                    temp.icon = itemStaticInfo.ImagePath;
                    RewardsCollectionAnimator.Instance.items.Add(temp);
                }
                RewardsCollectionAnimator.Instance.CollectItems(true);
            }
        });
    }

    void UpdateUI()
    {
        int signDays = Utils.GetSignInDays();
        // Disabled up front so only the unsigned current-day branch can turn it on; with signDays
        // of 7 or more no slot matches and the button stays off.
        m_Collect.isEnabled = false;

        for (int i = 0; i < 7; i++)
        {
            SignInData signInData = ConfigManager.inst.DB_SignIn.GetByTimes(i + 1);
            m_Slots[i].SetData(signInData, i);

            // For signDays 3 and not yet signed today, slots 0 to 2 are past, slot 3 is
            // highlighted with the button enabled, and slots 4 to 6 are normal.
            if (i < signDays)
            {
                m_Slots[i].SetPast();
            }
            else if (i == signDays)
            {
                if (Utils.IsSignedIn())
                {
                    m_Slots[i].SetNormal();
                }
                else
                {
                    m_Slots[i].SetUnsigned();
                    m_Collect.isEnabled = true;
                }
            }
            else
            {
                m_Slots[i].SetNormal();
            }
        }

        // NGUI colour tags wrap the day count, so it renders green inside the localized text.
        string colorHex = "00FF00";
        string frontTag = "[" + colorHex + "]";
        string backTag = "[-]";


        if (signDays <= 1)
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic["num"] = string.Format("{0}{1}{2}", frontTag, signDays, backTag);
            m_Tip.text = ScriptLocalization.GetWithPara("continuous_sign_in_total_number_description", dic);
        }
        else
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic["num"] = string.Format("{0}{1}{2}", frontTag, signDays, backTag);
            m_Tip.text = ScriptLocalization.GetWithPara("continuous_sign_in_total_number_description", dic);
        }
    }
}

/*
 * Shows one player-message thread as a chat. Each message goes on the own or the other side
 * according to its fromUID, and a time row comes before any message that is more than 300 seconds
 * after the one before it. OnOpen takes the mail from the dialog parameter. OnShow gets the mail
 * controller, draws the thread, attaches the listeners and marks the mail read; OnHide and OnClose
 * detach the listeners. The previous and next buttons move through the controller's current list,
 * the star toggles the favourite flag, and a reply goes to the mail's fromUID, after which the
 * thread is redrawn from the controller's stored copy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UI;

public class MailHistrotyDlg : Dialog
{
    /// <summary>
    /// Opening arguments: the thread to show, and a mail id that OnShow copies into focusMailID.
    /// </summary>
    public class Parameter : DialogParameter
    {
        public PlayerMessage mail;
        public long focusMailID;
    }

    public UITable contentTable;
    public UIScrollView scrollView;
    public UILabel titleLabel;
    public ExtendUIInput inputLabel;
    public UILabel contentLabel;
    public UIButton sendBtn, nextBtn, preBtn, starBtn;
    public UISprite starSprite;
    /// <summary>
    /// Templates that DrawContent clones: myEntry for the player's own messages, otherEntry for
    /// everyone else's, and timeEntry for time rows.
    /// </summary>
    public MailEntryView myEntry, otherEntry;
    public TimeEntryView timeEntry;
    /// <summary>
    /// Moved up while the on-screen keyboard is open. OnCreate saves its starting local position.
    /// </summary>
    public Transform keyboardRelated;
    public Transform keyboardBaseLine;
    private AbstractMailEntry mail;
    private MailController controller;
    private Parameter parameter;
    private long focusMailID;

    private const float TIME_STAMP = 300; //5分钟
    /// <summary>
    /// Entries of the current mail, in the order GetPlayerMessageEntries returns them. DrawContent
    /// lays them out in that order.
    /// </summary>
    private List<PlayerMessageEntry> sortedgroupMails = new List<PlayerMessageEntry>(10);
    /// <summary>
    /// Every object that DrawContent adds, kept so the next draw can destroy them first.
    /// </summary>
    private List<GameObject> contents = new List<GameObject>(10);
    private Vector3 originalKeyboardRelatedPosition;

    /// <summary>
    /// Reloads the entries before every draw, so changes to mail show up.
    /// </summary>
    private void UpdateUI()
    {
        InitMailHistoryEntry();
        DrawContent();
    }

    /// <summary>
    /// 初始化会话框中的邮件列表
    /// </summary>
    private void InitMailHistoryEntry()
    {
        // mail must be a PlayerMessage. Any other type makes the cast null, and the next line then
        // throws.
        PlayerMessage playerMessage = mail as PlayerMessage;
        sortedgroupMails.Clear();
        sortedgroupMails.AddRange(playerMessage.GetPlayerMessageEntries());
    }

    private void FocusOnMailID()
    {
        GameObject focusObj = null;
        int index = 0;

        if (focusObj != null)
        {
            float height = (index + 0.7f) / sortedgroupMails.Count;
            scrollView.SetDragAmount(0, height, false);
        }
    }

    private void DrawContent()
    {
        for (var i = 0; i < contents.Count; i++)
        {
            GameObject.Destroy(contents[i]);
        }
        contents.Clear();
        // Starting at -1 means the first entry gets a time row whenever its time is above 299. For
        // example, times 1000, 1100 and 1500 give a row before 1000, none before 1100 (a gap of
        // 100) and one before 1500 (a gap of 400).
        long lastTime = -1;
        for (var i = 0; i < sortedgroupMails.Count; i++)
        {
            var entry = sortedgroupMails[i];
            if (entry.time - lastTime > TIME_STAMP)
            {
                var timeObj = NGUITools.AddChild(contentTable.gameObject, timeEntry.gameObject);
                timeObj.GetComponent<TimeEntryView>().UpdateUI(Utils.FormatTimeForMail(entry.time));
                contents.Add(timeObj);
                timeObj.SetActive(true);
            }
            // The side is chosen by comparing the sender uid with the local player's uid.
            if (entry.fromUID == PlayerData.inst.uid)
            {
                var mailObj = NGUITools.AddChild(contentTable.gameObject, myEntry.gameObject);
                contents.Add(mailObj);
                mailObj.GetComponent<MailEntryView>().UpdateUI(entry);
                mailObj.SetActive(true);
            }
            else
            {
                var mailObj = NGUITools.AddChild(contentTable.gameObject, otherEntry.gameObject);
                contents.Add(mailObj);
                mailObj.GetComponent<MailEntryView>().UpdateUI(entry);
                mailObj.SetActive(true);
            }
            lastTime = entry.time;
        }

        titleLabel.text = mail.sender;

        starSprite.gameObject.SetActive(mail.isFavorite);
        // The arrows are enabled only when the controller's current list has a mail before or
        // after this one.
        nextBtn.isEnabled = (controller.CurrentList.GetNextMail(mail) != null);
        preBtn.isEnabled = (controller.CurrentList.GetPreMail(mail) != null);
        sendBtn.isEnabled = !String.IsNullOrEmpty(contentLabel.text);

        contentTable.repositionNow = true;
        // OnTableReposition unsubscribes itself, so a single draw scrolls once, after the table
        // has laid out its new rows.
        contentTable.onReposition += OnTableReposition;
    }

    #region listeners and events

    private void AddEvtsListener()
    {
        sendBtn.onClick.Add(new EventDelegate(OnSendBtnClicked));
        preBtn.onClick.Add(new EventDelegate(OnPreBtnClicked));
        nextBtn.onClick.Add(new EventDelegate(OnNextBtnClicked));
        starBtn.onClick.Add(new EventDelegate(OnStarBtnClicked));
        inputLabel.OnKeayboardAreaChange += HandleOnKeayboardAreaChange;
        inputLabel.onChange.Add(new EventDelegate(OnInputChange));
        mail.mailUpdated += OnMailUpdated;
    }

    private void OnInputChange()
    {
        sendBtn.isEnabled = !string.IsNullOrEmpty(contentLabel.text);
    }

    /// <summary>
    /// A keyboard height above zero moves keyboardRelated up by that height minus the baseline's
    /// screen y, converting through the UI camera. For example, a 500 pixel keyboard with the
    /// baseline at y 80 lifts it by 420 pixels. A height of zero restores the saved local position.
    /// </summary>
    private void HandleOnKeayboardAreaChange(Rect area)
    {
        if (area.height > 0)
        {
            Vector3 relatedScreenPosition = UIManager.inst.ui2DCamera.WorldToScreenPoint(keyboardRelated.position);
          Vector3 baseLinePosition = UIManager.inst.ui2DCamera.WorldToScreenPoint(keyboardBaseLine.position);
          Vector3 moveCoordsY = relatedScreenPosition + Vector3.up * (area.height - baseLinePosition.y);
        Vector3 moveWorld = UIManager.inst.ui2DCamera.ScreenToWorldPoint(moveCoordsY);

          keyboardRelated.position = moveWorld;
      }
        else
        {
            keyboardRelated.localPosition = originalKeyboardRelatedPosition;
        }
    }

    /// <summary>
    /// Clears every click and change handler on these widgets, not only the ones added here, and
    /// unsubscribes from the mail currently shown.
    /// </summary>
    private void RemoveEvtListener()
    {
        preBtn.onClick.Clear();
        nextBtn.onClick.Clear();
        sendBtn.onClick.Clear();
        mail.mailUpdated -= OnMailUpdated;
        inputLabel.OnKeayboardAreaChange -= HandleOnKeayboardAreaChange;
        starBtn.onClick.Clear();
        inputLabel.onChange.Clear();
  sortedgroupMails.Clear();
    }

    private void OnTableReposition()
    {
        contentTable.onReposition -= OnTableReposition;
    // A very large relative move followed by RestrictWithinBounds clamps the view to the content's
    // edge in that direction.
    scrollView.MoveRelative(Vector3.up * 100000f);
        scrollView.RestrictWithinBounds(true);
    }

    /// <summary>
    /// Redraws after any change to the shown mail, then marks the mail read again.
    /// </summary>
    private void OnMailUpdated()
    {
        UpdateUI();
        controller.MarkMailAsRead((int)mail.category,
            new List<AbstractMailEntry>() { mail }, true);
    }

    private void OnPreBtnClicked()
    {
        var nextMail = controller.CurrentList.GetPreMail(mail);

        if (nextMail != null)
            OnMailGet(nextMail);
    }

    private void OnNextBtnClicked()
    {
        var nextMail = controller.CurrentList.GetNextMail(mail);

        if (nextMail != null)
            OnMailGet(nextMail);
    }

    /// <summary>
    /// Moves the mailUpdated subscription from the old mail to the new one before redrawing, so
    /// only the shown mail triggers redraws.
    /// </summary>
    private void OnMailGet(AbstractMailEntry entry)
    {
        mail.mailUpdated -= OnMailUpdated;
        mail = entry;
        mail.mailUpdated += OnMailUpdated;

        UpdateUI();
    }

    private void OnStarBtnClicked()
    {
        // Asks the controller for the opposite of the current favourite flag, then redraws.
        controller.TagFavToMail(mail.mailID, !mail.isFavorite, (int)mail.category);
        UpdateUI();
    }

    private void OnSendBtnClicked()
    {
        // The reply goes only to the mail's fromUID, and OnMailSend is the controller's callback.
        ArrayList uids = new ArrayList();
        uids.Add(mail.fromUID);
        controller.SendMail(uids, contentLabel.text, OnMailSend);
    }

    private void OnMailSend()
    {
        mail.mailUpdated -= OnMailUpdated;
        // Fetches the mail again by the same id from controller.mailsById and moves the
        // subscription to it before clearing the input and redrawing.
        mail = controller.mailsById[mail.mailID];
        mail.mailUpdated += OnMailUpdated;
        inputLabel.value = string.Empty;
        contentLabel.text = string.Empty;
  UpdateUI();
    }

    /// <summary>
    /// Deletes the thread's mail and goes back to the mailbox, which draws its list again.
    /// </summary>
    public void OnDeleteBtnPressed()
    {
        controller.DeleteMailList((int)mail.category, new List<AbstractMailEntry>() { mail }, notDeleteFully => UIManager.inst.BackToPreDlg(null, null));
    }

    private void OnBackBtnClicked()
    {
        UIManager.inst.BackToPreDlg(null, null);
    }

    private void OnCloseBtnClicked()
    {
        UIManager.inst.CloseDlg(null);
    }

    #endregion

    #region implement of Dialog

    public override void OnCreate(UIControler.UIParameter orgParam = null)
    {
        base.OnCreate(orgParam);
        // Saved once so HandleOnKeayboardAreaChange can restore it when the keyboard closes.
        originalKeyboardRelatedPosition = keyboardRelated.localPosition;
    }


    public override void OnOpen(UIControler.UIParameter orgParam = null)
    {
        base.OnOpen(orgParam);
        // orgParam must be a Parameter. OnShow reads focusMailID from it later.
        parameter = orgParam as Parameter;
        mail = parameter.mail;
    }

    public override void OnShow(UIControler.UIParameter orgParam = null)
    {
        base.OnShow(orgParam);
        this.focusMailID = parameter.focusMailID;
        // The controller must be set before UpdateUI, because DrawContent reads its current list.
        // Listeners are attached only after the first draw.
        controller = PlayerData.inst.mail;
        inputLabel.value = string.Empty;
        contentLabel.text = string.Empty;
        UpdateUI();
        AddEvtsListener();
        controller.MarkMailAsRead((int)mail.category,
            new List<AbstractMailEntry>() { mail }, true);
    }

    public override void OnHide(UIControler.UIParameter orgParam = null)
    {
        base.OnHide(orgParam);
        RemoveEvtListener();
    }

    public override void OnClose(UIControler.UIParameter orgParam = null)
    {
        base.OnClose(orgParam);
        RemoveEvtListener();
    }

    #endregion
}

/*
 * Drives the mail composing screen around one list of recipient names. Every change to that list
 * (typing a name ending in ';', picking a suggestion, editing or clearing a recipient chip, or
 * validation on send) is followed by DrawRecipient, which rebuilds the chip widgets from the list,
 * and by UpdateSendBtn. OnShow reads a Parameter and calls Reset, which seeds the list, switches
 * between alliance and player mode and wires the widget events; OnHide unhooks them again. Sending
 * goes through the MailController taken from PlayerData in OnCreate: alliance mail is sent
 * directly, while player mail is first validated by username and only sent when every name
 * resolves.
 */
using System.Collections.Generic;
using System.Collections;
using System;
using System.Globalization;
using UnityEngine;
using UI;

public class MailComposeDlg : Dialog
{
    /// <summary>
    /// Passed to OnShow: recipents pre-fills the recipient list, and when isAllianceMail is set the
    /// mail goes to allianceID instead and the recipients cannot be edited.
    /// </summary>
    public class Parameter : Dialog.DialogParameter
    {
        public bool isAllianceMail;
        public long allianceID;
        public System.Collections.Generic.List<string> recipents = new System.Collections.Generic.List<string>();
    }
    public AbstractMailEntry mail
    {
        get;
        protected set;
    }

    private const int recipentCellHeight = 85;
    private const int recipentBgHeight = 85;

    public UITable contentTable;
    public RecipientEntry recipientEntry;
    public GameObject recipientParent;
    public UIDiv recipientDiv;
    public UIGrid suggestionRecipientGrid;
    public SuggestionRecipientEntry suggestionRecipientEntry;
    public MailController controller;
    public UISprite recipientBg;
    public UIScrollView recipientScrollView;
    public UILabel contentLabel;
    public UIButton sendBtn;
    public UIInput mailContentInputLabel;
    public UIInput inputLabel;
    public UIButton outLine;


    private Parameter param;
    private static Action aly;
    /// <summary>
    /// recipients and recipientEntries are kept index-aligned: DrawRecipient builds both in the
    /// same order, and OnRecipientChange updates or removes the same index in both.
    /// </summary>
    private List<string> recipients = new List<string>(20);
    private List<long> recipientsIDs = new List<long>(20);
    private List<RecipientEntry> recipientEntries = new List<RecipientEntry>();
    private List<SuggestionRecipientEntry> suggestionRecipientEntries = new List<SuggestionRecipientEntry>();

    private bool isAlliacneMail = false;
    private long allianceID = 0;

    /// <summary>
    /// Runs on every show. Without a parameter the list stays empty and the mode flags keep
    /// whatever values they had from the previous showing.
    /// </summary>
    void Reset()
    {
        recipients.Clear();
        recipientsIDs.Clear();
        if (param != null)
        {
            recipients.AddRange(param.recipents);

            if (param.isAllianceMail)
            {
                inputLabel.enabled = false;
                GreyUtility.Grey(recipientBg.gameObject);
                isAlliacneMail = true;
                allianceID = param.allianceID;
            }
            else
            {
                inputLabel.enabled = true;
                GreyUtility.Normal(recipientBg.gameObject);
                isAlliacneMail = false;
            }
        }
        InitEvts();
        // The chained assignment empties the body label, the body input and the name input
        // together.
        contentLabel.text = mailContentInputLabel.value = inputLabel.value = string.Empty;
        if (UIInput.current != null)
        {
            UIInput.current.value = null;
        }
        DrawRecipient();
        DrawSuggestionRecipient(new List<string>());
        UpdateSendBtn();
    }

    void OnContentInputLabelChange()
    {
        UpdateSendBtn();
    }

    /// <summary>
    /// The guard reads the body input's value, while the body that is sent is contentLabel.text.
    /// </summary>
    void OnSendBtnClick()
    {
        if (recipients.Count < 1 || string.IsNullOrEmpty(mailContentInputLabel.value))
        {
            return;
        }
        if (isAlliacneMail)
        {
            controller.SendAllianceMail(allianceID, contentLabel.text, () =>
                {
                    UIManager.inst.BackToPreDlg();
                });
        }
        else
        {
            var recipentsArray = new ArrayList(recipients);
            ArrayList recipentUids = new ArrayList();

            bool validate = true;
            // The reply maps each username to a uid, with "0" for a name that does not resolve; a
            // reply that is not a Hashtable ends the callback with nothing sent.
            controller.ValidateRecipient(recipentsArray, (succeeded, response) =>
            {
                Hashtable result = response as Hashtable;
                if (result == null)
                {
                    return;
                }

                string message = string.Empty;
                List<string> verifiedRecipients = new List<string>();
                // Example: for recipients [a, b] and a reply {a: 123, b: 0}, a is kept and 123
                // queued, b is appended to message as "b,", validate becomes false, so recipients
                // shrinks to [a] and the error popup opens instead of sending.
                for (int i = 0; i < recipients.Count; ++i)
                {
                    if (result.ContainsKey(recipients[i]) && result[recipients[i]].ToString() != "0")
                    {
                        verifiedRecipients.Add(recipients[i]);
                        // The player's own uid is left out of the send list, but the name still
                        // counts as verified and stays in recipients.
                        if (result[recipients[i]].ToString() != PlayerData.inst.uid.ToString())
                        {
                            recipentUids.Add(result[recipients[i]]);
                        }
                        // Each verified name is also recorded in the controller's MailStorage.
                        controller.MailStorage.AddInteractedUsername(recipients[i]);
                    }
                    else
                    {
                        message += recipients[i].ToString() + ",";
                        validate = false;
                    }
                }
                // Unresolved names are dropped and the chips redrawn before either outcome, so the
                // list shows only names that resolved.
                recipients.Clear();
                recipients.AddRange(verifiedRecipients);

                DrawRecipient();
                UpdateSendBtn();
                if (validate)
                {
                    controller.SendMail(recipentUids, contentLabel.text, () =>
                    {
                        UIManager.inst.BackToPreDlg();
                    }
                    );
                }
                else
                {
                    var m_param = new MessageBoxWith1Button.Parameter();
                    m_param.Title = Utils.XLAT("mail_failure_pop_up_title");
                    m_param.Content = message + " " + Utils.XLAT("mail_failure_name_error_description");
                    m_param.Okay = "OKAY";
                    m_param.OkayCallback = null;
                    UIManager.inst.OpenPopup("MessageBoxWith1Button", m_param);
                }
            });
        }
    }

    /// <summary>
    /// Chips are named by index in DrawRecipient; comparing the parsed numbers puts "2" before
    /// "10", which a string comparison would not. A name that is not numeric makes int.Parse throw.
    /// </summary>
    int RecipientTableSort(Transform a, Transform b)
    {
        return int.Parse(a.name) - int.Parse(b.name);
    }

    /// <summary>
    /// A ';' anywhere in the typed text commits the name. Otherwise the typed text is offered
    /// first, followed by the controller's contacts matching it, and an empty box clears the
    /// suggestions.
    /// </summary>
    void OnInputLabelChange()
    {
        string str = inputLabel.value;

        if (str.Length > 0 && str.Contains(";"))
        {
            OnInputLabelSubmit();
        }
        else if (!string.IsNullOrEmpty(inputLabel.value))
        {
            var suggestions = controller.GetMatchingContactsForSubstring(inputLabel.value);
            suggestions.Insert(0, inputLabel.value);
            DrawSuggestionRecipient(suggestions);
        }
        else
        {
            DrawSuggestionRecipient(new List<string>());
        }
    }

    /// <summary>
    /// Refreshes suggestions the same way as OnInputLabelChange, but never commits on ';'.
    /// </summary>
    void OnExtendUIInputDeselect()
    {
        string str = inputLabel.value;

        if (!string.IsNullOrEmpty(inputLabel.value))
        {
            var suggestions = controller.GetMatchingContactsForSubstring(inputLabel.value);
            suggestions.Insert(0, inputLabel.value);
            DrawSuggestionRecipient(suggestions);
        }
        else
        {
            DrawSuggestionRecipient(new List<string>());
        }
    }

    void OnInputLabelSubmit()
    {
        string str = inputLabel.value;

        if (str.Length > 0)
        {
            // Every ';' is stripped, so "bob;" becomes "bob". The name is skipped if it is already
            // listed or equals the player's own username.
            string r = str.Replace(";", string.Empty);

            if (!recipients.Contains(r) && r != PlayerData.inst.userData.userName)
            {
                recipients.Add(r);
            }
        }

        inputLabel.value = string.Empty;
        inputLabel.savedAs = string.Empty;

        DrawRecipient();
        DrawSuggestionRecipient(new List<string>());
        UpdateSendBtn();
    }

    void UpdateSendBtn()
    {
        // Enabled only when there is at least one recipient and the body label is not empty.
        sendBtn.isEnabled = recipients.Count > 0 && !string.IsNullOrEmpty(contentLabel.text);
    }

    /// <summary>
    /// Handles repositioning from both the suggestion grid and the recipient div. With fewer than
    /// two rows of chips, custom movement of zero stops the view from scrolling; otherwise it
    /// scrolls vertically.
    /// </summary>
    void OnContentReposition()
    {
        recipientBg.height = 170;
        if (recipientDiv.rows < 2)
        {
            recipientScrollView.movement = UIScrollView.Movement.Custom;
            recipientScrollView.customMovement = new UnityEngine.Vector2(0, 0);
        }
        else
        {
            recipientScrollView.movement = UIScrollView.Movement.Vertical;
        }

        contentTable.repositionNow = true;
        recipientScrollView.ResetPosition();
        // After the reset, the content is pushed far upward and RestrictWithinBounds(true) clamps
        // it back within bounds, so it does not stay at an arbitrary offset.
        recipientScrollView.MoveRelative(UnityEngine.Vector3.up * 1000);
        recipientScrollView.RestrictWithinBounds(true);
    }

    void OnSubjectInputChange()
    {
        UpdateSendBtn();
    }

    void OnOutlineClick()
    {
        inputLabel.isSelected = true;
    }

    void InitEvts()
    {
        suggestionRecipientGrid.onReposition += OnContentReposition;
        recipientDiv.onReposition += OnContentReposition;
        recipientDiv.onCustomSort = RecipientTableSort;
        inputLabel.onChange.Add(new EventDelegate(OnInputLabelChange));
        inputLabel.onSubmit.Add(new EventDelegate(OnInputLabelSubmit));
        inputLabel.onValidate = InputLabelValidate;
        mailContentInputLabel.onChange.Add(new EventDelegate(OnContentInputLabelChange));
        mailContentInputLabel.onValidate = InputLabelValidate;
        sendBtn.onClick.Add(new EventDelegate(OnSendBtnClick));
        outLine.onClick.Add(new EventDelegate(OnOutlineClick));
    }

    /// <summary>
    /// Used as onValidate for both inputs: returning (char)0 rejects the typed character.
    /// isValidateCharacter refuses UTF-16 surrogate halves, so characters outside the Basic
    /// Multilingual Plane, such as most emoji, cannot be entered.
    /// </summary>
    char InputLabelValidate(string text, int charIndex, char addedChar)
    {
        if (isValidateCharacter(addedChar))
        {
            return addedChar;
        }
        return (char)0;
    }

    bool isValidateCharacter(char codePoint)
    {
        return char.GetUnicodeCategory(codePoint) != UnicodeCategory.Surrogate;
    }

    void RemoveBtnEvts()
    {
        suggestionRecipientGrid.onReposition -= OnContentReposition;
        recipientDiv.onReposition -= OnContentReposition;
        recipientDiv.onCustomSort = RecipientTableSort;
        inputLabel.onChange.Clear();
        inputLabel.onSubmit.Clear();
        mailContentInputLabel.onChange.Clear();
        sendBtn.onClick.Clear();
    }

    /// <summary>
    /// Destroys every chip and builds one per name. Each chip is named by its index for
    /// RecipientTableSort, and chip editing is locked in alliance mode.
    /// </summary>
    void DrawRecipient()
    {
        for (int i = 0; i < recipientEntries.Count; ++i)
        {
            GameObject.Destroy(recipientEntries[i].gameObject);
        }
        recipientEntries.Clear();

        for (int i = 0; i < recipients.Count; ++i)
        {
            RecipientEntry re = NGUITools.AddChild(recipientParent, recipientEntry.gameObject).GetComponent<RecipientEntry>();
            re.recipient.text = recipients[i];
            re.Show();
            re.name = i.ToString();

            recipientEntries.Add(re);

            re.OnRecipientChange += OnRecipientChange;
            re.InputEnalbed = !isAlliacneMail;
        }

        recipientDiv.repositionNow = true;
    }

    /// <summary>
    /// Emptying a chip's text removes that recipient from both lists and destroys the chip; any
    /// other edit overwrites the name at the same index. Later chips keep their old index names,
    /// which still sort in the same order.
    /// </summary>
    void OnRecipientChange(RecipientEntry sender)
    {
        int index = recipientEntries.IndexOf(sender);
        if (index < 0)
        {
            return;
        }

        if (sender.recipient.text == string.Empty)
        {
            recipients.RemoveAt(index);
            recipientEntries.RemoveAt(index);
            GameObject.Destroy(sender.gameObject);
        }
        else
        {
            recipients[index] = sender.recipient.text;
        }

        recipientDiv.repositionNow = true;
    }

    /// <summary>
    /// The parameter shadows the recipients field, so this draws only the given suggestion names
    /// and never touches the recipient list.
    /// </summary>
    void DrawSuggestionRecipient(List<string> recipients)
    {
        for (int i = 0; i < suggestionRecipientEntries.Count; ++i)
        {
            GameObject.Destroy(suggestionRecipientEntries[i].gameObject);
        }
        suggestionRecipientEntries.Clear();

        for (int i = 0; i < recipients.Count; ++i)
        {
            SuggestionRecipientEntry suggestion = NGUITools.AddChild(suggestionRecipientGrid.gameObject, suggestionRecipientEntry.gameObject).GetComponent<SuggestionRecipientEntry>();
            suggestion.recipientLabel.text = recipients[i];
            suggestion.Show();
            suggestion.OnSuggestionRecipientClicked += HandleOnSuggestionRecipientClicked;

            suggestionRecipientEntries.Add(suggestion);
        }

        suggestionRecipientGrid.repositionNow = true;
    }

    /// <summary>
    /// A picked suggestion is added unless it is already present; the input is then cleared and
    /// both lists redrawn, as after a submit.
    /// </summary>
    void HandleOnSuggestionRecipientClicked(SuggestionRecipientEntry sender)
    {
        if (!recipients.Contains(sender.recipientLabel.text))
        {
            recipients.Add(sender.recipientLabel.text);
        }

        inputLabel.value = string.Empty;
        inputLabel.savedAs = string.Empty;

        DrawRecipient();
        DrawSuggestionRecipient(new List<string>());
        UpdateSendBtn();
    }

    void OnBackBtnClicked()
    {
        UIManager.inst.BackToPreDlg();
    }

    void OnCloseBtnClicked()
    {
        UIManager.inst.CloseDlg();
    }

    public override void OnCreate(UIControler.UIParameter orgParam)
    {
        base.OnCreate(orgParam);
        // The controller is fetched once here; sending, validation and the contact lookups for
        // suggestions all go through it.
        controller = PlayerData.inst.mail;
    }

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        // A parameter of any other type leaves param null, so Reset then keeps the recipient list
        // empty.
        param = orgParam as Parameter;

        Reset();
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);
        RemoveBtnEvts();
    }

}

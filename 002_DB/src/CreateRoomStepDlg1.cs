/*
 * Runs the first room-creation step: the user types a room name and picks private or public, and
 * the server checks the name before Next is enabled. An edit only sets a flag. Update runs the
 * check no sooner than MIN_CHECK_TIME seconds after the previous one, so typing does not send a
 * request per keystroke. Next passes the name and privacy choice to CreateRoomStepDlg2 and hides
 * this step.
 */
using UnityEngine;
using System.Collections;
using DB;

public class CreateRoomStepDlg1 : MonoBehaviour
{
    /// <summary>
    /// Minimum seconds between name checks while the user keeps editing.
    /// </summary>
    private const float MIN_CHECK_TIME = 3;

    [System.Serializable]
    protected class Panel
    {
        public Transform roomAvailableLable;
        public UIInput input;
        public Transform roomNameCheckCorrect;
        public Transform roomNameCheckIncorrect;
        public Transform roonNameChecking;

        public Transform roomPrivate;
        public Transform roomPublic;

        public UIButton BT_Next;

        public CreateRoomStepDlg2 createDlg2;
    }

    [SerializeField]
    protected Panel panel;

    bool _isCheckCorrect = false;
    public bool isCheckCorrect
    {
        get { return _isCheckCorrect; }
        set
        {
            _isCheckCorrect = value;
            if (_isCheckCorrect)
            {
                panel.roomNameCheckCorrect.gameObject.SetActive(true);
                panel.roomNameCheckIncorrect.gameObject.SetActive(false);
            }
            else
            {
                panel.roomNameCheckCorrect.gameObject.SetActive(false);
                panel.roomNameCheckIncorrect.gameObject.SetActive(true);
            }
        }
    }

    bool _isPrivate = false;
    public bool isPrivate
    {
        get { return _isPrivate; }
        set
        {
            _isPrivate = value;
            if (_isPrivate)
            {
                panel.roomPrivate.gameObject.SetActive(true);
                panel.roomPublic.gameObject.SetActive(false);
            }
            else
            {
                panel.roomPrivate.gameObject.SetActive(false);
                panel.roomPublic.gameObject.SetActive(true);
            }
        }
    }

    public void OnRoomPrivateClick()
    {
        isPrivate = true;
    }

    public void OnRoomPublicClick()
    {
        isPrivate = false;
    }

    public void OnNextButtonClick()
    {

        panel.createDlg2.Show(panel.input.value, isPrivate);
        Hide();
    }

    public void OnCloseButtonClick()
    {
        Hide();
    }

    /// <summary>
    /// needCheck marks an edit not yet checked. lastCheckTime holds Time.time of the last
    /// CheckName, which Update uses for the delay.
    /// </summary>
    bool needCheck = false;
    float lastCheckTime = 0.0f;

    /// <summary>
    /// Clears the flag and shows the checking state first. A last check at 10.0 s and an edit at
    /// 11.0 s lead Update to call this on the first frame after 13.0 s.
    /// </summary>
    void CheckName()
    {
        lastCheckTime = Time.time;
        needCheck = false;

        panel.BT_Next.isEnabled = false;
        panel.roomNameCheckIncorrect.gameObject.SetActive(false);
        panel.roomNameCheckCorrect.gameObject.SetActive(false);
        panel.roomAvailableLable.gameObject.SetActive(false);
        panel.roonNameChecking.gameObject.SetActive(true);

        // Names shorter than 3 or longer than 15 characters fail here without a request, though
        // lastCheckTime has already been updated.
        if (panel.input.value.Length < 3 || panel.input.value.Length > 15)
        {
            panel.roomNameCheckIncorrect.gameObject.SetActive(true);
            panel.roomNameCheckCorrect.gameObject.SetActive(false);
            panel.roomAvailableLable.gameObject.SetActive(false);
            panel.roonNameChecking.gameObject.SetActive(false);

            panel.BT_Next.isEnabled = false;

            return;
        }

         MessageHub.inst.GetPortByAction("Chat:checkRoomName").SendLoader(Utils.Hash(
            "name", panel.input.value),
            (bool result, object orgSrc) =>
            {
                if (result)
                {
                    System.Collections.Hashtable ht = orgSrc as System.Collections.Hashtable;

                    if ((bool)ht["ret"])
                    {
                        // The user edited while the request was out, so the answer is stale and
                        // the check runs again at once, skipping the delay.
                        if (needCheck)
                        {
                            CheckName();
                        }
                        else
                        {
                            panel.roomNameCheckIncorrect.gameObject.SetActive(false);
                            panel.roomNameCheckCorrect.gameObject.SetActive(true);
                            panel.roomAvailableLable.gameObject.SetActive(true);
                            panel.roonNameChecking.gameObject.SetActive(false);

                            panel.BT_Next.isEnabled = true;
                        }
                        return;
                    }
                }

                // A failed request or a false ret marks the name unavailable. If needCheck is set,
                // Update still checks the newer text later.
                panel.roomNameCheckIncorrect.gameObject.SetActive(true);
                panel.roomNameCheckCorrect.gameObject.SetActive(false);
                panel.roomAvailableLable.gameObject.SetActive(false);
                panel.roonNameChecking.gameObject.SetActive(false);

                panel.BT_Next.isEnabled = false;
                return;
            }, true, false);


        return;
    }

    /// <summary>
    /// Hides any earlier result and keeps Next disabled until a check succeeds.
    /// </summary>
    public void OnRoomValueChanged()
    {
        needCheck = true;
        panel.roomNameCheckIncorrect.gameObject.SetActive(false);
        panel.roomNameCheckCorrect.gameObject.SetActive(false);
        panel.roomAvailableLable.gameObject.SetActive(false);
        panel.roonNameChecking.gameObject.SetActive(true);

        panel.BT_Next.isEnabled = false;
    }

    public void Update()
    {
        if (needCheck && Time.time - lastCheckTime > MIN_CHECK_TIME)
        {
            CheckName();
        }
    }
    

    public void Show()
    {
        gameObject.SetActive(true);
        panel.input.value = string.Empty;
        isPrivate = false;
        isCheckCorrect = false;
        // The empty name fails the length rule, so the dialog opens with the incorrect mark and
        // Next disabled.
        CheckName();
        panel.BT_Next.isEnabled = false;
    }
    public void Hide()
    {
        gameObject.SetActive(false);
    }
}

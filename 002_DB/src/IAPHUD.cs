/*
 * HUD entry for the IAP store. It is visible only while the store is enabled and a package is
 * available, and then shows that package's remaining time, updated on each Oscillator second tick.
 */
#pragma warning disable 169, 649

public class IAPHUD : UnityEngine.MonoBehaviour
{
    public UnityEngine.GameObject m_RootNode;
    public UILabel m_Timer;

    private bool m_Start;

    private void Start()
    {
        m_Start = true;
        UpdateUI();
    }

    private void OnEnable()
    {
        // The first OnEnable runs before Start, so this flag leaves the first update to Start.
        // Later re-enables update immediately.
        if (m_Start)
        {
            UpdateUI();
        }
        Oscillator.Instance.secondEvent += OnSecondEvent;
    }

    private void OnDisable()
    {
        if (GameEngine.IsAvailable && GameEngine.IsReady() && !GameEngine.IsShuttingDown)
        {
            Oscillator.Instance.secondEvent -= OnSecondEvent;
        }
    }

    public void OnIAPStoreClicked()
    {
        Utils.ShowRecommendedIAPPackagePopup();
    }

    private void OnSecondEvent(int serverTimestamp)
    {
        UpdateUI();
    }

    private void UpdateUI()
    {
        if (!Utils.IsIAPStoreEnabled)
        {
            m_RootNode.SetActive(false);
            return;
        }

        IAPStorePackage package = IAPStorePackagePayload.Instance.GetFirstAvailablePackage();
        if (package != null)
        {
            m_RootNode.SetActive(true);
            m_Timer.text = Utils.FormatTime((int)package.LeftTime, true);
        }
        else
        {
            m_RootNode.SetActive(false);
        }
    }
}

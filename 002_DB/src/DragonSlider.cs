/*
 * Shows one of three dragon views on a march screen, chosen from the player's dragon data, and
 * tracks whether the dragon is picked to go along. Refresh hides every container, picks the state
 * and fills the matching view. The checkbox button toggles isSelected and passes the new value to
 * onDragonSelectedChanged. Reset wires up the panel references and the click handler by looking up
 * children by path.
 */
using UnityEngine;

public class DragonSlider : MonoBehaviour
{
    /// <summary>
    /// Invoked with the new selection after each checkbox click; it may be left null, and then
    /// clicks only toggle the mark.
    /// </summary>
    public System.Action<bool> onDragonSelectedChanged;

    /// <summary>
    /// Set by Refresh: notBirth when there is no dragon data, marching when MarchId is nonzero, and
    /// inCity otherwise.
    /// </summary>
    public enum DragonState
    {
        notBirth = 0,
        inCity = 1,
        marching = 2,
    }

    [System.Serializable]
    public class Panel
    {
        public Transform noDragonContainer;
        public Transform inCityContainer;
        public Transform marchingContainer;
        public DragonUIInfo dragonInfo;
        public DragonUIInfo marchingDragonInfo;
        public UILabel dragonPower;
        public Transform dragonChecker;
        public UIButton BT_Checker;
    }

    [SerializeField]
    private Panel panel;

    public DragonState state { get; private set; }

    private bool _isSelected;
    /// <summary>
    /// Writes through this property also show or hide the check mark, so the mark stays in step
    /// with the stored flag.
    /// </summary>
    public bool isSelected
    {
        get
        {
            return _isSelected;
        }
        set
        {
            _isSelected = value;
            panel.dragonChecker.gameObject.SetActive(value);
        }
    }

    public void Refresh(string dragonInfoType)
    {
        DB.DragonData dragonData = PlayerData.inst.dragonData;
        // All three containers are hidden first, so exactly one is visible once the branch below
        // has run.
        panel.noDragonContainer.gameObject.SetActive(false);
        panel.inCityContainer.gameObject.SetActive(false);
        panel.marchingContainer.gameObject.SetActive(false);

        if (dragonData == null)
        {
            state = DragonState.notBirth;
            panel.noDragonContainer.gameObject.SetActive(true);
        }
        else
        {
            // A nonzero MarchId means the dragon is out with a march; zero means it is at home.
            if (dragonData.MarchId != 0)
            {
                state = DragonState.marching;
                panel.marchingContainer.gameObject.SetActive(true);
                panel.marchingDragonInfo.SetDragon(dragonData.Uid, dragonInfoType, (int)dragonData.tendency, dragonData.Level);
            }
            else
            {
                state = DragonState.inCity;
                panel.inCityContainer.gameObject.SetActive(true);
                // Only the in-city view shows power. It is read from the user data, not the dragon
                // data, and passed through Utils.FormatThousands.
                panel.dragonPower.text = string.Format("{0} : {1}", I2.Loc.ScriptLocalization.Get("march_dragon_power_name", false), Utils.FormatThousands(PlayerData.inst.userData.dragon_power.ToString()));
                panel.dragonInfo.SetDragon(dragonData.Uid, dragonInfoType, (int)dragonData.tendency, dragonData.Level);
            }
        }
    }

    public void OnDragonSelectedClick()
    {
        // The selection is flipped before the callback, so listeners receive the new value.
        isSelected = !isSelected;
        if (onDragonSelectedChanged != null)
        {
            onDragonSelectedChanged(isSelected);
        }
    }

    public void Reset()
    {
        // Unity calls Reset when the component is added or reset in the editor. Each lookup
        // assumes the named child exists; if one is missing, .gameObject throws, so renaming these
        // children breaks the wiring.
        GameObject obj = transform.Find("NoDragonContainer").gameObject;
        panel.noDragonContainer = obj.transform;
        obj = transform.Find("InCtiyDragonContainer").gameObject;
        panel.inCityContainer = obj.transform;
        obj = transform.Find("MarchingDragonContainer").gameObject;
        panel.marchingContainer = obj.transform;

        obj = transform.Find("InCtiyDragonContainer/Dragon").gameObject;
        panel.dragonInfo = obj.GetComponent<DragonUIInfo>();
        obj = transform.Find("MarchingDragonContainer/Dragon").gameObject;
        panel.marchingDragonInfo = obj.GetComponent<DragonUIInfo>();
        obj = transform.Find("InCtiyDragonContainer/DragonPower").gameObject;
        panel.dragonPower = obj.GetComponent<UILabel>();
        obj = transform.Find("InCtiyDragonContainer/DragonCheckBox").gameObject;
        panel.BT_Checker = obj.GetComponent<UIButton>();
        // Clearing first keeps repeated resets from adding the click handler more than once.
        panel.BT_Checker.onClick.Clear();
        panel.BT_Checker.onClick.Add(new EventDelegate(OnDragonSelectedClick));
        obj = transform.Find("InCtiyDragonContainer/DragonCheckBox/DragonChecker").gameObject;
        panel.dragonChecker = obj.transform;
        // The checker starts hidden, which matches the default false selection.
        panel.dragonChecker.gameObject.SetActive(false);
    }
}

/*
 * A building whose click handler opens the account manager's FAQ view.
 */
using UnityEngine;

public class BuildingControllerHelpBoard : BuildingControllerNew
{
    public void OnBulidngClick()
    {
        AccountManager.Instance.ShowFASQs();
    }
}

/*
 * Dialog that hides itself by deactivating its GameObject when its close button is pressed.
 */
using UnityEngine;

public class ComingSoonDlg : MonoBehaviour
{
    public void OnCloseBtnPressed()
    {
        gameObject.SetActive(false);
    }
}

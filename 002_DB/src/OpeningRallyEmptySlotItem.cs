/*
 * Holds the view for an empty rally slot; JoinHandler does nothing.
 */
using UnityEngine;

public class OpeningRallyEmptySlotItem : MonoBehaviour {

    public void JoinHandler()
    {

    }
    
}

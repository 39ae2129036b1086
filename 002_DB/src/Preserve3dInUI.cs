using UnityEngine;

public class Preserve3dInUI : MonoBehaviour {

    private GameObject _parent;

    // Use this for initialization
    void Awake () {
        // Throws if there is no parent at Awake, so this must start as a child.
        _parent = this.transform.parent.gameObject;
        // Detaching keeps the object out of the UI parent's transform, while _parent still drives
        // its active state below.
        this.transform.parent = null;
        // Runs every frame even while this object is inactive, so it can be shown again.
        Canvas.willRenderCanvases += LateUpdate;
	}

    void OnDestroy()
    {
        Canvas.willRenderCanvases -= LateUpdate;
    }

    void LateUpdate()
    {
        // Follows activeInHierarchy, so deactivating any ancestor of the old parent also hides
        // this object.
        if (!_parent.activeInHierarchy && this.gameObject.activeSelf)
        {
            this.gameObject.SetActive(false);
        }

        if (_parent.activeInHierarchy && !this.gameObject.activeSelf)
        {
            this.gameObject.SetActive(true);
        }
    }
}

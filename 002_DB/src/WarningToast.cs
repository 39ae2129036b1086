/*
 * Plays a warning toast that rises to the set height and fades out over durion seconds, then
 * returns its object to PrefabManager. Animation first resets alpha and position through
 * OnFinalize, so a reused instance starts fully opaque at its origin.
 */
using UnityEngine;
using System.Collections;

public class WarningToast : MonoBehaviour, IRecycle
{
    public UILabel content;
    public float height;
    public float durion;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public IEnumerator Animation()
    {
        OnFinalize();
        TweenPosition.Begin(gameObject, durion, new Vector3(0,height,0));
        TweenAlpha.Begin(gameObject, durion, 0f, 0.0f);
        yield return new WaitForSeconds(durion);
        PrefabManager.Instance.Destroy(gameObject, true);
    }

    public void OnFinalize()
    {
        GetComponent<UIPanel>().alpha = 1;
        transform.localPosition = Vector3.zero;
    }

    public void OnInitialize()
    {

    }
}

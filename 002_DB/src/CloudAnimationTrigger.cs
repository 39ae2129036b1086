using UnityEngine;
using System;
public class CloudAnimationTrigger : MonoBehaviour
{
    /// <summary>
    /// Invoked from animation events; either handler may be null.
    /// </summary>
    public Action OnStartHandler;
    public Action OnEndHandler;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void OnAnimationStart()
    {
        if (OnStartHandler != null)
        {
            OnStartHandler();
        }
    }

    public void OnAnimationEnd()
    {
        if (OnEndHandler != null)
        {
            OnEndHandler();
        }
    }
}

/*
 * Holds the normal and additional queue icons, initialises both, and runs each icon's StartJob
 * coroutine on this component rather than on the icon.
 */
using UnityEngine;

public class BuildQueueUI : MonoBehaviour
{
    public BuildQueueIcon normal;
    public BuildQueueIcon addition;

    public void Init()
    {
        normal.Init();
        addition.Init();
    }

    public void Dispose()
    {

    }

    public void StartNormalJob(JobHandle jobHandle)
    {
        StartCoroutine(normal.StartJob(jobHandle));
    }

    public void StartAdditionJob(JobHandle jobHandle)
    {
        StartCoroutine(addition.StartJob(jobHandle));
    }
}

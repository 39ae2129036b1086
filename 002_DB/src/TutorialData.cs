/*
 * Data shapes read by NewTutorial: TutorialSource holds the named step sequences and the pipelines
 * that list them, and NewTutorialRecord holds a player's progress. The field initializers give the
 * values a new instance starts with.
 */
using UnityEngine;
using System.Collections.Generic;

public class TutorialData
{
    public string name;
    public string parent;
    public int mode;
    public int npcmode;
    public string npcText;
    public int npcindex;
    public bool ignoreCamera;
    public Vector3 cameraPos;
    public Vector3 ctPos;
    public Vector3 arrowPos;
    public Quaternion arrowRot;

    public float smoothTime = 0.5f;

    public Vector2 ctSize = new Vector2(200f, 200f);
    public Vector3 arrowScale = new Vector3(2.4f, 2.4f, 1.0f);
    public Vector2 maskSize = new Vector2(200f, 200f);
    public float cityCameraZoom = 800f;
}

public class TutorialSequence
{
    public string name;
    public List<TutorialData> tData;

    public TutorialSequence()
    {
        tData = new List<TutorialData>();
    }
}

public class TutorialSource
{
    public List<TutorialSequence> seqData;
    public Dictionary<string, List<string>> pipeline;

    public TutorialSource()
    {
        seqData = new List<TutorialSequence>();
        pipeline = new Dictionary<string, List<string>>();
        // A new source carries one test pipeline, so even a default source has a pipeline entry.
        pipeline.Add("test", new List<string>(){ "testi" });
    }
}

public class NewTutorialRecord
{
    /// <summary>
    /// Maps a pipeline key to its saved point; NewTutorial treats the value "finished" as done.
    /// </summary>
    public Dictionary<string, string> currentProcess; //current step - NewTutorial record

    public NewTutorialRecord()
    {
        currentProcess = new Dictionary<string, string>();
    }

    public void DebugLog()
    {
    }
}

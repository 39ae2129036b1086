/*
 * Plain data for one feed entry: type, message parameters, time string and optional map position.
 */
using UnityEngine;
using System.Collections;

public class AllianceFeedComponentData : IComponentData
{
    public string type;
    public ArrayList data;
    public string time;
    public Hashtable pos;
}

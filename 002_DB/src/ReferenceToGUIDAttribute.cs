/*
 * Unity property attribute that only carries the System.Type passed to its constructor.
 */
using UnityEngine;

public class ReferenceToGUIDAttribute : PropertyAttribute 
{
    public System.Type type;

    public ReferenceToGUIDAttribute(System.Type type)
    {
        this.type = type;
    }
}

/*
 * Adds no behaviour: its Start and Update methods have empty bodies.
 */
using UnityEngine;

public class ResearchSlot : MonoBehaviour
{

    void Start()
    {

    }

    void Update()
    {

    }
}

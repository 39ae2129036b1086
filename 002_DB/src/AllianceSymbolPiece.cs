/*
 * Tags an emblem picker item with its position in the sprite array.
 */
using UnityEngine;

public class AllianceSymbolPiece : MonoBehaviour
{
    public int index = -1;
}

/*
 * A SystemBlocker subtype that adds no members of its own.
 */
using UnityEngine;
using UI;

public class FullScreenWait : SystemBlocker {

}

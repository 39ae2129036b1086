/*
 * A march slot that keeps the inherited layout without changes.
 */
using UnityEngine;

public class AllianceWar_MainDlg_City_March_Attack : AllianceWar_MainDlg_March_Slot
{
}

/*
 * A rally slot that keeps the inherited layout without changes.
 */
using UnityEngine;

public class AllianceWar_MainDlg_City_Rally_Attack : AllianceWar_MainDlg_Rally_Slot
{
}

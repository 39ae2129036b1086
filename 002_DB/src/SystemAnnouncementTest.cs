/*
 * A behaviour holding only an empty private string, with no methods.
 */
using UnityEngine;

public class SystemAnnouncementTest : MonoBehaviour
{
	private string text = string.Empty;
}

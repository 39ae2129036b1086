/*
 * Shows a mail tab's count badge, hidden below one and capped as "99+" above 99, e.g. for 150.
 */
using UnityEngine;


public class MailTabEntry : MonoBehaviour
{

    public MailCategory type;

    public UILabel countLabel;

	public void UpdateUI(int count)
	{
        if (count < 1)
        {
            gameObject.SetActive(false);
        }
        else
        {
            gameObject.SetActive(true);
            countLabel.text = count > 99 ? "99+" : count.ToString();
        }
	}
}

/*
 * Show activates the logo and restarts its alpha tween from zero. Hide deactivates it and runs the
 * stored callback once, clearing it so a second Hide calls nothing.
 */
using UnityEngine;

public class LogoScreen : MonoBehaviour
{
	public UITexture m_Logo;

	public TweenAlpha m_TweenAlpha;

	public delegate void OnHidden();
	private OnHidden m_OnHidden = null;

	void Start()
	{
		if(m_Logo != null)
		{
			m_Logo.alpha = 0f;
		}
	}

	public void Show(OnHidden onHidden)
	{
		gameObject.SetActive(true);
		m_TweenAlpha.enabled = true;
		m_TweenAlpha.tweenFactor = 0f;
		m_OnHidden = onHidden;
	}

	public void Hide()
	{
		gameObject.SetActive(false);
		if(m_OnHidden != null)
		{
			m_OnHidden();
			m_OnHidden = null;
		}
	}


}

using System;
using UnityEngine;

namespace UI
{
	/// <summary>
	/// The loading screen over the UI while the game starts: its bar follows the loading steps, and
	/// hiding it tells the listeners that the game is in view.
	/// </summary>
	public class SplashScreen : MonoBehaviour
	{
		public UIProgressBar progressBar;

		/// <summary>
		/// Raised each time the screen is hidden.
		/// </summary>
		public event Action onSplashScreenHide;

		/// <summary>
		/// Sets the bar, from 0 (nothing loaded) to 1 (all loaded).
		/// </summary>
		public void SetProgress(float value)
		{
			progressBar.value = value;
		}

		public void Hide()
		{
			gameObject.SetActive(false);
			if (onSplashScreenHide != null)
			{
				onSplashScreenHide();
			}
		}
	}
}

using System;
using System.IO;
using UnityEngine;

/// <summary>
/// One step of the loading sequence. The Preloader enters it; the step loads what it needs through its
/// batch and calls Finish, or, when a file came back without data, offers a retry.
/// </summary>
public abstract class LoadBaseState
{
	protected LoaderBatch batch;

	public abstract string Key { get; }

	protected abstract SplashDataConfig.Phase CurrentPhase { get; }

	protected Preloader Preloader { get; private set; }

	/// <summary>
	/// Set when a file of the batch came back without data; the step then stays open until a retry
	/// succeeds.
	/// </summary>
	protected bool IsFail { get; private set; }

	protected bool WriteFileSuccess { get; private set; }

	public void Enter(Preloader preloader)
	{
		Preloader = preloader;
		Prepare();
	}

	protected virtual void Prepare()
	{
		SplashDataConfig.CurrentLoadStep = (int)CurrentPhase;
		ResetBatch();
	}

	protected void ResetBatch()
	{
		if (batch != null)
		{
			batch.Dispose();
		}
		IsFail = false;
		batch = new LoaderBatch();
		batch.processEvent += OnFileFinish;
		batch.finishedEvent += OnAllFileFinish;
	}

	private void OnFileFinish(LoaderInfo info)
	{
		if (info.ResData == null)
		{
			IsFail = true;
		}
	}

	protected virtual void OnAllFileFinish(LoaderBatch batch)
	{
		if (IsFail)
		{
			NetWorkDetector.Instance.RetryTip(Retry);
		}
	}

	protected virtual void Retry()
	{
		ResetBatch();
	}

	protected void WriteFile(string path, byte[] data)
	{
		try
		{
			string dir = Path.GetDirectoryName(path);
			if (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir))
			{
				Directory.CreateDirectory(dir);
			}
			File.WriteAllBytes(path, data);
			WriteFileSuccess = true;
		}
		catch (Exception e)
		{
			D.error("[" + Key + "] write " + path + ": " + e.Message);
			WriteFileSuccess = false;
		}
	}

	protected void RefreshProgress(float value)
	{
		Preloader.RefreshProgress(value);
	}

	/// <summary>
	/// Shows the bar where this step ends.
	/// </summary>
	protected void RefreshProgress()
	{
		RefreshProgress(SplashDataConfig.GetValue(CurrentPhase));
	}

	protected virtual void Finish()
	{
		D.warn("[Preloader] " + Key + " done");
		GameEngine.Instance.iTweenValue = SplashDataConfig.GetValue(CurrentPhase);
	}
}

// Stand-in for the Unity engine: what a coroutine may yield; the PlayerLoop resumes it.
namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public sealed class WaitForFixedUpdate : YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly object routine;

		internal Coroutine(object routine)
		{
			this.routine = routine;
		}
	}

	public abstract class CustomYieldInstruction : System.Collections.IEnumerator
	{
		public abstract bool keepWaiting { get; }

		public object Current
		{
			get { return null; }
		}

		public bool MoveNext()
		{
			return keepWaiting;
		}

		public void Reset()
		{
		}
	}

	public class AsyncOperation : YieldInstruction
	{
		public virtual bool isDone { get; internal set; } = true;

		/// <summary>
		/// Progress here is only 0 or 1. Unity's AsyncOperation reports the fraction done along the
		/// way.
		/// </summary>
		public virtual float progress
		{
			get { return isDone ? 1f : 0f; }
		}
	}
}

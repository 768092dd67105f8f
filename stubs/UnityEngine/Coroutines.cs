// Stand-in for Unity's yield instructions (Unity engine, not available here): the frame loop (Host) resumes a
// coroutine when what it yielded is done.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
		protected internal virtual bool keepWaiting { get { return false; } }
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal MonoBehaviour owner;
		internal string methodName;
		internal object waitingOn;
		internal float resumeAt;
		internal int steppedFrame = -1;
		internal bool done;
		protected internal override bool keepWaiting { get { return !done; } }
	}

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; set; }
		public int priority { get; set; }
		protected internal override bool keepWaiting { get { return !isDone; } }
	}
}

using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace EvdaFen.Threading
{
	/// <summary>
	/// Tasks queued from any thread and run on the main thread, in order, when the ApplicationDelegate
	/// calls Update each frame. An IEnumerator task is stepped once a frame: yielding ContinueAfterSeconds
	/// waits that long, yielding an IEnumerator runs it to its end first, anything else waits a frame.
	/// A task that throws is logged and dropped.
	/// </summary>
	public class UIThreadDispatcher
	{
		public class TaskNode
		{
			internal readonly Stack<IEnumerator> Enumerators = new Stack<IEnumerator>();
			internal float ResumeTime;
			internal bool Removed;
		}

		private static UIThreadDispatcher _Instance;
		private readonly List<TaskNode> _Tasks = new List<TaskNode>();

		public static UIThreadDispatcher Instance
		{
			get { return _Instance ?? (_Instance = new UIThreadDispatcher()); }
		}

		#region Queue

		public TaskNode EnqueueOnMainThread(IEnumerator task)
		{
			var node = new TaskNode();
			node.Enumerators.Push(task);
			lock (_Tasks)
			{
				_Tasks.Add(node);
			}
			return node;
		}

		public TaskNode EnqueueOnMainThread(Action action)
		{
			return EnqueueOnMainThread(RunAction(action));
		}

		public bool RemoveTaskFromMainThread(TaskNode node)
		{
			lock (_Tasks)
			{
				node.Removed = true;
				return _Tasks.Remove(node);
			}
		}

		/// <summary>
		/// Drops every queued task: they belong to the scene that is going.
		/// </summary>
		public void Clear()
		{
			lock (_Tasks)
			{
				_Tasks.ForEach(x => x.Removed = true);
				_Tasks.Clear();
			}
		}

		private static IEnumerator RunAction(Action action)
		{
			action();
			yield break;
		}

		#endregion

		#region Main thread

		public void Update()
		{
			TaskNode[] tasks;
			lock (_Tasks)
			{
				tasks = _Tasks.ToArray();
			}
			foreach (var node in tasks)
			{
				if (!node.Removed && node.ResumeTime <= Time.time && !Step(node))
				{
					RemoveTaskFromMainThread(node);
				}
			}
		}

		/// <summary>
		/// Runs the task up to its next yield; false when it has ended or failed.
		/// </summary>
		private bool Step(TaskNode node)
		{
			while (node.Enumerators.Count > 0)
			{
				var enumerator = node.Enumerators.Peek();
				try
				{
					if (!enumerator.MoveNext())
					{
						node.Enumerators.Pop();
						continue;
					}
				}
				catch (Exception e)
				{
					EvdaFenDebugTrace.TaggedError(GetType().Name, "Task dropped: {0}", e);
					return false;
				}

				var current = enumerator.Current;
				if (current is IEnumerator)
				{
					node.Enumerators.Push((IEnumerator)current);
					continue;
				}
				var wait = current as ContinueAfterSeconds;
				if (wait != null)
				{
					node.ResumeTime = Time.time + wait.Seconds;
				}
				return true;
			}
			return false;
		}

		#endregion
	}
}

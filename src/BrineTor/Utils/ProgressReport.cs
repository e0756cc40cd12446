using System;
using Cirrious.MvvmCross.ViewModels;

namespace BrineTor.Utils
{
	/// <summary>
	/// The overall progress of a loading made of weighted tasks. Each task reports its own progress (0 to 1); Progress is
	/// the weighted sum, at most 1, and never goes back (optional tasks make the weights add up to more than 1). Process
	/// is the message of the task reported last. Report(progress) sets the overall progress itself.
	/// </summary>
	public class ProgressReport : MvxNotifyPropertyChanged
	{
		private readonly ProgressReportTask[] _Tasks;
		private float _Progress;
		private string _Process;

		public ProgressReport(ProgressReportTask[] tasks)
		{
			_Tasks = tasks;
		}

		public event Action<ProgressReportTask> TaskCompleted;

		public float Progress
		{
			get { return _Progress; }
			private set
			{
				_Progress = value;
				RaisePropertyChanged(() => Progress);
			}
		}

		public string Process
		{
			get { return _Process; }
			private set
			{
				_Process = value;
				RaisePropertyChanged(() => Process);
			}
		}

		/// <summary>
		/// Sets the overall progress directly, clamped to 0..1. Unlike task reports, this can move
		/// it back.
		/// </summary>
		public void Report(float progress)
		{
			Progress = Math.Max(0f, Math.Min(1f, progress));
		}

		/// <summary>
		/// A process that is not one of the tasks is ignored.
		/// </summary>
		public void Report(string process, float progress)
		{
			var task = Array.Find(_Tasks, x => x.Process == process);
			if (task == null)
			{
				return;
			}

			var wasCompleted = task.Progress >= 1f;
			// A task's progress only grows and is capped at 1, so a lower report keeps the old
			// value.
			task.Progress = Math.Max(task.Progress, Math.Min(1f, progress));
			Process = task.Message;

			var overall = 0f;
			foreach (var each in _Tasks)
			{
				// Example: weights 0.6 and 0.5 at progress 1 and 0.5 give 0.6 + 0.25 = 0.85.
				overall += each.Percentage * each.Progress;
			}
			if (Math.Min(1f, overall) > _Progress)
			{
				Progress = Math.Min(1f, overall);
			}

			// Raised only by the report that first takes this task to 1.
			if (!wasCompleted && task.Progress >= 1f && TaskCompleted != null)
			{
				TaskCompleted(task);
			}
		}
	}
}

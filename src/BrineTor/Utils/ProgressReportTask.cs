namespace BrineTor.Utils
{
	/// <summary>
	/// A part of a ProgressReport: its process name, its share (Percentage) of the overall progress and the message shown while it runs.
	/// </summary>
	public class ProgressReportTask
	{
		public string Process { get; set; }

		public float Percentage { get; set; }

		public string Message { get; set; }

		/// <summary>
		/// Internal, so code outside this assembly changes it only through ProgressReport.Report,
		/// which keeps it between 0 and 1.
		/// </summary>
		internal float Progress { get; set; }
	}
}

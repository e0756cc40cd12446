namespace EvdaFen
{
	/// <summary>
	/// Levels of EvdaFenDebugTrace, in the order of MvxTraceLevel (DebugTrace casts one to the other).
	/// </summary>
	public enum EvdaFenDebugTraceLevel
	{
		/// <summary>
		/// Values are cast to and from MvxTraceLevel, so the order must stay as it is and no value
		/// may be inserted.
		/// </summary>
		Diagnostic,
		Warning,
		Error,
	}
}

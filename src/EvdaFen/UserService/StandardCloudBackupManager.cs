namespace EvdaFen.UserService
{
	/// <summary>
	/// Backs the player's documents up to the platform's cloud once a day. This machine has no cloud.
	/// </summary>
	public static class StandardCloudBackupManager
	{
		public static void DailyBackup()
		{
			EvdaFenDebugTrace.TaggedTrace("StandardCloudBackupManager", "DailyBackup: no cloud on this machine, nothing backed up");
		}
	}
}

namespace EvdaFen.Misc.UI.Popover
{
	/// <summary>
	/// Depths of a world popover's panel: above the others while it shows something, below them when it hides.
	/// </summary>
	public static class Layer
	{
		public const int Hide = 0;
		public const int Position = 1;
	}
}

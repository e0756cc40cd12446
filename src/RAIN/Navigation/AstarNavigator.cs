namespace RAIN.Navigation
{
	/// <summary>
	/// The RAIN navigator of a character whose paths the A* path finder on its body finds and follows.
	/// </summary>
	public class AstarNavigator : RAINNavigator
	{
		/// <summary>
		/// Public field; nothing in this class assigns it.
		/// </summary>
		public AstarAIPath pathFinder;
	}
}

// Stand-in for the studio's update server (no network here): a bundle of the server's answer to a check for update.
namespace UpdateServer
{
	public class UpdateBundle
	{
		public string Name { get; set; }

		public string Version { get; set; }
	}
}

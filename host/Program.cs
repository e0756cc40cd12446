// The host: does the engine's part for a headless run (arrives with the start issue).
public static class Program
{
	public static int Main(string[] args)
	{
		return 0;
	}
}

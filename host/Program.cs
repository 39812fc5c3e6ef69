// The host example: it does Unity's part for the game (its body comes with the start of the game).
public static class Program
{
	public static int Main(string[] args)
	{
		return 0;
	}
}

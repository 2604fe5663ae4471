// The host program (stands in for the Unity player): builds the first scene, then reads commands from standard input, one a line, and prints what each prints.
namespace Player
{
	static class Program
	{
		static void Main(string[] args)
		{
			var core = new PlayerCore();
			core.Start(args.Length > 0 ? args[0] : PlayerCore.FirstScene);
			System.Console.WriteLine("started; type help for the commands");
			string line;
			while (!core.Quitting && (line = System.Console.ReadLine()) != null)
				System.Console.Write(core.Run(line));
			core.Stop();
		}
	}
}

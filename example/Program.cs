// The start: the host's part. It builds the scenes, runs the player loop and feeds it the commands.
using System;

namespace Example
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			Host host = new Host(Console.Out);
			host.Start();
			string line;
			while (!host.Quit && (line = Console.ReadLine()) != null)
			{
				host.Execute(line);
			}
			return 0;
		}
	}
}

// Starts the game as its engine would: scene 0, then one typed line at a time (see README.md).
using System;

static class Program
{
	static void Main(string[] a_sArgs)
	{
		string sData = "data";
		bool bWeb = false;
		for (int i = 0; i < a_sArgs.Length; i++)
		{
			if (a_sArgs[i] == "--data" && i + 1 < a_sArgs.Length) sData = a_sArgs[++i];
			else if (a_sArgs[i] == "--web") bWeb = true;
		}
		using Host oHost = new Host(sData, bWeb);
		Console.WriteLine("Main menu loaded. Type commands (see README.md); quit ends.");
		string sLine;
		while (!oHost.bQuit && (sLine = Console.ReadLine()) != null) Console.Write(oHost.Run(sLine));
	}
}

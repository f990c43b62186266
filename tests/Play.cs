// Plays the example host the way a user types into it; each test gets a fresh data folder.
using System;
using System.IO;
using System.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class Play : IDisposable
{
	public readonly string sData = Path.Combine(Path.GetTempPath(), "marble-tests-" + Guid.NewGuid().ToString("N"));
	public Host oHost;

	public Play(bool bWeb = false) => oHost = new Host(sData, bWeb);

	/// <summary>Runs the lines and returns what they print; a script error fails the test.</summary>
	public string Do(params string[] sLines)
	{
		string s = string.Concat(sLines.Select(oHost.Run));
		Assert.DoesNotContain("error:", s);
		Assert.DoesNotContain("? ", s);
		return s;
	}

	/// <summary>Starts the host again on the same data folder, as the next start of the game.</summary>
	public void Restart(bool bWeb = false)
	{
		oHost.Dispose();
		oHost = new Host(sData, bWeb);
	}

	public void Dispose()
	{
		oHost.Dispose();
		Directory.Delete(sData, true);
	}
}

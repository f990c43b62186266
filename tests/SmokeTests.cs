using Xunit;

public class SmokeTests
{
	[Fact]
	public void StartShowsMenu()
	{
		using Play p = new Play();
		Assert.Contains("Continue active at (0, 0, 0) turned (0, 0, 0): button (disabled)", p.Do("show Continue"));
	}
}

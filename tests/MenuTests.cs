/*
 * Checks the main menu from a fresh start: the data files it creates, new and continued games, the
 * information, settings, saved-runs and achievements panels with their back and Escape paths, and
 * the user name carried into saved runs. Sessions start at the menu through new Play(), and
 * Restart reloads from the data folder.
 */
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

public class MenuTests
{
	[Fact]
	public void StartCreatesTheFilesAndGreysContinue()
	{
		using Play p = new Play();
		foreach (string s in new[] { "settings.vbr", "saves.vbr", "currentrun.vbr" }) Assert.True(File.Exists(Path.Combine(p.sData, s)), s);
		Assert.Equal("22", p.Lines("settings.vbr")[0]);
		Assert.Contains("Continue: button (disabled)", p.Do("show MainMenu"));
	}

	[Fact]
	public void NewGameOpensAnEmptyBuilderAndContinueReturnsToTheRun()
	{
		using Play p = new Play();
		p.Do("click MainMenu NewGame", "click ControlObject BuyPiece Straight_1X1", "key Escape");
		// The run saved on Escape survives a restart and enables Continue. NewGame then starts an
		// empty grid.
		p.Restart();
		Assert.Contains("Continue: button\n", p.Do("show MainMenu"));
		p.Do("click MainMenu ContinueGame", "frames 1");
		Assert.Contains("Grid/Straight_1X1", p.Do("find Straight_1X1"));
		p.Do("key Escape", "click MainMenu NewGame", "frames 1");
		Assert.StartsWith("StartRunButton active", p.Do("show StartRunButton"));
		Assert.DoesNotContain("Grid/Straight_1X1", p.Do("find Straight_1X1"));
	}

	[Fact]
	public void InformationSettingsAndSavedRunsOpenAndTheirBackButtonsReturn()
	{
		using Play p = new Play();
		// Each tuple is the menu button, the panel it opens and that panel's back button. The
		// settings panel closes through closeNewPanel.
		foreach (var (sOpen, sPanel, sBack) in new[] { ("Information", "InformationPanel", "BackButton"), ("SettingsButton", "SettingsPanel", "closeNewPanel"), ("HighScoresButton", "MyRunsPanel", "BackButton") })
		{
			p.Do("click MainMenu " + sOpen);
			Assert.StartsWith(sPanel + " active", p.Do("show " + sPanel));
			Assert.StartsWith("MainMenu inactive", p.Do("show MainMenu"));
			p.Do("click " + sPanel + " " + sBack);
			Assert.StartsWith(sPanel + " inactive", p.Do("show " + sPanel));
			Assert.StartsWith("MainMenu active", p.Do("show MainMenu"));
		}
	}

	[Fact]
	public void EscapeReturnsToTheMenuFromInformationAndSavedRuns()
	{
		using Play p = new Play();
		foreach (var (sOpen, sPanel) in new[] { ("Information", "InformationPanel"), ("HighScoresButton", "MyRunsPanel") })
		{
			p.Do("click MainMenu " + sOpen, "key Escape");
			Assert.StartsWith(sPanel + " inactive", p.Do("show " + sPanel));
			Assert.StartsWith("MainMenu active", p.Do("show MainMenu"));
			// Escape must return to the menu without opening the settings panel.
			Assert.StartsWith("SettingsPanel inactive", p.Do("show SettingsPanel"));
		}
	}

	[Fact]
	public void AchievementsPanelTicksTheAchievementsOfTheSettingsFile()
	{
		using Play p = new Play();
		// The settings line format is version, user name, earned achievements each followed by
		// {N}, left hand and scheme.
		File.WriteAllLines(Path.Combine(p.sData, "settings.vbr"), new[] { "22", "Unknown", "Turtle{N}Cowboy{N}", "False", "1" });
		p.Restart();
		p.Do("click MainMenu SettingsButton", "click SettingsPanel AchievementsOpen");
		Assert.StartsWith("SettingsPanel inactive", p.Do("show SettingsPanel"));
		string s = p.Do("show AchievementsPanel");
		// 17 crosses plus the 2 ticked from the file make the 19 listed.
		Assert.Equal(17, Regex.Matches(s, "Cross").Count);
		Assert.Equal(new[] { "Turtle", "Cowboy" }, Play.Ticked(s));
		p.Do("key Escape");
		Assert.StartsWith("AchievementsPanel inactive", p.Do("show AchievementsPanel"));
		p.Do("click SettingsPanel AchievementsOpen", "click SettingsPanel AchievementsClose");
		Assert.StartsWith("AchievementsPanel inactive", p.Do("show AchievementsPanel"));
		Assert.StartsWith("SettingsPanel active", p.Do("show SettingsPanel"));
	}

	[Fact]
	public void UserNameIsStoredAndGivenToNewRuns()
	{
		using Play p = new Play();
		p.Do("click MainMenu SettingsButton", "text UserName Alice", "click SettingsPanel closeNewPanel");
		Assert.Equal("Alice", p.Lines("settings.vbr")[1]);
		p.Restart();
		p.SaveRun("Run A");
		p.Do("click MainMenu HighScoresButton");
		Assert.Contains("User: \"Alice\"", p.Do("show SaveHolder"));
	}
}

/*
 * Checks the saved-runs list from the main menu. The tests read the list as a text dump of the row
 * holder and the saves file line by line through the Play session. They cover the row fields,
 * opening a run in the builder, deleting with confirmation, sharing for a code, importing by code
 * and its refusals, and selecting runs for the linker.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

public class SavedRunsTests
{
	/// <summary>
	/// Returns the holder's dump, in which each row shows fields as "Label: value". Tests match
	/// those labels.
	/// </summary>
	static string Rows(Play p) => p.Do("show SaveHolder");

	[Fact]
	public void ListShowsNameUserDateAndScreenshot()
	{
		using Play p = new Play();
		p.SaveRun("Run A");
		p.Do("click MainMenu HighScoresButton");
		string s = Rows(p);
		Assert.Contains("RunName: \"Run A\"", s);
		Assert.Contains("User: \"Unknown\"", s);
		Assert.Contains("Screenshot: image 128x128", s);
		// The date is parsed with a fixed format under the invariant culture. The range 0 to 2
		// minutes also fails a date that lies in the future.
		DateTime dt = DateTime.ParseExact(Regex.Match(s, "Date: \"(.*)\"").Groups[1].Value, "yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture);
		Assert.InRange((DateTime.Now - dt).TotalMinutes, 0, 2);
	}

	[Fact]
	public void OpenLoadsTheRunInTheBuilder()
	{
		using Play p = new Play();
		// Each run is saved with a different piece, so the piece found under Grid shows which run
		// was opened.
		p.SaveRun("Run A", "Straight_1X1");
		p.SaveRun("Run B", "Spiral");
		p.Do("click MainMenu HighScoresButton", "click \"SaveRow(Clone)\" OpenButton", "frames 1");
		Assert.Contains("Grid/Straight_1X1", p.Do("find Straight_1X1"));
		Assert.DoesNotContain("Grid/Spiral", p.Do("find Spiral"));
		// Escape leaves the builder, and "#2" addresses the second row.
		p.Do("key Escape", "click MainMenu HighScoresButton", "click \"SaveRow(Clone)#2\" OpenButton", "frames 1");
		Assert.Contains("Grid/Spiral", p.Do("find Spiral"));
	}

	[Fact]
	public void DeleteOneAsksFirstAndDeleteAllEmptiesTheList()
	{
		using Play p = new Play();
		p.SaveRun("Run A");
		p.SaveRun("Run B");
		p.Do("click MainMenu HighScoresButton", "click \"SaveRow(Clone)\" DeleteButton");
		Assert.StartsWith("AreYouSureOne active", p.Do("show AreYouSureOne"));
		// NotSureOnlyOne cancels the single delete and leaves the row in place.
		p.Do("click MyRunsPanel NotSureOnlyOne");
		Assert.Contains("Run A", Rows(p));
		p.Do("click \"SaveRow(Clone)\" DeleteButton", "click MyRunsPanel ImSureDeleteOne");
		Assert.DoesNotContain("Run A", Rows(p));
		Assert.Contains("Run B", Rows(p));
		// The saves file holds one line per remaining run.
		Assert.Single(p.Lines("saves.vbr"));
		Assert.Contains("y: 730", p.Do("show SaveHolder RectTransform"));
		// Clear all, cancelled with NotSure, keeps the rows. Confirmed with ImSure, it empties
		// both the list and the file.
		p.Do("click MyRunsPanel ClearAllButton", "click MyRunsPanel NotSure");
		Assert.Contains("Run B", Rows(p));
		p.Do("click MyRunsPanel ClearAllButton");
		Assert.StartsWith("AreYouSure active", p.Do("show AreYouSure"));
		p.Do("click MyRunsPanel ImSure");
		Assert.DoesNotContain("SaveRow", Rows(p));
		Assert.Empty(p.Lines("saves.vbr"));
	}

	[Fact]
	public void ShareUploadsTheRunAndKeepsItsCode()
	{
		using Play p = new Play();
		p.SaveRun("Run A");
		p.Do("click MainMenu HighScoresButton", "click \"SaveRow(Clone)\" ShareButton", "frames 1");
		// The first shared run gets code "1". The code is stored in its saves line as "Svr#:1{S}",
		// so it still shows after a restart.
		Assert.Contains("Code: \"1\"", Rows(p));
		Assert.Contains("Svr#:1{S}", p.Lines("saves.vbr")[0]);
		p.Restart();
		p.Do("click MainMenu HighScoresButton");
		Assert.Contains("Code: \"1\"", Rows(p));
	}

	[Fact]
	public void ImportByCodeAddsTheSharedRun()
	{
		using Play p = new Play();
		p.SaveRun("Run A", "Spiral");
		// Clearing the list after sharing removes only the local copy. Import by code 1 then
		// brings back the name, user, code, screenshot and the Spiral piece.
		p.Do("click MainMenu HighScoresButton", "click \"SaveRow(Clone)\" ShareButton", "frames 1", "click MyRunsPanel ClearAllButton", "click MyRunsPanel ImSure");
		p.Do("click MyRunsPanel InputCodeButton", "text CodeField 1", "click InputCodePanel ConfirmButton", "frames 1");
		string s = Rows(p);
		Assert.Contains("RunName: \"Run A\"", s);
		Assert.Contains("User: \"Unknown\"", s);
		Assert.Contains("Code: \"1\"", s);
		Assert.Contains("Screenshot: image 128x128", s);
		Assert.StartsWith("InputCodePanel inactive", p.Do("show InputCodePanel"));
		p.Do("click \"SaveRow(Clone)\" OpenButton", "frames 1");
		Assert.Contains("Grid/Spiral", p.Do("find Spiral"));
	}

	[Fact]
	public void ImportRefusesEmptyInvalidKnownAndMissingCodes()
	{
		using Play p = new Play();
		p.SaveRun("Run A");
		p.Do("click MainMenu HighScoresButton", "click \"SaveRow(Clone)\" ShareButton", "frames 1", "click MyRunsPanel InputCodeButton");
		// Confirm stays disabled while the code field is empty.
		Assert.Contains("Confirm: button (disabled)", p.Do("show InputCodePanel"));
		// Three codes are tried: a malformed one, one already in the list, and one the server does
		// not have. Each must show its own message.
		foreach (var (sCode, sMessage) in new[] { ("!!", "Invalid code."), ("1", "You've already downloaded this run."), ("zz", "There was a problem downloading the run.") })
		{
			p.Do("click MyRunsPanel InputCodeButton", "text CodeField " + sCode, "click InputCodePanel ConfirmButton", "frames 1");
			Assert.Equal(sMessage, p.Text("NotifyText"));
			// FinishLoading dismisses the notice before the next attempt.
			p.Do("click Notify FinishLoading");
		}
		// None of the refused imports adds a line to the saves file.
		Assert.Single(p.Lines("saves.vbr"));
		p.Do("click MyRunsPanel InputCodeButton");
		// On reopening, the panel starts with Confirm disabled again.
		Assert.Contains("Confirm: button (disabled)", p.Do("show InputCodePanel"));
	}

	[Fact]
	public void DeletingASharedRunDeletesItOnTheServer()
	{
		using Play p = new Play();
		p.SaveRun("Run A");
		p.Do("click MainMenu HighScoresButton", "click \"SaveRow(Clone)\" ShareButton", "frames 1");
		p.Do("click \"SaveRow(Clone)\" DeleteButton", "click MyRunsPanel ImSureDeleteOne", "frames 1");
		p.Do("click MyRunsPanel InputCodeButton", "text CodeField 1", "click InputCodePanel ConfirmButton", "frames 1");
		// Deleting the shared run also removes it from the server, so importing its code
		// afterwards fails.
		Assert.Equal("There was a problem downloading the run.", p.Text("NotifyText"));
	}

	[Fact]
	public void TwoSelectedRunsStartTheRunLinker()
	{
		using Play p = new Play();
		p.SaveRun("Run A");
		p.SaveRun("Run B");
		p.Do("click MainMenu HighScoresButton", "click MyRunsPanel MegaRunOverlay True");
		// The overlay gives every row a Select button.
		Assert.Equal(2, Regex.Matches(Rows(p), "Select: button").Count);
		p.Do("click \"SaveRow(Clone)\" SelectButton");
		// The linker button needs two selected runs: it is disabled with one, enabled with two,
		// and disabled again after a deselect.
		Assert.Contains("button (disabled)", p.Do("show RunLinker"));
		p.Do("click \"SaveRow(Clone)#2\" SelectButton");
		Assert.DoesNotContain("disabled", p.Do("show RunLinker"));
		p.Do("click \"SaveRow(Clone)#2\" DeselectButton");
		Assert.Contains("button (disabled)", p.Do("show RunLinker"));
		// Turning the overlay off and on clears the selection.
		p.Do("click \"SaveRow(Clone)#2\" SelectButton", "click MyRunsPanel MegaRunOverlay False", "click MyRunsPanel MegaRunOverlay True");
		Assert.Contains("button (disabled)", p.Do("show RunLinker"));
		p.Do("click \"SaveRow(Clone)\" SelectButton", "click \"SaveRow(Clone)#2\" SelectButton", "click MyRunsPanel RunLinkerButton", "frames 1");
		Assert.Equal("Run A by Unknown", p.Text("RunName"));
		// The find result lists one line per grid, so two selected runs make two grids.
		Assert.Equal(2, p.Do("find RunGrid").Split('\n', StringSplitOptions.RemoveEmptyEntries).Length);
	}
}

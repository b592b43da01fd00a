/*
 * Boots the game through TestGame, optionally editing the game or profile folders first, and
 * checks how Reg, PList and Plr load settings, fall back to defaults, create and switch players,
 * replace a config from another build and switch to the CE player folder. Boot with keepProfiles:
 * true reloads with the profiles written earlier in the same test.
 */
using System.Collections;
using System.IO;
using ObteRia;
using Xunit;

public class ProfileTests
{
	[Fact]
	public void SettingsAndTextsLoadFromThePlists()
	{
		TestGame.Boot();
		Assert.Equal("1.00", Reg.Get<string>("SETTINGS", "Build"));
		Assert.False(Reg.Get<bool>("SETTINGS", "Survey"));
		Assert.Equal("Welcome,", Reg.GetText("MainMenu", "Welcome"));
		Assert.Equal(0.7f, Reg.Get<float>("CONFIG", "SndEffect"));
		// Build reads the same value from SETTINGS and from CONFIG.
		Assert.Equal("1.00", Reg.Get<string>("CONFIG", "Build"));
	}

	[Fact]
	public void MissingKeysAndPlistsGiveTheirDefaults()
	{
		TestGame.Boot(game => File.Delete(Path.Combine(game, "Load", "Plists", "Settings.xml")));
		// The built-in settings stay: the debug build and the default language's texts.
		Assert.Equal("0.00", Reg.Get<string>("SETTINGS", "Build"));
		Assert.Equal("", Reg.GetText("MainMenu", "NoSuchText"));
		Assert.False(Reg.Cont("PLAYER", "NoSuchKey"));
		Assert.Equal(0, Reg.Get<int>("PLAYER", "NoSuchKey"));
		Assert.NotEqual(string.Empty, PList.Load(PList.Url("NoSuchPlist"), new Hashtable()));
		// Loading a plist that does not exist returns a non-empty string, both through PList.Load
		// and through Reg.Load.
		Assert.NotEqual(string.Empty, Reg.Load("SETTINGS", PList.Url("NoSuchPlist")));
	}

	[Fact]
	public void CreatedPlayerBecomesActiveAndKeepsItsValues()
	{
		// A new user: the application-data folder is not there yet.
		TestGame.Boot(game => Directory.Delete(TestGame.AppData));
		string players = Path.Combine(TestGame.Profiles, "Players");
		Assert.True(Plr.Create("Ann", 0));
		// Create writes the player's file plus a numbered folder holding Shared.xml and
		// Objects.xml.
		Assert.True(File.Exists(Path.Combine(players, "1_0041006E006E.xml")));
		Assert.True(File.Exists(Path.Combine(players, "1", "Shared.xml")));
		Assert.True(File.Exists(Path.Combine(players, "1", "Objects.xml")));
		Assert.True(Plr.ChangeActive(0, false));
		Assert.Equal("Ann", Plr.GetActive());
		// Making the player active renames its file with a leading underscore.
		Assert.True(File.Exists(Path.Combine(players, "_1_0041006E006E.xml")));
		// Slot 0 is already taken, so a second Create there fails.
		Assert.False(Plr.Create("Bob", 0));

		Reg.Set<int>("PLAYER", "Difficulty", 2);
		Assert.True(Plr.SaveActive());
		// A file of a slot past MaxPlayers (4) is no player's.
		File.WriteAllText(Path.Combine(players, "5_0042006F0062.xml"), "");
		TestGame.Boot(keepProfiles: true);
		Assert.Equal("Ann", Plr.GetActive());
		Assert.Equal(2, Reg.Get<int>("PLAYER", "Difficulty"));

		Assert.True(Plr.Create("Bob", 1));
		Assert.True(Plr.ChangeActive(1, true));
		Assert.Equal("Bob", Plr.GetActive());
		Assert.True(File.Exists(Path.Combine(players, "1_0041006E006E.xml")));
		Assert.True(File.Exists(Path.Combine(players, "_2_0042006F0062.xml")));
		// The newly active player starts at its default Difficulty of 0, not the first player's 2.
		Assert.Equal(0, Reg.Get<int>("PLAYER", "Difficulty"));
	}

	[Fact]
	public void ConfigFromAnotherBuildIsReplaced()
	{
		TestGame.Boot();
		Plr.Create("Ann", 0);
		Plr.ChangeActive(0, false);
		Hashtable old = new Hashtable { { "Build", "0.50" }, { "SndMusic", 0.1f } };
		PList.Save(Path.Combine(TestGame.Profiles, "Config.xml"), old, false);

		TestGame.Boot(keepProfiles: true);
		Assert.Equal("1.00", Reg.Get<string>("CONFIG", "Build"));
		// The old config is replaced whole, so SndMusic is back at 0.7 instead of the saved 0.1.
		Assert.Equal(0.7f, Reg.Get<float>("CONFIG", "SndMusic"));
		// The debug build keeps the old players under the old build's number.
		Assert.True(Directory.Exists(Path.Combine(TestGame.Profiles, "Players.0.50")));
		Assert.Equal("", Plr.GetActive());
	}

	[Fact]
	public void ExtendedProfileSetSwitchesFoldersAndBack()
	{
		TestGame.Boot();
		Plr.Create("Ann", 0);
		Plr.ChangeActive(0, false);
		Plr.SetCE(true);
		Assert.True(Plr.inCE);
		Assert.EndsWith("PlayersCE", Plr.path);
		// The active player's file and folder are written under PlayersCE as well.
		Assert.True(File.Exists(Path.Combine(TestGame.Profiles, "PlayersCE", "_1_0041006E006E.xml")));
		Assert.True(File.Exists(Path.Combine(TestGame.Profiles, "PlayersCE", "1", "Objects.xml")));
		Reg.Set<int>("PLAYER", "Finish", 1);
		Plr.SetCE(false);
		Assert.False(Plr.inCE);
		Assert.EndsWith("Players", Plr.path);
		// Finish, set while in CE, is not seen after switching back; each folder keeps its own
		// player values.
		Assert.Equal(0, Reg.Get<int>("PLAYER", "Finish"));
	}
}

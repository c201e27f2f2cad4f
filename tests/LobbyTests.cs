/*
 * Checks the loader, Login and lobby scenes through the Harness: the hand-over from loader to
 * Login, a successful login and the ways login fails, the remember-me preference, version and
 * offline refusals, the game carousel and its decorations. It also tests the two reply parsers,
 * MainController.AssignPlayerData and GameSelectionScript's private Authenticate, by calling them
 * directly. Each test gets its own server and prefs file. The culture test restores the process
 * culture in a finally block, so later tests see the original culture.
 */
using System.Globalization;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LobbyTests
{
	[Fact]
	public void StartShowsLoadingThenOpensLogin()
	{
		using var h = new Harness();
		// After 0.03 s the loader shows 100% but has not switched scenes yet; 0.2 s more moves it
		// to Login.
		h.Run("wait 0.03");
		Assert.Equal("Loader", Engine.CurrentScene);
		Assert.Contains("TextLoading: Loading..100%", h.Show());
		h.Run("wait 0.2");
		Assert.Equal("Login", Engine.CurrentScene);
		Assert.Contains("LabelVersion: v1.0d", h.Show());
		Assert.Equal(MainController.MobilePhone, MainController.Instance().currentDevice);
	}

	[Fact]
	public void LoginOpensLobbyWithNameAndBalance()
	{
		using var h = new Harness();
		h.Login();
		Assert.Equal("GameContent", Engine.CurrentScene);
		Assert.Contains("TextUsername: demo", h.Show());
		Assert.Contains("TextBalance: 1000.00", h.Show());
	}

	[Fact]
	public void CommaLocaleReadsTheBalance()
	{
		var culture = CultureInfo.CurrentCulture;
		// German uses a comma as its decimal separator, so the labels show 1000,00, while the
		// server's replies still use dots.
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		try
		{
			using var h = new Harness();
			h.Login();
			Assert.Contains("TextBalance: 1000,00", h.Show());
			h.Run("call GameSelectionScript LoadGame", "wait 1");
			Assert.Contains("CreditText: 1000,00", h.Show());
			h.Run("load DragonTiger", "wait 1");
			string log = h.Run("call DragonTigerMain PlaceBet 0", "call DragonTigerMain Deal", "wait 8");
			// The reply's new balance, written with a dot, must equal the stored balance formatted
			// invariantly, so the reply was parsed without regard to the current culture.
			Assert.Equal(Regex.Match(log, "\"playernewbalance\": \"([\\d.]+)\"").Groups[1].Value, MainController.Instance().balance.ToString("f2", CultureInfo.InvariantCulture));
		}
		finally { CultureInfo.CurrentCulture = culture; }
	}

	[Fact]
	public void LoginFailuresStayOnLogin()
	{
		using var h = new Harness();
		h.Login("demo", "wrong");
		Assert.Contains("ErrorText: Invalid username or password.", h.Show());
		// An empty password, then an empty username, must each be refused without the connect
		// message being printed.
		Assert.DoesNotContain("Connect to the server!", h.Run("set InputPassword \"\"", "call LoginScript Login", "set InputUsername \"\"", "set InputPassword x", "call LoginScript Login", "wait 0.5"));
		// With the server gone, valid credentials leave the player on Login with the connection
		// error.
		h.Server.Dispose();
		h.Login();
		Assert.Equal("Login", Engine.CurrentScene);
		Assert.Contains("ErrorText: Unable to connect to the server.", h.Show());
	}

	[Fact]
	public void RememberMeKeepsFillsAndDrops()
	{
		using var h = new Harness();
		h.Run("wait 2", "set InputUsername demo", "set InputPassword demo123", "set ToggleRemember true", "call LoginScript RememberUserPass");
		// The prefs entry joins the username and password with '#'.
		Assert.Equal("demo#demo123", PlayerPrefs.GetString("RememberMe"));
		// A new session on the same prefs file acts as a restart, and the saved pair is read back
		// into the inputs.
		Host.Session.Start("1.0", 1, h.Prefs);
		h.Run("wait 2");
		Assert.Contains("InputUsernameText: demo\nInputPasswordText: demo123", h.Show());
		Assert.True(GameObject.Find("ToggleRemember").GetComponent<Toggle>().isOn);
		// A changed password followed by CheckRememberMe drops the saved entry and clears the
		// toggle.
		h.Run("set InputPassword other", "call LoginScript CheckRememberMe");
		Assert.False(PlayerPrefs.HasKey("RememberMe"));
		Assert.False(GameObject.Find("ToggleRemember").GetComponent<Toggle>().isOn);
		// Saving with the toggle on and then again with it off leaves no entry, because turning it
		// off removes what was saved.
		h.Run("set InputPassword demo123", "set ToggleRemember true", "call LoginScript RememberUserPass", "set ToggleRemember false", "call LoginScript RememberUserPass");
		Assert.False(PlayerPrefs.HasKey("RememberMe"));
	}

	[Fact]
	public void ClearCacheName()
	{
		using var h = new Harness();
		h.Run("wait 2", "set InputUsername clearcache", "call LoginScript Login", "wait 0.5");
		Assert.Contains("ErrorText: Cache have been cleared", h.Show());
		Assert.Contains("InputUsernameText: \n", h.Show());
	}

	[Fact]
	public void OldVersionIsAskedToUpdate()
	{
		// The extra server arguments require version 1.2, so the session's 1.0 is refused and an
		// update button is shown; UpdateGame prints the URL it opens.
		using var h = new Harness("1.0", null, "--min-version", "1.2");
		h.Login();
		Assert.Contains("ErrorText: Invalid version. Please update application.", h.Show());
		Assert.NotNull(GameObject.Find("UpdateButton"));
		Assert.Contains("OpenURL: http", h.Run("call LoginScript UpdateGame"));
	}

	[Fact]
	public void EscapeQuitsFromLogin()
	{
		using var h = new Harness();
		// An unknown key name is reported as a bad argument, and the commands after it still run.
		Assert.Contains("bad argument: key Foo", h.Run("wait 2", "key Foo", "wait x"));
		h.Run("key Escape", "wait 0.1");
		// On Login, Escape asks the engine to quit instead of changing scenes.
		Assert.True(Engine.QuitRequested);
	}

	[Fact]
	public void CarouselSelectsAndOpensGame()
	{
		using var h = new Harness();
		h.Login();
		var select = UnityEngine.Object.FindObjectOfType<GameSelectionScript>();
		// The carousel starts on game 1; TweenRight moves it to game 2 and sets load.
		Assert.Equal(1, select.gameId);
		h.Run("call ContentRotation TweenRight", "wait 2");
		Assert.Equal(2, select.gameId);
		Assert.True(select.load);
		// A mouse drag from x 200 to x 600 turns the carousel one step, to game 3.
		h.Run("call ContentRotation OnMouseDown 200,240", "call ContentRotation OnMouseUp 600,240", "wait 2");
		Assert.Equal(3, select.gameId);
		// TweenLeft goes back to game 2, which LoadGame opens as DragonTiger.
		h.Run("call ContentRotation TweenLeft", "wait 2", "call GameSelectionScript LoadGame", "wait 1");
		Assert.Equal("DragonTiger", Engine.CurrentScene);
	}

	[Fact]
	public void TappingATileSelectsItOrOpensTheFrontOne()
	{
		using var h = new Harness();
		h.Login();
		var select = UnityEngine.Object.FindObjectOfType<GameSelectionScript>();
		// A tap at 400,50 leaves game 1 selected, while a tap at 215,240 selects game 2.
		h.Run("call ContentRotation OnMouseUpAsButton 400,50", "wait 1");
		Assert.Equal(1, select.gameId);
		h.Run("call ContentRotation OnMouseUpAsButton 215,240", "wait 1");
		Assert.Equal(2, select.gameId);
		h.Run("call GameSelectionScript LoadGame", "wait 1");
		Assert.Equal("DragonTiger", Engine.CurrentScene);
		// Tapping the centre tile, which is the selected game 1, opens it straight away.
		h.Run("load GameContent", "wait 1", "call ContentRotation OnMouseUpAsButton 400,240", "wait 1");
		Assert.Equal("MonkeyThunderbolt", Engine.CurrentScene);
	}

	[Fact]
	public void OfflineGameAndLogOut()
	{
		using var h = new Harness("1.0", null, "--offline", "1");
		h.Login();
		// The second monkey race plays as game 1 on the server; refused, it stays the chosen game.
		h.Run("call GameSelectionScript SelectGame 7", "call GameSelectionScript LoadGame", "wait 1");
		Assert.Contains("ErrorText: The game is offline.", h.Show());
		// After the refusal the loading screen never appears.
		Assert.DoesNotContain("TextLoading", h.Show());
		Assert.Equal(7, UnityEngine.Object.FindObjectOfType<GameSelectionScript>().gameId);
		// LogOut returns to Login; after logging in again, Escape in the lobby also lands on
		// Login.
		h.Run("call GameSelectionScript LogOut", "wait 0.1");
		Assert.Equal("Login", Engine.CurrentScene);
		h.Login();
		h.Run("key Escape", "wait 0.1");
		Assert.Equal("Login", Engine.CurrentScene);
	}

	[Fact]
	public void LobbyDecorationsRun()
	{
		using var h = new Harness();
		h.Login();
		// Decorations are checked by their effects: five children under FixedPivot, and a
		// non-kinematic logo at height 7.5 drawn with the Unlit/Transparent shader.
		Assert.Equal(5, GameObject.Find("FixedPivot").transform.childCount);
		Assert.False(GameObject.Find("Logo").GetComponent<Rigidbody>().isKinematic);
		Assert.Equal(7.5f, GameObject.Find("Logo").transform.localPosition.y);
		Assert.Equal("Unlit/Transparent", GameObject.Find("Logo").GetComponent<Renderer>().material.shader.name);
		var glow = GameObject.Find("Glow").GetComponent<Image>().color.a;
		// After Space and 0.3 s the glow alpha has changed and forces have been applied to the
		// pivot's first child.
		h.Run("key Space", "wait 0.3");
		Assert.NotEqual(glow, GameObject.Find("Glow").GetComponent<Image>().color.a);
		Assert.NotEmpty(GameObject.Find("FixedPivot").transform.GetChild(0).GetComponent<Rigidbody>().forces);
		var tile = GameObject.Find("Game5").GetComponentInChildren<SpriteRenderer>();
		// Partway through a turn, tile 5 is faded below full alpha.
		h.Run("call ContentRotation TweenLeft", "wait 0.5");
		Assert.True(tile.color.a < 1);
	}

	[Fact]
	public void TilesFadeBackAfterQuickTurns()
	{
		using var h = new Harness();
		h.Login();
		// A Label child added under Game4 gives that tile an extra child. Two quick turns must
		// still log no exception and end with all nine tiles back at full alpha.
		Host.Build.Obj("Label", GameObject.Find("Game4"));
		string log = h.Run("call ContentRotation TweenLeft", "wait 0.5", "call ContentRotation TweenLeft", "wait 3");
		Assert.DoesNotContain("Exception", log);
		for (int id = 1; id <= 9; id++)
			Assert.Equal(1f, GameObject.Find("Game" + id).GetComponentInChildren<SpriteRenderer>().color.a);
	}

	[Fact]
	public void AssignPlayerDataErrors()
	{
		using var h = new Harness();
		// Reply wraps the given fields in an authResult with kick 0, die 0 and a null error, so
		// only those fields decide the outcome.
		string Reply(string fields) => MainController.AssignPlayerData("{\"authResult\":{\"kick\":\"0\",\"die\":\"0\",\"error\":null," + fields + "}}");
		// The order the cases trace: kick 1 returns kickMsg or a default text, a missing
		// authResult gives the server error, kick 2 keeps the Android link and returns "update",
		// die 1 means offline, and a non-null error is returned as is.
		Assert.Equal("You have been kicked, kick reason not specify.", MainController.AssignPlayerData("{\"authResult\":{\"kick\":\"1\",\"kickMsg\":\"\"}}"));
		Assert.Equal("Bye", MainController.AssignPlayerData("{\"authResult\":{\"kick\":\"1\",\"kickMsg\":\"Bye\"}}"));
		Assert.Equal("Server error, please contact admin", MainController.AssignPlayerData("{}"));
		Assert.Equal("update", MainController.AssignPlayerData("{\"authResult\":{\"kick\":\"2\",\"androidLinkUrl\":\"a\",\"iosLinkUrl\":\"i\"}}"));
		Assert.Equal("a", MainController.Instance().DownloadLink);
		Assert.Equal("The game is offline.", MainController.AssignPlayerData("{\"authResult\":{\"kick\":\"0\",\"die\":\"1\"}}"));
		Assert.Equal("No", MainController.AssignPlayerData("{\"authResult\":{\"kick\":\"0\",\"die\":\"0\",\"error\":\"No\"}}"));
		// An empty ssid or an empty balance gives the server error; a complete reply returns an
		// empty string and sets the balance.
		Assert.Equal("Server error, please contact admin", Reply("\"ssid\":\"\""));
		Assert.Equal("Server error, please contact admin", Reply("\"ssid\":\"s\",\"username\":\"u\",\"playerid\":\"p\",\"playerlevel\":\"1\",\"balance\":\"\",\"ucurrency\":\"USD\""));
		Assert.Equal("", Reply("\"ssid\":\"s\",\"username\":\"u\",\"playerid\":\"p\",\"playerlevel\":\"1\",\"balance\":\"5.5\",\"ucurrency\":\"USD\""));
		Assert.Equal(5.5, MainController.Instance().balance);
	}

	[Fact]
	public void AuthenticateErrors()
	{
		using var h = new Harness();
		h.Login();
		var select = UnityEngine.Object.FindObjectOfType<GameSelectionScript>();
		// Authenticate is private, so it is found by reflection. Auth builds a gameAuth reply with
		// kick 0 and die 0 and passes game id 2 unless told otherwise.
		var authenticate = typeof(GameSelectionScript).GetMethod("Authenticate", BindingFlags.NonPublic | BindingFlags.Instance);
		string Auth(string fields, int id = 2) => (string)authenticate.Invoke(select, new object[] { "{\"gameAuth\":{\"kick\":\"0\",\"kickMsg\":\"\",\"die\":\"0\",\"error\":null," + fields + "}}", id });
		Assert.Equal("Server error, please contact admin", (string)authenticate.Invoke(select, new object[] { "{}", 2 }));
		Assert.Equal("The game is offline.", Auth("\"die\":\"1\""));
		Assert.Equal("Denied", Auth("\"error\":\"Denied\""));
		// A reply for game 3 when game 2 was requested is refused like a malformed one.
		Assert.Equal("Server error, please contact admin", Auth("\"gameid\":\"3\",\"balance\":\"1\""));
		Assert.Equal("Server error, please contact admin", Auth("\"gameid\":\"2\",\"balance\":\"\""));
		Assert.Equal("", Auth("\"gameid\":\"2\",\"balance\":\"7.5\""));
		Assert.Equal(7.5, MainController.Instance().balance);
		// A large balance parses exactly to two decimals.
		Assert.Equal("", Auth("\"gameid\":\"2\",\"balance\":\"1234567.89\""));
		Assert.Equal(1234567.89, MainController.Instance().balance);
		// Kick 1 is returned even when the rest of the reply is valid.
		Assert.Equal("Bye", (string)authenticate.Invoke(select, new object[] { "{\"gameAuth\":{\"kick\":\"1\",\"kickMsg\":\"Bye\",\"die\":\"0\",\"error\":null,\"gameid\":\"2\",\"balance\":\"1\"}}", 2 }));
	}
}

/*
 * Drives game start-up through engine frames in a scene holding the game manager and its companion
 * managers. It runs once as a dedicated server and once as a client, then checks the resulting
 * state and the captured console output. buildScene sets the DedicatedServer preference before the
 * first frame runs, and that preference decides which of the two paths start-up takes.
 */
using UnityEngine;
using Xunit;

public class StartTests : GameTest
{
	private static GameManager buildScene(bool _server)
	{
		GameManager gameManager = new GameObject("GameManager").AddComponent<GameManager>();
		new GameObject("GUIWindowManager").AddComponent<GUIWindowManager>();
		new GameObject("ConnectionManager").AddComponent<ConnectionManager>();
		new GameObject("Authenticator").AddComponent<Authenticator>();
		GamePrefs.Set(EnumGamePrefs.DedicatedServer, _server.ToString());
		return gameManager;
	}

	[Fact]
	public void ServerStartLoadsBlocksCreatesWorldAndStartsServices()
	{
		GameManager gameManager = StartTests.buildScene(true);
		// The server path is checked only after two frames have run.
		Engine.Frame(0.02f);
		Engine.Frame(0.02f);
		Assert.NotNull(gameManager.World);
		Assert.NotNull(gameManager.World.blockPhysics);
		Assert.Equal("cornPlant", Block.list[5].blockName);
		Assert.True(SingletonMonoBehaviour<ConnectionManager>.Instance.IsStarted);
		Assert.Equal("SceneGame", Application.loadedLevelName);
		Assert.Contains("Starting EAC server", this.Printed);
		Assert.Contains("Server started: game port 26900", this.Printed);
	}

	[Fact]
	public void ClientStartReportsTheLicenceRefusal()
	{
		GameManager gameManager = StartTests.buildScene(false);
		// One frame is enough for the client to be refused.
		Engine.Frame(0.02f);
		// With the login refused, no world is created, the error window is left open and the
		// player name keeps "Player".
		Assert.Null(gameManager.World);
		Assert.Contains("Login failed: Not logged in to steam or no steam license for this game found!", this.Printed);
		GUIWindowManager windows = (GUIWindowManager)Object.FindObjectOfType(typeof(GUIWindowManager));
		Assert.Equal(ErrorWindow.windowID, windows.openWindow);
		Assert.Equal("Player", GamePrefs.GetString(EnumGamePrefs.PlayerName));
	}
}

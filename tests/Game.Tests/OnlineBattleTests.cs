using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Reflection;
using System.Runtime.Loader;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The online fleet battle between two games on this machine: the test's game and a second
/// game in its own load context (SecondGame), each with its own device folder and game server, both
/// on the first one's matchmaker, each pressing what its player presses. Kira hosts with two ships,
/// Worf joins with one of the same kind as her first.
/// </summary>
[Collection("Game")]
public class OnlineBattleTests
{
	[Fact]
	public void Two_games_play_one_online_battle_to_its_end_where_one_wins_and_the_other_loses()
	{
		using (SecondGame worf = SecondGame.Start(nameof(SecondPlayerPlays)))
		{
			Meet(worf);
			int rank = Hud.Instance()._rankPoints;
			SecondGame.PlayToTheEnd(FBShipStateMachine.OnlinePlayerType.PLAYER1, worf.Next, worf.Send);
			Assert.True(FleetBattleTests.RunSeconds(15, () => FBUIManager.Instance().winScreen.activeSelf), TestWorld.Logged() + worf.Log());
			Assert.False(FBUIManager.Instance().looseScreen.activeSelf);
			Assert.True(Hud.Instance()._rankPoints > rank);
			Assert.Equal("Worf lost", worf.Next());
			Assert.True(EngineLoop.LoggedExceptions.Count == 0, TestWorld.Logged());
		}
	}

	public static void SecondPlayerPlays(Func<string> next, Action<string> send)
	{
		SecondGame.MeetAsSecond(next, send);
		int rank = Hud.Instance()._rankPoints;
		SecondGame.PlayToTheEnd(FBShipStateMachine.OnlinePlayerType.PLAYER2, next, send);
		Assert.True(FleetBattleTests.RunSeconds(15, () => FBUIManager.Instance().looseScreen.activeSelf), TestWorld.Logged());
		Assert.False(FBUIManager.Instance().winScreen.activeSelf);
		Assert.True(Hud.Instance()._rankPoints <= rank);
		Assert.True(EngineLoop.LoggedExceptions.Count == 0, TestWorld.Logged());
		GameServer.Stop();
		send("Worf lost");
	}

	[Fact]
	public void Aborting_an_online_battle_loses_it_and_the_other_game_wins_when_the_aborting_one_leaves()
	{
		using (SecondGame worf = SecondGame.Start(nameof(SecondPlayerAborts)))
		{
			Meet(worf);
			int rank = Hud.Instance()._rankPoints;
			Assert.Equal("Worf aborted", worf.Next());
			Assert.True(FleetBattleTests.RunSeconds(30, () => FBUIManager.Instance().winScreen.activeSelf), TestWorld.Logged() + worf.Log());
			Assert.True(Hud.Instance()._rankPoints > rank);
			Assert.True(EngineLoop.LoggedExceptions.Count == 0, TestWorld.Logged());
		}
	}

	// Worf aborts by the HUD's side Abort: his loss screen, whose exit takes him back to the star system.
	public static void SecondPlayerAborts(Func<string> next, Action<string> send)
	{
		SecondGame.MeetAsSecond(next, send);
		int rank = Hud.Instance()._rankPoints;
		Button abort = Hud.Instance().go_SideButtonPanel.abortButtonObject.GetComponent<Button>();
		Assert.True(FleetBattleTests.RunSeconds(10, () => abort.gameObject.activeInHierarchy && abort.IsInteractable()), TestWorld.Logged());
		abort.Press();
		FBUIManager ui = FBUIManager.Instance();
		Assert.True(ui.looseScreen.activeSelf && !ui.winScreen.activeSelf);
		Assert.True(Hud.Instance()._rankPoints <= rank);
		Assert.True(FleetBattleTests.RunSeconds(10, () => ui.exitButton.gameObject.activeSelf), TestWorld.Logged());
		ui.exitButton.Press();
		Assert.True(FleetBattleTests.RunSeconds(60, () => SceneManager.GetActiveScene().name == nameof(Const.SCENE.System)), TestWorld.Logged());
		Assert.True(EngineLoop.LoggedExceptions.Count == 0, TestWorld.Logged());
		GameServer.Stop();
		send("Worf aborted");
	}

	// Kira (two ships) goes to the star system while Worf's game (one ship) does the same; her
	// search finds no match open and opens one, which her game hosts; then Worf's search lists it and
	// joins; both engage: the battle.
	static void Meet(SecondGame worf)
	{
		FleetBattleUIManager ui = FleetBattleTests.InTheSystem("o395", "o116");
		Const.BOT_START_TIME = 120;                             // no bot while the other player comes
		worf.Send(GameServer.BaseUrl);
		Assert.Equal("in the system", worf.Next());

		FleetBattleTests.Rift().Press();
		Assert.True(FleetBattleTests.RunSeconds(10, () => FBNetworkManager.Instance.matchInfo != null && FBNetworkManager.Instance.connectedPlayers.Count == 1), TestWorld.Logged());
		worf.Send("hosting");
		Assert.True(FleetBattleTests.RunSeconds(60, () => ui.lobbyPanel.activeSelf), TestWorld.Logged() + worf.Log());
		Assert.Equal("Worf", ui.lobbyPanel.transform.Find("OpponentProfile/ProfileName").GetComponent<Text>().text);
		Assert.Single(FBOnlineGameplayHandler.Instance().clientPlayerData.shipsList);

		ui.readyforBattleButton.Press();
		SecondGame.InTheBattle();
	}
}

/// <summary>
/// A second game, started as the program starts, in its own load context (its own copy of the game,
/// the engine stand-in and this test assembly, so its own statics) on its own thread: it runs a static
/// method of this class there, which plays the second player with TestWorld and talks to the test
/// by strings.
/// </summary>
public sealed class SecondGame : AssemblyLoadContext, IDisposable
{
	readonly string m_Dir = Path.GetDirectoryName(typeof(SecondGame).Assembly.Location);
	readonly BlockingCollection<string> m_ToGame = new BlockingCollection<string>(), m_FromGame = new BlockingCollection<string>();
	readonly StringWriter m_Log = new StringWriter();
	Thread m_Thread;
	Exception m_Failure;

	SecondGame() : base("second game") { }

	// The game's own assemblies are loaded again; the framework and xunit are shared.
	protected override Assembly Load(AssemblyName name)
	{
		string path = Path.Combine(m_Dir, name.Name + ".dll");
		return name.Name.StartsWith("xunit") || !File.Exists(path) ? null : LoadFromAssemblyPath(path);
	}

	public static SecondGame Start(string method)
	{
		SecondGame game = new SecondGame();
		Assembly tests = game.LoadFromAssemblyPath(typeof(SecondGame).Assembly.Location);
		Func<string> next = () => game.m_ToGame.Take();
		Action<string> send = game.m_FromGame.Add;
		game.m_Thread = new Thread(() =>
		{
			try { tests.GetType(nameof(OnlineBattleTests)).GetMethod(method).Invoke(null, new object[] { next, send }); }
			catch (TargetInvocationException e) { game.m_Failure = e.InnerException; send("failed: " + e.InnerException); }
		}) { IsBackground = true, Name = "second game" };
		game.m_Thread.Start();
		return game;
	}

	public void Send(string message) => m_ToGame.Add(message);

	/// <summary>The second game's next message (it fails the test if the game failed or stays silent).</summary>
	public string Next()
	{
		Assert.True(m_FromGame.TryTake(out string message, TimeSpan.FromMinutes(3)), "the second game said nothing");
		return message;
	}

	public string Log() => m_Failure != null ? "\nsecond game: " + m_Failure : "";

	public void Dispose() => m_Thread.Join(TimeSpan.FromSeconds(10));

	// ---- what both players do ----

	/// <summary>Worf's game (one ship) meets Kira's at the rift (the messages are the first game's).</summary>
	public static void MeetAsSecond(Func<string> next, Action<string> send)
	{
		TestWorld.PlayerName = "Worf";
		FleetBattleUIManager ui = FleetBattleTests.InTheSystem("o395");
		Const.BOT_START_TIME = 120;
		EngineSettings.MatchmakerUrl = next();                  // the first game's server
		send("in the system");
		Assert.Equal("hosting", next());

		FleetBattleTests.Rift().Press();
		Assert.True(FleetBattleTests.RunSeconds(60, () => ui.lobbyPanel.activeSelf), TestWorld.Logged());
		Assert.Equal("Kira", ui.lobbyPanel.transform.Find("OpponentProfile/ProfileName").GetComponent<Text>().text);
		Assert.Equal(2, FBOnlineGameplayHandler.Instance().serverPlayerData.shipsList.Count);
		ui.readyforBattleButton.Press();
		InTheBattle();
	}

	/// <summary>
	/// After engage: the battle scene with the two players' names (the host's first on both devices)
	/// and its turns started, the host's first ship first.
	/// </summary>
	public static void InTheBattle()
	{
		Assert.True(FleetBattleTests.RunSeconds(60, () => SceneManager.GetActiveScene().name == nameof(Const.SCENE.PvP)
			&& FBGameplayHandler.Instance() != null && FBGameplayHandler.Instance()._currentPlayerGo != null), TestWorld.Logged());
		Assert.Equal(FBGameplayHandler.BattleMode.ONLINE_MODE, FBGameplayHandler.Instance()._battleMode);
		Assert.Equal("Kira", FBUIManager.Instance().playerNameText.text);
		Assert.Equal("Worf", FBUIManager.Instance().opponentNameText.text);
		Assert.Equal("PLAYER1 0", Turn());
	}

	/// <summary>What the game shows: whose turn it is, and each ship's tile, shield and hull.</summary>
	static string Seen() => Turn() + string.Concat(FBShipManager.Instance()._playerList.Select(s => s.GetComponent<FBShipStateMachine>())
		.OrderBy(s => s._onlinetype).ThenBy(s => s.index).Select(s => " | " + s._onlinetype + " " + s.index + " " + s._currentTile.name + " " + s.GetShieldPoints() + "/" + s.GetHealthPoints()));

	static string Turn()
	{
		GameObject ship = FBGameplayHandler.Instance()._currentPlayerGo;
		return ship == null ? "none" : ship.GetComponent<FBShipStateMachine>()._onlinetype + " " + ship.GetComponent<FBShipStateMachine>().index;
	}

	/// <summary>
	/// Both games play the battle until one side's ships are destroyed, each the turns of its own
	/// side (me): the ship fires at an enemy in short range, else moves (a direction button) toward
	/// the nearest enemy, else fires at long range, else ends its turn (End Turn). After each move,
	/// shot and end of turn the other game shows the same (Seen), and the turn passes on both.
	/// </summary>
	public static void PlayToTheEnd(FBShipStateMachine.OnlinePlayerType me, Func<string> next, Action<string> send)
	{
		FBGameplayHandler battle = FBGameplayHandler.Instance();
		List<FBShipStateMachine> ships = FBShipManager.Instance()._playerList.ConvertAll(s => s.GetComponent<FBShipStateMachine>());
		Func<bool> over = () => ships.Exists(s => ships.TrueForAll(o => o._onlinetype != s._onlinetype || o.GetHealthPoints() <= 0));
		Func<FBShipStateMachine> turn = () => battle._currentPlayerGo != null ? battle._currentPlayerGo.GetComponent<FBShipStateMachine>() : null;
		while (true)
		{
			Assert.True(FleetBattleTests.RunSeconds(30, () => over() || (turn() != null && turn().IsCurrentState<FBShipStateActive>())), TestWorld.Logged());
			if (over())
				return;
			FBShipStateMachine ship = turn();
			if (ship._onlinetype != me)
			{
				string seen = next();
				Assert.True(FleetBattleTests.RunSeconds(30, () => Seen() == seen), seen + "\n" + Seen() + TestWorld.Logged());
				send(Seen());
				continue;
			}
			Act(ship, ships.FindAll(s => s._onlinetype != me && s.GetHealthPoints() > 0));
			// Played out: the ship is back in its turn with points left, or the turn has passed.
			Assert.True(FleetBattleTests.RunSeconds(30, () => turn() != ship || (ship.IsCurrentState<FBShipStateActive>() && ship.GetPlayerStepCount() < ship.GetMaxStepCount())), TestWorld.Logged());
			send(Seen());
			Assert.Equal(Seen(), next());
		}
	}

	static void Act(FBShipStateMachine ship, List<FBShipStateMachine> enemies)
	{
		int left = ship.GetMaxStepCount() - ship.GetPlayerStepCount();
		FBShipStateMachine close = enemies.Find(e => ship.inSR_Enemies.Contains(e.gameObject)), far = enemies.Find(e => ship.inLR_Enemies.Contains(e.gameObject));
		FBShipStateMachine nearest = enemies.OrderBy(e => Vector3.Distance(e.transform.position, ship.transform.position)).First();
		// The direction buttons: north-east moves a ship north on the grid, south-east east, south-west south, north-west west.
		string button = null;
		float distance = Vector3.Distance(ship._currentTile.transform.position, nearest._currentTile.transform.position);
		foreach (var (name, direction) in new[] { ("NE", Const.DIRECTIONS.NORTH), ("SE", Const.DIRECTIONS.EAST), ("SW", Const.DIRECTIONS.SOUTH), ("NW", Const.DIRECTIONS.WEST) })
		{
			PathNode node = FBMapManager.Instance().getAdjacentNode(ship._currentTile.GetComponent<PathNode>(), direction);
			if (node != null && node.tag == Const.WALKABLE && Vector3.Distance(node.transform.position, nearest._currentTile.transform.position) < distance)
			{
				button = name;
				distance = Vector3.Distance(node.transform.position, nearest._currentTile.transform.position);
			}
		}
		GameObject tile = ship._currentTile;
		Button endTurn = FleetBattlePlayTests.CanvasButton("EndTurnButton");
		if (left >= 2 && (close ?? far) != null && (close != null || button == null))
			Fire(ship, close ?? far);
		else if (left >= 1 && close == null && button != null)
		{
			FleetBattlePlayTests.CanvasButton("DirectionButtonPanel/" + button).Press();
			Assert.True(FleetBattleTests.RunSeconds(10, () => ship._currentTile != tile), TestWorld.Logged());
		}
		else
		{
			Assert.True(FleetBattleTests.RunSeconds(5, () => endTurn.IsInteractable()), TestWorld.Logged());
			endTurn.Press();
		}
	}

	/// <summary>The player's tap on the target, in range of the ship that has the turn: it fires.</summary>
	static void Fire(FBShipStateMachine ship, FBShipStateMachine target)
	{
		TestWorld.Tap(target.transform.position);
		Assert.True(ship.IsCurrentState<FBShipStateAttack>(), TestWorld.Logged());
	}
}

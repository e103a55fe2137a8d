using System;
using System.Collections.Concurrent;
using System.IO;
using System.Reflection;
using System.Runtime.Loader;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The online fleet battle (job J16) between two games on this machine: the test's game and a second
/// game in its own load context (SecondGame), each with its own device folder and game server, both
/// on the first one's matchmaker, each pressing what its player presses.
/// </summary>
[Collection("Game")]
public class OnlineBattleTests
{
	[Fact]
	public void Two_games_meet_at_the_rift_in_one_online_match_fight_and_one_wins_while_the_other_loses()
	{
		using (SecondGame worf = SecondGame.Start(nameof(SecondPlayer)))
		{
			// Kira (two ships) goes to the star system while Worf's game (one ship) does the same.
			FleetBattleUIManager ui = FleetBattleTests.InTheSystem("o395", "o116");
			Const.BOT_START_TIME = 120;                             // no bot while the other player comes
			worf.Send(GameServer.BaseUrl);
			Assert.Equal("in the system", worf.Next());

			// Kira's search finds no match open and opens one, which her game hosts; then Worf's
			// search lists it and joins.
			FleetBattleTests.Rift().Press();
			Assert.True(FleetBattleTests.RunSeconds(10, () => FBNetworkManager.Instance.matchInfo != null && FBNetworkManager.Instance.connectedPlayers.Count == 1), TestWorld.Logged());
			worf.Send("hosting");
			Assert.True(FleetBattleTests.RunSeconds(60, () => ui.lobbyPanel.activeSelf), TestWorld.Logged() + worf.Log());
			Assert.Equal("Worf", ui.lobbyPanel.transform.Find("OpponentProfile/ProfileName").GetComponent<Text>().text);
			Assert.Single(FBOnlineGameplayHandler.Instance().clientPlayerData.shipsList);

			// Both engage: the battle, Kira's first ship (hosting, she plays first) against Worf's.
			ui.readyforBattleButton.Press();
			FBGameplayHandler battle = SecondGame.InTheBattle();
			Assert.Equal(FBGameplayHandler.BattleMode.ONLINE_MODE, battle._battleMode);
			FBShipStateMachine kira = SecondGame.Ship(FBShipStateMachine.OnlinePlayerType.PLAYER1), enemy = SecondGame.Ship(FBShipStateMachine.OnlinePlayerType.PLAYER2);
			Assert.Equal(3, battle._battleTurnOrderList.Count);

			// Her turn: a move toward Worf's ship. His turn: his ship moves toward hers and fires.
			SecondGame.Move(kira, "NE");
			int shield = kira.GetShieldPoints();
			Assert.True(FleetBattleTests.RunSeconds(60, () => kira.GetShieldPoints() < shield), TestWorld.Logged() + worf.Log());

			// Her next turn: she fires at his ship, which his game has worn down as hers has: she wins.
			SecondGame.Turn(kira);
			enemy.setShield(0);
			enemy.SetHealthPoints(1);
			SecondGame.Fire(kira, enemy);
			Assert.True(FleetBattleTests.RunSeconds(30, () => FBUIManager.Instance().winScreen.activeSelf), TestWorld.Logged() + worf.Log());
			Assert.False(FBUIManager.Instance().looseScreen.activeSelf);
			Assert.Equal("Worf lost", worf.Next());
			Assert.True(EngineLoop.LoggedExceptions.Count == 0, TestWorld.Logged());
		}
	}

	/// <summary>Worf's game, in its own load context: the messages are the first game's.</summary>
	public static void SecondPlayer(Func<string> next, Action<string> send)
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
		FBGameplayHandler battle = SecondGame.InTheBattle();
		Assert.Equal(2, battle._battleTurnOrderList.FindAll(s => s.GetComponent<FBShipStateMachine>()._onlinetype == FBShipStateMachine.OnlinePlayerType.PLAYER1).Count);

		// Kira's move is hers alone; Worf's turn: a move toward her ship, and he fires.
		FBShipStateMachine worf = SecondGame.Ship(FBShipStateMachine.OnlinePlayerType.PLAYER2), kira = SecondGame.Ship(FBShipStateMachine.OnlinePlayerType.PLAYER1);
		SecondGame.Move(worf, "SW");
		SecondGame.Fire(worf, kira);
		// (Her shot that ends it, at the ship worn down as in her game.)
		worf.setShield(0);
		worf.SetHealthPoints(1);
		Assert.True(FleetBattleTests.RunSeconds(60, () => FBUIManager.Instance().looseScreen.activeSelf), TestWorld.Logged());
		Assert.False(FBUIManager.Instance().winScreen.activeSelf);
		Assert.True(EngineLoop.LoggedExceptions.Count == 0, TestWorld.Logged());
		GameServer.Stop();
		send("Worf lost");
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

	/// <summary>
	/// After engage: the battle scene with the two players' names (the host's first on both devices)
	/// and its turns started, shorter than the game's 30 s.
	/// </summary>
	public static FBGameplayHandler InTheBattle()
	{
		Assert.True(FleetBattleTests.RunSeconds(60, () =>
		{
			FBGameplayHandler handler = FBGameplayHandler.Instance();
			if (handler != null && handler._currentPlayerGo == null) handler.TURN_TIME = 8;
			return SceneManager.GetActiveScene().name == nameof(Const.SCENE.PvP) && handler != null && handler._currentPlayerGo != null;
		}), TestWorld.Logged());
		Assert.Equal("Kira", FBUIManager.Instance().playerNameText.text);
		Assert.Equal("Worf", FBUIManager.Instance().opponentNameText.text);
		return FBGameplayHandler.Instance();
	}

	/// <summary>The side's first ship in the turn order.</summary>
	public static FBShipStateMachine Ship(FBShipStateMachine.OnlinePlayerType side) =>
		FBGameplayHandler.Instance()._battleTurnOrderList.Find(s => s.GetComponent<FBShipStateMachine>()._onlinetype == side).GetComponent<FBShipStateMachine>();

	/// <summary>Waits for the ship's turn.</summary>
	public static void Turn(FBShipStateMachine ship) =>
		Assert.True(FleetBattleTests.RunSeconds(60, () => FBGameplayHandler.Instance()._currentPlayerGo == ship.gameObject && ship.IsCurrentState<FBShipStateActive>()), TestWorld.Logged());

	/// <summary>In the ship's turn, a move one tile (the canvas's direction button), until another ship is in its long range.</summary>
	public static void Move(FBShipStateMachine ship, string direction)
	{
		Turn(ship);
		FBUIManager.Instance()._canvasObj.transform.Find("DirectionButtonPanel/" + direction).GetComponent<Button>().Press();
		Assert.True(FleetBattleTests.RunSeconds(5, () => ship.inLR_Enemies.Count > 0 && ship.IsCurrentState<FBShipStateActive>()), TestWorld.Logged());
	}

	/// <summary>The player's tap on the target, in long range of the ship that has the turn: it fires.</summary>
	public static void Fire(FBShipStateMachine ship, FBShipStateMachine target)
	{
		Assert.Contains(target.gameObject, ship.inLR_Enemies);
		TestWorld.Tap(target.transform.position);
		Assert.True(ship.IsCurrentState<FBShipStateAttack>(), TestWorld.Logged());
	}
}

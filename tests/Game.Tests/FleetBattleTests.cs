using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Fleet battles: finding an opponent from the star system's rift, the lobby with a
/// bot when no player answers, engage; and the rules they rest on. A returning player booted
/// through SceneRoots (TestWorld.Player) goes to the star system and presses what the player
/// presses; the lobby is the System scene's, the battle the PvP scene's that the game loads.
/// </summary>
[Collection("Game")]
public class FleetBattleTests
{
	// ---- the world: a returning player with a fleet, in the star system ----

	static readonly string[] Fleet = { "o395", "o116", "o74" };

	/// <summary>
	/// The player with the fleet (the flag ship and two more, each with an officer on board) at
	/// level 5, in the star system.
	/// </summary>
	public static FleetBattleUIManager InTheSystem(params string[] fleet)
	{
		TestWorld.Player();
		SessionShipSavedData ships = SessionShipSavedData.Instance();
		foreach (string code in fleet)
		{
			if (ships.getShipData(code) == null) ships.SaveShipPurchased(code, false);
			if (!ships.fleetShipsSelected.Contains(code)) ships.SaveFleetShipData(code);
			ships.saveShipAssignedOfficers(code, new ArrayList { "o3001" });
		}
		Hud.Instance()._currentLevel = 5;
		Hud.Instance().hudBottomPanel.systemButton.GetComponent<UnityEngine.UI.Button>().Press();
		Assert.True(TestWorld.RunUntil(() => SceneManager.GetActiveScene().name == nameof(Const.SCENE.System)
			&& FleetBattleUIManager.Instance() != null && PSectorManager.Instance().SectorMap.activeInHierarchy, 900), TestWorld.Logged());
		EngineLoop.RunFrames(10);
		// (What the way here left in the log is not the fleet battle's.)
		EngineLoop.LoggedExceptions.Clear();
		return FleetBattleUIManager.Instance();
	}

	public static Button Rift() => PSectorManager.Instance().SectorMap.transform.Find("RiftButton").GetComponent<Button>();

	// The game's Timers count wall-clock seconds: frames run until the condition holds or the
	// real time is up (a few seconds past the game's time, for a slow machine).
	public static bool RunSeconds(float seconds, Func<bool> until)
	{
		DateTime end = DateTime.Now.AddSeconds(seconds);
		while (DateTime.Now < end)
		{
			if (until()) return true;
			StandInWeb.WaitIdle(20);
			EngineLoop.Frame();
			System.Threading.Thread.Sleep(10);
		}
		return until();
	}

	// ---- find an opponent (a player: OnlineBattleTests) ----

	[Fact]
	public void Rift_search_without_a_player_gives_a_bot_opponent_in_the_lobby_and_engage_loads_the_battle()
	{
		FleetBattleUIManager ui = InTheSystem(Fleet);
		FBOnlineGameplayHandler match = FBOnlineGameplayHandler.Instance();
		// Shorter waits than the game's (10 s for a player to answer, 3-10 s for the bot to engage).
		Const.BOT_START_TIME = 1;
		match.MIN_BOT_ENGAGE_TIME = 1;
		match.MAX_BOT_ENGAGE_TIME = 2;

		Rift().Press();
		Assert.True(ui.searchingPanel.activeSelf);
		Assert.False(ui.lobbyPanel.activeSelf);

		// No player answers: after the bot start time a bot fleet is in the lobby.
		Assert.True(RunSeconds(Const.BOT_START_TIME + 5, () => ui.lobbyPanel.activeSelf), TestWorld.Logged());
		Assert.False(ui.searchingPanel.activeSelf);
		Assert.False(PSectorManager.isOnlineBattleMode);
		Assert.Equal(Fleet.Length, match.serverPlayerData.shipsList.Count);
		Assert.InRange(match.clientPlayerData.shipsList.Count, 1, Fleet.Length);
		Assert.All(match.clientPlayerData.shipsList, s => Assert.False(s.shipOwner));

		// Another opponent: the search again, then the next bot.
		FBPlayerData first = match.clientPlayerData;
		ui.newOpponentButton.Press();
		Assert.True(RunSeconds(5, () => ui.searchingPanel.activeSelf && !ui.lobbyPanel.activeSelf), TestWorld.Logged());
		Assert.True(RunSeconds(Const.BOT_START_TIME + 5, () => ui.lobbyPanel.activeSelf), TestWorld.Logged());
		Assert.NotSame(first, match.clientPlayerData);

		// Engage: the battle scene loads once the bot has engaged too.
		ui.readyforBattleButton.Press();
		Assert.False(ui.readyforBattleButton.interactable);
		Assert.True(RunSeconds(match.MAX_BOT_ENGAGE_TIME + 5, () => SceneManager.GetActiveScene().name == nameof(Const.SCENE.PvP)), TestWorld.Logged());
		Assert.True(EngineLoop.LoggedExceptions.Count == 0, TestWorld.Logged());
	}

	// ---- rules ----

	[Fact]
	public void The_lobby_gives_no_bot_while_pvp_is_stopped_or_below_the_pvp_level()
	{
		// The master data stops the fleet battles: the rift says so, no bot is waited for.
		FleetBattleUIManager ui = InTheSystem(Fleet);
		GameInfoController.Instance().GetMasterValuesHash()["StopPvP"] = "1";
		Rift().Press();
		Assert.Equal(LocalizationManager.Instance.GetText("DISABLE_PVP_MESSAGE"), Alert());
		Assert.Null(FBOnlineGameplayHandler.Instance().botStartTimer);
		Assert.Null(FBNetworkManager.Instance.matchMaker);      // nor an online search
		Assert.False(ui.searchingPanel.activeSelf);

		// Below the level that opens them.
		ui = InTheSystem(Fleet);
		Hud.Instance()._currentLevel = Hud.Instance().MIN_LVL_FOR_PVP - 1;
		Rift().Press();
		Assert.Equal(LocalizationManager.Instance.GetText("YOU_NEED_REACH") + " " + Hud.Instance().MIN_LVL_FOR_PVP, Alert());
		Assert.Null(FBOnlineGameplayHandler.Instance().botStartTimer);
		Assert.Null(FBNetworkManager.Instance.matchMaker);
		Assert.False(ui.searchingPanel.activeSelf);
		Assert.False(PSectorManager.isOnlineBattleMode);
		Assert.False(ui.lobbyPanel.activeSelf);
	}

	[Fact]
	public void Hard_bots_field_at_least_one_ship_less_than_the_player_and_never_more_than_four()
	{
		InTheSystem(Fleet);
		FBOnlineGameplayHandler.Instance()._botsType = FBOnlineGameplayHandler.BotsType.HARD;
		for (int i = 0; i < 50; i++)
			Assert.InRange(STGameManager.Instance().getAppropriateShipsforBotsBattle().Count, Fleet.Length - 1, 4);
	}

	static string Alert() => PopUp.Instance()._popupObject.transform.Find("Panel/descText").GetComponent<Text>().text;
}

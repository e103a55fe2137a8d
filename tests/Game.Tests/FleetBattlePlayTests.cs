using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The fleet battle against a bot as the player plays it: from the star system's lobby
/// into the PvP scene that the game loads, a move, an attack, a ship and an officer ability, the
/// end of the battle (or its abort) and the way back to the star system; and the rules of the turn order and of
/// the end of the game. Everything comes from SceneRoots (the scenes and the prefabs of the
/// battle's bundle and Resources); the test presses what the player presses.
/// </summary>
[Collection("Game")]
public class FleetBattlePlayTests
{
	// ---- the world: a returning player in the lobby, then the battle ----

	/// <summary>
	/// The player's fleet in the star system, the rift pressed, a bot in the lobby, engage pressed;
	/// the battle scene runs up to the first turn.
	/// </summary>
	static FBGameplayHandler Battle(Action<Hud> before, params string[] fleet)
	{
		FleetBattleUIManager lobby = FleetBattleTests.InTheSystem(fleet);
		before?.Invoke(Hud.Instance());
		FBOnlineGameplayHandler match = FBOnlineGameplayHandler.Instance();
		// Shorter waits than the game's (10 s for a player to answer, 3-10 s for the bot to engage).
		Const.BOT_START_TIME = 1;
		match.MIN_BOT_ENGAGE_TIME = 1;
		match.MAX_BOT_ENGAGE_TIME = 2;
		FleetBattleTests.Rift().Press();
		Assert.True(FleetBattleTests.RunSeconds(10, () => lobby.lobbyPanel.activeSelf), TestWorld.Logged());
		lobby.readyforBattleButton.Press();
		// The map pack loads, 3.2 s later the ships are spawned and 3 s after that the turns start.
		Assert.True(FleetBattleTests.RunSeconds(30, () => SceneManager.GetActiveScene().name == nameof(Const.SCENE.PvP)
			&& FBGameplayHandler.Instance() != null && FBGameplayHandler.Instance()._currentPlayerGo != null), TestWorld.Logged());
		return FBGameplayHandler.Instance();
	}

	static FBShipStateMachine Side(FBGameplayHandler handler, FBShipStateMachine.PlayerType type, int n = 0)
	{
		return handler._battleTurnOrderList.FindAll(s => s.GetComponent<FBShipStateMachine>()._type == type)[n].GetComponent<FBShipStateMachine>();
	}

	internal static Button CanvasButton(string path) => FBUIManager.Instance()._canvasObj.transform.Find(path).GetComponent<Button>();

	/// <summary>A tap on the screen where the ship is.</summary>
	static void Tap(FBShipStateMachine ship) => TestWorld.Tap(ship.transform.position);

	/// <summary>The ship's ability button (ship or officer row), then Engage on its preview.</summary>
	static Button UseAbility(GameObject viewport, FBShipStateMachine ship, string code)
	{
		Button button = viewport.transform.Find(ship._code + "/" + code).GetComponent<Button>();
		button.Press();
		GameObject preview = FBUIManager.Instance().abilityPreviewHolder.Find("AbilityPreview").gameObject;
		preview.transform.Find("EngageButton").GetComponent<Button>().Press();
		EngineLoop.Frame();
		return button;
	}

	static bool Active(FBShipStateMachine ship) => ship.IsCurrentState<FBShipStateActive>();

	// ---- a battle against a bot, to its end and back to the star system ----

	[Fact]
	public void Battle_against_a_bot_with_move_attack_and_abilities_ends_in_a_loss_and_returns_to_the_system()
	{
		Hud hud = null;
		FBGameplayHandler handler = Battle(h =>
		{
			hud = h;
			// The flag ship carries the upgrade whose ability halves the damage it takes.
			SessionShipSavedData.Instance().getShipData("o395").usedUpgrades = new System.Collections.ArrayList { "o188" };
			h._rankPoints = 20;
		}, "o395");
		FBShipStateMachine player = Side(handler, FBShipStateMachine.PlayerType.PLAYER);
		FBShipStateMachine bot = Side(handler, FBShipStateMachine.PlayerType.BOTS);
		Assert.True(EngineLoop.LoggedExceptions.Count == 0, TestWorld.Logged());
		Assert.Equal(2, handler._battleTurnOrderList.Count);
		Assert.Same(player.gameObject, handler._currentPlayerGo);
		Assert.Same(FBMapManager.Instance().getNode(2, 5).gameObject, player._currentTile);
		Assert.True(TestWorld.RunUntil(() => Active(player), 10));

		// A move one tile north (the north-east arrow): one action point.
		GameObject northTile = FBMapManager.Instance().getNode(2, 4).gameObject;
		CanvasButton("DirectionButtonPanel/NE").Press();
		Assert.True(TestWorld.RunUntil(() => player._currentTile == northTile && Active(player), 200));
		Assert.Equal(1, player.GetPlayerStepCount());

		// The ship ability (halves the damage the ship takes while it lasts).
		FBUIManager ui = FBUIManager.Instance();
		Button shipAbility = UseAbility(ui._shipAbilityIconsViewport, player, "o188");
		Assert.Contains(ShipAbility.ABILITY_188, player._shipAbilityList);
		Assert.False(shipAbility.interactable);

		// An attack at long range: two action points, the bot's shield takes the long-range damage.
		Assert.Contains(bot.gameObject, player.inLR_Enemies);
		int botShield = bot.GetShieldPoints();
		Tap(bot);
		Assert.True(player.IsCurrentState<FBShipStateAttack>());
		Assert.Equal(3, player.GetPlayerStepCount());
		Assert.True(FleetBattleTests.RunSeconds(5, () => Active(player)));
		Assert.Equal(botShield - player._shieldDamageLongRange, bot.GetShieldPoints());

		// Skip: the bot's turn. It fires at the player, whose ability halves the damage.
		int playerShield = player.GetShieldPoints();
		CanvasButton("EndTurnButton").Press();
		Assert.Same(bot.gameObject, handler._currentPlayerGo);
		Assert.True(FleetBattleTests.RunSeconds(15, () => handler._currentPlayerGo == player.gameObject && Active(player)));
		Assert.True(player.GetShieldPoints() < playerShield);
		Assert.Equal(0, (playerShield - player.GetShieldPoints()) % (bot._shieldDamageLongRange - bot._shieldDamageLongRange * 50 / 100));
		// The ability lasted one turn; its cooldown runs.
		Assert.DoesNotContain(ShipAbility.ABILITY_188, player._shipAbilityList);

		// The officer ability: the ship rams its target and is lost with it.
		UseAbility(ui._officerAbilityIconsViewport, player, "o201");
		Assert.Contains(OfficerAbility.ABILITY_201, player._officerAbilityList);
		Tap(bot);
		// Lost while it had the turn: it leaves the order and the turn passes to the bot.
		Assert.True(FleetBattleTests.RunSeconds(5, () => player._isDead));
		Assert.DoesNotContain(player.gameObject, handler._battleTurnOrderList);
		Assert.Same(bot.gameObject, handler._currentPlayerGo);
		Assert.True(FleetBattleTests.RunSeconds(10, () => ui.looseScreen.activeSelf));
		Assert.False(ui.winScreen.activeSelf);
		Assert.True(handler.isGameOver);
		Assert.Equal(20 - hud.PVP_RANKPOINTS_PENALTY, hud._rankPoints);

		// The exit button comes up and leads back to the star system.
		Assert.True(TestWorld.RunUntil(() => ui.exitButton.gameObject.activeSelf, 200));
		ui.exitButton.Press();
		Assert.True(TestWorld.RunUntil(() => SceneManager.GetActiveScene().name == nameof(Const.SCENE.System)
			&& PSectorManager.Instance().SectorMap.activeInHierarchy, 600), TestWorld.Logged());
		Assert.True(EngineLoop.LoggedExceptions.Count == 0, TestWorld.Logged());
	}

	[Fact]
	public void Abort_leaves_the_battle_against_a_bot_as_a_loss_and_returns_to_the_system()
	{
		Hud hud = null;
		FBGameplayHandler handler = Battle(h => { hud = h; h._rankPoints = 20; }, "o395");
		Assert.True(TestWorld.RunUntil(() => Active(Side(handler, FBShipStateMachine.PlayerType.PLAYER)), 10));
		CanvasButton("AbortButton").Press();
		FBUIManager ui = FBUIManager.Instance();
		Assert.True(ui.looseScreen.activeSelf && !ui.winScreen.activeSelf && handler.isGameOver);
		Assert.Equal(20 - hud.PVP_RANKPOINTS_PENALTY, hud._rankPoints);
		Assert.True(TestWorld.RunUntil(() => ui.exitButton.gameObject.activeSelf, 200));
		ui.exitButton.Press();
		Assert.True(TestWorld.RunUntil(() => SceneManager.GetActiveScene().name == nameof(Const.SCENE.System), 600), TestWorld.Logged());
		Assert.True(EngineLoop.LoggedExceptions.Count == 0, TestWorld.Logged());
	}

	[Fact]
	public void A_player_who_only_ends_turns_loses_to_the_bot_which_fires_only_at_ships_in_its_ranges()
	{
		// Two ships: a bot's next shot after it destroyed one may pass the wreck on its way to the other.
		// The player owns the officer that InTheSystem gives both (the loss makes it sick).
		FBGameplayHandler handler = Battle(h => SessionOfficerSavedData.Instance().SaveOfficerPurchased("o3001"), "o395", "o116");
		List<FBShipStateMachine> bots = handler._battleTurnOrderList.ConvertAll(s => s.GetComponent<FBShipStateMachine>()).FindAll(s => s._type == FBShipStateMachine.PlayerType.BOTS);
		FBUIManager ui = FBUIManager.Instance();
		Func<FBShipStateMachine> mover = () => handler._currentPlayerGo == null ? null : handler._currentPlayerGo.GetComponent<FBShipStateMachine>();
		// Each frame of a bot's shot at a ship still afloat: the ship stands in its long or short range.
		Func<bool> lost = () =>
		{
			GameObject target = FBShipManager.Instance().attackedEnemyGO;
			foreach (FBShipStateMachine bot in bots)
				if (bot.IsCurrentState<FBShipStateAttack>() && target.GetComponent<FBShipStateMachine>().GetHealthPoints() > 0)
					Assert.True(bot.inLR_Enemies.Contains(target) || bot.inSR_Enemies.Contains(target), TestWorld.Logged());
			return ui.looseScreen.activeSelf || EngineLoop.LoggedExceptions.Count > 0;
		};
		for (int turn = 0; !lost(); turn++)
		{
			Assert.True(FleetBattleTests.RunSeconds(60, () => lost() || (mover() != null && mover()._type == FBShipStateMachine.PlayerType.PLAYER
				&& Active(mover()) && CanvasButton("EndTurnButton").IsInteractable())), turn + TestWorld.Logged());
			if (!lost())
			{
				FBShipStateMachine player = mover();
				CanvasButton("EndTurnButton").Press();
				Assert.True(FleetBattleTests.RunSeconds(60, () => lost() || mover() != player), turn + TestWorld.Logged());
			}
		}
		Assert.True(EngineLoop.LoggedExceptions.Count == 0, TestWorld.Logged());
		Assert.True(handler.isGameOver);
	}

	// ---- rules ----

	[Fact]
	public void Turns_alternate_between_the_sides_and_a_destroyed_ship_leaves_the_order()
	{
		// A player with a won battle meets bots of medium strength: as many ships as the player.
		FBGameplayHandler handler = Battle(h => SessionCommon.Instance().UpdatePvPBattleData(true), "o395", "o116");
		List<GameObject> order = handler._battleTurnOrderList;
		Assert.Equal(4, order.Count);
		for (int i = 0; i < order.Count; i++)
			Assert.Equal(i % 2 == 0 ? FBShipStateMachine.PlayerType.PLAYER : FBShipStateMachine.PlayerType.BOTS, order[i].GetComponent<FBShipStateMachine>()._type);

		// The second bot is destroyed while the first player ship has its turn.
		FBShipStateMachine lost = order[3].GetComponent<FBShipStateMachine>();
		GameObject next = order[1];
		lost.reduceHealth(lost.GetHealthPoints());
		Assert.True(TestWorld.RunUntil(() => !order.Contains(lost.gameObject), 10));
		Assert.Equal(3, order.Count);
		Assert.Same(order[0], handler._currentPlayerGo);

		// The turns go round without it (the player's ships skip, the bot plays its turn).
		var seen = new List<GameObject>();
		for (int i = 0; i < 3; i++)
		{
			GameObject mover = handler._currentPlayerGo;
			if (mover.GetComponent<FBShipStateMachine>()._type == FBShipStateMachine.PlayerType.PLAYER)
			{
				Assert.True(TestWorld.RunUntil(() => CanvasButton("EndTurnButton").IsInteractable(), 200), TestWorld.Logged());
				CanvasButton("EndTurnButton").Press();
			}
			Assert.True(FleetBattleTests.RunSeconds(60, () => handler._currentPlayerGo != mover), i + " " + mover.name + " " + mover.GetComponent<FBShipStateMachine>()._type + TestWorld.Logged());
			seen.Add(handler._currentPlayerGo);
		}
		Assert.Equal(new[] { next, order[2], order[0] }, seen);
	}

	[Fact]
	public void The_battle_map_links_each_tile_only_to_its_neighbours_inside_the_map()
	{
		// The player reaches a battle against a bot: every tile of its map links only to tiles one
		// step away in row or column, none across the map's edge to the far side of another row.
		Battle(null, "o395");
		foreach (GameObject tile in FBMapManager.Instance()._mapTileObjs)
		{
			PathNode node = tile.GetComponent<PathNode>();
			foreach (PathNode link in node.connections)
				Assert.True(Math.Abs(link._row - node._row) + Math.Abs(link._col - node._col) == 1,
					$"({node._row},{node._col}) links to ({link._row},{link._col})");
		}
	}

	[Fact]
	public void Destroying_the_last_bot_wins_stops_the_turns_frees_its_tile_and_the_win_screen_leads_back()
	{
		Hud hud = null;
		FBGameplayHandler handler = Battle(h => { hud = h; h._rankPoints = 0; }, "o395");
		FBShipStateMachine player = Side(handler, FBShipStateMachine.PlayerType.PLAYER);
		FBShipStateMachine bot = Side(handler, FBShipStateMachine.PlayerType.BOTS);
		Assert.True(TestWorld.RunUntil(() => Active(player), 10));

		// The bot, worn down to its last hull point, is shot at long range (a tile north of the
		// start).
		CanvasButton("DirectionButtonPanel/NE").Press();
		Assert.True(TestWorld.RunUntil(() => player.inLR_Enemies.Contains(bot.gameObject) && Active(player), 200));
		bot.setShield(0);
		bot.SetHealthPoints(1);
		Tap(bot);
		Assert.True(FleetBattleTests.RunSeconds(10, () => FBUIManager.Instance().winScreen.activeSelf), TestWorld.Logged());

		FBUIManager ui = FBUIManager.Instance();
		Assert.False(ui.looseScreen.activeSelf);
		Assert.True(handler.isGameOver);
		Assert.Null(handler._currentPlayerGo);
		Assert.Equal(hud.PVP_RANKPOINTS_REWARD, hud._rankPoints);
		Assert.Equal(Const.WALKABLE, bot._currentTile.tag);
		Assert.False(bot.gameObject.activeSelf);
		Assert.False(CanvasButton("EndTurnButton").IsInteractable() && CanvasButton("EndTurnButton").gameObject.activeInHierarchy);   // no more turns to skip

		// The win screen's animation brings the exit button, which leads back to the star system.
		Assert.True(TestWorld.RunUntil(() => ui.exitButton.gameObject.activeSelf, 60));
		ui.exitButton.Press();
		Assert.True(TestWorld.RunUntil(() => SceneManager.GetActiveScene().name == nameof(Const.SCENE.System), 600), TestWorld.Logged());
	}
}

using UnityEngine;
using UnityEngine.Networking;
using System.Collections.Generic;

/// <summary>
/// The networked player of an online fleet battle: one per connected player, spawned by
/// FBNetworkManager.OnServerAddPlayer. The game talks to the other player through the object of
/// the joining player (m_NetPlayer on both devices: on the host it is the remote player's object,
/// on the joining device its own): the host's side sends calls to the clients (CallRpcX), the
/// joining side sends commands to the host (CallCmdX), and the two "battle started" values are
/// synchronised fields.
///
/// The game's scripts were built through the UNet code generator and call its generated names; here
/// they are plain methods in the form the engine stand-in takes (see
/// stubs/UnityEngine/Networking/UNet.cs), and each game runs its own part:
/// - CallCmdX(...) is a command of the joining player: it runs CmdX(...) on the host's copy of this
///   object, sent there through the connection (on the host itself, a direct call).
/// - CallRpcX(...) is a call to the clients: it runs RpcX(...) on each client's copy, the host's own
///   included; RpcX does nothing on the host (it has already done the work itself), so only a
///   joining player's game reacts.
/// - serverBattleStarted / clientBattleStarted are synchronised values (from the host to the joining
///   player); setting them through NetworkserverBattleStarted / NetworkclientBattleStarted calls
///   FleetBattleUIManager's hook for them.
/// </summary>
public class FBNetworkPlayer : NetworkBehaviour
{
	[SyncVar]
	public bool serverBattleStarted;
	[SyncVar]
	public bool clientBattleStarted;

	public bool NetworkserverBattleStarted
	{
		get { return serverBattleStarted; }
		set
		{
			serverBattleStarted = value;
			SetDirtyBit(1u);
			if (FleetBattleUIManager.Instance() != null)
				FleetBattleUIManager.Instance().OnServerBattleStartedChanged(value);
		}
	}

	public bool NetworkclientBattleStarted
	{
		get { return clientBattleStarted; }
		set
		{
			clientBattleStarted = value;
			SetDirtyBit(2u);
			if (FleetBattleUIManager.Instance() != null)
				FleetBattleUIManager.Instance().OnClientBattleStartedChanged(value);
		}
	}

	public override void OnStartClient()
	{
		base.OnStartClient();

		// The joining player's object carries the match: the host sees it as a remote player, the
		// joining device as its own.
		if (isServer != isLocalPlayer && FleetBattleUIManager.Instance() != null)
		{
			FleetBattleUIManager.Instance().Init(this);
		}
		if (FBNetworkManager.Instance != null)
		{
			FBNetworkManager.Instance.RegisterNetworkPlayer(this);
		}
	}

	public override void OnNetworkDestroy()
	{
		base.OnNetworkDestroy();
		if (FBNetworkManager.Instance != null)
		{
			FBNetworkManager.Instance.DeregisterNetworkPlayer(this);
		}
	}

	// ---- the data of the two players ----

	public void CallCmdClientData(string payload)
	{
		if (isServer) CmdClientData(payload);
		else SendCommand("CmdClientData", payload);
	}

	public void CallRpcServerData(string payload)
	{
		RpcServerData(payload);
		SendRpc("RpcServerData", payload);
	}

	private void CmdClientData(string payload)
	{
		FBOnlineGameplayHandler.Instance().OnClientDataReceived(payload);
	}

	private void RpcServerData(string payload)
	{
		if (isServer) return;
		FBOnlineGameplayHandler.Instance().OnServerDataReceived(payload);
	}

	// ---- engage in the lobby ----

	public void CallCmdClientReady()
	{
		if (isServer) CmdClientReady();
		else SendCommand("CmdClientReady");
	}

	public void CallRpcServerReady()
	{
		RpcServerReady();
		SendRpc("RpcServerReady");
	}

	private void CmdClientReady()
	{
		NetworkclientBattleStarted = true;
		FBOnlineGameplayHandler.Instance().OnOpponentReady();
	}

	private void RpcServerReady()
	{
		if (isServer) return;
		NetworkserverBattleStarted = true;
		FBOnlineGameplayHandler.Instance().OnOpponentReady();
	}

	// ---- a player leaves the lobby for a new opponent ----

	public void CallCmdPlayerLeft()
	{
		if (isServer) CmdPlayerLeft();
		else SendCommand("CmdPlayerLeft");
	}

	public void CallRpcPlayerLeft()
	{
		RpcPlayerLeft();
		SendRpc("RpcPlayerLeft");
	}

	private void CmdPlayerLeft()
	{
		OpponentLeft();
	}

	private void RpcPlayerLeft()
	{
		if (isServer) return;
		OpponentLeft();
	}

	private void OpponentLeft()
	{
		if (FleetBattleUIManager.Instance() != null && FleetBattleUIManager.Instance().lobbyPanel.activeSelf)
		{
			FleetBattleUIManager.Instance().OnOpponentSideBackButonPressed();
		}
	}

	// ---- the battle: the other player's moves, ends of turn, attacks and abilities ----
	// A ship is told by its side (_onlinetype) and its place in that side (index), the same in both
	// games (both fleets may hold ships of one code). Each game sends what its player does with the
	// own side's ships; the other game plays it in the order sent, each once its copy of the ship
	// has come as far (its turn started, its last move or shot played out), as the two games run a
	// few frames apart.

	private readonly Queue<KeyValuePair<FBShipStateMachine, System.Action<FBShipStateMachine>>> received = new Queue<KeyValuePair<FBShipStateMachine, System.Action<FBShipStateMachine>>>();

	void Update()
	{
		while (received.Count > 0)
		{
			FBShipStateMachine ship = received.Peek().Key;
			if (ship != null && !ship._isDead)
			{
				FBGameplayHandler handler = FBGameplayHandler.Instance();
				bool ready = ship.IsCurrentState<FBShipStateActive>() || (ship.IsCurrentState<FBShipStateMove>() && ship._playerPathFinder.solvedPath.Count == 0);
				if (handler == null || handler._currentPlayerGo != ship.gameObject || !ready)
					return;
				received.Peek().Value(ship);
			}
			received.Dequeue();
		}
	}

	private void Receive(FBShipStateMachine.OnlinePlayerType side, int index, System.Action<FBShipStateMachine> action)
	{
		received.Enqueue(new KeyValuePair<FBShipStateMachine, System.Action<FBShipStateMachine>>(FindShip(side, index), action));
	}

	public void CallCmdMove(FBShipStateMachine.OnlinePlayerType side, int index, int direction)
	{
		if (isServer) CmdMove(side, index, direction);
		else SendCommand("CmdMove", side, index, direction);
	}

	public void CallRpcMove(FBShipStateMachine.OnlinePlayerType side, int index, int direction)
	{
		RpcMove(side, index, direction);
		SendRpc("RpcMove", side, index, direction);
	}

	private void CmdMove(FBShipStateMachine.OnlinePlayerType side, int index, int direction)
	{
		Move(side, index, direction);
	}

	private void RpcMove(FBShipStateMachine.OnlinePlayerType side, int index, int direction)
	{
		if (isServer) return;
		Move(side, index, direction);
	}

	private void Move(FBShipStateMachine.OnlinePlayerType side, int index, int direction)
	{
		Receive(side, index, ship => { ship._inputDirection = direction; ship.MovePlayer(); });
	}

	public void CallCmdEndTurn(FBShipStateMachine.OnlinePlayerType side, int index)
	{
		if (isServer) CmdEndTurn(side, index);
		else SendCommand("CmdEndTurn", side, index);
	}

	public void CallRpcEndTurn(FBShipStateMachine.OnlinePlayerType side, int index)
	{
		RpcEndTurn(side, index);
		SendRpc("RpcEndTurn", side, index);
	}

	private void CmdEndTurn(FBShipStateMachine.OnlinePlayerType side, int index)
	{
		EndTurn(side, index);
	}

	private void RpcEndTurn(FBShipStateMachine.OnlinePlayerType side, int index)
	{
		if (isServer) return;
		EndTurn(side, index);
	}

	private void EndTurn(FBShipStateMachine.OnlinePlayerType side, int index)
	{
		Receive(side, index, ship => FBGameplayHandler.Instance().ChangeBattlePlayerTurn(true));
	}

	// The attacker fires at the ship the player tapped (selected), and the shot hits the target that
	// the line of sight gave in the attacker's game; both of the target's side.
	public void CallCmdAttack(FBShipStateMachine.OnlinePlayerType side, int index, FBShipStateMachine.OnlinePlayerType targetSide, int target, int selected)
	{
		if (isServer) CmdAttack(side, index, targetSide, target, selected);
		else SendCommand("CmdAttack", side, index, targetSide, target, selected);
	}

	public void CallRpcAttack(FBShipStateMachine.OnlinePlayerType side, int index, FBShipStateMachine.OnlinePlayerType targetSide, int target, int selected)
	{
		RpcAttack(side, index, targetSide, target, selected);
		SendRpc("RpcAttack", side, index, targetSide, target, selected);
	}

	private void CmdAttack(FBShipStateMachine.OnlinePlayerType side, int index, FBShipStateMachine.OnlinePlayerType targetSide, int target, int selected)
	{
		Attack(side, index, targetSide, target, selected);
	}

	private void RpcAttack(FBShipStateMachine.OnlinePlayerType side, int index, FBShipStateMachine.OnlinePlayerType targetSide, int target, int selected)
	{
		if (isServer) return;
		Attack(side, index, targetSide, target, selected);
	}

	private void Attack(FBShipStateMachine.OnlinePlayerType side, int index, FBShipStateMachine.OnlinePlayerType targetSide, int target, int selected)
	{
		Receive(side, index, ship =>
		{
			FBShipStateMachine targetShip = FindShip(targetSide, target), selectedShip = FindShip(targetSide, selected);
			if (targetShip != null && selectedShip != null)
				ship.StartAttack(selectedShip.gameObject, targetShip.gameObject);
		});
	}

	public void CallCmdApplyAbilityOnButtonClick(string shipCode, ShipAbility shipAbility, int actionPoints)
	{
		if (isServer) CmdApplyAbilityOnButtonClick(shipCode, shipAbility, actionPoints);
		else SendCommand("CmdApplyAbilityOnButtonClick", shipCode, shipAbility, actionPoints);
	}

	public void CallRpcApplyAbilityOnButtonClick(string shipCode, ShipAbility shipAbility, int actionPoints)
	{
		RpcApplyAbilityOnButtonClick(shipCode, shipAbility, actionPoints);
		SendRpc("RpcApplyAbilityOnButtonClick", shipCode, shipAbility, actionPoints);
	}

	private void CmdApplyAbilityOnButtonClick(string shipCode, ShipAbility shipAbility, int actionPoints)
	{
		// From the joining player: one of its ships (PLAYER2).
		FBShipStateMachine fbsm = FindShip(shipCode, FBShipStateMachine.OnlinePlayerType.PLAYER2, true);
		if (fbsm != null)
			FBShipManager.Instance().ApplyAbility(fbsm, shipAbility, actionPoints);
	}

	private void RpcApplyAbilityOnButtonClick(string shipCode, ShipAbility shipAbility, int actionPoints)
	{
		if (isServer) return;
		// From the host: one of its ships (PLAYER1).
		FBShipStateMachine fbsm = FindShip(shipCode, FBShipStateMachine.OnlinePlayerType.PLAYER1, true);
		if (fbsm != null)
			FBShipManager.Instance().ApplyAbility(fbsm, shipAbility, actionPoints);
	}

	public void CallCmdApplyOfficerAbilityOnButtonClick(string abilityCode, string shipCode, int actionPoints)
	{
		if (isServer) CmdApplyOfficerAbilityOnButtonClick(abilityCode, shipCode, actionPoints);
		else SendCommand("CmdApplyOfficerAbilityOnButtonClick", abilityCode, shipCode, actionPoints);
	}

	public void CallRpcApplyOfficerAbilityOnButtonClick(string abilityCode, string shipCode, int actionPoints)
	{
		RpcApplyOfficerAbilityOnButtonClick(abilityCode, shipCode, actionPoints);
		SendRpc("RpcApplyOfficerAbilityOnButtonClick", abilityCode, shipCode, actionPoints);
	}

	private void CmdApplyOfficerAbilityOnButtonClick(string abilityCode, string shipCode, int actionPoints)
	{
		FBShipStateMachine fbsm = FindShip(shipCode, FBShipStateMachine.OnlinePlayerType.PLAYER2, true);
		if (fbsm != null)
			FBShipManager.Instance().ApplyOfficerAbility(abilityCode, fbsm, actionPoints);
	}

	private void RpcApplyOfficerAbilityOnButtonClick(string abilityCode, string shipCode, int actionPoints)
	{
		if (isServer) return;
		FBShipStateMachine fbsm = FindShip(shipCode, FBShipStateMachine.OnlinePlayerType.PLAYER1, true);
		if (fbsm != null)
			FBShipManager.Instance().ApplyOfficerAbility(abilityCode, fbsm, actionPoints);
	}

	// A ship of the battle by its side and its place in that side.
	private static FBShipStateMachine FindShip(FBShipStateMachine.OnlinePlayerType side, int index)
	{
		if (FBShipManager.Instance()._playerList == null)
			return null;
		GameObject ship = FBShipManager.Instance()._playerList.Find(s => s.GetComponent<FBShipStateMachine>()._onlinetype == side && s.GetComponent<FBShipStateMachine>().index == index);
		return ship != null ? ship.GetComponent<FBShipStateMachine>() : null;
	}

	// A living ship of the battle by its code, of the given side (sameSide) or of the other side.
	// Both fleets may hold ships of the same kind, so the side tells them apart.
	private FBShipStateMachine FindShip(string shipCode, FBShipStateMachine.OnlinePlayerType side, bool sameSide)
	{
		if (FBShipManager.Instance()._playerList == null)
			return null;
		for (int i = 0; i < FBShipManager.Instance()._playerList.Count; i++)
		{
			FBShipStateMachine fbsm = FBShipManager.Instance()._playerList[i].GetComponent<FBShipStateMachine>();
			if (fbsm._code != shipCode || fbsm._isDead)
				continue;
			if ((fbsm._onlinetype == side) == sameSide)
				return fbsm;
		}
		return null;
	}
}

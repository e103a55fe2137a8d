// Stands in for the game's state-machine framework (namespace Framework.StateMachine: State and
// MachineBehaviour), written from its callers in src: the members they call, and the order that the
// comments next to the calls ask for.
//
// Timing rules (taken from the comments next to the calls in src):
// * ChangeState<T>() runs the current state's Exit() at once, makes T current and runs T's Enter()
//   at once, inside the call; the caller then goes on with its own remaining lines
//   (TutorialSVFinishCRQR.cs:145, AlienTransponderStateInteractComplete.cs:239).
//   Enter is immediate, not deferred to the next tick, because the callers order their work around
//   it: PSectorProbingState.cs:28 saves *before* ChangeState "so that the next state's Enter reads
//   data that has already been updated" and "passes straight to probe complete within the same
//   Enter"; PlayerStateDie.cs:40 frees the tile first "because the beam-out state entered next
//   starts at once"; AwayMissionInfoManager.cs:557 has the sector enter its mission state before
//   the map is unloaded. With a deferred Enter that ordering would not matter.
// * Several ChangeState calls in one frame are fine; each exits the state before it, the last one
//   stays current (PVPShipPlatform.cs:121). Changing to the current state exits and re-enters it.
// * The initial state (SetInitialState) is not entered until the machine's first tick (Execute,
//   called from Update). A ChangeState before that tick runs the initial state's Exit without its
//   Enter ("Exit before Enter", SVPlayerStateBeamIn.cs:206).
// * Execute() of the current state runs on every tick, after a pending Enter in the same tick.
// * The states are registered (AddStates) in Start, or earlier on the first call that needs them,
//   so that ChangeState/IsCurrentState work on a machine whose Start has not run yet.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Framework.StateMachine
{
	/// <summary>One state of a MachineBehaviour. Derives from UnityEngine.Object so that states can
	/// call Instantiate / Destroy / DestroyImmediate without a receiver.</summary>
	public abstract class State : UnityEngine.Object
	{
		internal MachineBehaviour machine;

		public State() { }

		public virtual void Enter() { }
		public virtual void Execute() { }
		public virtual void Exit() { }

		/// <summary>The machine this state was added to.</summary>
		public T GetMachine<T>() where T : MachineBehaviour
		{
			return machine as T;
		}

		// Names the state by its class, as the machines print it (PSectorStateMachine.stateName).
		public override string ToString()
		{
			return GetType().Name;
		}
	}

	/// <summary>A MonoBehaviour that holds its states and runs the current one every frame.</summary>
	public abstract class MachineBehaviour : MonoBehaviour
	{
		private readonly Dictionary<Type, State> states = new Dictionary<Type, State>();
		private bool statesAdded;
		private bool enterPending;

		protected State currentState;

		/// <summary>Registers the machine's states with AddState and ends with SetInitialState.</summary>
		public abstract void AddStates();

		public void AddState<T>() where T : State, new()
		{
			if (states.ContainsKey(typeof(T)))
				return;
			T state = new T();
			state.machine = this;
			states[typeof(T)] = state;
		}

		public void SetInitialState<T>() where T : State
		{
			currentState = Lookup(typeof(T));
			enterPending = true;
		}

		public void ChangeState<T>() where T : State
		{
			EnsureStates();
			State next = Lookup(typeof(T));
			State previous = currentState;
			enterPending = false;
			if (previous != null)
				previous.Exit();
			currentState = next;
			next.Enter();
		}

		public bool IsCurrentState<T>() where T : State
		{
			EnsureStates();
			return currentState != null && currentState.GetType() == typeof(T);
		}

		public virtual void Start()
		{
			EnsureStates();
		}

		public virtual void Update()
		{
			Execute();
		}

		/// <summary>One tick: a pending Enter of the initial state first, then the current state's
		/// Execute.</summary>
		public virtual void Execute()
		{
			EnsureStates();
			if (currentState == null)
				return;
			if (enterPending)
			{
				enterPending = false;
				currentState.Enter();
				if (currentState == null)
					return;
			}
			currentState.Execute();
		}

		private void EnsureStates()
		{
			if (statesAdded)
				return;
			statesAdded = true;
			AddStates();
		}

		private State Lookup(Type type)
		{
			State state;
			if (!states.TryGetValue(type, out state))
				throw new InvalidOperationException("State " + type.Name + " was not added to " + GetType().Name);
			return state;
		}
	}
}

using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// A new player's tutorials played as the player plays them, each from where the player reaches it to
/// its completion flag: the player presses what the tutorial's hand points at, its Continue, or taps
/// the room its frame is on, and lets the tutorial's own timers run.
/// </summary>
public class TutorialPlayTests
{
	static TutorialStateMachine Tutorial => TestWorld.Tutorial();

	static bool Saved(string flag) => (bool)TutorialSessionSavedData.Instance().GetTutorialData(flag);

	/// <summary>
	/// One move of the player: the button a tutorial hand is on, else the speech bubble's Continue,
	/// else a tap on the room the tutorial frames (its collect icon once it has one); false when
	/// nothing is pointed at yet.
	/// </summary>
	static bool Follow()
	{
		Button pointed = Object.FindObjectsOfType<Animator>().Where(a => a.name == "HandGestures(Clone)" && a.gameObject.activeInHierarchy)
			.Select(a => a.transform.parent?.GetComponent<Button>()).FirstOrDefault(b => b != null && b.IsInteractable());
		Button next = Tutorial.tutorialpanel != null && Tutorial.tutorialpanel.activeInHierarchy ? Tutorial.TutorialNextButton : null;
		GameObject frame = GameObject.Find("TutorialStepThree(Clone)");
		if (next != null && next.gameObject.activeInHierarchy && next.IsInteractable()) next.Press();
		else if (pointed != null) pointed.Press();
		else if (frame != null)
		{
			RoomStateMachine room = frame.transform.parent.GetComponent<RoomStateMachine>();
			Transform icon = room.transform.Find("collectibleIcons");
			if (room.roomState != ShipView.RoomState.Empty && !icon.gameObject.activeInHierarchy) return false;
			ShipJobTests.TapAt(room.roomState == ShipView.RoomState.Empty ? ShipJobTests.Inside(room) : icon.position);
		}
		else return false;
		return true;
	}

	/// <summary>Follows the tutorial until done holds, a move every 20 frames (the bubbles' and hands' short delays).</summary>
	static void FollowUntil(System.Func<bool> done, int moves = 200)
	{
		for (int i = 0; i < moves && !done(); i++)
		{
			Follow();
			EngineLoop.RunFrames(20);
		}
		Assert.True(done(), TestWorld.Logged());
	}

	// ---- the ship view tutorial ----

	[Fact]
	public void A_new_player_plays_the_ship_view_tutorial_from_the_name_to_its_end()
	{
		TestWorld.NewPlayer();
		TestWorld.FirstMinutes("Picard");
		ShipJobTests.Stand();
		// The captain's log: each line skipped.
		while (Tutorial.IsCurrentState<TutorialSVPrebuildInstructions>() && Tutorial.skipButton.gameObject.activeInHierarchy)
		{
			Tutorial.skipButton.Press();
			EngineLoop.RunFrames(20);
		}
		Assert.True(TestWorld.RunUntil(() => Tutorial.IsCurrentState<TutorialSVBuildRoom>(), 300), TestWorld.Logged());
		// The framed empty tile, the store's research lab, its finish, crew, rush and collect; the
		// crew unassigned, the crew quarters built and finished; the quests.
		FollowUntil(() => Saved(Const.TUTORIAL_SHIPVIEW_COMPLETED));

		RoomStateMachine lab = Ship.Instance().getRoomObjectUsingRowAndCol(3, 1).GetComponent<RoomStateMachine>();
		Assert.Equal("o2", lab.code);
		Assert.Equal(2, Ship.Instance()._roomsList.Count(r => r.GetComponent<RoomStateMachine>().code == "o16" && r.GetComponent<RoomStateMachine>().IsParentRoom()));
	}
}

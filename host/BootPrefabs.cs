// The prefabs of the boot, a new player's first minutes and the popups that every part uses, in
// SceneRoots' notation (see Contents): what the code finds in each by path, the components it takes,
// the links it uses, and the editor's wiring of their buttons and animations. Art stays blank.
using UnityEngine;
using UnityEngine.UI;

public static partial class SceneRoots
{
	static void BootPrefabs()
	{
		// The tutorial's root (TutorialManager): its background and the state machine.
		Prefab("TutorialSM", ". : RectTransform, Image, TutorialStateMachine");
		// The hidden key holder LocalizationManager.AddText puts under each translated label.
		Prefab("LocalizeText");
	}
}

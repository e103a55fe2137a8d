// Stands in for the spin wheel's turning plug-in (a component on the wheel's controller, which src does
// not hold; the editor wired it). Its Spin (the controller's spin button) turns the wheel over some
// frames to a slot chosen at random, then raises its finish event with the slot, which the wheel's
// prefab wires to SpinWheel.OnFinishSpinning (slots 0 to 10). The buttons given to it (the spin button
// and the wheel's close button) are made not interactable when a spin starts; the game makes them
// interactable again (the close button after a spin, the spin button when a spin is bought or earned).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class WheelSpinner : MonoBehaviour
{
	[Serializable] public class SlotEvent : UnityEvent<int> { }

	public Transform wheel;
	public int slots = 11;
	public int turnFrames = 90;
	public int fullTurns = 3;
	public List<Button> disabledOnSpin = new List<Button>();
	public SlotEvent onFinishSpinning = new SlotEvent();

	bool turning;

	public void Spin()
	{
		if (turning) return;
		foreach (Button button in disabledOnSpin) button.interactable = false;
		StartCoroutine(Turn(UnityEngine.Random.Range(0, slots)));
	}

	IEnumerator Turn(int slot)
	{
		turning = true;
		float start = wheel.localEulerAngles.z;
		float end = 360f * fullTurns + slot * 360f / slots;
		for (int frame = 1; frame <= turnFrames; frame++)
		{
			float t = 1f - (1f - frame / (float)turnFrames) * (1f - frame / (float)turnFrames);   // slows to a stop
			wheel.localEulerAngles = new Vector3(0f, 0f, start + (end - start) * t);
			yield return null;
		}
		turning = false;
		onFinishSpinning.Invoke(slot);
	}
}

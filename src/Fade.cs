using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Fades an object's UI graphic and sprite colours from alpha to targetAlpha over duration
/// seconds (bDecreaseAlpha: the alpha goes down). Used on the loading panel (reset by AMManager)
/// and, through the static In/Out, on the away-mission combat screen fade, whose end the attack
/// states wait for in fadeFinished.
/// </summary>
public class Fade : MonoBehaviour
{
	public static bool fadeFinished = false;

	public float alpha = 0f;
	public float targetAlpha = 1f;
	public float duration = 1f;
	public bool bDecreaseAlpha = false;

	private bool reportFinish = false;

	/// <summary>
	/// Shows obj and fades it in from transparent to targetAlpha over duration seconds.
	/// </summary>
	public static void In(GameObject obj, float duration, float targetAlpha)
	{
		fadeFinished = false;
		obj.SetActive(true);
		Fade fade = GetFade(obj);
		fade.alpha = 0f;
		fade.targetAlpha = targetAlpha;
		fade.duration = duration;
		fade.bDecreaseAlpha = false;
		fade.reportFinish = true;
		fade.Apply();
	}

	/// <summary>
	/// Fades obj from its current alpha to transparent over duration seconds.
	/// </summary>
	public static void Out(GameObject obj, float duration)
	{
		fadeFinished = false;
		Fade fade = GetFade(obj);
		fade.alpha = fade.CurrentAlpha();
		fade.targetAlpha = 0f;
		fade.duration = duration;
		fade.bDecreaseAlpha = true;
		fade.reportFinish = true;
		fade.Apply();
	}

	private static Fade GetFade(GameObject obj)
	{
		Fade fade = obj.GetComponent<Fade>();
		if (fade == null)
			fade = obj.AddComponent<Fade>();
		return fade;
	}

	void Update()
	{
		bool reached = bDecreaseAlpha ? alpha <= targetAlpha : alpha >= targetAlpha;
		if (!reached)
		{
			float step = duration > 0f ? Time.deltaTime / duration : 1f;
			alpha = bDecreaseAlpha ? Mathf.Max(targetAlpha, alpha - step) : Mathf.Min(targetAlpha, alpha + step);
			Apply();
			reached = bDecreaseAlpha ? alpha <= targetAlpha : alpha >= targetAlpha;
		}
		if (reached && reportFinish)
		{
			reportFinish = false;
			fadeFinished = true;
		}
	}

	private float CurrentAlpha()
	{
		Graphic graphic = GetComponent<Graphic>();
		if (graphic != null)
			return graphic.color.a;
		SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();
		if (spriteRenderer != null)
			return spriteRenderer.color.a;
		return alpha;
	}

	private void Apply()
	{
		Graphic graphic = GetComponent<Graphic>();
		if (graphic != null)
		{
			Color c = graphic.color;
			c.a = alpha;
			graphic.color = c;
		}
		SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();
		if (spriteRenderer != null)
		{
			Color c = spriteRenderer.color;
			c.a = alpha;
			spriteRenderer.color = c;
		}
	}
}

using UnityEngine;

/// <summary>
/// Asset holding a set of sprites looked up by name (officer skins).
/// </summary>
public class SpriteCollection : ScriptableObject
{
	public Sprite[] sprites;
}

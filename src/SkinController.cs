/*
 * Each frame, after Update, swaps the renderer's sprite for the same-named sprite from the
 * assigned collection.
 */
using System.Linq;
using UnityEngine;

public class SkinController : MonoBehaviour
{
    private SpriteRenderer renderer;

    public SpriteCollection skins;

    // Use this for initialization
    void Start()
    {
        renderer = GetComponent<SpriteRenderer>();
    }

    void LateUpdate()
    {
        // Exits when no sprite is shown, since there is no name to match.
        if (renderer.sprite == null)
        {
            return;
        }

        var spriteName = renderer.sprite.name;

        if (skins == null)
        {
            return;
        }

        if (skins.sprites == null)
        {
            return;
        }

        // Names must match exactly; with duplicates, the first in collection order wins.
        var arr = skins.sprites.Where(item => item.name == spriteName).ToArray();
        
        Sprite skinSprite = null;
        if (arr != null && arr.Length > 0)
        {
            skinSprite = skins.sprites.Where(item => item.name == spriteName).ToArray()[0];
        }
        
        // With no match, the current sprite stays.
        if (skinSprite)
        {
            renderer.sprite = skinSprite;
        }
    }
}

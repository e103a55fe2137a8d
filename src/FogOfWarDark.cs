/*
 * Paints every SpriteRenderer under root black. Start also adds a trigger BoxCollider2D to each
 * sprite's object, and Dark re-collects the children so sprites added later are blackened too.
 */
using UnityEngine;

public class FogOfWarDark : MonoBehaviour
{
    public GameObject root;
    public SpriteRenderer[] spriteRList;

    public void Start()
    {

        spriteRList = root.GetComponentsInChildren<SpriteRenderer>();
        foreach (var sr in spriteRList)
        {
            sr.color = Color.black;
            BoxCollider2D bc = sr.gameObject.AddComponent<BoxCollider2D>();
            bc.isTrigger = true;
        }

    }

    public void Dark()
    {
        spriteRList = root.GetComponentsInChildren<SpriteRenderer>();
        foreach (var sr in spriteRList)
        {
            sr.color = Color.black;
        }
    }
}

/*
 * Holds a PVP grid entity's row, column, race and type, reads row and column from its GameObject
 * name at Start, and can hide its SpriteRenderer.
 */
using UnityEngine;
using UnityEngine.UI;

public class EntityInfoPVP : MonoBehaviour
{

    public int _row;
    public int _col;

    public string _entityType = string.Empty;
    public string _entityRace = string.Empty;



    void Start()
    {
        SetRowCol();
    }

    public void SetRace(string race)
    {
        _entityRace = race;
    }
    public void SetType(string type)
    {
        _entityType = type;
    }

    public void DisableSprites()
    {
        this.GetComponent<SpriteRenderer>().enabled = false;
    }


    public void SetRowCol()
    {
        // Parses the same "row,col" form as EntityInfo, and bad input throws.
        string[] str = Utility.getRowCol(this.gameObject.name).Split(',');
        _row = int.Parse(str[0].Trim().ToString());
        _col = int.Parse(str[1].Trim().ToString());
    }

}

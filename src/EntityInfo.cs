/*
 * Holds a grid entity's row and column plus its category, code, direction and group strings. The
 * setters only store values, and Start derives row and column from the GameObject's name.
 */
using UnityEngine;

public class EntityInfo : MonoBehaviour
{

    public int _row;
    public int _col;

    public string _entityCategoryCode = string.Empty;
    public string _entityCode = string.Empty;
    public string _entityDirection = string.Empty;
    public string _entityGroupData = string.Empty;



    void Start()
    {
        SetRowCol();
    }

    public void SetCategoryCode(string categoryCode)
    {
        this._entityCategoryCode = categoryCode;
    }
    public void SetCode(string code)
    {
        this._entityCode = code;
    }
    public void SetDirection(string direction)
    {
        this._entityDirection = direction;
    }
    public void SetGroupData(string groupData)
    {
        this._entityGroupData = groupData;
    }

    public void SetRowCol()
    {
        // Utility.getRowCol must yield "row,col". A missing comma or a non-numeric part makes
        // parsing throw.
        string[] str = Utility.getRowCol(this.gameObject.name).Split(',');
        _row = int.Parse(str[0].Trim().ToString());
        _col = int.Parse(str[1].Trim().ToString());
    }

}

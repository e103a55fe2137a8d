/*
 * Serializable settings for one floor hazard type, read from a Hashtable: delay and damage ranges,
 * a title, a sub-category code and the HazardType that code maps to. The parameterless constructor
 * leaves every number at 0.
 */
using System.Collections;

[System.Serializable]
public class FloorHazardData
{
    public int minDelay;
    public int maxDelay;
    public int minDamage;
    public int maxDamage;
    public HazardType type;
    public string title;
    public string subCategoryCode;

    public FloorHazardData()
    {

    }

    public FloorHazardData(Hashtable hashData)
    {
        // The "damage" entry fills minDelay and maxDelay, and the "damageInterval" entry below
        // fills minDamage and maxDamage. Each is read as "min,max", for example "2,5" gives 2 and
        // 5.
        string b = hashData["damage"].ToString();

        // Without a comma both fields stay 0. With one, Split yields at least two parts, so index
        // 1 exists; a part that fails to parse becomes 0.
        if (b.Contains(","))
        {
            string[] delayArr = b.Split(',');
            if (delayArr != null && delayArr.Length > 0)
            {
                int.TryParse(delayArr[0], out minDelay);
                int.TryParse(delayArr[1], out maxDelay);
            }
        }

        b = string.Empty;
        b = hashData["damageInterval"].ToString();

        if (b.Contains(","))
        {
            string[] delayArr = b.Split(',');
            if (delayArr != null && delayArr.Length > 0)
            {
                int.TryParse(delayArr[0], out minDamage);
                int.TryParse(delayArr[1], out maxDamage);
            }
        }

        this.title = hashData["label"].ToString();
        subCategoryCode = hashData["code"].ToString();
        type = GetTypeByCode(subCategoryCode);
    }

    /// <summary>
    /// Maps the sub-category code to a HazardType; any code not listed gives NONE.
    /// </summary>
    private HazardType GetTypeByCode(string code)
    {
        HazardType type = HazardType.NONE;
        switch(code)
        {
            case "o832":
                type = HazardType.ELECTROPLASMA;
                break;

            case "o833":
                type = HazardType.SPIKE;
                break;

            case "o834":
                type = HazardType.SPORE_CLOUD;
                break;

			case "o835":
				type = HazardType.GAS;
				break;

            case "o836":
                type = HazardType.FLOOR_LOUVERS;
                break;

            default:
                type = HazardType.NONE;
                break;
        }

        return type;
    }
}

/*
 * Builds an InteractibleData from a server record, reading required keys directly and substituting
 * defaults for optional ones. It then splits the comma-separated challengeType into up to two
 * action types and looks up each one's skill cost in the nested cost table. defaultData returns a
 * value with every number zero and every string empty.
 */
using System;
using System.Collections;

/// <summary>
/// Interactive map object built from one server record given as a Hashtable. Action ids are
/// ActionType values stored as int.
/// </summary>
public struct InteractibleData
{
    public string code;
    public string label;
    public string labelShort;
    public string categoryCode;
    public string description;
    public string action1Description;
    public string action2Description;
    public int action1;
    public int action2;
    public int action1SkillPoints;
    public int action2SkillPoints;
    public string race;
    public int healthPoints;
    public int phaserPoints;
    public int isHostile;
    public int difficulty;
    public int action1Points;
    public int action2Points;
    public int sightRange;

    /// <summary>
    /// code, label, categoryCode, healthPoints, phaserPoints, ishostile and actionPoints must be
    /// present, because a missing key reads as null from the Hashtable and ToString then throws.
    /// The numeric ones must also parse as integers.
    /// </summary>
    public InteractibleData(Hashtable hashData)
    {
        code = hashData["code"].ToString();
        label = hashData["label"].ToString();
        // labelShort falls back to animname and then to label, passing over keys that are present
        // but null.
        if(hashData.Contains("labelShort") && hashData["labelShort"] != null)
        {
            labelShort = hashData["labelShort"].ToString();
        }
        else if(hashData.Contains("animname") && hashData["animname"] != null)
        {
            labelShort = hashData["animname"].ToString();
        }
        else
        {
            labelShort= hashData["label"].ToString();
        }
        categoryCode = hashData["categoryCode"].ToString();

        // These three check ContainsKey only, so a missing key gives "No Description".
        description = hashData.ContainsKey("objectDescription") ? hashData["objectDescription"].ToString() : "No Description";
        action1Description = hashData.ContainsKey("action1description") ? hashData["action1description"].ToString() : "No Description";
        action2Description = hashData.ContainsKey("action2description") ? hashData["action2description"].ToString() : "No Description";

        action1SkillPoints = 0;
        action2SkillPoints = 0;

        // The -1 values never survive, because action1 and action2 are always reassigned from
        // GetActionType further down.
        action1 = -1;
        action2 = -1;

        string action1Type = string.Empty;
        string action2Type = string.Empty;
		
        // "Science,Combat" gives Science and Combat, while "Science" sets only action1Type. A list
        // of three or more parts keeps only the first. Without challengeType both stay empty and
        // map to ActionType.None.
        if(hashData["challengeType"] != null)
        {
            string[] action = hashData["challengeType"].ToString().Split(',');
            if(action.Length == 2)
            {
                action1Type = action[0];
                action2Type = action[1];
            }
            else
            {
                action1Type = action[0];
            }
        }

        // A missing sightRange means a range of 1; a missing or null race becomes "none", and
        // difficulty becomes 0.
        sightRange = hashData.ContainsKey("sightRange") ? int.Parse(hashData["sightRange"].ToString()) : 1;
        if (hashData.ContainsKey("race") && hashData["race"] != null)
        {
            race = hashData["race"].ToString();
        }
        else
        {
            race = "none";
        }
        
        healthPoints = int.Parse(hashData["healthPoints"].ToString());
        phaserPoints = int.Parse(hashData["phaserPoints"].ToString());
        isHostile = int.Parse(hashData["ishostile"].ToString());
        difficulty = hashData.ContainsKey("difficulty") && hashData["difficulty"] != null ? int.Parse(hashData["difficulty"].ToString()) : 0;
        // "3,2" gives action points 3 and 2; "3" gives 3 for the first action and 1 for the
        // second.
        string[] splitActionPoints = hashData["actionPoints"].ToString().Split(',');
        action1Points = int.Parse(splitActionPoints[0]);
        action2Points = splitActionPoints.Length > 1 ? int.Parse(splitActionPoints[1]) : 1;

        action1 = (int)GetActionType(action1Type);
        action2 = (int)GetActionType(action2Type);

        // For an empty or unrecognised type, GetSkillPoints returns an empty string without
        // touching cost, which becomes 0 skill points. A recognised type needs cost to be a
        // Hashtable holding the matching skill key.
        string action1Cost = GetSkillPoints(hashData["cost"] as Hashtable, action1Type);
        string action2Cost = GetSkillPoints(hashData["cost"] as Hashtable, action2Type);

        action1SkillPoints = string.IsNullOrEmpty(action1Cost) ? 0 : int.Parse(action1Cost);
        action2SkillPoints = string.IsNullOrEmpty(action2Cost) ? 0 : int.Parse(action2Cost);
    }

    /// <summary>
    /// Unlike a parsed record, race is empty rather than "none" and sightRange is 0 rather than 1.
    /// </summary>
    public static InteractibleData defaultData()
    {
        return new InteractibleData()
        {
            action1 = 0,
            action1Description = string.Empty,
            action1Points = 0,
            action1SkillPoints = 0,
            action2 = 0,
            action2Description = string.Empty,
            action2Points = 0,
            action2SkillPoints = 0,
            categoryCode = string.Empty,
            code = string.Empty,
            description = string.Empty,
            difficulty = 0,
            healthPoints = 0,
            isHostile = 0,
            label = string.Empty,
            labelShort = string.Empty,
            phaserPoints = 0,
            race = string.Empty,
            sightRange = 0
        };
    }

    /// <summary>
    /// Matches only the exact, case-sensitive names; anything else, including a part with a space
    /// left by the split such as " Combat", yields ActionType.None.
    /// </summary>
    private ActionType GetActionType(string action)
    {
        ActionType actionType = ActionType.None;
        switch (action)
        {
            case "Science":
                actionType = ActionType.Science;
            break;
            case "Engineering":
                actionType = ActionType.Engineering;
            break;
            case "Diplomacy":
                actionType = ActionType.Diplomacy;
            break;
            case "Combat":
                actionType = ActionType.Combat;
            break;
        }

        return actionType;
    }

    /// <summary>
    /// Returns, as text, the value of the skill key that matches the action type; the constructor
    /// parses it into an int.
    /// </summary>
    private string GetSkillPoints(Hashtable hashData, string skills)
    {
        string actionPoints = string.Empty;
        switch (skills)
        {
            case "Science":
                actionPoints = hashData["scienceSkill"].ToString();
            break;
            case "Engineering":
                actionPoints = hashData["engineeringSkill"].ToString();
            break;
            case "Diplomacy":
                actionPoints = hashData["diplomacySkill"].ToString();
            break;
            case "Combat":
                actionPoints = hashData["combatSkill"].ToString();
            break;
        }

        return actionPoints;
    }
}

public struct ObjectiveData
{
    public AMObjective.OBJECTIVES type;
    public string description;
    public int objectiveGoalCount;
    public EnemyStateMachine.RaceType raceType;//type of enemies relating to types of objectives
    public AMObjective.RESOURCE_TYPE resource_type;//type or resources to be collected by ally object
    public string imageCode;

    /// <summary>
    /// Expects '#'-separated fields: type, description, goal count, then an optional
    /// race-or-resource code; extra fields beyond the fourth are ignored.
    /// </summary>
    public ObjectiveData(string objectiveStr)
    {
        string[] objective_string_array = objectiveStr.Split('#');

        type = (AMObjective.OBJECTIVES)int.Parse(objective_string_array[0]);
        description = objective_string_array[1];
        objectiveGoalCount = int.Parse(objective_string_array[2]);
        // With only three fields the goal counts every enemy race and needs no resource.
        if(objective_string_array.Length > 3)
        {
            // A non-numeric fourth field throws FormatException, as do non-numeric type or count
            // fields.
            int parseResult = int.Parse(objective_string_array[3]);

            //values above 13 identify a resource type, all others a race type
            if(parseResult > 13)
            {
                resource_type = (AMObjective.RESOURCE_TYPE)parseResult;
                raceType = EnemyStateMachine.RaceType.None;
            }
            //racetype
            else
            {
                raceType = (EnemyStateMachine.RaceType)parseResult;
                resource_type = AMObjective.RESOURCE_TYPE.NONE;
            }
        }
        else
        {//if no race type or resource type are defined then, do this
            raceType = EnemyStateMachine.RaceType.All;
            resource_type = AMObjective.RESOURCE_TYPE.NONE;
        }
        // Always empty after parsing; no field supplies it.
        imageCode = string.Empty;
    }
}

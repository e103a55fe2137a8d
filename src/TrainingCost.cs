using UnityEngine;

/// <summary>
/// Plain cost record. Every field starts at zero, so any cost left unset counts as nothing.
/// </summary>
public class TrainingCost
{
    public int combatPoints;
    public int sciencePoints;
    public int engineeringPoints;
    public int diplomacyPoints;
    public int phaserPoints;
    public int command;
    public int research;
    public int power;
    public int dilithium;
    public int time;

    public TrainingCost()
    {
        phaserPoints = 0;
        combatPoints = 0;
        sciencePoints = 0;
        engineeringPoints = 0;
        diplomacyPoints = 0;
        command = 0;
        research = 0;
        power = 0;
        dilithium = 0;
        time = 0;
    }
}

using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System;
using UnityEngine.UI;


/**!
* @brief The <b>class</b> that stores and saves / loads the data pertinent to a session.
* @ingroup Main
*
* Holds the away mission state so that a mission can be continued in a later session.
*/
[System.Serializable]
public class SessionAwayMissionData
{
    public bool resettingData;                                      // - A bool that determines whether the data is resetting.
    public int activeCharacterIndex;                                // - the index of the currently active player, so he can be reloaded into the game.
    public bool resetLevelData;                                     // - a bool that determines whether we are resetting the level data or not.
    public string awayMissionCode = string.Empty;                   // - a string token that tells us the mission code for the away mission.
    public List<string> combatCharacterList = null;                 // - an array of string tokens that contains the combat characters and their indices separated by pound signs "#"
    public List<Color> awayFogOfwarData = null;                     //! - A list of colors that holds the data of the fog of war tiles per map per mission.
    public SessionAMEnemyData sessionEnemyData = null;              //! - an <i>instance</i> of the <i>SessionEnemy</i>.
    public SessionAMPlayerData sessionPlayerData = null;            //! - An <i>instance</i> of the <i>SessionPlayer</i>.
    private Hashtable awayMissionHashData = null;                   // - A String Hashtable that contains the data pertinent to the away mission session.
    public List<SessionAMDilOutData> sessionDilOutList;             // - A list of the saved dilithium outcrop states.
    public List<int> sessionDilOutCompletedList;                    // - A list of the completed dilithium outcrops.
    public List<SessionAMAlienDeviceData> sessionAlienDeviceList;   // - A list of the saved alien device states.
    public List<SessionAMAlienTransporterData> sessionAlienTransponderList;   // - A list of the saved alien transponder states.
    public List<SessionAMBlockageData> sessionBlockageList;         // - A list of the saved blockage states.
    public List<SessionAMCollectibleData> sessionCollectibleList;   // - A list of the collected collectibles.
    public List<SessionCloakedOfficerData> sessionCloakedOfficerList;   // - A list of the collected cloaked officers.
    public List<int> sessionAlienDeviceCompletedList;               // - A list of the orders of the completed alien devices.
    public SessionAMObjectivesData awayMissionObjectives;           // - The saved objectives of the away mission.
    public List<SessionAMEnemyData> enemyList;                      // - A list of the saved enemy states.
    public List<SessionAMPlayerData> playerList;                    // - A list of the saved player states.
    public static SessionAwayMissionData sessionAwaymissionData;    //! - the shared instance of the away mission session data.


    /**
     * This initializes the various lists and objects that hold the away mission session data.
     */
    public SessionAwayMissionData()
    {
        if (awayMissionHashData == null)
        {
            awayMissionHashData = new Hashtable();
        }

        awayMissionObjectives = new SessionAMObjectivesData();
        enemyList = new List<SessionAMEnemyData>();
        playerList = new List<SessionAMPlayerData>();

        combatCharacterList = new List<string>();
        awayFogOfwarData = new List<Color>();

        sessionDilOutList = new List<SessionAMDilOutData>();
        sessionDilOutCompletedList = new List<int>();

        sessionAlienDeviceCompletedList = new List<int>();
        sessionAlienDeviceList = new List<SessionAMAlienDeviceData>();

        sessionAlienTransponderList = new List<SessionAMAlienTransporterData>();
        sessionBlockageList = new List<SessionAMBlockageData>();

        sessionCollectibleList = new List<SessionAMCollectibleData>();

        sessionCloakedOfficerList = new List<SessionCloakedOfficerData>();
    }

    /**
     * Returns the data pertinent to the away mission session
     */
    public static SessionAwayMissionData getSessionAwayMissionData()
    {
        if (sessionAwaymissionData == null)
        {
            sessionAwaymissionData = new SessionAwayMissionData();
        }
        return sessionAwaymissionData;
    }

    /**
     * Returns a list of the cloaled officers
     */
    public List<SessionCloakedOfficerData> GetCloakedOfficersData()
    {
        // The list is rebuilt from the hashtable on every call, so officers added to it since the
        // last save are replaced by what the hashtable holds.
        sessionCloakedOfficerList = new List<SessionCloakedOfficerData>();

        foreach (object temp in awayMissionHashData.Keys)
        {
            // Every stored key whose text contains the current map code is read back, so a map
            // code that is a substring of another map code also matches that map's entries.
            if (temp.ToString().Contains(AMManager.Instance().mapCode))
            {
                SessionCloakedOfficerData officer = new SessionCloakedOfficerData();
                // Each value is "mapCode|tileName|collected", as written by
                // SaveCloakedOfficerData; a value with fewer than three fields throws here, and a
                // third field other than True or False makes bool.Parse throw.
                string[] returnTokens = awayMissionHashData[temp].ToString().Split('|');
                officer.mapCode = returnTokens[0];
                officer.currentTileName = returnTokens[1];
                officer.collected = bool.Parse(returnTokens[2]);


                sessionCloakedOfficerList.Add(officer);

            }

        }

        return sessionCloakedOfficerList;
    }

    /**
     * Saves data to file so it can be loaded in next time
     */
    private void SaveDataToFile()
    {

        string tempString = MainDriver.Instance().GetDataPath() + "/Session/ExtractedDownload/awayMissionData.json";

        // Only the cloaked-officer hashtable goes through this file, and it is encrypted before
        // writing, so LoadDataToHashtable must decrypt with the same AESCryptography before
        // parsing.
        string dataString = AESCryptography.Encrypt(PListManager.SaveHashToString(awayMissionHashData));


        PListManager.SaveTextToFile(tempString, dataString);

    }

    /**
     * Loads the data back in to the Hashtable
     */
    public void LoadDataToHashtable()
    {

        string tempString = MainDriver.Instance().GetDataPath() + "/Session/ExtractedDownload/awayMissionData.json";

        if (File.Exists(tempString))
        {
            // The file content is decrypted first and only then parsed as JSON, the reverse of
            // SaveDataToFile.
            string returnString = AESCryptography.Decrypt(PListManager.ParseJSONFileToString(tempString));

            PListManager.ParseJSONText(returnString, ref awayMissionHashData);
        }
        else
        {
            // With no file, an empty table is used so later lookups and writes do not meet a null
            // hashtable.
            awayMissionHashData = new Hashtable();
        }
    }


    /**
     * This method saves the player data out to the SessionPlayer list object which is constantly updated until the mission is finished,
     * at which time the SessionPlayer list object is no longer used to store data on the PLayer state machines.
     */
    public void savePlayerData()
    {
        try
        {
            if (playerList == null)
            {
                playerList = new List<SessionAMPlayerData>();
            }

            // When the saved list is shorter, it is filled up to one entry per live player; with 2
            // saved and 3 live players the list grows to 3.
            if (playerList.Count < PlayerManager.Instance()._playerList.Count)
            {
                for (int temp = playerList.Count; temp < PlayerManager.Instance()._playerList.Count; temp++)
                {
                    playerList.Add(new SessionAMPlayerData());
                }
            }

            // The loop runs over the live list, so a saved list longer than it keeps its extra
            // entries as they were.
            for (int temp = 0; temp < PlayerManager.Instance()._playerList.Count; temp++)
            {
                PlayerStateMachine playerPLS = PlayerManager.Instance()._playerList[temp].GetComponent<PlayerStateMachine>();
                playerList[temp].position = playerPLS.gameObject.transform.position;
                playerList[temp].actionPoint = playerPLS.GetPlayerStepCount();
                playerList[temp].healthPoint = playerPLS.GetHealthPoints();
                playerList[temp].index = playerPLS.playerIndex;
                playerList[temp].isAlive = playerPLS.IsPlayerAlive();
                playerList[temp].isActive = playerPLS.IsPlayerActive();
                playerList[temp].isInEnemyRange = playerPLS.GetPlayerIsInEnemyRange();
                playerList[temp].row = playerPLS.playerCurrentTile.GetComponent<PathNode>()._row;
                playerList[temp].col = playerPLS.playerCurrentTile.GetComponent<PathNode>()._col;
                // Only an active player writes activePlayerIndex; inactive entries keep whatever
                // value they had before.
                if (playerPLS.IsPlayerActive())
                {
                    playerList[temp].activePlayerIndex = playerPLS.playerIndex;
                }
            }
        }
        catch (Exception)
        {

        }

    }


    /**
     * This method saves the enemy data out to the SessionEnemy list object which is constantly updated until the mission is finished,
     * at which time the SessionEnemy list object is no longer used to store data on the Enemy state machines.
     */
    public void saveEnemyData()
    {
        try
        {
            if (enemyList == null)
            {
                enemyList = new List<SessionAMEnemyData>();
            }

            // The same growth rule as in savePlayerData: a shorter list is filled up to one entry
            // per live enemy.
            if (enemyList.Count < EnemyManager.Instance()._enemyList.Count)
            {
                for (int temp = enemyList.Count; temp < EnemyManager.Instance()._enemyList.Count; temp++)
                {
                    enemyList.Add(new SessionAMEnemyData());
                }
            }

            // Saved and live enemies are matched by position in the list, so the enemy list order
            // must stay the same between save and load.
            for (int temp = 0; temp < EnemyManager.Instance()._enemyList.Count; temp++)
            {
                EnemyStateMachine esm = EnemyManager.Instance()._enemyList[temp].GetComponent<EnemyStateMachine>();
                enemyList[temp].position = esm.gameObject.transform.position;
                enemyList[temp].actionPoint = esm.GetStepsCount();
                enemyList[temp].healthPoint = esm.GetHealth();
                enemyList[temp].index = esm.enemyIndex;
                enemyList[temp].isAlive = esm.IsEnemyAlive();
                enemyList[temp].difficultyLevel = (int)esm.getAIType();
                enemyList[temp].isInDiplomacy = esm.bIsInDiplomacy;
                enemyList[temp].bIsActive = esm.IsEnemyActive();
                enemyList[temp].bIsEnemySelectable = esm.IsEnemySelectable();
                enemyList[temp].row = esm.enemyCurrentTile.GetComponent<PathNode>()._row;
                enemyList[temp].col = esm.enemyCurrentTile.GetComponent<PathNode>()._col;
            }
        }
        catch (Exception)
        {

        }
    }


    /**
     * This method saves the state of all interactible objects of the away mission, for each kind of interactible
     * whose manager currently holds any, so the mission can be continued later.
     */
    public void saveInteractables()
    {
        // Each kind is saved only when its manager holds at least one object, so an empty or null
        // manager list leaves the earlier saved state untouched.
        if (DilithiumOutcropManager.Instance()._dilOutList != null && DilithiumOutcropManager.Instance()._dilOutList.Count > 0)
        {
            saveDilOutData();
        }

        if (AlienDeviceManager.Instance()._alienDeviceList != null && AlienDeviceManager.Instance()._alienDeviceList.Count > 0)
        {
            saveAlienDeviceData();
        }

        if (AlienTransponderManager.Instance()._alienTransponderList != null && AlienTransponderManager.Instance()._alienTransponderList.Count > 0)
        {
            saveAlienTransponderData();
        }

        if (BlockageManager.Instance()._blockageList != null && BlockageManager.Instance()._blockageList.Count > 0)
        {
            saveBlockageData();
        }
    }


    /**
     * This method simply creates a new sessionAMCollectibleData object, marked as collected, and adds it to the list that is stored
     * in this object.
     */
    public void saveCollectibleData(CollectibleStateMachine csm)
    {
        // Collectibles are only ever appended here, one entry per pickup; nothing removes
        // duplicates.
        if (sessionCollectibleList == null)
        {
            sessionCollectibleList = new List<SessionAMCollectibleData>();
        }

        SessionAMCollectibleData data = new SessionAMCollectibleData();
        data.row = csm.row;
        data.col = csm.col;
        data.type = csm.type;
        // An entry exists only for a collected item, so collected is always true when saved here.
        data.collected = true;
        data.index = csm.index;

        sessionCollectibleList.Add(data);
    }



    public void SaveCloakedOfficerData(CloakedStateMachine csm)
    {
        if (sessionCloakedOfficerList == null)
        {
            sessionCloakedOfficerList = new List<SessionCloakedOfficerData>();
        }

        SessionCloakedOfficerData data = new SessionCloakedOfficerData();
        data.mapCode = AMManager.Instance().mapCode;
        data.currentTileName = csm.currentTile.name;
        data.collected = true;

        // The whole list, not only this officer, is written back into the hashtable below, so
        // earlier entries are refreshed as well.
        sessionCloakedOfficerList.Add(data);

        //Loop through our list of SessionCloakedOfficerList and add them all in to hashtable

        for (int temp = 0; temp < sessionCloakedOfficerList.Count; temp++)
        {
            // The key joins the tile name and the map code, so collecting the same officer twice
            // overwrites one entry instead of adding a second, even though the list itself keeps
            // the duplicate.
            this.awayMissionHashData["CloakedOfficer" + sessionCloakedOfficerList[temp].currentTileName + sessionCloakedOfficerList[temp].mapCode]
            = sessionCloakedOfficerList[temp].mapCode + '|'
           + sessionCloakedOfficerList[temp].currentTileName + '|'
           + sessionCloakedOfficerList[temp].collected.ToString();

        }

        //Run our save of the hashtable all at once
        SaveDataToFile();
    }

    /**
     * This method saves the state of the blockage interactibles, such as whether they are active and which of their tasks are done.
     */
    public void saveBlockageData()
    {
        if (sessionBlockageList == null)
        {
            sessionBlockageList = new List<SessionAMBlockageData>();
        }

        // Growth and index matching follow the same rule as the player and enemy saves.
        if (sessionBlockageList.Count < BlockageManager.Instance()._blockageList.Count)
        {
            for (int temp = sessionBlockageList.Count; temp < BlockageManager.Instance()._blockageList.Count; temp++)
            {
                sessionBlockageList.Add(new SessionAMBlockageData());
            }
        }

        for (int temp = 0; temp < BlockageManager.Instance()._blockageList.Count; temp++)
        {
            BlockageStateMachine bsm = BlockageManager.Instance()._blockageList[temp].GetComponent<BlockageStateMachine>();
            sessionBlockageList[temp].isActive = bsm.isActive;
            sessionBlockageList[temp].isEngineeringDone = bsm.isEngineeringDone;
            sessionBlockageList[temp].isCombatDone = bsm.isCombatDone;
            sessionBlockageList[temp].index = bsm.ID;
        }
    }



    /**
     * This method saves the state of the transponders if they are triggered or not in the state machines.
     */
    public void saveAlienTransponderData()
    {
        if (sessionAlienTransponderList == null)
        {
            sessionAlienTransponderList = new List<SessionAMAlienTransporterData>();
        }

        // Transponders are matched to saved entries by list position, and each entry also keeps
        // the ID and order of its state machine.
        if (sessionAlienTransponderList.Count < AlienTransponderManager.Instance()._alienTransponderList.Count)
        {
            for (int temp = sessionAlienTransponderList.Count; temp < AlienTransponderManager.Instance()._alienTransponderList.Count; temp++)
            {
                sessionAlienTransponderList.Add(new SessionAMAlienTransporterData());
            }
        }

        for (int temp = 0; temp < AlienTransponderManager.Instance()._alienTransponderList.Count; temp++)
        {
            AlienTransponderStateMachine ATsm = AlienTransponderManager.Instance()._alienTransponderList[temp].GetComponent<AlienTransponderStateMachine>();

            sessionAlienTransponderList[temp].alienTransponderOrder = ATsm.alienTransponderOrder;
            sessionAlienTransponderList[temp].isActive = ATsm.isActive;
            sessionAlienTransponderList[temp].isEngineeringDone = ATsm.isEngineeringDone;
            sessionAlienTransponderList[temp].isScienceDone = ATsm.isScienceDone;
            sessionAlienTransponderList[temp].isInteractedWithPlayer = ATsm.IsInteractedWithPlayer;
            sessionAlienTransponderList[temp].index = ATsm.ID;
        }

    }



    /**
     * This method saves the data for the alien device objects, and the list of the devices that were completed.
     */
    public void saveAlienDeviceData()
    {
        if (sessionAlienDeviceList == null)
        {
            sessionAlienDeviceList = new List<SessionAMAlienDeviceData>();
        }

        if (sessionAlienDeviceList.Count < AlienDeviceManager.Instance()._alienDeviceList.Count)
        {
            for (int temp = sessionAlienDeviceList.Count; temp < AlienDeviceManager.Instance()._alienDeviceList.Count; temp++)
            {
                sessionAlienDeviceList.Add(new SessionAMAlienDeviceData());
            }
        }

        for (int temp = 0; temp < AlienDeviceManager.Instance()._alienDeviceList.Count; temp++)
        {
            AlienDeviceStateMachine ADsm = AlienDeviceManager.Instance()._alienDeviceList[temp].GetComponent<AlienDeviceStateMachine>();

            sessionAlienDeviceList[temp].alienDeviceOrder = ADsm.alienDeviceOrder;
            sessionAlienDeviceList[temp].deviceState = (int)ADsm.alienDeviceState;
            sessionAlienDeviceList[temp].isEngineeringDone = ADsm.isEngineeringDone;
            sessionAlienDeviceList[temp].isScienceDone = ADsm.isScienceDone;
            sessionAlienDeviceList[temp].index = ADsm.ID;
        }

        //We need to nuke the object which clears it
        if (sessionAlienDeviceCompletedList != null)
        {
            sessionAlienDeviceCompletedList.Clear();
        }
        sessionAlienDeviceCompletedList = null;


        //We need to reinitialized it here
        sessionAlienDeviceCompletedList = new List<int>();

        if (AlienDeviceManager.Instance().completedAlienDeviceList != null && AlienDeviceManager.Instance().completedAlienDeviceList.Count > 0)
        {

            for (int temp = 0; temp < AlienDeviceManager.Instance().completedAlienDeviceList.Count; temp++)
            {
                // Only the alienDeviceOrder of each completed device is kept, not its index or ID.
                sessionAlienDeviceCompletedList.Add(AlienDeviceManager.Instance().completedAlienDeviceList[temp].GetComponent<AlienDeviceStateMachine>().alienDeviceOrder);
            }

        }

    }


    /**
     * This method saves off the dilithium outcrop data, which s stored in the DilOutList object
     */
    public void saveDilOutData()
    {
        if (sessionDilOutList == null)
        {
            sessionDilOutList = new List<SessionAMDilOutData>();
        }

        // Saved and live outcrops are matched by position in the list, as for the other
        // interactables.
        if (sessionDilOutList.Count < DilithiumOutcropManager.Instance()._dilOutList.Count)
        {
            for (int temp = sessionDilOutList.Count; temp < DilithiumOutcropManager.Instance()._dilOutList.Count; temp++)
            {
                sessionDilOutList.Add(new SessionAMDilOutData());
            }
        }

        for (int temp = 0; temp < DilithiumOutcropManager.Instance()._dilOutList.Count; temp++)
        {
            DilithiumOutcropStateMachine dosm = DilithiumOutcropManager.Instance()._dilOutList[temp].GetComponent<DilithiumOutcropStateMachine>();

            sessionDilOutList[temp].deviceState = (int)dosm.dilOutState;
            sessionDilOutList[temp].isEngineeringDone = dosm.isEngineeringDone;
            sessionDilOutList[temp].isScienceDone = dosm.isScienceDone;
            sessionDilOutList[temp].index = dosm.ID;
        }

        //We need to nuke the object which clears it
        if (sessionDilOutCompletedList != null)
        {
            sessionDilOutCompletedList.Clear();
        }
        sessionDilOutCompletedList = null;


        //We need to reinitialized it here
        sessionDilOutCompletedList = new List<int>();

    }


    /**
     * This method saves the mission data of the away mission, such as the active character and the living combat characters.
     */
    public void saveMissionData()
    {
        activeCharacterIndex = AMManager.Instance().getCurrentCharIndex();
        combatCharacterList.Clear();
        combatCharacterList = null;
        combatCharacterList = new List<string>();
        // temp holds the combat list count once, at the start of the loop.
        for (int temp = AMManager.Instance()._combatCharsList.Count, index = 0; index < temp; index++)
        {
            string sData = String.Empty;

            if (AMManager.Instance()._combatCharsList[index].GetComponent<PlayerStateMachine>() != null)
            {
                PlayerStateMachine playerPLS = AMManager.Instance()._combatCharsList[index].GetComponent<PlayerStateMachine>();

                if (playerPLS.IsPlayerAlive())
                {
                    // Entries are "0#playerIndex" for players and "1#enemyIndex" for enemies, for
                    // example "1#4" for enemy index 4; dead characters are skipped, so only living
                    // ones are kept.
                    sData = 0 + "#" + playerPLS.playerIndex;
                }
                else
                {
                    continue;
                }
            }
            else
            {
                // Any combat character without a PlayerStateMachine is read as an enemy; one
                // without an EnemyStateMachine either throws here.
                EnemyStateMachine enemyPLS = AMManager.Instance()._combatCharsList[index].GetComponent<EnemyStateMachine>();
                if (enemyPLS.IsEnemyAlive())
                {
                    sData = 1 + "#" + enemyPLS.enemyIndex;
                }
                else
                {
                    continue;
                }
            }

            combatCharacterList.Add(sData);
        }

        resetLevelData = AMManager.Instance().resetAwayMissionLevel;
    }


    /**
     * This method resets all the saved away mission data stored within this object.
     */
    public void resetAllData()
    {
        // resettingData stays true while the reset steps below run and is cleared at the end; an
        // exception in any step leaves it true.
        resettingData = true;
        resetMissionData();
        resetPlayerData();
        resetEnemyData();
        resetCompletedObjectives();
        // Interactable data is reset only for kinds whose manager currently holds objects, so data
        // for kinds absent from the loaded map survives this reset.
        resetInteractibleData();
        resetCollectibleData();
        resetFogOfWarData();
        AMObjective.Instance().resetData();

        resettingData = false;
    }


    /**
     * This method resets the mission data that is stored within this object.
     */
    public void resetMissionData()
    {
        activeCharacterIndex = 0;
        // combatCharacterList must not be null here, or Clear throws.
        combatCharacterList.Clear();
        combatCharacterList = null;
        combatCharacterList = new List<string>();
        resetLevelData = false;
    }

    /**
     * This method resets the players data so we can reload it into a new away mission
     */
    public void resetPlayerData()
    {
        if (playerList != null)
        {
            playerList.Clear();
            // The list is left null rather than empty; savePlayerData recreates it on the next
            // save.
            playerList = null;
        }
        else
        {
            playerList = null;
        }
    }

    /**
     * This method resets the enemy data so we can reload it into a new away mission
     */
    public void resetEnemyData()
    {
        if (enemyList != null)
        {
            enemyList.Clear();
            enemyList = null;
        }
        else
        {
            enemyList = null;
        }

    }

    /**
     * This method resets that completed objective data that is stored within the AM
     */
    public void resetCompletedObjectives()
    {
        if (awayMissionObjectives != null)
        {
            // Both branches leave the objectives null, and nothing in this class recreates them
            // after a reset.
            awayMissionObjectives = null;
        }
        else
        {
            awayMissionObjectives = null;
        }
    }


    /**
     * This method resets all the saved away mission interactible data stored within
     * the away mission data.
     */
    public void resetInteractibleData()
    {
        if (DilithiumOutcropManager.Instance()._dilOutList != null && DilithiumOutcropManager.Instance()._dilOutList.Count > 0)
        {
            resetDilOutData();
        }

        if (CloakedManager.Instance().cloakedObjects != null && CloakedManager.Instance().cloakedObjects.Count > 0)
        {
            // Only the in-memory officer list is cleared; the hashtable and the encrypted file
            // keep their entries, so GetCloakedOfficersData can still return them.
            ResetCloakedOfficerData();
        }

        if (AlienDeviceManager.Instance()._alienDeviceList != null && AlienDeviceManager.Instance()._alienDeviceList.Count > 0)
        {
            resetAlienDeviceData();
        }

        if (AlienTransponderManager.Instance()._alienTransponderList != null && AlienTransponderManager.Instance()._alienTransponderList.Count > 0)
        {
            resetAlienTransponderData();
        }

        if (BlockageManager.Instance()._blockageList != null && BlockageManager.Instance()._blockageList.Count > 0)
        {
            resetBlockageData();
        }


    }


    /**
     * This method resets all of teh collectible data from the away mission, which was stored within the object for continuitey
     * of play on the next away mission.
     */
    public void resetCollectibleData()
    {
        if (sessionCollectibleList != null)
        {
            sessionCollectibleList.Clear();
            sessionCollectibleList = null;
        }
        else
        {
            sessionCollectibleList = null;
        }
    }


    /**
     * This method resets the fog of war data that is stored within this object.
     */
    public void resetFogOfWarData()
    {
        if (awayFogOfwarData != null)
        {
            awayFogOfwarData.Clear();
            awayFogOfwarData = null;
        }
        else
        {
            awayFogOfwarData = null;
        }
    }

    /**
     * This method resets all the blockage data within the away mission data.
     */
    public void resetBlockageData()
    {
        if (sessionBlockageList != null)
        {
            sessionBlockageList.Clear();
            sessionBlockageList = null;
        }
        else
        {
            sessionBlockageList = null;
        }
    }


    /**
     * This method resets all the transponder data within the away mission data.
     */
    public void resetAlienTransponderData()
    {
        if (sessionAlienTransponderList != null)
        {
            sessionAlienTransponderList.Clear();
            sessionAlienTransponderList = null;
        }
        else
        {
            sessionAlienTransponderList = null;
        }
    }


    /**
     * This method resets all the alien device data within the away mission data.
     */
    public void resetAlienDeviceData()
    {
        if (sessionAlienDeviceCompletedList != null)
        {
            sessionAlienDeviceCompletedList.Clear();
            sessionAlienDeviceCompletedList = null;
        }
        else
        {
            sessionAlienDeviceCompletedList = null;
        }

        if (sessionAlienDeviceList != null)
        {
            sessionAlienDeviceList.Clear();
            sessionAlienDeviceList = null;
        }
        else
        {
            sessionAlienDeviceList = null;
        }
    }



    /**
     * This method resets all the dilithium outcrop data within the away mission data.
     */
    public void resetDilOutData()
    {
        if (sessionDilOutCompletedList != null)
        {
            sessionDilOutCompletedList.Clear();
            sessionDilOutCompletedList = null;
        }
        else
        {
            sessionDilOutCompletedList = null;
        }

        if (sessionDilOutList != null)
        {
            sessionDilOutList.Clear();
            sessionDilOutList = null;
        }
        else
        {
            sessionDilOutList = null;
        }
    }


    public void ResetCloakedOfficerData()
    {
        if (sessionCloakedOfficerList != null)
        {
            sessionCloakedOfficerList.Clear();
            sessionCloakedOfficerList = null;
        }
        else
        {
            sessionCloakedOfficerList = null;
        }

    }
}

/**!
* @brief The <b>class</b> that stores and saves / loads the data pertinent to a cloaked officer interactible.
* @ingroup Main
*
* Use this class to store information between sessions for cloaked officers in the game.
*/
[System.Serializable]
public class SessionCloakedOfficerData
{
    public bool collected;                                           // - A bool that tells us if the officer has been collected or not
    public string mapCode;                                           //! - A string that holds the map code pertinent to the device, or interactible.
    public string currentTileName;                                   //! - A string that holds the current tile name of the device, or interactible.

    /**!
    * @brief This initializes the cloaked officer data with its default values.
    */
    public SessionCloakedOfficerData()
    {
        collected = false;
        mapCode = string.Empty;
        currentTileName = string.Empty;
    }
}

/**!
* @brief The <b>class</b> that stores and saves / loads the data pertinent to a planet.
* @ingroup Main
*
* This class is used to maintain a status of a planet in the sector map scene file.
*/
[System.Serializable]
public class SessionPlanetData
{
    public int index;                                               // - an integer that tell us the index, or the planets order in the planets panel
    public int planetState;                                         // - An integer that tells us the planets state, such as Owned, Attackable, Locked
    public int missionLevel;                                        // - An integer that tells us the level of the planet's away mission
    public string planetName;                                       // - A string that holds the name of the planet
    public string planetCode;                                       //! - A string that holds the planet's away mission string code
    public int timeRemaining;                                       // - An integer that holds the remaining time for the away mission
    public int finishTime;                                          // - An integer that holds the finish time of the away mission
    public int pvpIndex;                                            //! - An integer that holds the index of a pvp level for
    public int pvpmaxCount;                                         //! - An integer that holds the max count of a pvp level for a planet

    /**!
    * @brief This initializes the planet data with its default values.
    */
    public SessionPlanetData()
    {
        index = 0;
        planetState = 0;
        missionLevel = 0;
        planetName = String.Empty;
        planetCode = String.Empty;
        timeRemaining = 0;
        finishTime = 0;
        pvpIndex = 0;
        pvpmaxCount = 0;
    }

}

/**!
* @brief The <b>class</b> that stores and saves / loads the data pertinent to a given sector.
* @ingroup Main
*
* Use this class to store and store information between sessions, basically anything in the sector map that needs to be in the same state
* after the player closes the game / session, needs to be stored in here.
*/
[System.Serializable]
public class SessionSectorData
{
    public int something;                                            //! - An integer that is yet to be determined on if it is redundant or not.
    public List<SessionPlanetData> planetData = new List<SessionPlanetData>();      //! - A list of object that contains instances of the SessionPlanetData class
    public static SessionSectorData sessionSectorData;              //! - an instance of the SessionSectorData object class

    /**!
     * @brief This method grabs the session instance of the sector data and returns it.
     */
    public static SessionSectorData getSessionSectorData()
    {
        if (sessionSectorData == null)
        {
            sessionSectorData = new SessionSectorData();
        }
        return sessionSectorData;
    }


    /**!
    * @brief This method copies the state of the planets in the planets panel into the planet data.
    */
    public void saveSectorData()
    {
        if (planetData == null)
        {
            planetData = new List<SessionPlanetData>();
        }

        // Entries are created only when the list is empty; if the panel later gains children, the
        // existing list does not grow.
        if (PSectorManager.Instance().planetsPanel.transform.childCount > 0 && planetData.Count < 1)
        {
            for (int temp = 0; temp < PSectorManager.Instance().planetsPanel.transform.childCount; temp++)
            {
                planetData.Add(new SessionPlanetData());
            }
        }

        for (int temp = 0; temp < planetData.Count; temp++)
        {
            // Each entry holds the planet whose planetIndex equals the entry's position.
            for (int index = 0; index < PSectorManager.Instance().planetsPanel.transform.childCount; index++)
            {
                PSectorStateMachine psm = PSectorManager.Instance().planetsPanel.transform.GetChild(index).GetComponent<PSectorStateMachine>();
                if (psm.planetIndex == temp)
                {
                    planetData[temp].index = psm.planetIndex;
                    planetData[temp].planetState = (int)psm.state;
                    planetData[temp].missionLevel = psm.missionIndex;
                    planetData[temp].planetCode = psm.planetCode;
                    planetData[temp].pvpIndex = psm.pvpLevel;
                    planetData[temp].pvpmaxCount = psm.pvpTotalCount;

                    if (psm.timer != null)
                    {
                        planetData[temp].timeRemaining = psm.timer.getRemainingTime();
                        planetData[temp].finishTime = psm.timer.getFinishTime();
                    }
                    else
                    {
                        // A planet without a timer has both times saved as zero.
                        planetData[temp].finishTime = 0;
                        planetData[temp].timeRemaining = 0;
                    }



                }
            }
        }
    }


    /**!
    * @brief This method writes the session instance of the sector data out to the sector file, in JSON.
    */
    public void saveData(bool saveWithStateMachine)
    {
        if (saveWithStateMachine)
        {
            saveSectorData();
        }

        // The static shared instance is serialized, not this one, so calling saveData on another
        // instance still writes the shared data.
        String sData = JsonUtility.ToJson(sessionSectorData);
        // Any existing file is deleted before writing; WriteAllText would overwrite it anyway.
        if (File.Exists(MainDriver.Instance().GetDataPath() + "/sector.json"))
        {
            File.Delete(MainDriver.Instance().GetDataPath() + "/sector.json");
        }

        // Write Json save file
        File.WriteAllText(MainDriver.Instance().GetDataPath() + "/sector.json", sData);
    }


    /**!
    * @brief This method reads the sector file and populates the session sector data from it.
    */
    public void loadData()
    {
        String sData = string.Empty;
        if (File.Exists(MainDriver.Instance().GetDataPath() + "/sector.json"))
        {
            // Read Json save file
            sData = File.ReadAllText(MainDriver.Instance().GetDataPath() + "/sector.json");
        }

        // With no file, an empty string is parsed and the shared instance is replaced with
        // whatever JsonUtility returns for it, which may be null, so callers should check before
        // use.
        sessionSectorData = JsonUtility.FromJson<SessionSectorData>(sData);
    }
}

/**!
* @brief The <b>class</b> that stores and saves / loads the data pertinent to a given sector.
* @ingroup Main
*
* This class stores away mission data for planets in the sector.
*/
public class SessionSectorMapData
{

    public int sectoreIndex;                                                 // - an integer that holds the value of a sector index, or quadrant index, so we know which one we are working with for the away mission data 
    public List<SessionAwayMissionData> awayMissionData = null;              // - an array of seesionAwayMission Data
    public static SessionSectorMapData sessionsectorMapData;                 //! - an instance of the sessionsectorMapData, which is the sector map "saved session data"
    /**
    * @brief This initializes the array list ot the sessionsector map data object.
    */
    public SessionSectorMapData()
    {
        awayMissionData = new List<SessionAwayMissionData>();
        // Five away mission slots are always created up front, one per sector index.
        for (int temp = 0; temp < 5; temp++)
        {
            awayMissionData.Add(new SessionAwayMissionData());
        }
    }


    /**!
     * @brief This method grabs the sector map data instance and returns it.
     */
    public static SessionSectorMapData getSessionSectorMapData()
    {
        if (sessionsectorMapData == null)
        {
            sessionsectorMapData = new SessionSectorMapData();
        }
        return sessionsectorMapData;
    }


    /**!
    * @brief This method resets all the data in the session for away mission data.
    */
    public void resetAllData()
    {
        // After a reset the list is null, not empty, and nothing here recreates it.
        if (awayMissionData != null)
        {
            awayMissionData.Clear();
            awayMissionData = null;
        }
        else
        {
            awayMissionData = null;
        }
    }

    /**!
    * @brief This method loads the data from the flat file back into the session for away mission data.
    */
    public void loadData()
    {
        String sData = string.Empty;
        if (File.Exists(MainDriver.Instance().GetDataPath() + "/sessionAwayMission.json"))
        {
            // Read Json save file
            sData = File.ReadAllText(MainDriver.Instance().GetDataPath() + "/sessionAwayMission.json");
        }

        // This class has no Serializable attribute, and the shared instance is replaced with the
        // parsed result just as in SessionSectorData.loadData.
        sessionsectorMapData = JsonUtility.FromJson<SessionSectorMapData>(sData);
    }


    /**!
    * @brief This method saves the data from the session for away mission data out to the flat file, in JSON.
    */
    public void saveData()
    {
        // As in the sector save, the static shared instance is what gets written.
        String sData = JsonUtility.ToJson(sessionsectorMapData);
        if (File.Exists(MainDriver.Instance().GetDataPath() + "/sessionAwayMission.json"))
        {
            File.Delete(MainDriver.Instance().GetDataPath() + "/sessionAwayMission.json");
        }

        // Write Json save file
        File.WriteAllText(MainDriver.Instance().GetDataPath() + "/sessionAwayMission.json", sData);
    }
}

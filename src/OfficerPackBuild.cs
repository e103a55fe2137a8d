/*
 * Parses '&'-separated configuration strings into integer limits and a PackData value.
 * GetUniqueLimit and GetDuplicateLimit both read the master value stored under
 * "UniqueOfficerFromPackData" and return its first and second '&' field. GetNewPackData splits a
 * shop string into '&' fields, splits some of them again on '#' and ':', parses every piece with
 * int.Parse and stores it through PackData's setters. PackData is a mutable struct of twelve int
 * fields with one setter and one getter each, so callers receive their own copy.
 */
using System;
using System.Xml.Serialization;
/// <summary>
/// class to handle different Conditions between officer for OfficerPackData
/// </summary>
public class OfficerPackBuild  {
    public int GetUniqueLimit()
    {
        string[] tempStr = MVController.Instance().getStringMasterValueBasedOnKey("UniqueOfficerFromPackData").ToString().Split('&');
        // int.Parse throws FormatException on a non-numeric field. If the value has no '&',
        // GetDuplicateLimit's index 1 throws IndexOutOfRangeException.
        return int.Parse(tempStr[0].ToString());
    }

    public int GetDuplicateLimit()
    {
        string[] tempStr = MVController.Instance().getStringMasterValueBasedOnKey("UniqueOfficerFromPackData").ToString().Split('&');
        return int.Parse(tempStr[1].ToString());
    }
    public PackData GetNewPackData(string shopData)
    {
        PackData myPackData = new PackData();
        // Layout by index: 0 order, 1 number, 2 "low#max" SRP, 3 "low#max" RPC, 4 Mp percentage, 5
        // Bp percentage, 6 "flag#count#one:two". For example, "1&3&2#5&1#4&70&30&1#2#3:4" gives
        // order 1, number 3, SRP 2..5, RPC 1..4, Mp 70, Bp 30, flag 1, count 2 and limits 3 and 4.
        // Fields after index 6 are ignored, and a missing field throws.
        string[] tempStr = shopData.Split('&');
        string[] tempSR = tempStr[2].Split('#');
        string[] tempRPC = tempStr[3].Split('#');
        //mandatory
        string[] tempMandatory = tempStr[6].Split('#');
        // The third '#' part of field 6 must itself hold two ':'-separated numbers.
        string[] myMandatoryValue = tempMandatory[2].Split(':');

        myPackData.SetOrder(int.Parse(tempStr[0].ToString()));
        myPackData.Setnumber(int.Parse(tempStr[1].ToString()));

        myPackData.SetMpPercentage(int.Parse(tempStr[4].ToString()));
        myPackData.SetBpPercentage(int.Parse(tempStr[5].ToString()));

        myPackData.SetSRPLowLimit(int.Parse(tempSR[0].ToString()));
        myPackData.SetSRPMaxLimit(int.Parse(tempSR[1].ToString()));
     
        myPackData.SetRPClowLimit(int.Parse(tempRPC[0].ToString()));
        myPackData.SetRPCMaxLimit(int.Parse(tempRPC[1].ToString()));
        
        myPackData.SetMandatoryOptional(int.Parse(tempMandatory[0].ToString()));
        myPackData.SetMandatoryCount(int.Parse(tempMandatory[1].ToString()));
             
        myPackData.SetMandatoryLimitOne(int.Parse(myMandatoryValue[0].ToString()));
        myPackData.SetMandatoryLimitTwo(int.Parse(myMandatoryValue[1].ToString()));
      
        return myPackData;
    }
}

/// <summary>
/// Plain holder for the values parsed by GetNewPackData. As a struct it is copied on assignment, so
/// setters called on a copy do not change the original.
/// </summary>
public struct PackData
{
    private int order;
    private int number;
    private int SRPLowLimit;
    private int SRPMaxLimit;
    private int RPClowLimit;
    private int RPCMaxLimit;
    private int MpPercentage;   //Mandatory
    private int BpPercentage;   //Optional
    /// <summary>
    /// Takes the first '#' part of field 6, stored unchanged.
    /// </summary>
    private int MandatoryOrOptional;
    private int mandatoryCount;
    private int mandatoryRarityLimitOne;
    private int mandatoryRarityLimitTwo;

    public void SetOrder(int value)
    {
        order = value;
    }
    public void Setnumber(int value)
    {
        number = value;
    }
    public void SetSRPLowLimit(int value)
    {
        SRPLowLimit = value;
    }
    public void SetSRPMaxLimit(int value)
    {
        SRPMaxLimit = value;
    }
    public void SetRPClowLimit(int value)
    {
        RPClowLimit = value;
    }
    public void SetRPCMaxLimit(int value)
    {
        RPCMaxLimit = value;
    }
    public void SetMpPercentage(int value)
    {
        MpPercentage = value;
    }
    public void SetBpPercentage(int value)
    {
        BpPercentage = value;
    }

    public void SetMandatoryOptional(int value)
    {
        MandatoryOrOptional = value;
    }

    public void SetMandatoryCount(int value)
    {
        mandatoryCount = value;
    }

    public void SetMandatoryLimitOne(int value)
    {
        mandatoryRarityLimitOne = value;
    }
    public void SetMandatoryLimitTwo(int value)
    {
        mandatoryRarityLimitTwo = value;
    }
    public int GetOrder()
    {
        return order;
    }
    public int Getnumber()
    {
        return number;
    }
    public int GetSRPLowLimit()
    {
        return SRPLowLimit;
    }
    public int GetSRPMaxLimit()
    {
        return SRPMaxLimit;
    }
    public int GetRPClowLimit()
    {
        return RPClowLimit;
    }
    public int GetRPCMaxLimit()
    {
        return RPCMaxLimit;
    }
    public int GetMpPercentage()
    {
        return MpPercentage;
    }
    public int GetBpPercentage()
    {
        return BpPercentage;
    }
    public int GetMandatoryOrOptional()
    {
        return MandatoryOrOptional;
    }
    public int GetMandatoryCount()
    {
        return mandatoryCount;
    }
    public int GetMandatoryRarityLimitOne()
    {
        return mandatoryRarityLimitOne;
    }
    public int GetMandatoryRarityLimitTwo()
    {
        return mandatoryRarityLimitTwo;
    }
}

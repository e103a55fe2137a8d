/*
 * Serializable record pairing a language with a font and size range.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class CustomFont
{
    public string Language;
    public Font TargetFont;
    public int FontSizeMin;
    public int FontSizeMax;
}

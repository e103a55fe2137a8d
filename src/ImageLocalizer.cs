/*
 * Loads a localized sprite into each target Image, treating each key's localized text as a
 * Resources path, on every enable.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ImageLocalizer : MonoBehaviour, ILocalizable
{
    public Image[] TargetImage;
    public string[] TargetKeys = new string[1];
    public bool SelfTarget = true;

    void Awake()
    {
        LocalizationManager.Instance.Subscribe(this);
        if (SelfTarget)
        {
            TargetImage = new Image[1];
            TargetImage[0] = GetComponent<Image>();
        }
    }

    void OnEnable()
    {
        Refresh();
    }

    void OnDestroy()
    {
        LocalizationManager.Instance.UnSubscribe(this);
    }

    public void Refresh()
    {
        // Images and keys pair by index; any length mismatch skips loading entirely.
        if (TargetImage.Length != TargetKeys.Length) return;

        for (int i = 0; i < TargetImage.Length; i++)
        {
            // Carriage returns are stripped first; a missing resource sets the sprite to null.
            TargetImage[i].sprite = Resources.Load<Sprite>(LocalizationManager.Instance.GetText(TargetKeys[i]).Replace("\r", string.Empty));
        }
    }
}


[Serializable]
public class LanguagePair
{
    public string Key;
    public string Value;
}

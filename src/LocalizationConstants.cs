/*
 * Holds static, non-readonly localization settings: the resource paths for localization data, the
 * language codes (the same set as LanguageSelection's fallback list), and a shared LANGUAGE_SWITCH
 * flag that starts as false.
 */
using UnityEngine;

public class LocalizationConstants : MonoBehaviour
{
    public static string LOCALIZATION_CSV_FILE_PATH = "Localization/Norvador2LocalizationAll";
    public static string LOCALIZATION_REFINED_FILES_PATH = "Localization";
    public static string ENGLISH = "en";
    public static string SPANISH = "es";
    public static string CHINESE_SIMPLIFIED = "zh-hans";
    public static string CHINESE_TRADITIONAL = "zh-hant";
    public static string FRENCH = "fr";
    public static string GERMAN = "de";
    public static string ITALIAN = "it";
    public static string RUSSIAN = "ru";
    public static string PORTUGUESE = "pt";
    public static string KOREAN = "ko";
    public static string JAPANESE = "ja";
    public static string TURKISH = "tr";

    public static bool LANGUAGE_SWITCH = false;
}

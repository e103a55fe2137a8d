/*
 * Holds one language's key-to-text table for the UI and keeps registered listeners and text
 * elements in step with it. A single lazily created instance parses a text asset through ST.JSON
 * into LanguageData's parallel KeyList and ValueList, fills a dictionary from them, then calls
 * Refresh on every subscribed ILocalizable. GetText reads that dictionary and falls back to the
 * key itself. The device locale is read through Android's java.util.Locale, folded into a language
 * constant, overridden by any saved PlayerPrefs choice, and passed to LoadLanguage. AddText
 * attaches hidden named markers under Text components so that ChangeLanguage can later rewrite
 * those texts and their font sizes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;


/// This class handle all operations for loading language and fetching corresponding strings
public class LocalizationManager 
{
	/// <summary>
	/// Created on the first read of Instance and reused for the life of the program.
	/// </summary>
	private static LocalizationManager m_Instance;
	
	// Dictionary containing all the text for that particular language
	private Dictionary<string, string> m_LanguagePack;
	
	// Current selected language
	private string  m_eCurrentLanguage;
	
	// Listeners of language change
	private List<ILocalizable> m_pszListeners;
	
	/// <summary>
	/// Marker objects made by AddText; each marker's name holds the key that ChangeLanguage looks
	/// up for its parent Text.
	/// </summary>
	private List<GameObject> m_keyName;
	
	/// Private constructor
	private LocalizationManager()
	{
		m_LanguagePack = new Dictionary<string, string>();
		// Until a pack is loaded, the current language reads as English while the dictionary is
		// still empty.
		m_eCurrentLanguage = LocalizationConstants.ENGLISH;
		
		m_pszListeners = new List<ILocalizable>();
		m_keyName = new List<GameObject> ();
	}
	
	/// Getter function for instance
	public static LocalizationManager Instance
	{
		get
		{
			if(m_Instance == null)
				m_Instance = new LocalizationManager();
			
			return m_Instance;
		}
	}
	
	/// This function loads the language pack of given language
	public void LoadLanguage(string newLanguage)
	{
		// "none" in any letter case is treated as a request for English.
		if(newLanguage.ToLower().Equals("none"))
		{
			newLanguage = LocalizationConstants.ENGLISH;
		}
		
		/// On language change, clear the language dictionary
		m_LanguagePack.Clear();
		
		/// Load the language pack
		
		TextAsset langAsset = ResourceDatabase.Instance().GetTextAsset(newLanguage);
		// A language with no asset falls back to English; with no English asset either, the pack
		// stays empty and GetText answers with the keys.
		if(langAsset == null)
		{
			// The check against English stops the fallback from recursing when the English asset
			// is missing too.
			if(newLanguage != LocalizationConstants.ENGLISH)
				LoadLanguage(LocalizationConstants.ENGLISH);
			return;
		}
		LanguageData languageData = (LanguageData)new ST.JSON { serialized = langAsset.text };
		
		for(int i = 0 ; i <  languageData.KeyList.Length; ++i)
		{
			// When a key repeats, the first value is kept and later ones are ignored; ValueList is
			// read at the same index, so it must be at least as long as KeyList.
			if(!m_LanguagePack.ContainsKey(languageData.KeyList[i]))
				m_LanguagePack.Add(languageData.KeyList[i], languageData.ValueList[i]);		
		}
		
		/// Notify that a changed has occured and UI should refresh accordingly
		foreach(ILocalizable local  in m_pszListeners)
		{
			// Listeners run before m_eCurrentLanguage is updated, so a listener that calls
			// GetCurrentLanguage during Refresh still sees the previous language.
			local.Refresh();
		}
		
		m_eCurrentLanguage = newLanguage;
	}

	/// <summary>
	/// Upper-cases the key before the lookup, so callers can pass keys in any case only if the pack
	/// stores its keys in upper case.
	/// </summary>
	public string GetNameWithKey(string key)
	{
		string changeText = LocalizationManager.Instance.GetText (key.ToUpper ());

		return changeText;
	}
	
	public void LoadLanguageUsingAsset(TextAsset newLanguageAsset, string newLanguageVal )
	{
		// Nothing is cleared, reloaded or notified when the given language name equals the current
		// one, even if the asset differs.
		if(m_eCurrentLanguage != newLanguageVal)
		{
			/// On language change, clear the language dictionary
			m_LanguagePack.Clear();
			
			/// Load the language pack
			
			TextAsset langAsset = newLanguageAsset;
			
			LanguageData languageData = (LanguageData)new ST.JSON { serialized = langAsset.text };
			
			for(int i = 0 ; i <  languageData.KeyList.Length; ++i)
			{
				if(!m_LanguagePack.ContainsKey(languageData.KeyList[i]))
					m_LanguagePack.Add(languageData.KeyList[i], languageData.ValueList[i]);
			}
			
			/// Notify that a changed has occured and UI should refresh accordingly
			foreach(ILocalizable local  in m_pszListeners)
			{
				local.Refresh();
			}
			
			m_eCurrentLanguage = newLanguageVal;
		}
	}
	
	// Get the current device system language
	public static string GetAndroidLanguage()
	{
		string ret = string.Empty;
		string country = string.Empty;
		string lang = string.Empty;
		using (AndroidJavaClass jc = new AndroidJavaClass ("java.util.Locale"))
		{
			using (AndroidJavaObject androidJavaObject = jc.CallStatic<AndroidJavaObject>("getDefault")) 
			{
				lang = androidJavaObject.Call<string>("getLanguage").ToString().ToLower();
				country = androidJavaObject.Call<string>("getCountry").ToString().ToLower();
				
				// Produces a lower-case pair such as "es_mx" or "fr_ca".
				ret = lang + "_" + country;
			}
		}
		
		string[] lamList = new string[]
		{
			"es_sr","es_it", "es_ni", "es_sv", "es_mx", "es_pa", "es_pe", 
			"es_ag", "es_ve", "es_uy", "es_py", "es_ar", "es_bs", "es_bb", 
			"es_bz", "es_bo", "es_ky", "es_cl", "es_co", "es_cr", "es_dm", 
			"es_do", "es_ec", "es_gf", "es_gd", "es_gt", "es_gy", "es_hn"
		};
		
		// Any listed Spanish locale collapses to "es_lam"; for example "es_mx" becomes "es_lam",
		// while "es_es" passes through unchanged.
		foreach (string str in lamList)
		{
			if (ret.Equals(str))
			{
				ret = "es_lam";
				break;
			}
		}
		
		return ret.ToLower();
	}
	
	/// Set current language from system settings
	public void LoadUsingSystemLanguage()
	{
		// The value read here is replaced on the next line, so the load always uses
		// GetSystemLanguage's result.
		string language = GetCurrentLanguage();
		
		/// Load as per system language
		language = GetSystemLanguage();
		
		LoadLanguage(language);
	}

	public string GetText(string key)
	{
		string value;
		
		if (m_LanguagePack.TryGetValue(key, out value))
		{
			// Turns the two-character sequence backslash-n stored in the pack into a real line
			// break.
			string ret = value.Replace("\\n", "\n");
			if(ret.Contains("。"))
			{
				string test = string.Empty;
				// Adds a space after each ideographic full stop, which gives the text a break
				// opportunity there.
				test = ret.Replace("。", "。 ");		
				ret = test;
			}
			// Found texts are always returned in upper case, while a missing key is returned
			// exactly as given.
			return ret.ToUpper();
		}
		else
		{
			value = key;
		}

		// Only an empty key that is not in the pack reaches this placeholder.
		if(string.IsNullOrEmpty(value))
		{
			value = "KEY_NOT_ADDED_IN_LOCALIZATION";
		}

		return value;
	}
	
	public void AddText(Text keyTextObj,string keyName)
	{
		if(keyTextObj!=null)
		{
			if(keyTextObj.transform.childCount >0)
			{
				// The old marker is renamed before it is handed to Hud for destruction, so the
				// outgoing object already carries the new key.
				keyTextObj.transform.GetChild(0).gameObject.name=keyName;
				Hud.Instance().DestroyGameObject(keyTextObj.transform.GetChild(0).gameObject);
			}
			
			GameObject go =ResourceDatabase.Instance().GetPrefab("LocalizeText");
			GameObject prefab=go;
				go=GameObject.Instantiate(prefab) as GameObject;
			go.name=keyName;
			// Passing false keeps the prefab's local transform rather than its world position.
			go.transform.SetParent (keyTextObj.transform,false);
			go.SetActive(false);
			m_keyName.Add(go);
		}
	}
	
	public void ChangeLanguage()
	{
		// Removes markers whose objects were destroyed; Unity's equality reports destroyed objects
		// as null.
		m_keyName.RemoveAll((GameObject obj) =>
		                    {
			return obj == null;
		});
		for(int i=0 ;i<m_keyName.Count;++i)
		{
			
			if(m_keyName[i] != null)
			{
				string name=string.Empty;
				name=m_keyName[i].name;
				// A dashed name keeps only the part between its first and second dash, so
				// "LANG-FR" looks up "FR"; the Chinese codes keep their dash.
				if(name.Contains("-") && !name.Contains("ZH-HANS") && !name.Contains("ZH-HANT"))
					name=m_keyName[i].name.Split(new char[]{'-'})[1];
				
				m_keyName[i].transform.parent.GetComponent<Text>().text = GetText(name);
				
				// Only markers keyed by a language code get their font size changed; every other
				// marker keeps its size.
				if( name == "EN"
				   || name == "ES" || name == "FR" || name == "IT"
				   || name == "PT" ||name == "TR" || name == "ZH-HANS"
				   ||name == "ZH-HANT" || name == "JA"
				   ||name == "DE" || name == "KO" || name == "RU" )
				{
					// German and Korean use 85, Russian 65 and every other language 110.
					if(LocalizationManager.Instance.GetCurrentLanguage() == "de" || LocalizationManager.Instance.GetCurrentLanguage() == "ko" )
					{
						m_keyName[i].transform.parent.GetComponent<Text>().fontSize=85;
					}
					else if(LocalizationManager.Instance.GetCurrentLanguage() == "ru" )
					{
						m_keyName[i].transform.parent.GetComponent<Text>().fontSize=65;
					}else
					{
						m_keyName[i].transform.parent.GetComponent<Text>().fontSize=110;
					}
				}
			}
		}
	}
	
	/// Function to return the current language in use
	public string GetCurrentLanguage()
	{
		return m_eCurrentLanguage;
	}
	
	/// Set the language as per user choice on game language selection
	public void SetCurrentLanguage(string currentLang)
	{
		if(!string.IsNullOrEmpty(currentLang))
		{
			// The system-language load that follows replaces this pack and the current language,
			// so the saved PlayerPrefs choice or the device locale decides the final result.
			LoadLanguage(currentLang);
			LoadUsingSystemLanguage();
		}
	}
	
	/// Subscribe to listen for language changes
	public void Subscribe(ILocalizable listener)
	{
		// Adding the same listener twice leaves a single entry, so it is refreshed once per load.
		if(!m_pszListeners.Contains(listener))
		{
			m_pszListeners.Add(listener);
		}
	}
	
	/// UnSubscribe for listening changes
	public void UnSubscribe(ILocalizable listener)
	{
		if(m_pszListeners.Contains(listener))
		{
			// Finds the entry by reference and removes it.
			int nIndexOfListener = m_pszListeners.FindIndex((ILocalizable pListener)  => { return  pListener == listener;} );
			m_pszListeners.RemoveAt(nIndexOfListener);
		}
	}
	
	/// Set current language as per session settings
	public void SetCurrentLanguage()
	{
		// Only the stored language name changes here; the pack is not reloaded and listeners are
		// not notified.
		if (!string.IsNullOrEmpty (SessionCommon.Instance ().GetValue ("language") as string)) {
			m_eCurrentLanguage = SessionCommon.Instance ().GetValue ("language") as string;
		}
			
	}
	
	/// Get current system language
	public string GetSystemLanguage()
	{
		string currentLanguageMulty = GetAndroidLanguage();
		string currentLanguage = currentLanguageMulty.ToLower();
		// Any code that contains a script tag is reduced to one of the two Chinese forms before
		// the switch below.
		if (currentLanguage.Contains("zh_hans") || currentLanguage.Contains("zh-hans"))
		{
			currentLanguage = "zh_hans";
		}
		else if (currentLanguage.Contains("zh-hant") || currentLanguage.Contains("zh_hant"))
		{
			currentLanguage = "zh-hant";
		}
		switch (currentLanguage) {
		case "es_lam":
			currentLanguage = "es-lam";
			break;
		case "es_es":
			currentLanguage = "es-es";
			break;
		case "zh_cn":
		case "zh_sg":
		case "zh-cn":
		case "zh-sg":
		case "zh_hans":
		case "zh-hans":
			currentLanguage = "zh-hans";
			break;
		case "zh_hk":
		case "zh_tw":
		case "zh-hk":
		case "zh-tw":
		case "zh_hant":
		case "zh-hant":
			currentLanguage = "zh-hant";
			break;
		default:
			// Any other locale keeps only its first two letters, so "fr_ca" becomes "fr".
			currentLanguage = currentLanguage.Substring (0, 2).ToLower ();
			break;
		}
		if(PlayerPrefs.HasKey("selectLang"))
		{
			// A saved player choice overrides the device locale completely.
			currentLanguage = PlayerPrefs.GetString("selectLang");
		}

		switch(currentLanguage.ToLower())
		{
		case "en": currentLanguage = LocalizationConstants.ENGLISH;
			break;
		case "es-es":
		case "es":
		case "sp":
		case "es-lam": 
			{
				currentLanguage = LocalizationConstants.SPANISH;

			}
			break;
		case "fr": currentLanguage = LocalizationConstants.FRENCH;
			break;
		case "it": currentLanguage = LocalizationConstants.ITALIAN;
			break;
		case "de" : 
		case "ge": currentLanguage = LocalizationConstants.GERMAN;
			break;
		case "pt" : 
		case "po" : 
		case "br" : currentLanguage = LocalizationConstants.PORTUGUESE;
			break;
		case "ru": currentLanguage = LocalizationConstants.RUSSIAN;
			break;
		case "tr": currentLanguage = LocalizationConstants.TURKISH;
			break;
		case "zh-hans": currentLanguage = LocalizationConstants.CHINESE_SIMPLIFIED;
			break;
		case "zh-hant": currentLanguage = LocalizationConstants.CHINESE_TRADITIONAL;
			break;
		case "ko": currentLanguage = LocalizationConstants.KOREAN;
			break;
		case "ja": currentLanguage = LocalizationConstants.JAPANESE;
			break;
		// Any code that is not listed here, including an unknown saved choice, falls back to
		// English; for example "es_mx" goes through "es_lam" and then "es-lam" to reach SPANISH.
		default: currentLanguage = LocalizationConstants.ENGLISH;
			break;
		}

		return currentLanguage.ToLower();
	}
	
}

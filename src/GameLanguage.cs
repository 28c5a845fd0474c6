/*
 * Holds the chosen game language, De or En, on a MonoBehaviour that GetInstance finds by a scene
 * search whenever none is cached. On Awake it subscribes to LanguageManager's change event and
 * requests the lower-cased language name, e.g. En gives "en"; each change then refreshes every
 * Localize object found through Resources.FindObjectsOfTypeAll, inactive ones included.
 */
using UnityEngine;
using Orwell.Saving;
using SmartLocalization;
using UnityEngine.UI;
using System;
using Orwell.Desktop.Apps;
using TMPro;

public class GameLanguage : MonoBehaviour
{

    public static readonly GameLanguage.Type DefaultLanguage = GameLanguage.Type.En;

    private static GameLanguage _instance;

    public enum Type { De, En };
    public Type _language;



    /// <summary>
    /// 2, one per Type value.
    /// </summary>
    private int _languageCount = Enum.GetValues(typeof(Type)).Length;

	public static GameLanguage GetInstance()
	{
		if(!_instance)
			_instance = FindObjectOfType<GameLanguage>();
		return _instance;
	}

    public Type Language { get { return _language; } }
    public int LanguageIndex { get { return (int)_language; } }
    public int LanguageCount { get { return _languageCount; } }


    public static bool IsDefaultLanguage(GameLanguage.Type language) {
        return language == DefaultLanguage;
    }

    // Awake since we need to init as soon as possible
    void Awake()
	{
        string lang = Language.ToString().ToLower();
		LanguageManager.Instance.OnChangeLanguage += OnChangeLanguage;
		LanguageManager.Instance.ChangeLanguage(lang);
	}

    void OnChangeLanguage(LanguageManager lm)
    {
        foreach (var obj in Resources.FindObjectsOfTypeAll(typeof(Localize)))
        {
            ((Localize)obj).SetLocalizedText(lm);
        }
    }

}

// Stand-in for the localization library (SmartLocalization): the texts of the chosen language.
// A language is a file HostSettings.DataPath + "/Resources/SmartLocalizationLanguage/Language." +
// code + ".txt" (code as "en", "de"), UTF-8, one text per line in the form
//   KEY=text
// split at the first '='; "\n" in the text stands for a line break; empty lines and lines starting
// with '#' are skipped.
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace SmartLocalization
{
    public delegate void ChangeLanguageEventHandler(LanguageManager thisLanguageManager);

    public class LanguageManager
    {
        /// <summary>Raised after a language has been loaded.</summary>
        public event ChangeLanguageEventHandler OnChangeLanguage;

        private static LanguageManager _instance;
        private readonly Dictionary<string, string> _texts = new Dictionary<string, string>();

        public static LanguageManager Instance
        {
            get { return _instance ?? (_instance = new LanguageManager()); }
        }

        /// <summary>Loads the texts of the language; an unknown language leaves the current one in place.</summary>
        public void ChangeLanguage(string languageCode)
        {
            string path = Path.Combine(HostSettings.DataPath, "Resources", "SmartLocalizationLanguage", "Language." + languageCode + ".txt");
            if (!File.Exists(path))
            {
                Debug.LogError("LanguageManager: no language file for \"" + languageCode + "\" at " + path);
                return;
            }
            _texts.Clear();
            foreach (string line in File.ReadAllLines(path))
            {
                int split = line.IndexOf('=');
                if (line.Length == 0 || line[0] == '#' || split < 0) continue;
                _texts[line.Substring(0, split).Trim()] = line.Substring(split + 1).Replace("\\n", "\n");
            }
            OnChangeLanguage?.Invoke(this);
        }

        /// <summary>The text of the key in the loaded language; null if it has none.</summary>
        public string GetTextValue(string key)
        {
            string text;
            return key != null && _texts.TryGetValue(key, out text) ? text : null;
        }
    }
}

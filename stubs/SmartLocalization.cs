// Stand-in for SmartLocalization: the texts of a language are read from Resources/Localization/<code>.txt
// (key=value lines) beside the program; it starts in en-US until ChangeLanguage is called.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace SmartLocalization
{
    public class LanguageManager
    {
        static LanguageManager instance;
        Dictionary<string, string> texts = new Dictionary<string, string>();

        public static LanguageManager Instance => instance ?? (instance = new LanguageManager());

        LanguageManager() { ChangeLanguage("en-US"); }

        /// <summary>A language with no file is refused and the current one stays.</summary>
        public void ChangeLanguage(string languageCode)
        {
            string path = Path.Combine(AppContext.BaseDirectory, "Resources", "Localization", languageCode + ".txt");
            if (!File.Exists(path))
            {
                Debug.Log("Language " + languageCode + " is not available");
                return;
            }
            texts = new Dictionary<string, string>();
            foreach (string line in File.ReadAllLines(path))
            {
                int eq = line.IndexOf('=');
                if (eq > 0)
                    texts[line.Substring(0, eq)] = line.Substring(eq + 1);
            }
        }

        public string GetTextValue(string key) => texts.TryGetValue(key, out string value) ? value : null;
    }
}

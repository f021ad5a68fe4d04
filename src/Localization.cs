/*
 * Chooses display text by the language name saved in Unity's PlayerPrefs under "language", which
 * defaults to English; each helper and T reread the preference on every call, so a changed setting
 * applies at once.
 */
using System;
using UnityEngine;

namespace AutoBuildingRepair
{
    public static class LocalizationHelper
    {
        public static string GetLanguage()
        {
            return PlayerPrefs.GetString("language", "English");
        }

        public static bool IsRussian()
        {
            return GetLanguage().Equals("Russian", StringComparison.OrdinalIgnoreCase);
        }

        public static bool IsUkrainian()
        {
            return GetLanguage().Equals("Ukrainian", StringComparison.OrdinalIgnoreCase);
        }

        public static bool IsSpanish()
        {
            return GetLanguage().Equals("Spanish", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Returns the argument for the saved language, compared ignoring case, so "russian" yields
        /// russian; any other name, such as "German", falls through to english.
        /// </summary>
        public static string T(string english, string russian, string ukrainian, string spanish)
        {
            string lang = GetLanguage();
            if (lang.Equals("Russian", StringComparison.OrdinalIgnoreCase)) return russian;
            if (lang.Equals("Ukrainian", StringComparison.OrdinalIgnoreCase)) return ukrainian;
            if (lang.Equals("Spanish", StringComparison.OrdinalIgnoreCase)) return spanish;
            return english;
        }
    }
}

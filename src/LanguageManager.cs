/*
 * Reads a text resource in Awake into a key-to-text dictionary and registers itself as
 * StaticManager.lang.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Texts by key, read from Resources/languageFile: one "key=text" a line.
/// </summary>
public class LanguageManager : MonoBehaviour {
    public string languageFile = "English";
    Dictionary<string, string> texts = new Dictionary<string, string>();

    void Awake() {
        StaticManager.lang = this;
        foreach (string line in Resources.Load<TextAsset>(languageFile).text.Split('\n')) {
            int separator = line.IndexOf('=');
            // Lines without '=' or starting with it are skipped; a repeated key keeps its last
            // text, and Trim also removes a '\r' before each line break.
            if (separator > 0) {
                texts[line.Substring(0, separator).Trim()] = line.Substring(separator + 1).Trim();
            }
        }
    }

    public string GetText(string key) {
        // An unknown key throws KeyNotFoundException.
        return texts[key];
    }
}

/*
 * Holds the UI text table, with one translation per line of a language file. Line i of the file is
 * stored under the i-th entry of a fixed key list. One shared instance is handed out by
 * GetInstance. Text is loaded either from a Unity resource by name or from a file in the folder
 * given to Initialize. GetString returns an empty string for anything not loaded.
 */
#region

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

#endregion

public class Language
{
    /// <summary>
    /// Created on the first GetInstance call; the log callback passed then is kept, and later
    /// arguments are ignored.
    /// </summary>
    private static Language instance;
    private readonly Action<string> log;
    /// <summary>
    /// Order matters: the n-th line of a language file becomes the text for the n-th key, so a file
    /// with more lines than keys makes Add throw.
    /// </summary>
    private readonly string[] keys = new[] { "normal", "dark", "endless", "shop", "options", "highscores", "credits", "quit", "back", "music",
                                   "sound", "upgradeone", "upgradetwo", "upgradethree" };
    /// <summary>
    /// Maps a lowercase code or full name to the index used by LoadLanguage(int) and stored by
    /// Settings.
    /// </summary>
    private readonly Dictionary<string, int> languages;
    private string path;
    private Dictionary<string, string> strings;


    private Language(Action<string> log = null)
    {
        this.log = log;

        languages = new Dictionary<string, int>();
        languages.Add("de", 0);
        languages.Add("german", 0);
        languages.Add("en", 1);
        languages.Add("english", 1);
    }


    public static Language GetInstance(Action<string> log = null)
    {
        return instance ?? (instance = new Language(log));
    }


    public void Initialize(string path)
    {
        this.path = path;
    }


    /// <summary>
    /// Lowercases first, so German and DE both give 0; any name not in the table makes the indexer
    /// throw KeyNotFoundException.
    /// </summary>
    public int GetLanguageIndex(string lang)
    {
        lang = lang.ToLower();
        return languages[lang];
    }


    public void LoadLanguage(string lang)
    {
        strings = new Dictionary<string, string>();

        string file = Resources.Load<TextAsset>("lang/" + lang).text;
        // Splitting on '\n' only leaves a trailing '\r' on each value if the file has Windows line
        // endings; a line break after the last line is dropped first.
        string[] lines = file.TrimEnd('\n').Split('\n');

        for (int i = 0; i < lines.Length; ++i)
        {
            strings.Add(keys[i], lines[i]);
        }
    }


    public void LoadLanguage(int index)
    {
        string fileName = "";
        if (index == 0)
            fileName = "/de.txt";
        else if (index == 1) fileName = "/en.txt";

        // Only 0 and 1 select a file; any other index leaves the name empty, so the bare folder
        // path is tested. When nothing is found the previous table stays in place.
        if (File.Exists(path + fileName))
        {
            Log("loading language from " + path + fileName);
            strings = new Dictionary<string, string>();

            using (FileStream fs = new FileStream(path + fileName, FileMode.Open))
            {
                using (StreamReader sr = new StreamReader(fs))
                {
                    string content = sr.ReadToEnd();
                    string[] lines = content.TrimEnd('\n').Split('\n');

                    for (int i = 0; i < lines.Length; ++i)
                    {
                        strings.Add(keys[i], lines[i]);
                    }
                }
            }
        }
        else
        {
            Log("language file not found @ " + path + fileName);
        }
    }


    public string GetString(string key)
    {
        // Keys that merely contain back, music or sound collapse to that word, checked in that
        // order, so normalback reads the back text.
        if (key.Contains("back"))
            key = "back";
        else if (key.Contains("music"))
            key = "music";
        else if (key.Contains("sound")) key = "sound";

        string result = "";

        if ((strings != null) && (strings.ContainsKey(key))) result = strings[key];

        return result;
    }


    private void Log(object message)
    {
        if ((log != null) && (message != null)) log(message.ToString());
    }

    public string GetLanguageString(int index)
    {
        // Returns a key whose index matches, or null when none does, because a default pair has a
        // null key.
        return languages.FirstOrDefault((l) => l.Value == index).Key;
    }
}

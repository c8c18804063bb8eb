/*
 * Keeps global preferences (language index, music, sounds) in one shared instance. It persists
 * them as a three-line text file at the path given to Initialize, which must be set before
 * LoadFromFile or SaveToFile. A missing file is replaced by defaults from the system language and
 * written out at once.
 */
#region

using System;
using System.IO;
using UnityEngine;

#endregion

internal class Settings
{
    private static Settings instance;
    private readonly Action<string> log;
    private bool music;
    private string path;
    private int selectedLanguage;
    private bool sounds;


    private Settings(Action<string> log = null)
    {
        this.log = log;
    }


    public void Initialize(string path)
    {
        this.path = path;
    }


    public static Settings GetInstance(Action<string> log = null)
    {
        return instance ?? (instance = new Settings(log));
    }


    public int GetLanguage()
    {
        return selectedLanguage;
    }


    public void LoadFromFile()
    {
        Log("loading global settings");
        if (File.Exists(path))
        {
            string[] lines;
            using (FileStream fs = new FileStream(path, FileMode.Open))
            {
                using (StreamReader sr = new StreamReader(fs))
                {
                    string content = sr.ReadToEnd();
                    lines = content.Split('\n');
                }
            }

            // Each line is one integer, so 1, 0, 1 on three lines means language 1 (English),
            // music off and sounds on. Fewer than three lines or a non-number throws.
            selectedLanguage = int.Parse(lines[0]);
            music = int.Parse(lines[1]) == 1;
            sounds = int.Parse(lines[2]) == 1;
        }
        else
        {
            // The system language name, for example English, is lowercased and mapped; a language
            // other than German or English throws in GetLanguageIndex.
            selectedLanguage = Language.GetInstance().GetLanguageIndex(Application.systemLanguage.ToString());
            music = true;
            sounds = true;

            SaveToFile();
        }
    }


    public void SaveToFile()
    {
        Log("saving global settings");
        string[] storeVars = new[] { selectedLanguage.ToString(), music ? "1" : "0", sounds ? "1" : "0" };
        string content = string.Format("{0}\n{1}\n{2}", storeVars[0], storeVars[1], storeVars[2]);

        // FileMode.Create overwrites any earlier file instead of appending.
        using (FileStream fs = new FileStream(path, FileMode.Create))
        {
            using (StreamWriter sw = new StreamWriter(fs))
            {
                sw.Write(content);
            }
        }
    }


    private void Log(object message)
    {
        if ((log != null) && (message != null)) log(message.ToString());
    }

    public void SetLanguage(string lang)
    {
        // Changes only the in-memory value; it reaches disk on the next SaveToFile.
        selectedLanguage = Language.GetInstance().GetLanguageIndex(lang);
    }
}

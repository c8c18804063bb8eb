/*
 * Boots the game once: reads two text resources, creates the debugging overlay that is kept across
 * scene loads, loads settings and the chosen language from the persistent data folder, initializes
 * the Game singleton with the save path and both overview texts, and then loads scene index 1.
 */
using UnityEngine;
using Core;

public class Initializer : MonoBehaviour
{

		public GameObject DataObject;
		public GameObject Debugging;
		private string levelOverviewPath;
		private string settingsPath;
		private string upgradeOverviewPath;
		private string saveGamePath;

		void Start ()
		{
				levelOverviewPath = "levelOverview";
				upgradeOverviewPath = "upgradeOverview";
				settingsPath = Application.persistentDataPath + "/settings.txt";
				saveGamePath = Application.persistentDataPath + "/save.bin";
		
				TextAsset t = Resources.Load<TextAsset> (levelOverviewPath);
				string levelOverview = t.text;
				t = Resources.Load<TextAsset> (upgradeOverviewPath);
				string upgradesOverview = t.text;
		
				// The prefab reference is replaced by its instance; registering it first lets the
				// Settings, Language and Game setup below write to the on-screen log.
				Debugging = Instantiate (Debugging) as GameObject;
				Debugging.name = "debugging";
				Debugging.GetComponent<global::Debugging> ().Register ();
				DontDestroyOnLoad (Debugging);
				//Load application language and settings
				Settings settings = Settings.GetInstance (Log);
				settings.Initialize (settingsPath);
				settings.LoadFromFile ();
				Language lang = Language.GetInstance (Log);
				string currentlanguage = lang.GetLanguageString (settings.GetLanguage ());
				lang.LoadLanguage (currentlanguage); 
				Game game = Game.GetInstance ();
				game.Initialize (saveGamePath, levelOverview, upgradesOverview);
		
				Application.LoadLevel (1);
		}

		private void Log (object message)
		{
				global::Debugging.Log (message);
		}
}

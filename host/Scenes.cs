// The host's part of the engine: builds what the three scenes and the prefabs would hold, with the
// real scripts and their fields set as the editor would. Art is a blank placeholder: nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static class Scenes
{
    /// <summary>
    /// LoadLanguage labels the buttons tagged "Button" by their names.
    /// </summary>
    private static readonly string[] taggedButtons = { "NormalModeButton", "DarkModeButton", "EndlessModeButton", "ShopButton", "OptionsModeButton", "HighscoresModeButton", "CreditsButton", "QuitButton", "NormalBackButton", "UpgradeOneButton", "UpgradeTwoButton", "UpgradeThreeButton", "ShopBackButton", "MusicOnToggle", "MusicOffToggle", "SoundOnToggle", "SoundOffToggle", "OptionsBackButton", "HighscoresBackButton", "CreditsBackButton" };
    /// <summary>
    /// These buttons get a handler and an Animator but not the Button tag.
    /// </summary>
    private static readonly string[] otherButtons = { "ShopButtonOne", "ShopButtonTwo", "ShopButtonThree", "ShopButtonFour", "DeButton", "EnButton" };
    /// <summary>
    /// In the order GameManager indexes them: corner, then one to four openings, stairway, the two
    /// ways, border edge and border corner.
    /// </summary>
    private static readonly string[] tilePrefabs = { "Corner", "DeadEnd", "Straight", "Junction", "Crossing", "Stairway", "WayStart", "WayFinish", "Border", "BorderCorner" };


    public static void Register()
    {
        // The index is the scene number given to Application.LoadLevel, and each entry builds that
        // scene's objects.
        Application.Scenes[0] = BuildInitializer;
        Application.Scenes[1] = BuildMenu;
        Application.Scenes[2] = BuildGame;
    }


    private static GameObject Make(string name, Transform parent = null, bool active = true)
    {
        GameObject gameObject = new GameObject(name);
        gameObject.transform.parent = parent;
        gameObject.SetActive(active);
        return gameObject;
    }


    private static Button MakeButton(string name, Transform parent, UnityAction click, string text = null)
    {
        Button button = Make(name, parent).AddComponent<Button>();
        // A null click leaves the button without a listener; text, when given, goes to a child
        // named Text.
        if (click != null) button.onClick.AddListener(click);
        if (text != null) Make("Text", button.transform).AddComponent<Text>().text = text;
        return button;
    }


    private static void BuildInitializer()
    {
        // Debugging becomes a prefab, which Initializer is handed.
        GameObject debugging = Make("Debugging").Prefab();
        debugging.AddComponent<Debugging>();
        Make("Initializer").AddComponent<Initializer>().Debugging = debugging;
    }


    private static void BuildMenu()
    {
        UIManagerScript ui = Make("UIManager").AddComponent<UIManagerScript>();
        Make("Music").AddComponent<AudioSource>();

        foreach (string name in new[] { "Logo", "Normal", "ShopPanel", "OptionsPanel", "HighscoresPanel", "CreditsPanel" })
        {
            GameObject panel = Make(name);
            // Each panel's Animator goes into the UIManagerScript field of the same name with a
            // lower-case first letter.
            SetField(ui, name, panel.AddComponent<Animator>());
            // Only the highscores and credits panels get a Text child, and the highscores one
            // starts empty.
            if (name == "HighscoresPanel" || name == "CreditsPanel") Make("Text", panel.transform).AddComponent<Text>().text = name == "CreditsPanel" ? "A touch maze game" : "";
        }

        foreach (string name in taggedButtons.Concat(otherButtons))
        {
            // The options and highscores buttons call functions named without "Mode".
            string function = (name == "OptionsModeButton" || name == "HighscoresModeButton" ? name.Replace("Mode", "") : name) + "Function";
            // Each button calls the UIManagerScript method named after it plus Function, e.g.
            // ShopButton calls ShopButtonFunction, and is labelled with its name minus Button,
            // here Shop; a missing method makes CreateDelegate throw while the menu is built.
            Button button = MakeButton(name, null, (UnityAction)Delegate.CreateDelegate(typeof(UnityAction), ui, function), name.Replace("Button", ""));
            if (taggedButtons.Contains(name)) button.gameObject.tag = "Button";
            SetField(ui, name, button.gameObject.AddComponent<Animator>());
        }

        ui.levels = new List<Animator>();
        // Two pages of six give Level1 to Level6 and Level7 to Level12, each with no listener and
        // an empty label.
        for (int page = 0; page < 2; page++)
        {
            GameObject levels = Make("Levels" + (page + 1));
            ui.levels.Add(levels.AddComponent<Animator>());
            for (int i = 1; i <= 6; i++) MakeButton("Level" + (page * 6 + i), levels.transform, null, "");
        }
    }


    private static void SetField(UIManagerScript ui, string name, Animator animator)
    {
        // "ShopPanel" sets the field shopPanel; GetField finds public fields only, so each name
        // needs a public field spelt that way.
        typeof(UIManagerScript).GetField(char.ToLower(name[0]) + name.Substring(1)).SetValue(ui, animator);
    }


    private static void BuildGame()
    {
        GameObject camera = Make("Main Camera");
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        camera.AddComponent<TouchInput>();

        GameObject managerObject = Make("GameManager");
        GameManager manager = managerObject.AddComponent<GameManager>();
        managerObject.AddComponent<OldTileManager>();
        manager.CharacterDelay = 3;
        manager.Background = Make("Background").Prefab();
        // Only the first five pieces, Corner to Crossing, get overlays; list order follows
        // tilePrefabs.
        manager.TilePrefabs = tilePrefabs.Select((name, index) => Tile(name, index < 5)).ToList();
        manager.TreasurePrefabs = new List<GameObject>();
        manager.player = Make("Player").Prefab();
        manager.player.AddComponent<Animator>();

        GameObject canvas = Make("ScoreScreen");
        ScoreScreen screen = canvas.AddComponent<ScoreScreen>();
        // Three stars, Star1 to Star3, sit under the score screen.
        screen.Stars = Enumerable.Range(1, 3).Select(i => Make("Star" + i, canvas.transform)).ToArray();
        screen.NextLevelButton = MakeButton("NextLevelButton", canvas.transform, screen.LoadNextLevel).gameObject;
        screen.RetryLevelButton = MakeButton("RetryLevelButton", canvas.transform, screen.RetryLevel).gameObject;
        MakeButton("MenuButton", canvas.transform, screen.ReturnToMenu);
        screen.WinText = Make("WinText", canvas.transform);
        screen.WinText.AddComponent<Text>().text = "You won!";
        manager.ScoreScreen = canvas.Prefab();

        GameObject pauseObject = Make("PauseMenu");
        PauseMenu pause = pauseObject.AddComponent<PauseMenu>();
        MakeButton("PauseButton", pauseObject.transform, pause.TogglePauseMenu);
        // The pause panel starts inactive and holds the retry and menu buttons, while PauseButton
        // stays outside it so it can be pressed.
        pause.PauseObject = Make("PausePanel", pauseObject.transform, false);
        pause.RetryLevelButton = MakeButton("RetryLevelButton", pause.PauseObject.transform, pause.RetryLevel).gameObject;
        MakeButton("MenuButton", pause.PauseObject.transform, pause.ReturnToMenu);
    }


    /// <summary>
    /// A tile piece; the five maze pieces hold the overlays GameManager shows and hides, the
    /// treasures hidden.
    /// </summary>
    private static GameObject Tile(string name, bool overlays)
    {
        GameObject tile = Make(name);
        if (overlays)
            foreach (string child in new[] { "marked", "walked", "hint", "selected", "success", "failure" })
                Make(child, tile.transform, child != "success" && child != "failure");
        return tile.Prefab();
    }
}

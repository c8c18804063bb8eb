/*
 * Drives the main menu. Boolean flags name which panels are open, and Shown copies them into each
 * Animator's isShown parameter, so every button handler changes flags and then calls Shown. Level
 * pages are chosen by vertical swipes and gated by pageLock, and level buttons are built once from
 * the game's level list. The options panel toggles music, sound and the UI language, relabelling
 * tagged buttons through Language. Scene 2 is loaded to play, and settings are saved on quit.
 */
#region

using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Core;
using UnityEngine;

#endregion

public class UIManagerScript : MonoBehaviour
{
    /// <summary>
    /// Compared against the summed Touch.deltaPosition.y, which is in screen pixels.
    /// </summary>
    private const int minSwipeDistance = 10;
    private string[] buttonTexts;
    public Animator creditsBackButton;
    public Animator creditsButton;
    public Animator creditsPanel;
    public bool creditsShown;
    public Animator darkModeButton;
    public Animator deButton;

    public Animator enButton;
    public Animator endlessModeButton;

    /// <summary>
    /// One-based page number, kept between 1 and the number of level pages by Update.
    /// </summary>
    private int currentPage = 1;
    private Game game;
    public Animator highscoresBackButton;
    public Animator highscoresModeButton;
    public Animator highscoresPanel;
    public bool highscoresShown;
    public string lang;
    private GameObject[][] levelButtons;
    public List<Animator> levels;
    public Animator logo;
    public bool logoShown;
    public bool mainShown;

    public string music;
    private AudioSource musicClip;
    public Animator musicOffToggle;
    public Animator musicOnToggle;
    public Animator normal;
    public Animator normalBackButton;
    public Animator normalModeButton;
    public bool normalShown;
    public Animator optionsBackButton;
    public Animator optionsModeButton;
    public Animator optionsPanel;
    public bool optionsShown;
    /// <summary>
    /// -1 while the level view is closed, so swipes and level clicks are ignored; 0 when ready;
    /// above 0 it counts seconds of cooldown after a page change, and reaching 1 returns it to 0.
    /// </summary>
    private float pageLock;
    public Animator quitButton;
    public Animator shopBackButton;
    public Animator shopButton;
    public Animator shopButtonFour;
    public Animator shopButtonOne;
    public Animator shopButtonThree;
    public Animator shopButtonTwo;
    public Animator shopPanel;
    public bool shopShown;
    public string sound;
    public Animator soundOffToggle;
    public Animator soundOnToggle;
    /// <summary>
    /// Summed across frames while pageLock is 0 and not cleared when a touch ends, so several short
    /// drags add up.
    /// </summary>
    private float swipeDistance;
    public Animator upgradeOneButton;
    public Animator upgradeThreeButton;
    public Animator upgradeTwoButton;


    // Use this for initialization
    private void Start()
    {
        // These strings, not Settings, drive the toggles and language buttons in Shown.
        lang = "DE";
        music = "ON";
        sound = "ON";
        // Sized before InitializeButtons, which fills one row per level page.
        levelButtons = new GameObject[levels.Count][];

        GameObject obj = GameObject.Find("Music");
        musicClip = obj.GetComponentInChildren<AudioSource>();
        // Makes the music ignore AudioListener.volume, so turning sound off in SoundSettings does
        // not mute it.
        musicClip.ignoreListenerVolume = true;

        mainShown = true;
        logoShown = true;
        shopShown = false;
        optionsShown = false;
        highscoresShown = false;
        creditsShown = false;
        normalShown = false;

        game = Game.GetInstance();
        InitializeButtons();

        MusicSettings();
        LoadLanguage();
        Shown();

        pageLock = -1;

        var darkModeInteract = darkModeButton.GetComponent<UnityEngine.UI.Button>();
        darkModeInteract.interactable = false;
    }


    // Update is called once per frame
    private void Update()
    {
        if (pageLock == 0)
        {
            if (Input.touchCount > 0)
            {
                swipeDistance += Input.GetTouch(0).deltaPosition.y;

                if (System.Math.Abs(swipeDistance) >= minSwipeDistance)
                {
                    // Upward drags (positive y) go to the next page and downward drags to the
                    // previous one. On the last page an upward swipe keeps the page but still
                    // restarts the cooldown.
                    currentPage = swipeDistance > 0
                                      ? System.Math.Min(currentPage + 1, levels.Count)
                                      : System.Math.Max(currentPage - 1, 1);
                    ChangePage();
                    swipeDistance = 0;
                    // Makes pageLock positive, so the next second is spent in the cooldown branch
                    // below, during which level clicks are also ignored.
                    pageLock += Time.deltaTime;
                }
            }
        }
        else if (pageLock > 0)
        {
            pageLock += Time.deltaTime;

            if (pageLock >= 1) pageLock = 0;
        }
    }


    private void InitializeButtons()
    {
        List<ILevel> allLevels = new List<ILevel>(game.GetAllLevels());

        for (int i = 0; i < levels.Count; ++i)
        {
            var levelPage = levels[i];
            // Without includeInactive this finds only active buttons, so the list is taken once
            // here, before they are hidden, and kept in levelButtons.
            var buttonsOnPage = levelPage.GetComponentsInChildren<UnityEngine.UI.Button>();
            levelButtons[i] = new GameObject[buttonsOnPage.Length];

            for (int j = 0; j < buttonsOnPage.Length; ++j)
            {
                var button = buttonsOnPage[j];
                // Levels are laid out page by page: with 9 buttons per page, button 2 on page
                // index 1 shows level entry 11. The level list needs an entry for every button.
                int levelId = allLevels[i * buttonsOnPage.Length + j].GetId();
                var buttonText = button.transform.GetComponentInChildren<UnityEngine.UI.Text>();
                buttonText.text = levelId.ToString();

                // levelId is declared inside the loop, so each listener keeps its own id.
                button.onClick.AddListener(() => LoadLevel(levelId));
                button.gameObject.SetActive(false);
                levelButtons[i][j] = button.gameObject;
            }
        }
    }


    private void SetLevelButtonVisibility(bool visible)
    {
        List<ILevel> allLevels = new List<ILevel>(game.GetAllLevels());

        for (int i = 0; i < levelButtons.Length; ++i)
        {
            for (int j = 0; j < levelButtons[i].Length; ++j)
            {
                levelButtons[i][j].SetActive(visible);
                // Uses the same index formula as InitializeButtons, so each button's unlock state
                // matches the level it loads.
                int id = i * levelButtons[i].Length + j;
                levelButtons[i][j].GetComponent<UnityEngine.UI.Button>().interactable = allLevels[id].Unlocked();
            }
        }
    }


    private void LoadLevel(int id)
    {
        // Clicks are ignored while the level view is closed or a page change is cooling down.
        if (pageLock == 0)
        {
            game.LoadLevel(id);
            Application.LoadLevel(2);
        }
    }


    private void ChangePage()
    {
        Debugging.Log("changing page to " + currentPage);
        if (currentPage <= levels.Count && currentPage >= 0)
        {
            foreach (var levelPage in levels)
            {
                for (int i = 1; i < levels.Count + 1; ++i)
                {
                    // Every page animator gets the full set of bools: with 3 pages and page 2,
                    // Levels1 and Levels3 are false and Levels2 is true.
                    levelPage.SetBool("Levels" + i, i == currentPage);
                }
            }
        }
    }


    private void MusicSettings()
    {
        // Only the exact strings ON and OFF act, and the Music object is looked up again each
        // time.
        if (music == "OFF")
        {
            GameObject obj = GameObject.Find("Music");
            musicClip = obj.GetComponentInChildren<AudioSource>();
            musicClip.Pause();
        }

        if (music == "ON")
        {
            GameObject obj = GameObject.Find("Music");
            musicClip = obj.GetComponentInChildren<AudioSource>();
            musicClip.Play();
        }
    }


    private void SoundSettings()
    {
        if (sound == "OFF")
        {
            AudioListener.volume = 0f;
        }

        if (sound == "ON")
        {
            AudioListener.volume = 1f;
        }
    }


    private void LoadLanguage()
    {
        // Finds only active objects with the Button tag; each one needs a Text child.
        GameObject[] buttons = GameObject.FindGameObjectsWithTag("Button");
        Language langParser = Language.GetInstance();

        for (int i = 0; i < buttons.Length; ++i)
        {
            string buttonName = buttons[i].name;
            // A button's key comes from its name: NormalModeButton becomes normal, and
            // NormalBackButton becomes normalback, which GetString maps to back. Unknown keys give
            // an empty label.
            buttonName = buttonName.Replace("Button", "").Replace("Mode", "");
            buttonName = langParser.GetString(buttonName.ToLower());
            var buttonText = buttons[i].GetComponentInChildren<UnityEngine.UI.Text>();
            buttonText.text = buttonName;
        }
    }


    private void Shown()
    {
        logo.SetBool("isShown", logoShown);
        normalModeButton.SetBool("isShown", mainShown);
        darkModeButton.SetBool("isShown", mainShown);
        endlessModeButton.SetBool("isShown", mainShown);
        shopButton.SetBool("isShown", mainShown);
        optionsModeButton.SetBool("isShown", mainShown);
        highscoresModeButton.SetBool("isShown", mainShown);
        creditsButton.SetBool("isShown", mainShown);
        quitButton.SetBool("isShown", mainShown);

        normal.SetBool("isShown", normalShown);
        normalBackButton.SetBool("isShown", normalShown);
        upgradeOneButton.SetBool("isShown", normalShown);
        upgradeTwoButton.SetBool("isShown", normalShown);
        upgradeThreeButton.SetBool("isShown", normalShown);

        shopPanel.SetBool("isShown", shopShown);
        shopButtonOne.SetBool("isShown", shopShown);
        shopButtonTwo.SetBool("isShown", shopShown);
        shopButtonThree.SetBool("isShown", shopShown);
        shopButtonFour.SetBool("isShown", shopShown);
        shopBackButton.SetBool("isShown", shopShown);

        // Each option shows the button for its current state: with music ON the On toggle is
        // visible, and pressing it switches to OFF, which then shows the Off toggle. Language
        // works the same way, with the DE button switching to EN.
        if (optionsShown)
        {
            if (lang == "DE")
            {
                deButton.SetBool("isShown", true);
                enButton.SetBool("isShown", false);
            }

            if (lang == "EN")
            {
                enButton.SetBool("isShown", true);
                deButton.SetBool("isShown", false);
            }

            if (music == "ON")
            {
                musicOnToggle.SetBool("isShown", true);
                musicOffToggle.SetBool("isShown", false);
            }

            if (music == "OFF")
            {
                musicOffToggle.SetBool("isShown", true);
                musicOnToggle.SetBool("isShown", false);
            }

            if (sound == "ON")
            {
                soundOnToggle.SetBool("isShown", true);
                soundOffToggle.SetBool("isShown", false);
            }

            if (sound == "OFF")
            {
                soundOffToggle.SetBool("isShown", true);
                soundOnToggle.SetBool("isShown", false);
            }
        }

        // Hides all option toggles together when the options panel is closed, whatever their
        // states.
        if (!optionsShown)
        {
            enButton.SetBool("isShown", false);
            deButton.SetBool("isShown", false);
            soundOffToggle.SetBool("isShown", false);
            soundOnToggle.SetBool("isShown", false);
            musicOffToggle.SetBool("isShown", false);
            musicOnToggle.SetBool("isShown", false);
        }

        optionsPanel.SetBool("isShown", optionsShown);
        optionsBackButton.SetBool("isShown", optionsShown);

        highscoresPanel.SetBool("isShown", highscoresShown);
        highscoresBackButton.SetBool("isShown", highscoresShown);

        creditsPanel.SetBool("isShown", creditsShown);
        creditsBackButton.SetBool("isShown", creditsShown);
    }


    public void NormalModeButtonFunction()
    {
        mainShown = false;
        logoShown = false;
        normalShown = true;
        Shown();
        // Shown runs first, then UpdateLevelButtons sets the mode and opens pageLock, and
        // ChangePage shows the current page.
        UpdateLevelButtons(GameMode.Normal);
        ChangePage();
    }


    private void UpdateLevelButtons(GameMode mode)
    {
        // Opens the level view for swipes and level clicks.
        pageLock = 0;

        List<IUpgrade> unlockedUpgrades = new List<IUpgrade>(game.GetUpgrades());
        // The first two upgrade buttons appear only when an upgrade with id 0 or 1 is in the
        // game's list; NormalBackButtonFunction reactivates them.
        upgradeOneButton.gameObject.SetActive(unlockedUpgrades.Any(u => u.Id == 0));
        upgradeTwoButton.gameObject.SetActive(unlockedUpgrades.Any(u => u.Id == 1));

        game.SetGameMode(mode);
        SetLevelButtonVisibility(true);
    }


    public void DarkModeButtonFunction()
    {
        mainShown = false;
        logoShown = false;
        normalShown = true;
        UpdateLevelButtons(GameMode.Dark);
        Shown();
    }


    public void EndlessModeButtonFunction()
    {
        game.SetGameMode(GameMode.Endless);
        // Generates maze 0 of the Simple type and loads scene 2 without opening the level view.
        game.Generate(0, MazeType.Simple);
        Application.LoadLevel(2);
        Shown();
    }


    public void ShopButtonFunction()
    {
        mainShown = false;
        shopShown = true;
        // The coin count is written into the first Text under the first shop button.
        var coinText = shopButtonOne.GetComponentInChildren<UnityEngine.UI.Text>();
        coinText.text = game.GetCoins().ToString();
        Shown();
    }


    public void OptionsButtonFunction()
    {
        mainShown = false;
        optionsShown = true;
        Shown();
    }


    public void HighscoresButtonFunction()
    {
        mainShown = false;
        highscoresShown = true;
        List<string> scores = new List<string>();

        foreach (IScore score in game.GetScores())
        {
            bool chest = game.FoundChestInLevel(score.GetLevelId());
            int coin = game.FoundCoinsInLevel(score.GetLevelId());
            // One line per stored score, for example Level: 3 - Score: 120 - Chest: True - Coins:
            // 2; the chest flag prints as True or False.
            string result = string.Format(
                "Level: {0} - Score: {1} - Chest: {2} - Coins: {3}",
                score.GetLevelId(),
                score.GetTotalScore(),
                chest,
                coin);

            scores.Add(result);
        }

        var highscoreText = highscoresPanel.GetComponentInChildren<UnityEngine.UI.Text>();
        highscoreText.text = "";

        foreach (string score in scores)
        {
            // Each line ends in a newline, including the last one.
            highscoreText.text = highscoreText.text + score + '\n';
        }

        Shown();
    }


    public void CreditsButtonFunction()
    {
        mainShown = false;
        creditsShown = true;
        Shown();
    }


    public void QuitButtonFunction()
    {
        // Blocks the main thread for 200 ms before saving and quitting.
        Thread.Sleep(200);
        // Relies on Settings having been given a path through Initialize.
        Settings.GetInstance().SaveToFile();
        Application.Quit();
    }


    public void UpgradeOneButtonFunction()
    {
        game.SelectUpgrade(0);
    }


    public void UpgradeTwoButtonFunction()
    {
        game.SelectUpgrade(1);
    }


    public void UpgradeThreeButtonFunction()
    {
        game.SelectUpgrade(2);
    }


    public void NormalBackButtonFunction()
    {
        normalShown = false;
        mainShown = true;
        logoShown = true;
        // Reactivated for the next visit, since UpdateLevelButtons may have hidden them.
        upgradeOneButton.gameObject.SetActive(true);
        upgradeTwoButton.gameObject.SetActive(true);

        Shown();
        SetLevelButtonVisibility(false);

        // Closes the level view, so swipes and level clicks stop.
        pageLock = -1;
    }


    public void ShopButtonOneFunction()
    {
        game.UnlockUpgrade(0);
    }


    public void ShopButtonTwoFunction()
    {
        game.UnlockUpgrade(1);
    }


    public void ShopButtonThreeFunction()
    {
    }


    public void ShopButtonFourFunction()
    {
    }


    public void ShopBackButtonFunction()
    {
        shopShown = false;
        mainShown = true;
        Shown();
    }


    public void MusicOnToggleFunction()
    {
        // The On toggle is only visible while music is on, so pressing it turns music off.
        music = "OFF";
        MusicSettings();
        Shown();
    }


    public void MusicOffToggleFunction()
    {
        music = "ON";
        MusicSettings();
        Shown();
    }


    public void SoundOnToggleFunction()
    {
        sound = "OFF";
        SoundSettings();
        Shown();
    }


    public void SoundOffToggleFunction()
    {
        sound = "ON";
        SoundSettings();
        Shown();
    }


    public void DeButtonFunction()
    {
        // The DE button is visible while German is active, so pressing it switches to English. The
        // order matters: Settings maps EN to index 1, Language loads the lang/EN resource, and
        // only then are the buttons relabelled from the new table.
        lang = "EN";
        Shown();
        Settings.GetInstance().SetLanguage(lang);
        Language.GetInstance().LoadLanguage(lang);
        LoadLanguage();
    }


    public void EnButtonFunction()
    {
        // Mirror of DeButtonFunction, switching back to German.
        lang = "DE";
        Shown();
        Settings.GetInstance().SetLanguage(lang);
        Language.GetInstance().LoadLanguage(lang);
        LoadLanguage();
    }


    public void OptionsBackButtonFunction()
    {
        optionsShown = false;
        mainShown = true;
        Shown();
    }


    public void HighscoresBackButtonFunction()
    {
        highscoresShown = false;
        mainShown = true;
        Shown();
    }


    public void CreditsBackButtonFunction()
    {
        creditsShown = false;
        mainShown = true;
        Shown();
    }
}

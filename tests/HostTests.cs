/*
 * Plays the game through text commands sent to `Host.Run` and checks the scene text each command
 * returns, plus state read from the `Game` singleton. Commands include click, touch, move, up,
 * frames, show and gui. Each test calls `StartHost` first, then drives menus by clicking named
 * objects. For levels, `Draw` swipes the route from START to a target tile, and `Walk` waits
 * enough frames for the player to follow it. The constructor runs before every test, because xUnit
 * creates a new instance for each one.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Core;
using Xunit;

/// <summary>
/// Each use of the game played through the host's scenes and the real scripts, with a fresh save folder.
/// </summary>
public class HostTests
{
    /// <summary>
    /// Seed, score, level id and coin checks read from the object that GetInstance returns.
    /// </summary>
    private readonly Game game = Game.GetInstance();


    public HostTests()
    {
        // Every test gets a new, empty temporary folder as XDG_DATA_HOME.
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateTempSubdirectory().FullName);
        // Culture decides the starting language and number formatting; invariant is the baseline,
        // and tests that need German set de-DE before `StartHost`.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
    }


    private static string Run(params string[] commands)
    {
        // Commands run in array order, since Concat enumerates the Select in sequence, and their
        // outputs are joined into one string.
        return string.Concat(commands.Select(Host.Run));
    }


    private static void StartHost()
    {
        Host.Start();
        Run("frames 2");
    }


    /// <summary>
    /// Swipes from START along the shortest route to the tile of that type, a tile at a time; the
    /// camera sits at (6.5, 4.5) and shows 10.5 tiles in 480 pixels.
    /// </summary>
    private int Draw(TileType target)
    {
        Vector2 at = CoreTests.Tiles(game).Single(t => t.GetTileType() == TileType.START).GetLocation();
        // The lambda captures `at`, so each call maps the position as updated by the loop. At
        // 480/10.5 ≈ 45.71 pixels a tile, tile (6.5, 4.5) maps to (400, 240), and tile (0, 0) maps
        // to (103, 34).
        Func<string> pixels = () => string.Format("{0:0} {1:0}", 400 + (at.X - 6.5) * 480 / 10.5, 240 + (at.Y - 4.5) * 480 / 10.5);
        Run("touch " + pixels());
        // The route is a list of directions, and its length is returned for `Walk`.
        var route = CoreTests.Route(game, target);
        foreach (Direction d in route)
        {
            at = CoreTests.Step(at, d);
            Run("move " + pixels());
        }

        // The release after the last move ends the swipe, so the drawn path covers START plus one
        // tile for each direction.
        Run("up");
        return route.Count;
    }


    /// <summary>
    /// The head start, then a second a tile.
    /// </summary>
    private static void Walk(int tiles)
    {
        // For a 4-tile route this waits 90 + 30 × 5 = 240 frames.
        Run("frames " + (90 + 30 * (tiles + 1)));
    }


    [Fact]
    public void StartShowsMenuInSettingsLanguageAndDebugOverlay()
    {
        // The game picks German from the culture, so the menu label reads Optionen.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        StartHost();
        Assert.Contains("\"Optionen\"", Run("show OptionsModeButton"));
        Assert.Contains("playing", Run("show Music"));
        string scene = Run("show");
        Assert.Contains("label: " + game.GetSeed() + "\n", scene);
        Assert.Contains("game initialized", scene);

        // The toggle returns no output, and afterwards the log text is gone from the scene.
        Assert.Equal("", Run("gui toggle debug log"));
        Assert.DoesNotContain("game initialized", Run("show"));
    }


    [Fact]
    public void NormalModeShowsLevelPagesToSwipe()
    {
        StartHost();
        Run("click NormalModeButton");
        string page = Run("show Levels1");
        Assert.Contains("Level1 (0.00, 0.00, 0.00)\n", page);
        Assert.Contains("Level2 (0.00, 0.00, 0.00) not interactable", page);
        // A locked level is not interactable, so clicking it reports no active object.
        Assert.StartsWith("no active", Run("click Level2"));

        // A vertical drag of 30 pixels switches to the second page, which holds level 12.
        Run("touch 400 200", "move 400 230", "up");
        Assert.Contains("Levels2 (0.00, 0.00, 0.00) [Levels2]", Run("show Levels2"));
        Assert.Contains("\"12\"", Run("show Levels2"));
        Run("click NormalBackButton");
        Assert.DoesNotContain("Level1", Run("show Levels1"));
        Assert.Contains("[isShown]", Run("show NormalModeButton"));
    }


    [Fact]
    public void WinningLevelShowsStarsSavesScoreAndUnlocksNext()
    {
        StartHost();
        Run("click NormalModeButton", "click Level1", "frames 1");
        // The full route is swiped and walked to END, which wins the level.
        Walk(Draw(TileType.END));
        Assert.Contains("walked", Run("show Tiles"));
        string screen = Run("show Canvas");
        Assert.Contains("\"You won!\"", screen);
        Assert.Contains("Star2", screen);

        Run("click NextLevelButton", "frames 1");
        Assert.Equal(2, game.GetCurrentScore().GetLevelId());
        Run("click PauseButton", "click MenuButton", "frames 1", "click NormalModeButton");
        // After a win, Level2 on page one lines without the not interactable suffix.
        Assert.Contains("Level2 (0.00, 0.00, 0.00)\n", Run("show Levels1"));
        Run("click NormalBackButton", "click HighscoresModeButton");
        Assert.Contains("Level: 1 - Score: ", Run("show HighscoresPanel"));
        // The score label appears only after a frame has run.
        Debugging.ShowScores();
        Assert.Contains("label: 1 - ", Run("frames 1", "show"));
    }


    [Fact]
    public void DyingShowsNoStarsAndPauseAndScoreScreenButtonsWork()
    {
        StartHost();
        Run("click NormalModeButton", "click Level1", "frames 1");
        // The path is drawn but not walked, so the player stops before reaching END.
        Draw(TileType.END);
        Run("click PauseButton", "frames 150");
        string player = Run("show Player");
        Assert.Contains("RetryLevelButton", Run("show PausePanel"));
        Run("click PauseButton", "frames 30");
        // After 150 paused frames, 30 running frames still change the player's state.
        Assert.NotEqual(player, Run("show Player"));

        // Without a new path, 150 frames after the retry are enough for the player to die.
        Run("click PauseButton", "click RetryLevelButton", "frames 150");
        string screen = Run("show Canvas");
        Assert.Contains("\"You died!\"", screen);
        Assert.Contains("NextLevelButton (0.00, 0.00, 0.00) not interactable", screen);
        Assert.DoesNotContain("Star", screen);

        Run("click RetryLevelButton", "frames 1");
        // A second retry closes the score screen.
        Assert.StartsWith("no active", Run("show Canvas"));
        Run("click PauseButton", "click MenuButton", "frames 1");
        Assert.Contains("UIManager", Run("show"));
    }


    [Fact]
    public void EndlessModeSlidesInNextMazeUntilDeath()
    {
        StartHost();
        Run("click EndlessModeButton", "frames 1", "click PauseButton");
        // Endless mode disables retry in the pause panel.
        Assert.Contains("RetryLevelButton (0.00, 0.00, 0.00) not interactable", Run("show PausePanel"));
        Run("click PauseButton");
        int seed = game.GetSeed();
        Walk(Draw(TileType.END));
        // Reaching END generates a new maze with a new seed, and the old maze shifts to x = -15.
        Assert.NotEqual(seed, game.GetSeed());
        Assert.StartsWith("OldTiles (-15.00, 0.00, 0.00)", Run("show OldTiles"));
        Assert.StartsWith("wayStart (-17.50", Run("show wayStart"));

        // No path is drawn on the new maze, so 200 frames end the run in death.
        Run("frames 200");
        Assert.Contains("\"You died!\"", Run("show Canvas"));
        Assert.Contains("RetryLevelButton (0.00, 0.00, 0.00) not interactable", Run("show Canvas"));
        // An endless run is stored as a score with level id 0.
        Assert.Contains(game.GetScores(), s => s.GetLevelId() == 0);
    }


    [Fact]
    public void ShopBuysUpgradesThatShowAndSelectHints()
    {
        // The save file is written with the value 30 before the host starts and loads it.
        CoreTests.WriteSaveGame(Path.Combine(UnityEngine.Application.persistentDataPath, "save.bin"), 30);
        StartHost();
        Run("click ShopButton");
        Assert.Contains("\"30\"", Run("show ShopButtonOne"));
        Run("click ShopButtonOne", "click ShopButtonTwo", "click ShopBackButton", "click NormalModeButton");
        // Buying both upgrades leaves zero coins.
        Assert.Equal(0, game.GetCoins());
        Assert.StartsWith("UpgradeTwoButton", Run("show UpgradeTwoButton"));

        Run("click UpgradeOneButton", "click Level1", "frames 1");
        // Selecting upgrade one before the level puts hint tiles on the board.
        Assert.Contains("hint", Run("show Tiles"));
    }


    [Fact]
    public void OptionsSwitchLanguageMusicAndSound()
    {
        StartHost();
        Run("click OptionsModeButton");
        Assert.Contains("[isShown]", Run("show DeButton"));
        Run("click DeButton");
        Assert.Contains("\"Back\"", Run("show OptionsBackButton"));
        Run("click EnButton");
        Assert.Contains("\"Zurück\"", Run("show OptionsBackButton"));

        Run("click MusicOnToggle", "click SoundOnToggle");
        Assert.Contains("paused", Run("show Music"));
        Assert.Contains("listener volume 0\n", Run("show"));
        // The Off toggles undo both changes.
        Run("click SoundOffToggle", "click MusicOffToggle");
        Assert.Contains("playing", Run("show Music"));
        Assert.Contains("listener volume 1\n", Run("show"));
    }


    [Fact]
    public void CreditsShowAndQuitSavesSettings()
    {
        StartHost();
        Run("click CreditsButton");
        Assert.Contains("[isShown]", Run("show CreditsPanel"));
        Run("click CreditsBackButton");
        Assert.Contains("CreditsPanel (0.00, 0.00, 0.00) []", Run("show CreditsPanel"));

        string settings = Path.Combine(UnityEngine.Application.persistentDataPath, "settings.txt");
        // The file is deleted so the next assertion shows that quitting writes settings again.
        File.Delete(settings);
        Run("click QuitButton");
        Assert.True(UnityEngine.Application.QuitRequested && File.Exists(settings));
    }
}

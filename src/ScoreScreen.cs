/*
 * Shows the result of the last level from the game's current score: up to three stars, a death
 * message, and which follow-up buttons work. The Next and Retry buttons tell the GameManager to
 * wait, queue a level id with the game, and load scene 2.
 */
#region

using Core;
using UnityEngine;
using UI = UnityEngine.UI;

#endregion

public class ScoreScreen : MonoBehaviour
{
    public GameObject[] Stars;
    public GameObject NextLevelButton;
    public GameObject RetryLevelButton;
    public GameObject WinText;
    private ILevel level;
    private IScore score;

    private Game game;
    private int stars = 0;
    private int totalScore;
    private int levelId;

    private bool foundChest;
    private int foundCoins;
    private double timeNeeded;
    private bool foundBestPath;
    private bool foundAdequatPath;
    /// <summary>
    /// Defaults to true, so with no current score the screen shows no stars and the death text, and
    /// levelId stays 0.
    /// </summary>
    private bool failed = true;


    // Use this for initialization
    private void Start()
    {
        game = Game.GetInstance();
        score = game.GetCurrentScore();

        if (score != null)
        {
            totalScore = score.GetTotalScore();
            levelId = score.GetLevelId();
            foundChest = score.FoundChest;
            failed = score.Failed;
            timeNeeded = score.TimeNeeded;
            foundCoins = score.FoundCoins;
            foundBestPath = score.FoundBestPath;
            foundAdequatPath = score.FoundAdequatPath;
        }


        // One star each for the chest, an adequate path and the best path: a run with the chest
        // and an adequate path but not the best path gets 2, lighting Stars[0] and Stars[1].
        if (!failed)
        {
            if (foundChest) ++stars;

            if (foundAdequatPath) ++stars;

            if (foundBestPath) ++stars;
        }
        else
        {
            WinText.GetComponent<UI.Text>().text = "You died!";
        }

        for (int i = 0; i < Stars.Length; ++i)
        {
            Stars[i].SetActive(i < stars);
        }

        // Zero stars covers both a failed run and a win with none of the three achievements.
        if (stars == 0)
        {
            var nextLevelButton = NextLevelButton.GetComponent<UI.Button>();
            nextLevelButton.interactable = false;
        }

        if (game.Mode == GameMode.Endless)
        {
            var retryButton = RetryLevelButton.GetComponent<UI.Button>();
            retryButton.interactable = false;
            // Endless runs always get the death text, overriding anything set above.
            WinText.GetComponent<UI.Text>().text = "You died!";
        }
    }


    public void LoadNextLevel()
    {
        GameObject managerObject = GameObject.Find("GameManager");
        GameManager manager = managerObject.GetComponent<GameManager>();
        manager.WaitForLevel();

        // The next level is taken as levelId + 1, so after level 4 this asks for level 5.
        game.LoadLevel(levelId + 1);
        Application.LoadLevel(2);
    }


    public void RetryLevel()
    {
        GameObject managerObject = GameObject.Find("GameManager");
        GameManager manager = managerObject.GetComponent<GameManager>();
        manager.WaitForLevel();

        game.LoadLevel(levelId);
        Application.LoadLevel(2);
    }


    public void ReturnToMenu()
    {
        Application.LoadLevel(1);
    }
}

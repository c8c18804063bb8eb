/*
 * Shows or hides the pause panel together with the game's pause state. Its buttons either reload
 * the current level into scene 2 or load scene 1.
 */
#region

using Core;
using UnityEngine;

#endregion

public class PauseMenu : MonoBehaviour
{
    public GameObject PauseObject;
    public GameObject RetryLevelButton;
    private Game game;

    private bool visible = false;


    // Use this for initialization
    private void Start()
    {
        game = Game.GetInstance();

        if (game.Mode == GameMode.Endless)
        {
            var retryButton = RetryLevelButton.GetComponent<UnityEngine.UI.Button>();
            retryButton.interactable = false;
        }
    }


    public void TogglePauseMenu()
    {
        PauseObject.SetActive(!visible);
        // visible mirrors the panel state; since it starts false, the first call shows the panel.
        visible = !visible;

        game.TogglePause();
    }


    public void RetryLevel()
    {
        GameObject managerObject = GameObject.Find("GameManager");
        GameManager manager = managerObject.GetComponent<GameManager>();
        // The manager is told to wait, the current level id is queued with the game, and only then
        // does scene 2 load, the same order ScoreScreen uses.
        manager.WaitForLevel();

        int currentId = game.GetCurrentScore().GetLevelId();
        game.LoadLevel(currentId);
        Application.LoadLevel(2);
    }


    public void ReturnToMenu()
    {
        Application.LoadLevel(1);
    }
}

/*
 * Draws an on-screen debug overlay and keeps the messages that Game reports through the Log
 * callback set up in Register. Each frame it shows a log toggle, the game seed, the latest log
 * lines and, after ShowScores, the score list. The slider, pause and solve controls appear only
 * while playerSpeed is not -1.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Core;
using System.Linq;

public class Debugging : MonoBehaviour
{
		private bool showLog = true;
		private static Game game;
		/// <summary>
		/// Static and null until Register runs, so Log calls made earlier reach only the Unity
		/// console.
		/// </summary>
		private static List<string> log;
		private static float playerSpeed = -1;
		private static float lastPlayerSpeed;
		private static bool showScores;
		private string pauseText;

		public void Register ()
		{
				log = new List<string> ();
				game = Game.GetInstance ();
				game.RegisterLogger (Log);
				playerSpeed = -1;
				pauseText = "Pause";
		}

		public static void SetPlayerSpeed ()
		{
		}

		public static void Log (object message)
		{
				Debug.Log (message);
				if (log != null && message != null)
						log.Add (message.ToString ());
		}

		private void OnGUI ()
		{
				GUILayout.BeginArea (new Rect (0, 0, Screen.width, Screen.height), new GUIContent ());
				showLog = GUI.Toggle (new Rect (25, 25, 150, 25), showLog, "toggle debug log");
				if (game != null)
						GUI.Label (new Rect (Screen.width - 150, 25, 150, 25), game.GetSeed ().ToString ());
		
				if (playerSpeed != -1) {
						playerSpeed = GUI.HorizontalSlider (new Rect (Screen.width - 250, 25, 150, 25), playerSpeed, 0.001f, 0.3f);
						GUI.Label (new Rect (Screen.width - 75, 20, 50, 25), playerSpeed.ToString ());
						// Sends the speed to the game only when the slider has moved since the
						// previous frame.
						if (lastPlayerSpeed != playerSpeed)
								game.SetPlayerMovementSpeed (playerSpeed);
						lastPlayerSpeed = playerSpeed;
		
						if (GUI.Button (new Rect (Screen.width - 250, 75, 50, 25), pauseText)) {
								GameManager.TogglePause ();
								pauseText = pauseText == "Pause" ? "Resume" : "Pause";
						}
		
						if (GUI.Button (new Rect (Screen.width - 175, 75, 50, 25), "Solve")) {
								game.Solve ();
						}

				}
		
				if (showLog && log != null) {
						string logToDisplay = "";
						// Keeps entries whose first index is above Count - 15: with 20 entries
						// that is indices 6 to 19, the last 14.
						foreach (string m in log.Where(m => log.IndexOf (m) > log.Count - 15))
								logToDisplay += m + "\n";
						GUI.Label (new Rect (25, 75, 200, Screen.height - 50), logToDisplay);
				}
		
				if (showScores) {
						int lineHeight = 20, lineNumber = 0;
						foreach (var score in game.GetScores()) {
								GUI.Label (new Rect (250, 75 + lineNumber * lineHeight, 200, Screen.height - 50), score.GetLevelId () + " - " + score.GetTotalScore ());
								lineNumber++;
						}
				}
		
				GUILayout.EndArea ();
		}

		public static void ShowScores ()
		{
				showScores = true;
		}
}

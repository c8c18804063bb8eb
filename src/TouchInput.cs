/*
 * Turns a one-finger drag into single grid steps while the game is running and unfinished. The
 * touch position is converted to world space and rounded to a grid point. Each time it moves at
 * least one unit from the last anchor along x or y, the neighbour in that direction is flagged
 * SELECTED and the anchor moves to the finger.
 */
#region

using Core;
using UnityEngine;
using Vector2 = UnityEngine.Vector2;

#endregion

public class TouchInput : MonoBehaviour
{
    private float orthoZoomSpeed = 0.3f;
    private float orthoSwipeSpeed = 0.05f;
    private Game game;
    private Vector2 start;
    private Vector2 movement;


    private void Start()
    {
        game = Game.GetInstance();
        Screen.orientation = ScreenOrientation.LandscapeLeft;

        if (SystemInfo.deviceType == DeviceType.Desktop)
        {
            // This sets only the Camera attached to this object, while touch positions below are
            // converted with Camera.main.
            camera.orthographicSize = 5.25f;
        }
    }


    private void Update()
    {
        if (game.Running && !game.Finished)
        {
            if (Input.touchCount > 0)
            {
                if (Input.touchCount == 1)
                {
                    if (Input.GetTouch(0).phase == TouchPhase.Began)
                    {
                        start = Camera.main.ScreenToWorldPoint(Input.GetTouch(0).position);
                        // Adding 0.5 and then casting rounds to the nearest unit for positive
                        // values: 2.4 gives 2 and 2.6 gives 3.
                        start.x = (int)(start.x + 0.5f);
                        start.y = (int)(start.y + 0.5f);
                    }
                    else if (Input.GetTouch(0).phase == TouchPhase.Moved)
                    {
                        var currentPosition = (Vector2)Camera.main.ScreenToWorldPoint(Input.GetTouch(0).position);
                        currentPosition.x = (int)(currentPosition.x + 0.5f);
                        currentPosition.y = (int)(currentPosition.y + 0.5f);

                        if (System.Math.Abs(start.x - currentPosition.x) >= 1)
                        {
                            // Only the sign is used, so a jump from x 2 to x 4 in one event still
                            // flags a single RIGHT neighbour, and the anchor then sits at 4.
                            int i = (int)(currentPosition.x - start.x);
                            Direction direction = i < 0 ? Direction.LEFT : Direction.RIGHT;
                            game.FlagNeighbour(direction, TileFlag.SELECTED);

                            // stay on current tile for moving to next
                            start = Camera.main.ScreenToWorldPoint(Input.GetTouch(0).position);
                            start.x = (int)(start.x + 0.5f);
                            start.y = (int)(start.y + 0.5f);
                        }

                        // Checked after the horizontal step and against the updated anchor, so a
                        // diagonal move that crossed both axes in one event only flags the
                        // horizontal neighbour.
                        if (System.Math.Abs(start.y - currentPosition.y) >= 1)
                        {
                            int i = (int)(currentPosition.y - start.y);
                            Direction direction = i < 0 ? Direction.BOTTOM : Direction.TOP;
                            game.FlagNeighbour(direction, TileFlag.SELECTED);

                            // stay on current tile for moving to next
                            start = Camera.main.ScreenToWorldPoint(Input.GetTouch(0).position);
                            start.x = (int)(start.x + 0.5f);
                            start.y = (int)(start.y + 0.5f);
                        }
                    }
                }
            }
        }
    }
}

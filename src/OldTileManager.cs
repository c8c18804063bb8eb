/*
 * Keeps the previous maze's tiles and borders under two holder objects. It slides them, the
 * current Tiles and Border holders and the player to the left, and moves the wayStart object
 * right, until a requested distance is covered. AddAllCurrentTiles must run before MoveAllTiles,
 * because Update uses the references it sets.
 */
using UnityEngine;

public class OldTileManager : MonoBehaviour
{
    private const float movementSpeed = 0.5f;
    private GameObject borderParent;
    private float distanceToMove;
    private bool moving;
    private GameObject tileParent;
    private GameObject wayStart;
    private GameObject currentTileParent;
    private GameObject currentBorderParent;
    private GameObject player;

    private void Start()
    {
        tileParent = new GameObject();
        tileParent.name = "OldTiles";
        borderParent = new GameObject();
        borderParent.name = "OldBorders";
        player = GameObject.Find("Player");
    }

    private void Update()
    {
        if (moving)
        {
            // Steps are a fixed 0.5 units per frame, not scaled by time: MoveAllTiles(3) finishes
            // in 6 frames, while 2.2 takes 5 frames and moves 2.5.
            tileParent.transform.Translate(new Vector3(-movementSpeed, 0, 0));
            borderParent.transform.Translate(new Vector3(-movementSpeed, 0, 0));
            wayStart.transform.Translate(new Vector3(movementSpeed, 0, 0));

            currentTileParent.transform.Translate(new Vector3(-movementSpeed, 0, 0));
            currentBorderParent.transform.Translate(new Vector3(-movementSpeed, 0, 0));
            player.transform.Translate(new Vector3(-movementSpeed, 0, 0));

            distanceToMove -= movementSpeed;

            if (distanceToMove <= 0) moving = false;
        }
    }

    public void AddAllCurrentTiles()
    {
        while (tileParent.transform.childCount > 0)
        {
            var toDestroy = tileParent.transform.GetChild(0).gameObject;
            // Detaching first makes childCount drop at once; Destroy only takes effect later in
            // the frame, so without this the loop would never end.
            toDestroy.transform.parent = null;
            Destroy(toDestroy);
        }

        while (borderParent.transform.childCount > 0)
        {
            var toDestroy = borderParent.transform.GetChild(0).gameObject;
            toDestroy.transform.parent = null;
            Destroy(toDestroy);
        }

        var temp = GameObject.Find("Tiles").gameObject;

        while (temp.transform.childCount > 0)
        {
            // Reparenting removes the child from Tiles, so childCount falls and GetChild(0)
            // reaches the next one.
            temp.transform.GetChild(0).transform.parent = tileParent.transform;
        }

        temp = GameObject.Find("Border").gameObject;

        while (temp.transform.childCount > 0)
        {
            temp.transform.GetChild(0).transform.parent = borderParent.transform;
        }

        // wayStart is looked up only once and then reused for every later move.
        if (wayStart == null) wayStart = GameObject.Find("wayStart");
        currentTileParent = GameObject.Find("Tiles");
        currentBorderParent = GameObject.Find("Border");
    }

    public void MoveAllTiles(float distanceX)
    {
        distanceToMove = distanceX;
        moving = true;
    }
}

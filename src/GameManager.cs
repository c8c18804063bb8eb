/*
 * Turns the Game singleton's maze into Unity objects and moves the player through it. Start
 * registers four callbacks, sets up camera and parents, spawns a tile per cell with borders,
 * starts the game and spawns the player. Update waits CharacterDelay seconds and then moves the
 * player along waypoints each frame; once the game stops it shows the score screen or requests the
 * next level. Game calls back to switch tile overlays, hide collected treasures, set animator
 * flags and, through BuildNewMaze, lay out the next maze. The static Pause is shared with the
 * debug overlay's button.
 */
using UnityEngine;
using System.Collections.Generic;
using Core;
using Vector2 = Core.Vector2;

public class GameManager : MonoBehaviour
{
		private Game game;

		//What gets spawned
		public GameObject Background;
		/// <summary>
		/// Seconds the player waits at the start of each level before moving; timer counts up to it
		/// and BuildNewMaze resets timer to 0.
		/// </summary>
		public float CharacterDelay;
		/// <summary>
		/// Indexed by role: 0 to 4 are tile shapes chosen by connector count, 5 the start and
		/// finish markers, 6 and 7 their signs, 8 border edges and 9 border corners.
		/// </summary>
		public List<GameObject> TilePrefabs;
		public List<GameObject> TreasurePrefabs;
		/// <summary>
		/// Tile objects of the current maze indexed [x, y]; its width also gives the x offset for
		/// the next maze.
		/// </summary>
		private GameObject[,] tiles;
		private List<GameObject> treasures;
		private List<GameObject> borders;
		private GameObject borderParent;
		private GameObject tileParent;
		private float pixelsToUnit;
		private float scale = 0.1f;
		/// <summary>
		/// Holds the prefab until ArrangePlayer replaces it with the spawned instance.
		/// </summary>
		public GameObject player;
		private GameObject start, finish;

		//States of the game
		private float timer;
		/// <summary>
		/// Set once a next level has been requested and cleared in BuildNewMaze, so ContinueLevel
		/// is called once per finish.
		/// </summary>
		private bool waitingForNextLevel;
		public GameObject ScoreScreen;
		private bool scoreScreenEnabled;
		/// <summary>
		/// Static so the debug pause button can flip it through TogglePause; Update does nothing
		/// while it is true.
		/// </summary>
		public static bool Pause {
			get;
			set;
		}
		private Animator animator;

		void Start ()
		{
				Debugging.Log ("GameManager started");
				game = Game.GetInstance ();
				game.RegisterTileChangedCallback (UpdateTile);
				game.RegisterNewMazeGeneratedCallback (BuildNewMaze);
				game.RegisterCollectedTreasureCallback (CollectedTreasure);
				game.RegisterChangedDirectionCallback (ChangedDirection);
				// Initialize must run before ArrangeGameObjects, which reads the width of the
				// empty tiles array it leaves to get an x offset of 0. ArrangePlayer comes last
				// and assigns the animator that ChangedDirection uses.
				Initialize ();
				ArrangeGameObjects ();
				game.Start ();
				Debugging.Log (game.Mode);
				ArrangePlayer ();
		}
	
		// Update is called once per frame
		void Update ()
		{
				if (!Pause) {
						if (game.Running) {
								// Once Finished is set, movement goes on every frame without
								// waiting for the delay.
								if (timer >= CharacterDelay || game.Finished) {
										game.MoveToNextWaypoint (Time.deltaTime);
										Vector2d playerLocation = game.GetPlayerLocation ();
										// A z of -0.05 keeps the player in front of the tiles,
										// which sit at z 0.
										player.transform.position = new Vector3 ((float)playerLocation.X, (float)playerLocation.Y, -0.05f);
								} else {
										timer += Time.deltaTime;
								}
						} else { 
								// In endless mode a successful finish goes on to another level
								// instead of the score screen.
								if (game.Finished && (game.Failed || game.Mode != GameMode.Endless)) {
										// The flag makes the menu removal and score screen spawn
										// happen only once.
										if (!scoreScreenEnabled) {
												GameObject menu = GameObject.Find ("PauseMenu");
												Destroy (menu);
												scoreScreenEnabled = true;
												var nativeScore = Instantiate(ScoreScreen) as GameObject;
												nativeScore.name = "Canvas";
										}
								} else if (!waitingForNextLevel) {
										// Any other stopped state, including a successful endless
										// finish, requests the next level once and then waits
										// until BuildNewMaze clears the flag.
										Debugging.Log ("generating next level");
										waitingForNextLevel = true;
										game.ContinueLevel (15, 10);
								}
						}
				}
		}

		public void WaitForLevel ()
		{
				waitingForNextLevel = true;
		}
		// Destroy all Objects
		void OnDestroy ()
		{
				// Reset destroys the spawned objects before the tile-changed and treasure
				// callbacks are cleared by registering null.
				Reset ();
				game.RegisterCollectedTreasureCallback (null);
				game.RegisterTileChangedCallback (null);
		}

		private void Reset ()
		{
				foreach (var tile in tiles) {
						Destroy (tile);
				}
				tiles = new GameObject[0, 0];
		
				foreach (var treasure in treasures) {
						Destroy (treasure);
				}
				treasures = new List<GameObject> ();
		
				Destroy (player);
				Destroy (start);
				Destroy (finish);
				timer = 0;
		}

		public static void TogglePause ()
		{
				Pause = !Pause;
		}

		private void Initialize ()
		{
				Debugging.Log ("initializing");
				Vector2 maze = game.GetSize ();
				treasures = new List<GameObject> ();
				// An empty 0 by 0 grid gives GetUpperBound(0) + 1 = 0, so the first maze is laid
				// out at x offset 0.
				tiles = new GameObject[0, 0];
				// Centres the camera on the maze; for a 15x10 maze it sits at (6.5, 4.5).
				Camera.main.transform.position = new Vector3 (maze.X / 2 - 0.5f, maze.Y / 2 - 0.5f, -1);
				var position = Camera.main.transform.position;
				// The background shares the camera's x and y but sits at z 1, behind the tiles at
				// z 0.
				position.z = 1;
				var background = Instantiate (Background, position, Quaternion.identity) as GameObject;
				background.name = "Background";
				background.transform.Rotate (Vector3.right, -90);
				background.transform.localScale = new Vector3 (4, 4, 4);
				Camera.main.orthographicSize = 5.25f;
				tileParent = new GameObject ();
				tileParent.name = "Tiles";
				borderParent = new GameObject ();
				borderParent.name = "Border";
				borders = new List<GameObject> ();
				Pause = false;
				waitingForNextLevel = false;
		}

		private void ArrangeGameObjects (IEnumerable<ITile> tiles = null)
		{
				Vector2 maze = game.GetSize ();
				// Width of the previous maze, GetUpperBound(0) + 1: after a 15-wide maze the new
				// tiles begin at x 15.
				int offsetX = this.tiles.GetUpperBound (0) + 1;
				Debug.Log (maze);
				GameObject[,] newTiles = new GameObject[maze.X, maze.Y];
				for (int x = 0; x < maze.X; x++)
						for (int y = 0; y < maze.Y; y++)
								newTiles [x, y] = SpawnTile (x, y, maze, offsetX);
				// Replacing the grid makes UpdateTile and CollectedTreasure index the new maze by
				// its own coordinates.
				this.tiles = newTiles;
		}

		private GameObject SpawnTile (int x, int y, Vector2 size, int offsetX)
		{
				// The spawned prefab must have children named marked, walked, hint, selected,
				// success and failure, which the lookups below and UpdateTile switch on or off.
				var tile = game.GetTile (x, y);
				var directions = tile.GetDirections ();
				int rotationDegrees = GetRotation (directions);
		
				GameObject tileObject = InstantiateTileObject (directions, tile.GetFlags ());
				tileObject.name = tile.GetDirections ().ToString ();
				tileObject.transform.parent = tileParent.transform;
				tileObject.transform.position = new Vector3 (x + offsetX, y, 0);
				tileObject.transform.localScale = new Vector3 (scale, scale, scale);
				// hide worker images
				tileObject.transform.FindChild ("marked").gameObject.SetActive (false);
				tileObject.transform.FindChild ("walked").gameObject.SetActive (false);
				tileObject.transform.FindChild ("hint").gameObject.SetActive (false);
				tileObject.transform.FindChild ("selected").gameObject.SetActive (false);
		
				switch (tile.GetTileType ()) {
				case TileType.START:
						// selected state needs to be visible for start node
						tileObject.transform.FindChild ("selected").gameObject.SetActive (true);
						// The start marker and its sign are made only while no wayStart object
						// exists, so later mazes keep the first level's start.
						if (GameObject.Find ("wayStart") == null) {
								start = Instantiate (TilePrefabs [5], new Vector3 (x - 1, y), Quaternion.identity) as GameObject;
								start.name = tile.GetTileType ().ToString ();
								start.transform.Rotate (Vector3.up, 180);
								start.transform.Rotate (Vector3.right, 90);
								start.transform.localScale = new Vector3 (scale, scale, scale);
				
				
								GameObject wayStart = Instantiate (TilePrefabs [6], new Vector3 (x - 2.5f, y - 0.2f, 0.1f), Quaternion.identity) as GameObject;
								wayStart.name = "wayStart";
								wayStart.transform.Rotate (Vector3.up, 180);
								wayStart.transform.Rotate (Vector3.right, 90);
								wayStart.transform.localScale = new Vector3 (0.4f, 0.4f, 0.4f);
						}
						break;
				case TileType.END:
						// A finish marker and sign are made for every maze; CleanupLevel destroys
						// the previous ones before the next maze is built.
						finish = Instantiate (TilePrefabs [5], new Vector3 (x + 1, y), Quaternion.identity) as GameObject;
						finish.name = tile.GetTileType ().ToString ();
						finish.transform.Rotate (Vector3.right, 270);
						finish.transform.localScale = new Vector3 (scale, scale, scale);
		
						GameObject wayFinish = Instantiate (TilePrefabs [7], new Vector3 (x + 2.5f, y - 1.2f, 0.1f), Quaternion.identity) as GameObject;
						wayFinish.name = "wayFinish";
						wayFinish.transform.Rotate (Vector3.right, 270);
						wayFinish.transform.localScale = new Vector3 (0.4f, 0.4f, 0.4f);
						break;
				case TileType.SUCCESS:
				case TileType.FAILURE:
						// Child names are the lowercased tile type, so a SUCCESS tile enables its
						// success child; for a parent rotation of 90 the child turns 270, netting
						// 360.
						string treasurename = tile.GetTileType ().ToString ().ToLower ();
						GameObject child = tileObject.transform.FindChild (treasurename).gameObject;
						child.SetActive (true);
						child.transform.Rotate (Vector3.up, 360 - rotationDegrees);	//since we rotate the parent at the end of the function
						break;
				}
		
				InstantiateBorder (x, y, size, tile.GetTileType (), offsetX);
				tileObject.transform.Rotate (Vector3.up, rotationDegrees);
				return tileObject;
		}


	
		//Cleans up the level to move the next level nicely
		private void CleanupLevel ()
		{
				// Only the finish markers are destroyed; the borders list starts empty again while
				// its earlier objects stay in the scene.
				borders = new List<GameObject> ();
				Destroy (GameObject.Find ("wayFinish"));
				Destroy (finish);
		}


		private void ArrangePlayer ()
		{
				Debugging.Log ("spawning player");
				// Instantiate clones the assigned prefab, and the field then refers to the clone,
				// which Reset later destroys.
				player = Instantiate (player) as GameObject;
				player.name = "Player";
				player.transform.position = new Vector3 ((float)game.GetPlayerLocation ().X, (float)game.GetPlayerLocation ().Y, -0.05f);
				float playerSize = this.scale * 2;
				player.transform.localScale = new Vector3 (playerSize, playerSize, playerSize);
				animator = player.GetComponent<Animator> ();
				animator.SetBool ("Down", false);
		}
	
		/// <summary>
		/// Returns the y-axis turn that lines a tile prefab up with the cell's open sides.
		/// Three-side tests come before pairs and pairs before single sides, so TOP|RIGHT|LEFT gets
		/// 90 instead of matching the RIGHT|LEFT pair. BOTTOM|TOP matches no pair test and falls to
		/// the BOTTOM test, giving 180; a tile with no sides keeps 0.
		/// </summary>
		private int GetRotation (Direction directions)
		{
				int rotationDegrees = 0;
				// 3 connections
				if (Utility.HasFlag (directions, Direction.TOP) && 
						Utility.HasFlag (directions, Direction.RIGHT) &&
						Utility.HasFlag (directions, Direction.LEFT))
						rotationDegrees = 90;
				else if (Utility.HasFlag (directions, Direction.BOTTOM) && 
						Utility.HasFlag (directions, Direction.RIGHT) &&
						Utility.HasFlag (directions, Direction.LEFT))
						rotationDegrees = -90;
				else if (Utility.HasFlag (directions, Direction.BOTTOM) && 
						Utility.HasFlag (directions, Direction.TOP) &&
						Utility.HasFlag (directions, Direction.RIGHT))
						rotationDegrees = 180;
				else if (Utility.HasFlag (directions, Direction.BOTTOM) && 
						Utility.HasFlag (directions, Direction.TOP) &&
						Utility.HasFlag (directions, Direction.LEFT))
						rotationDegrees = 0;
				// 2 connections
				else if (Utility.HasFlag (directions, Direction.RIGHT) && 
						Utility.HasFlag (directions, Direction.LEFT))
						rotationDegrees = 90;
				else if (Utility.HasFlag (directions, Direction.BOTTOM) && 
						Utility.HasFlag (directions, Direction.RIGHT))
						rotationDegrees = 180;
				else if (Utility.HasFlag (directions, Direction.BOTTOM) && 
						Utility.HasFlag (directions, Direction.LEFT))
						rotationDegrees = -90;
				else if (Utility.HasFlag (directions, Direction.TOP) && 
						Utility.HasFlag (directions, Direction.RIGHT))
						rotationDegrees = 90;
				else if (Utility.HasFlag (directions, Direction.TOP) && 
						Utility.HasFlag (directions, Direction.LEFT))
						rotationDegrees = 0;
				// 1 connection
				else if (Utility.HasFlag (directions, Direction.BOTTOM))
						rotationDegrees = 180;
				else if (Utility.HasFlag (directions, Direction.TOP))
						rotationDegrees = 0;
				else if (Utility.HasFlag (directions, Direction.LEFT))
						rotationDegrees = -90;
				else if (Utility.HasFlag (directions, Direction.RIGHT))
						rotationDegrees = 90;
				return rotationDegrees;
		}

		private GameObject InstantiateTileObject (Direction directions, TileFlag flags)
		{ 
				// The prefab index is the number of open sides, so three sides use TilePrefabs[3];
				// a two-sided tile whose sides are not opposite is a corner and uses index 0,
				// leaving index 2 for straights.
				uint connectors = Utility.Count (directions);
				int prefabIndex = (int)connectors;
				if (connectors == 2 && !Utility.Opposites (directions))
						prefabIndex = 0;
		
				return (Instantiate (TilePrefabs [prefabIndex]) as GameObject);
		}

		/// <summary>
		/// Adds the outer wall for cells on the maze edge, one unit outside it, parented under
		/// borderParent and recorded in borders. For a 15 by 10 maze at offset 0 the corners land
		/// at (-1,-1), (-1,10), (15,-1) and (15,10); interior cells spawn nothing.
		/// </summary>
		private void InstantiateBorder (int x, int y, Vector2 size, TileType type, int offsetX)
		{
				GameObject cornerPiece = null;
				if (x == 0 && y == 0) {
						cornerPiece = Instantiate (TilePrefabs [9], new Vector3 (x - 1 + offsetX, y - 1), Quaternion.identity) as GameObject;
						cornerPiece.transform.Rotate (Vector3.up, 90f);
						cornerPiece.transform.Rotate (Vector3.back, 90f);
				} else if (x == 0 && y == size.Y - 1) {
						cornerPiece = Instantiate (TilePrefabs [9], new Vector3 (x - 1 + offsetX, y + 1), Quaternion.identity) as GameObject;
						cornerPiece.transform.Rotate (Vector3.up, 180f);
						cornerPiece.transform.Rotate (Vector3.right, 90f);
				} else if (x == size.X - 1 && y == 0) {
						cornerPiece = Instantiate (TilePrefabs [9], new Vector3 (x + 1 + offsetX, y - 1), Quaternion.identity) as GameObject;
						cornerPiece.transform.Rotate (Vector3.right, -90f);
				} else if (x == size.X - 1 && y == size.Y - 1) {
						cornerPiece = Instantiate (TilePrefabs [9], new Vector3 (x + 1 + offsetX, y + 1), Quaternion.identity) as GameObject;
						cornerPiece.transform.Rotate (Vector3.right, -90f);
						cornerPiece.transform.Rotate (Vector3.up, -90f);
				}
		
				if (cornerPiece != null) {
						cornerPiece.transform.parent = borderParent.transform;
						cornerPiece.transform.localScale = new Vector3 (scale, scale, scale);
						borders.Add (cornerPiece);	
				}

				// START and END cells get no left or right wall, leaving open the side where their
				// markers are placed.
				if (type != TileType.START && type != TileType.END) {
						if (x == 0) {
								cornerPiece = Instantiate (TilePrefabs [8], new Vector3 (x - 1 + offsetX, y), Quaternion.identity) as GameObject;
								cornerPiece.transform.Rotate (Vector3.up, 90f);
								cornerPiece.transform.Rotate (Vector3.back, 90f);
						} else if (x == size.X - 1) {
								cornerPiece = Instantiate (TilePrefabs [8], new Vector3 (x + 1 + offsetX, y), Quaternion.identity) as GameObject;
								cornerPiece.transform.Rotate (Vector3.up, -90f);
								cornerPiece.transform.Rotate (Vector3.back, -90f);
						}
				}

				if (cornerPiece != null) {
						cornerPiece.transform.parent = borderParent.transform;
						cornerPiece.transform.localScale = new Vector3 (scale, scale, scale);
						borders.Add (cornerPiece);
				}
		
				// Cells in the first or last row get a wall below y 0 or above the last row.
				if (y == 0) {
						cornerPiece = Instantiate (TilePrefabs [8], new Vector3 (x + offsetX, y - 1), Quaternion.identity) as GameObject;
						cornerPiece.transform.Rotate (Vector3.right, -90f);
				} else if (y == size.Y - 1) {
						cornerPiece = Instantiate (TilePrefabs [8], new Vector3 (x + offsetX, y + 1), Quaternion.identity) as GameObject;
						cornerPiece.transform.Rotate (Vector3.right, -90f);
						cornerPiece.transform.Rotate (Vector3.up, 180f);
				}

				if (cornerPiece != null) {
						cornerPiece.transform.parent = borderParent.transform;
						cornerPiece.transform.localScale = new Vector3 (scale, scale, scale);
						borders.Add (cornerPiece);
				}

		}

		private void BuildNewMaze (IEnumerable<ITile> tiles)
		{
				// A null tile set is ignored and leaves waitingForNextLevel set.
				if (tiles != null) {
						Debugging.Log ("building new maze");
						waitingForNextLevel = false;
						// The current tile objects and the old width go to the OldTileManager on
						// the object named GameManager before ArrangeGameObjects replaces the
						// grid.
						OldTileManager manager = GameObject.Find ("GameManager").GetComponent<OldTileManager> ();
						manager.AddAllCurrentTiles ();
						manager.MoveAllTiles (this.tiles.GetUpperBound (0) + 1);
						CleanupLevel ();
						ArrangeGameObjects (tiles);
						// The camera x here is one unit right of the Initialize formula: a 15 by
						// 10 maze puts it at (7.5, 4.5).
						Camera.main.transform.position = new Vector3 (game.GetSize ().X / 2 + 0.5f, game.GetSize ().Y / 2 - 0.5f, -1);
						// Resetting timer makes the player wait CharacterDelay again before moving
						// in the new maze.
						timer = 0;
						game.SetPlayerMovementSpeed (1);
						game.Start ();
				}
		}

		private void CollectedTreasure (Vector2 location, TreasureType type)
		{
				GameObject tile = tiles [location.X, location.Y]; 
				// The child name is the lowercased treasure type, matching the success and failure
				// children enabled in SpawnTile.
				string treasurename = type.ToString ().ToLower ();
				GameObject child = tile.transform.FindChild (treasurename).gameObject;
				child.SetActive (false);
		}

		private void UpdateTile (ITile tile)
		{
				Vector2 location = tile.GetLocation ();
				int x = location.X;
				int y = location.Y;
				GameObject gameTile = tiles [x, y];
		
				// Each flag shows exactly one overlay, or none for NONE; a value matching no case
				// leaves the overlays as they were.
				switch (tile.GetFlags ()) {
				// show nothing
				case TileFlag.NONE:
						gameTile.transform.FindChild ("marked").gameObject.SetActive (false);
						gameTile.transform.FindChild ("walked").gameObject.SetActive (false);
						gameTile.transform.FindChild ("hint").gameObject.SetActive (false);
						gameTile.transform.FindChild ("selected").gameObject.SetActive (false);
						break;
			
				// show marked node
				case TileFlag.MARKED:
						gameTile.transform.FindChild ("marked").gameObject.SetActive (true);
						gameTile.transform.FindChild ("walked").gameObject.SetActive (false);
						gameTile.transform.FindChild ("hint").gameObject.SetActive (false);
						gameTile.transform.FindChild ("selected").gameObject.SetActive (false);
						break;
			
				// show selected node
				case TileFlag.SELECTED:
						gameTile.transform.FindChild ("marked").gameObject.SetActive (false);
						gameTile.transform.FindChild ("walked").gameObject.SetActive (false);
						gameTile.transform.FindChild ("hint").gameObject.SetActive (false);
						gameTile.transform.FindChild ("selected").gameObject.SetActive (true);
						break;
				// show hint node 
				case TileFlag.HINT:
						gameTile.transform.FindChild ("marked").gameObject.SetActive (false);
						gameTile.transform.FindChild ("walked").gameObject.SetActive (false);
						gameTile.transform.FindChild ("hint").gameObject.SetActive (true);
						gameTile.transform.FindChild ("selected").gameObject.SetActive (false);
						break;
				// show walked node
				case TileFlag.WALKED:
						gameTile.transform.FindChild ("marked").gameObject.SetActive (false);
						gameTile.transform.FindChild ("walked").gameObject.SetActive (true);
						gameTile.transform.FindChild ("hint").gameObject.SetActive (false);
						gameTile.transform.FindChild ("selected").gameObject.SetActive (false);
						break;
				}
		}

		private void ChangedDirection (Direction previousDirection, Direction newDirection)
		{
				// Animator bool parameters are named after the Direction values, so a move to TOP
				// sets TOP and clears the previous direction's flag.
				animator.SetBool (newDirection.ToString (), true);
				animator.SetBool (previousDirection.ToString (), false);
		}

}

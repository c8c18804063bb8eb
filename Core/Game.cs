/*
 * Holds one shared game session. Initialize reads the level and upgrade overviews and the binary
 * save game. LoadLevel, Generate or ContinueLevel then builds a seeded Maze and its shortest
 * route. Start puts a one-tile path on START, FlagNeighbour and Solve grow that path from its
 * head, and MoveToNextWaypoint advances the character along it while Reach scores each tile the
 * character enters. End settles a run by paying coins into the purse, keeping the best score per
 * level and rewriting the save file, whose layout WriteSaveGame writes in the same order
 * Initialize reads it. Outside code learns of changes only through the registered callbacks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Core
{
    /// <summary>
    /// The game's state: levels, purse, upgrades and saved scores, the current maze, the path the
    /// player draws and the character that walks it.
    /// </summary>
    public class Game
    {
        /// <summary>
        /// Added to the run's FoundCoins each time the character steps onto a SUCCESS tile.
        /// </summary>
        private const int coinsPerChest = 10;
        /// <summary>
        /// Created on the first GetInstance call and shared by every caller afterwards; the private
        /// constructor allows no other instance.
        /// </summary>
        private static Game instance;
        /// <summary>
        /// Unseeded source of seeds for generated and continued mazes; CreateMaze logs the seed
        /// each maze gets and GetSeed reports it.
        /// </summary>
        private readonly Random seeds = new Random();
        /// <summary>
        /// Each callback has a single slot: registering again replaces the earlier one, and an
        /// empty slot is simply skipped when its event happens.
        /// </summary>
        private Action<object> logger;
        private Action<ITile> tileChanged;
        private Action<IEnumerable<ITile>> newMazeGenerated;
        private Action<Vector2, TreasureType> collectedTreasure;
        private Action<Direction, Direction> changedDirection;

        private string saveGamePath;
        private List<Level> levels = new List<Level>();
        private List<Upgrade> upgrades = new List<Upgrade>();
        private List<Score> scores = new List<Score>();
        private int coins;
        /// <summary>
        /// -1 means no upgrade; Start reads 0 as the route hint, 1 as the change to movementSpeed
        /// and 2 as one extra trap life.
        /// </summary>
        private int selectedUpgrade = -1;

        private Maze maze;
        /// <summary>
        /// Tiles from START to END along the maze's openings, both ends included, worked out once
        /// per maze; it drives the hint and the best and adequate path checks at END.
        /// </summary>
        private List<Tile> shortestRoute;
        private Score score;
        /// <summary>
        /// Tiles the player has drawn, START first; the last one is the head that FlagNeighbour and
        /// Solve extend, and no tile appears twice.
        /// </summary>
        private List<Tile> path;
        /// <summary>
        /// How far the character has walked along the path, in tiles; reached is the index of the
        /// last tile it stepped on.
        /// </summary>
        private double progress;
        private int reached;
        private Direction direction;
        /// <summary>
        /// Seconds the character needs per tile; CreateMaze resets it to 1 for every new maze.
        /// </summary>
        private float movementSpeed = 1;
        private bool paused;
        private int trapLives;


        private Game()
        {
        }


        public GameMode Mode { get; private set; }
        public bool Running { get; private set; }
        public bool Finished { get; private set; }
        public bool Failed { get; private set; }


        public static Game GetInstance()
        {
            return instance ?? (instance = new Game());
        }


        /// <summary>
        /// Reads the overviews, one entry a line with ';' between fields, and the save game when
        /// it exists.
        /// </summary>
        public void Initialize(string saveGamePath, string levelOverview, string upgradesOverview)
        {
            this.saveGamePath = saveGamePath;
            // Level lines give id, width, height and seed in that order, upgrade lines id and
            // price; a line with too few fields throws while ToList builds the list.
            levels = Entries(levelOverview).Select(f => new Level(this, f[0], f[1], f[2], f[3])).ToList();
            upgrades = Entries(upgradesOverview).Select(f => new Upgrade(f[0], f[1])).ToList();
            // Scores, purse and selection are reset before the save file is read, so a repeated
            // Initialize starts from the overviews again.
            scores = new List<Score>();
            coins = 0;
            selectedUpgrade = -1;

            if (File.Exists(saveGamePath))
            {
                // Reads coins, the count and ids of owned upgrades, then the count of scores and
                // each score, the same order WriteSaveGame writes them in.
                using (BinaryReader reader = new BinaryReader(File.OpenRead(saveGamePath)))
                {
                    coins = reader.ReadInt32();
                    for (int i = reader.ReadInt32(); i > 0; --i)
                    {
                        int id = reader.ReadInt32();
                        // Each saved id must match an upgrade line of the overview, since Find
                        // gives null for an id it does not know.
                        upgrades.Find(u => u.Id == id).Owned = true;
                    }

                    for (int i = reader.ReadInt32(); i > 0; --i) scores.Add(Score.Read(reader));
                }
            }

            Log("game initialized with " + levels.Count + " levels, " + coins + " coins");
        }


        private static IEnumerable<int[]> Entries(string overview)
        {
            // Blank or whitespace-only lines are dropped; each other line is cut at every ';' and
            // each field parsed as an int, so "3;15;10;42" gives {3, 15, 10, 42}.
            return overview.Split('\n').Where(l => l.Trim().Length > 0).Select(l => l.Split(';').Select(int.Parse).ToArray());
        }


        private void WriteSaveGame()
        {
            // File.Create replaces the whole file, so each save holds the complete current purse,
            // owned upgrades and scores.
            using (BinaryWriter writer = new BinaryWriter(File.Create(saveGamePath)))
            {
                writer.Write(coins);
                writer.Write(upgrades.Count(u => u.Owned));
                foreach (Upgrade upgrade in upgrades.Where(u => u.Owned)) writer.Write(upgrade.Id);
                writer.Write(scores.Count);
                foreach (Score saved in scores) saved.Write(writer);
            }
        }


        public void RegisterLogger(Action<object> logger)
        {
            this.logger = logger;
        }


        public void RegisterTileChangedCallback(Action<ITile> callback)
        {
            tileChanged = callback;
        }


        public void RegisterNewMazeGeneratedCallback(Action<IEnumerable<ITile>> callback)
        {
            newMazeGenerated = callback;
        }


        public void RegisterCollectedTreasureCallback(Action<Vector2, TreasureType> callback)
        {
            collectedTreasure = callback;
        }


        public void RegisterChangedDirectionCallback(Action<Direction, Direction> callback)
        {
            changedDirection = callback;
        }


        private void Log(object message)
        {
            if (logger != null) logger(message);
        }


        public IEnumerable<ILevel> GetAllLevels()
        {
            return levels;
        }


        public IEnumerable<IUpgrade> GetUpgrades()
        {
            return upgrades.Where(u => u.Owned);
        }


        public int GetCoins()
        {
            return coins;
        }


        /// <summary>
        /// Buys the upgrade when it is not owned yet and the purse can pay for it.
        /// </summary>
        public void UnlockUpgrade(int id)
        {
            Upgrade upgrade = upgrades.Find(u => u.Id == id);
            // An unknown id, an owned upgrade or too small a purse changes nothing: with 25 coins
            // a price of 30 is refused, a price of 25 buys and leaves 0.
            if (upgrade == null || upgrade.Owned || coins < upgrade.Price)
            {
                Log("upgrade " + id + " not bought");
                return;
            }

            coins -= upgrade.Price;
            upgrade.Owned = true;
            Log("upgrade " + id + " bought");
            WriteSaveGame();
        }


        public void SelectUpgrade(int id)
        {
            // An unknown or unowned id leaves the previous selection in place.
            if (upgrades.Any(u => u.Id == id && u.Owned)) selectedUpgrade = id;
        }


        public void SetGameMode(GameMode mode)
        {
            Mode = mode;
        }


        public IEnumerable<IScore> GetScores()
        {
            return scores;
        }


        internal Score GetSavedScore(int levelId)
        {
            // Each level has at most one saved score, since End removes the old one before adding
            // a better one.
            return scores.Find(s => s.GetLevelId() == levelId);
        }


        public bool FoundChestInLevel(int levelId)
        {
            Score saved = GetSavedScore(levelId);
            return saved != null && saved.FoundChest;
        }


        public int FoundCoinsInLevel(int levelId)
        {
            Score saved = GetSavedScore(levelId);
            return saved == null ? 0 : saved.FoundCoins;
        }


        public IScore GetCurrentScore()
        {
            return score;
        }


        /// <summary>
        /// Makes the level's maze from its own seed, so a level is the same maze each time.
        /// </summary>
        public void LoadLevel(int id)
        {
            // First throws when no level has this id.
            Level level = levels.First(l => l.GetId() == id);
            // Each load starts a new Score, so tiles and coins from an earlier run do not carry
            // over.
            score = new Score(id);
            CreateMaze(level.Width, level.Height, level.Seed);
        }


        public void Generate(int levelId, MazeType type)
        {
            score = new Score(levelId);
            CreateMaze(15, 10, seeds.Next());
        }


        /// <summary>
        /// A fresh maze for the same run: the score goes on.
        /// </summary>
        public void ContinueLevel(int width, int height)
        {
            CreateMaze(width, height, seeds.Next());
            // Of the three maze builders only this one raises newMazeGenerated, passing every tile
            // of the new maze.
            if (newMazeGenerated != null) newMazeGenerated(maze.Tiles.Cast<ITile>());
        }


        private void CreateMaze(int width, int height, int seed)
        {
            maze = new Maze(width, height, seed);
            // Computed with nothing blocked, so it is the best route the maze allows; Carve
            // reaches every tile, so a route always exists.
            shortestRoute = maze.ShortestPath(maze.Start, maze.End, null);
            movementSpeed = 1;
            // A new maze stops any walk in progress; Start must run before the character moves
            // again.
            Running = false;
            Finished = false;
            Failed = false;
            Log(string.Format("maze {0} x {1}, seed {2}", width, height, seed));
        }


        public Vector2 GetSize()
        {
            return new Vector2(maze.Width, maze.Height);
        }


        public ITile GetTile(int x, int y)
        {
            return maze.Tiles[x, y];
        }


        public int GetSeed()
        {
            return maze == null ? 0 : maze.Seed;
        }


        /// <summary>
        /// The character stands on START, the head of a new path; the selected upgrade applies.
        /// </summary>
        public void Start()
        {
            Running = true;
            Finished = false;
            Failed = false;
            paused = false;
            path = new List<Tile> { maze.Start };
            progress = 0;
            reached = 0;
            direction = Direction.NONE;
            // The maze holds one trap and a path never repeats a tile, so with upgrade 2 the trap
            // is always survived.
            trapLives = selectedUpgrade == 2 ? 1 : 0;
            if (selectedUpgrade == 1) movementSpeed *= 2;

            SetFlag(maze.Start, TileFlag.SELECTED);
            // The hint flags the shortest route without its first tile, which is START and already
            // SELECTED.
            if (selectedUpgrade == 0)
                foreach (Tile tile in shortestRoute.Skip(1)) SetFlag(tile, TileFlag.HINT);
        }


        private void SetFlag(Tile tile, TileFlag flag)
        {
            // TileFlag is a plain value, not a bit set, so this replaces whatever the tile showed
            // before, HINT included.
            tile.Flags = flag;
            if (tileChanged != null) tileChanged(tile);
        }


        public void TogglePause()
        {
            paused = !paused;
        }


        /// <summary>
        /// Extends the path from its head into that direction, where the head has an opening and
        /// the neighbour is not on the path yet.
        /// </summary>
        public void FlagNeighbour(Direction direction, TileFlag flag)
        {
            Tile head = path[path.Count - 1];
            // No opening in that direction means a wall, so the path does not grow.
            if (!Utility.HasFlag(head.Directions, direction)) return;

            Tile next = maze.Neighbour(head, direction);
            if (next == null || path.Contains(next)) return;

            path.Add(next);
            // The old head becomes MARKED and the new head takes the given flag.
            SetFlag(head, TileFlag.MARKED);
            SetFlag(next, flag);
        }


        /// <summary>
        /// Extends the path from its head along the shortest route to END.
        /// </summary>
        public void Solve()
        {
            // Passing the path as blocked keeps the route off tiles already drawn; the head is
            // where the search starts, so it is not refused.
            List<Tile> route = maze.ShortestPath(path[path.Count - 1], maze.End, path);
            if (route == null) return;

            // Each step goes through FlagNeighbour exactly as if the player drew it; route[0] is
            // the head itself, so the loop starts at 1.
            for (int i = 1; i < route.Count; ++i) FlagNeighbour(Maze.DirectionBetween(route[i - 1], route[i]), TileFlag.SELECTED);
        }


        public void SetPlayerMovementSpeed(float speed)
        {
            movementSpeed = speed;
        }


        /// <summary>
        /// Walks the character deltaTime seconds along the path; movementSpeed is the seconds it
        /// needs per tile.
        /// </summary>
        public void MoveToNextWaypoint(float deltaTime)
        {
            if (paused || !Running) return;

            score.TimeNeeded += deltaTime;
            // Progress is clamped to the last path index, so the character never passes the head;
            // with 0.5 seconds per tile a 0.2 second frame adds 0.4 tiles.
            progress = Math.Min(progress + deltaTime / movementSpeed, path.Count - 1);

            // Every tile passed this frame is reached in order, so a long frame still triggers
            // each chest, trap and END; Reach may end the run, which stops the loop.
            while (reached < (int)progress)
            {
                Reach(path[++reached]);
                if (!Running) return;
            }

            // Standing on the head without having reached END means the drawn path ran out first,
            // and the run is lost.
            if (reached == path.Count - 1)
            {
                Log("ran out of path");
                End(false);
                return;
            }

            Direction next = Maze.DirectionBetween(path[reached], path[reached + 1]);
            // The callback gets the old and the new direction, and fires only when they differ.
            if (next != direction)
            {
                if (changedDirection != null) changedDirection(direction, next);
                direction = next;
            }
        }


        private void Reach(Tile tile)
        {
            SetFlag(tile, TileFlag.WALKED);
            ++score.WalkedTiles;

            if (tile.Type == TileType.SUCCESS)
            {
                score.FoundChest = true;
                score.FoundCoins += coinsPerChest;
                if (collectedTreasure != null) collectedTreasure(tile.GetLocation(), TreasureType.SUCCESS);
            }
            else if (tile.Type == TileType.FAILURE)
            {
                if (collectedTreasure != null) collectedTreasure(tile.GetLocation(), TreasureType.FAILURE);
                // The test reads the value before the decrement: with one life it sees 1 and the
                // run goes on with 0 left; with none it sees 0 and the run ends.
                if (trapLives-- == 0)
                {
                    Log("walked into the trap");
                    End(false);
                }
            }
            else if (tile.Type == TileType.END)
            {
                // reached is END's index in the path, i.e. the steps walked; with a 12-step
                // shortest route, 12 steps is best, 18 is adequate since 36 <= 36, and 19 is not
                // since 38 > 36.
                int shortest = shortestRoute.Count - 1;
                score.FoundBestPath = reached <= shortest;
                score.FoundAdequatPath = reached * 2 <= shortest * 3;
                End(true);
            }
        }


        /// <summary>
        /// A level ends when won or died, an endless run only when died: the coins go to the purse
        /// and the score is saved when it is the level's first or best.
        /// </summary>
        private void End(bool won)
        {
            Running = false;
            Finished = true;
            Failed = !won;
            score.Failed = !won;
            // An endless win only halts the walk: the coins stay in the running score and nothing
            // is paid or saved.
            if (won && Mode == GameMode.Endless) return;

            coins += score.FoundCoins;
            Score saved = GetSavedScore(score.GetLevelId());
            // A level death still pays the coins but keeps no score; a saved score is replaced
            // only by a strictly higher total, and Remove with no saved score does nothing.
            if ((won || Mode == GameMode.Endless) && (saved == null || saved.GetTotalScore() < score.GetTotalScore()))
            {
                scores.Remove(saved);
                scores.Add(score);
            }

            Log(won ? "level won" : "died");
            WriteSaveGame();
        }


        public Vector2d GetPlayerLocation()
        {
            // Between two tiles the position is interpolated by how far progress is past reached:
            // reached 3, progress 3.25, from (2, 4) to (3, 4) gives (2.25, 4).
            Vector2 from = path[reached].GetLocation();
            if (reached == path.Count - 1) return new Vector2d(from.X, from.Y);

            Vector2 to = path[reached + 1].GetLocation();
            double fraction = progress - reached;
            return new Vector2d(from.X + (to.X - from.X) * fraction, from.Y + (to.Y - from.Y) * fraction);
        }
    }
}

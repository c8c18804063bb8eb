/*
 * Exercises the Core game through its public API with xUnit. NewGame sets up a game from in-memory
 * level and upgrade tables and a save file for each test, and static helpers list the tiles, find
 * routes by breadth-first search and advance time in 0.1-second steps. Each test draws a path with
 * FlagNeighbour or Solve, walks it with MoveToNextWaypoint, then checks flags, callbacks, scores,
 * and what Initialize reads back from the save file. Every test goes through Game.GetInstance, and
 * parallel runs are switched off for the assembly.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Core;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class CoreTests
{
    private const string levels = "1;15;10;2\n2;15;10;5\n3;15;10;9\n";
    private const string upgrades = "0;10\n1;20\n2;0\n";
    /// <summary>
    /// xUnit makes a new instance of the class for each test, so each test gets its own empty
    /// temporary folder and starts with no save file.
    /// </summary>
    private readonly string savePath = Path.Combine(Directory.CreateTempSubdirectory().FullName, "save.bin");


    /// <summary>
    /// Initialize reloads the save file and tables. Registering null for each callback drops any
    /// callback a previous test left on the object that GetInstance returns.
    /// </summary>
    private Game NewGame(int level = 1)
    {
        Game game = Game.GetInstance();
        game.Initialize(savePath, levels, upgrades);
        game.SetGameMode(GameMode.Normal);
        game.RegisterTileChangedCallback(null);
        game.RegisterCollectedTreasureCallback(null);
        game.RegisterNewMazeGeneratedCallback(null);
        game.LoadLevel(level);
        game.Start();
        return game;
    }


    /// <summary>
    /// The directions of a shortest route from START to the first tile of that type, by breadth-first
    /// search; throws when there is none.
    /// </summary>
    public static List<Direction> Route(Game game, TileType type)
    {
        return Route(game, Tiles(game).First(t => t.GetTileType() == type));
    }


    /// <summary>
    /// If target is start, the loop never runs and the route is empty. If target can't be reached,
    /// the queue runs dry and Dequeue throws InvalidOperationException.
    /// </summary>
    private static List<Direction> Route(Game game, ITile target)
    {
        ITile start = Tiles(game).First(t => t.GetTileType() == TileType.START);
        // Holds each reached tile's predecessor and the step that led to it. It also serves as the
        // visited set, so no tile is queued twice.
        var cameFrom = new Dictionary<ITile, (ITile, Direction)> { { start, (null, Direction.NONE) } };
        var queue = new Queue<ITile>(new[] { start });
        ITile current = start;
        while (current != target)
        {
            current = queue.Dequeue();
            // Only directions whose flag is set on the current tile are open passages to follow.
            foreach (Direction d in new[] { Direction.TOP, Direction.RIGHT, Direction.BOTTOM, Direction.LEFT }.Where(d => Utility.HasFlag(current.GetDirections(), d)))
            {
                Vector2 l = Step(current.GetLocation(), d);
                ITile next = game.GetTile(l.X, l.Y);
                // TryAdd fails for a tile already seen, so the first and shortest way to it is
                // kept.
                if (cameFrom.TryAdd(next, (current, d))) queue.Enqueue(next);
            }
        }

        var route = new List<Direction>();
        // Walks back from target to start, putting each step at the front. Example: start, then
        // RIGHT to (1,0), then TOP to (1,1) gives [RIGHT, TOP].
        for (; current != start; current = cameFrom[current].Item1) route.Insert(0, cameFrom[current].Item2);
        return route;
    }


    /// <summary>
    /// TOP raises Y and RIGHT raises X: (3,4) with TOP gives (3,5), and with LEFT gives (2,4).
    /// </summary>
    public static Vector2 Step(Vector2 l, Direction d)
    {
        return new Vector2(l.X + (d == Direction.RIGHT ? 1 : d == Direction.LEFT ? -1 : 0), l.Y + (d == Direction.TOP ? 1 : d == Direction.BOTTOM ? -1 : 0));
    }


    /// <summary>
    /// Lists the tiles column by column: every y of x = 0, then every y of x = 1, and so on.
    /// </summary>
    public static IEnumerable<ITile> Tiles(Game game)
    {
        Vector2 size = game.GetSize();
        for (int x = 0; x < size.X; x++)
            for (int y = 0; y < size.Y; y++) yield return game.GetTile(x, y);
    }


    /// <summary>
    /// A save game with coins only: no upgrades, no scores.
    /// </summary>
    public static void WriteSaveGame(string path, int coins)
    {
        // File.Create overwrites any save file already there.
        using (var writer = new BinaryWriter(File.Create(path)))
        {
            writer.Write(coins);
            writer.Write(0);
            writer.Write(0);
        }
    }


    private static void Walk(Game game, double seconds)
    {
        // Makes at most seconds * 10 calls, each 0.1 s long; Walk(game, 2.5) makes up to 25. It
        // stops early once the game stops running.
        for (int i = 0; i < seconds * 10 && game.Running; i++) game.MoveToNextWaypoint(0.1f);
    }


    [Fact]
    public void MazeIsConnectedAndRepeatsItsSeed()
    {
        Game game = NewGame();
        Assert.Equal(0, Tiles(game).Single(t => t.GetTileType() == TileType.START).GetLocation().X);
        Assert.Equal(14, Tiles(game).Single(t => t.GetTileType() == TileType.END).GetLocation().X);
        Assert.Single(Tiles(game), t => t.GetTileType() == TileType.SUCCESS);
        Assert.Single(Tiles(game), t => t.GetTileType() == TileType.FAILURE);
        // Route throws for any tile not reachable from START, so this checks that the whole maze
        // is connected.
        foreach (ITile tile in Tiles(game)) Route(game, tile);

        string[] first = Tiles(game).Select(t => t.GetDirections() + " " + t.GetTileType()).ToArray();
        int seed = game.GetSeed();
        // Loading the same level again must give the same tiles and seed; a different level must
        // give a different maze.
        game.LoadLevel(1);
        Assert.Equal(first, Tiles(game).Select(t => t.GetDirections() + " " + t.GetTileType()));
        Assert.Equal(seed, game.GetSeed());
        game.LoadLevel(2);
        Assert.NotEqual(first, Tiles(game).Select(t => t.GetDirections() + " " + t.GetTileType()));
    }


    [Fact]
    public void SwipeIntoWallOrBackOntoPathChangesNothing()
    {
        Game game = NewGame();
        var changed = new List<ITile>();
        game.RegisterTileChangedCallback(changed.Add);
        // START lies at x = 0, as the previous test checks, so a LEFT swipe there reaches no tile
        // and raises no callback.
        game.FlagNeighbour(Direction.LEFT, TileFlag.SELECTED);
        Assert.Empty(changed);

        Direction first = Route(game, TileType.END)[0];
        game.FlagNeighbour(first, TileFlag.SELECTED);
        // One step along the route changes two tiles, in this order: the tile left behind becomes
        // MARKED and the new one SELECTED.
        Assert.Equal(new[] { TileFlag.MARKED, TileFlag.SELECTED }, changed.Select(t => t.GetFlags()));
        // Swipes back the opposite way. The first step can't be LEFT from x = 0, so the last
        // branch only needs to handle BOTTOM.
        game.FlagNeighbour(first == Direction.RIGHT ? Direction.LEFT : first == Direction.TOP ? Direction.BOTTOM : Direction.TOP, TileFlag.SELECTED);
        Assert.Equal(2, changed.Count);
    }


    [Fact]
    public void WalkingDrawnPathToEndWinsAndIsSaved()
    {
        Game game = NewGame();
        var turns = new List<Direction>();
        game.RegisterChangedDirectionCallback((from, to) => turns.Add(to));
        int length = Route(game, TileType.END).Count;
        game.Solve();
        // One extra second of walking is a margin; the TimeNeeded check below expects about one
        // tile per second.
        Walk(game, length + 1);

        IScore score = game.GetCurrentScore();
        Assert.True(game.Finished && !game.Running && !game.Failed);
        Assert.True(score.FoundBestPath && score.FoundAdequatPath && !score.Failed);
        Assert.Equal(length * 10 + score.FoundCoins, score.GetTotalScore());
        // With precision 1, xUnit compares both values rounded to one decimal place.
        Assert.Equal(length, score.TimeNeeded, 1);
        Assert.Equal(Route(game, TileType.END)[0], turns[0]);
        Assert.All(Tiles(game).Where(t => t.GetFlags() == TileFlag.WALKED), t => Assert.NotEqual(TileType.FAILURE, t.GetTileType()));

        // Reading the save again shows that the win was stored for level 1 and that level 2 is now
        // unlocked.
        game.Initialize(savePath, levels, upgrades);
        Assert.Equal(score.GetTotalScore(), game.GetScores().Single(s => s.GetLevelId() == 1).GetTotalScore());
        Assert.Equal(new[] { true, true, false }, game.GetAllLevels().Select(l => l.Unlocked()));
    }


    [Fact]
    public void RunningOutOfPathOrIntoTrapFails()
    {
        Game game = NewGame();
        // With no path drawn, the very first step fails the run, and a failed run adds no score.
        game.MoveToNextWaypoint(0.1f);
        Assert.True(game.Failed && game.Finished && !game.Running);
        Assert.Empty(game.GetScores());

        var treasures = new List<TreasureType>();
        game.RegisterCollectedTreasureCallback((location, type) => treasures.Add(type));
        game.LoadLevel(1);
        game.Start();
        // Draws the route into the trap tile, so walking it ends in the FAILURE treasure.
        foreach (Direction d in Route(game, TileType.FAILURE)) game.FlagNeighbour(d, TileFlag.SELECTED);
        game.Solve();
        Walk(game, 100);
        Assert.True(game.Failed && game.GetCurrentScore().Failed);
        Assert.Equal(TreasureType.FAILURE, treasures.Last());

        // Upgrade 2 is selectable without coins; the next test shows it is owned from the start.
        game.SelectUpgrade(2);
        game.LoadLevel(1);
        game.Start();
        foreach (Direction d in Route(game, TileType.FAILURE)) game.FlagNeighbour(d, TileFlag.SELECTED);
        game.Solve();
        // Walks half a second past the time needed to reach the trap; with upgrade 2 selected, the
        // run is still going.
        Walk(game, Route(game, TileType.FAILURE).Count + 0.5);
        Assert.True(game.Running);
    }


    [Fact]
    public void ChestPaysCoinsThatBuyUpgrades()
    {
        Game game = NewGame();
        // With no coins, this unlock does nothing, so only upgrade 2 is listed.
        game.UnlockUpgrade(0);
        Assert.Equal(new[] { 2 }, game.GetUpgrades().Select(u => u.Id));

        // The flags drawn here are walked without calling Solve.
        foreach (Direction d in Route(game, TileType.SUCCESS)) game.FlagNeighbour(d, TileFlag.SELECTED);
        Walk(game, 100);
        Assert.True(game.GetCurrentScore().FoundChest);
        Assert.Equal(10, game.GetCoins());

        // Spends the 10 coins from the chest. Reinitialising shows that both the coin count and
        // upgrade 0 were saved.
        game.UnlockUpgrade(0);
        game.Initialize(savePath, levels, upgrades);
        Assert.Equal(0, game.GetCoins());
        Assert.Equal(new[] { 0, 2 }, game.GetUpgrades().Select(u => u.Id));
    }


    [Fact]
    public void PauseAndSlowerUpgradeHoldTheCharacterBack()
    {
        Game game = NewGame();
        game.Solve();
        Vector2d start = game.GetPlayerLocation();
        // While paused, five seconds of steps leave the character where it is; half a second after
        // unpausing, it has moved.
        game.TogglePause();
        Walk(game, 5);
        Assert.Equal(start, game.GetPlayerLocation());
        game.TogglePause();
        game.MoveToNextWaypoint(0.5f);
        Assert.NotEqual(start, game.GetPlayerLocation());

        // Gives the new game 20 coins to buy upgrade 1 with. NewGame loads level 1 again, which
        // repeats its maze, so start is still the right starting point.
        WriteSaveGame(savePath, 20);
        game = NewGame();
        game.UnlockUpgrade(1);
        game.SelectUpgrade(1);
        game.Start();
        game.Solve();
        game.MoveToNextWaypoint(1);
        // One second at one tile per second would cover 1.0. The slower upgrade gives a Manhattan
        // distance of 0.5.
        Assert.Equal(0.5, System.Math.Abs(game.GetPlayerLocation().X - start.X) + System.Math.Abs(game.GetPlayerLocation().Y - start.Y), 3);
    }


    [Fact]
    public void ContinueLevelRaisesNewMazeAndKeepsScore()
    {
        Game game = NewGame();
        game.SetGameMode(GameMode.Endless);
        // In Endless mode, finishing a maze records no score yet.
        game.Generate(0, MazeType.Simple);
        game.Start();
        game.Solve();
        Walk(game, 100);
        int total = game.GetCurrentScore().GetTotalScore();
        Assert.True(game.Finished && !game.Failed);
        Assert.Empty(game.GetScores());

        var mazes = new List<IEnumerable<ITile>>();
        game.RegisterNewMazeGeneratedCallback(mazes.Add);
        // The callback fires once, with 15 * 10 = 150 tiles.
        game.ContinueLevel(15, 10);
        Assert.Equal(150, mazes.Single().Count());
        game.Start();
        game.MoveToNextWaypoint(0.1f);
        Assert.True(game.Failed);
        // Failing in the continued maze stores one score under level id 0, whose total equals the
        // one carried over from the first maze.
        Assert.Equal(total, game.GetScores().Single(s => s.GetLevelId() == 0).GetTotalScore());
    }
}

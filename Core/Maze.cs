using System;
using System.Collections.Generic;
using System.Linq;

namespace Core
{
    /// <summary>
    /// A seeded maze: randomised depth-first search, a few more openings for several routes, START
    /// on the left column, END on the right column, one chest and one trap.
    /// </summary>
    internal class Maze
    {
        private static readonly Direction[] directions = { Direction.TOP, Direction.RIGHT, Direction.BOTTOM, Direction.LEFT };
        public readonly int Width;
        public readonly int Height;
        public readonly int Seed;
        public readonly Tile[,] Tiles;
        public readonly Tile Start;
        public readonly Tile End;


        public Maze(int width, int height, int seed)
        {
            Width = width;
            Height = height;
            Seed = seed;
            Random random = new Random(seed);
            Tiles = new Tile[width, height];
            for (int x = 0; x < width; ++x)
                for (int y = 0; y < height; ++y) Tiles[x, y] = new Tile(x, y);

            Carve(random);

            // A tenth of the tiles get one more opening, so that loops and several routes exist.
            for (int i = 0; i < width * height / 10; ++i)
            {
                Tile tile = Tiles[random.Next(width), random.Next(height)];
                Direction direction = directions[random.Next(directions.Length)];
                if (Neighbour(tile, direction) != null) Connect(tile, direction);
            }

            Start = Tiles[0, random.Next(height)];
            Start.Type = TileType.START;
            End = Tiles[width - 1, random.Next(height)];
            End.Type = TileType.END;

            // The chest lies anywhere; the trap stays off the shortest route, so the hint is safe.
            List<Tile> others = Tiles.Cast<Tile>().Where(t => t.Type == TileType.NORMAL).ToList();
            others[random.Next(others.Count)].Type = TileType.SUCCESS;
            List<Tile> route = ShortestPath(Start, End, null);
            others = others.Where(t => t.Type == TileType.NORMAL && !route.Contains(t)).ToList();
            if (others.Count > 0) others[random.Next(others.Count)].Type = TileType.FAILURE;
        }


        private void Carve(Random random)
        {
            HashSet<Tile> visited = new HashSet<Tile> { Tiles[0, 0] };
            Stack<Tile> stack = new Stack<Tile>();
            stack.Push(Tiles[0, 0]);

            while (stack.Count > 0)
            {
                Tile current = stack.Peek();
                List<Direction> open = directions.Where(d => Neighbour(current, d) is Tile n && !visited.Contains(n)).ToList();

                if (open.Count == 0)
                {
                    stack.Pop();
                    continue;
                }

                Direction direction = open[random.Next(open.Count)];
                Connect(current, direction);
                Tile next = Neighbour(current, direction);
                visited.Add(next);
                stack.Push(next);
            }
        }


        private void Connect(Tile tile, Direction direction)
        {
            tile.Directions |= direction;
            Neighbour(tile, direction).Directions |= Utility.Opposite(direction);
        }


        /// <summary>
        /// The tile next to this one in that direction, whether or not a wall is between; null
        /// outside the maze.
        /// </summary>
        public Tile Neighbour(Tile tile, Direction direction)
        {
            int x = tile.GetLocation().X, y = tile.GetLocation().Y;
            if (direction == Direction.TOP) ++y;
            else if (direction == Direction.BOTTOM) --y;
            else if (direction == Direction.RIGHT) ++x;
            else if (direction == Direction.LEFT) --x;
            else return null;

            return x >= 0 && y >= 0 && x < Width && y < Height ? Tiles[x, y] : null;
        }


        public static Direction DirectionBetween(Tile from, Tile to)
        {
            int dx = to.GetLocation().X - from.GetLocation().X, dy = to.GetLocation().Y - from.GetLocation().Y;
            if (dx != 0) return dx > 0 ? Direction.RIGHT : Direction.LEFT;
            return dy > 0 ? Direction.TOP : Direction.BOTTOM;
        }


        /// <summary>
        /// Breadth-first search through the openings, from and to included; tiles in blocked are
        /// not entered. Null when there is no route.
        /// </summary>
        public List<Tile> ShortestPath(Tile from, Tile to, ICollection<Tile> blocked)
        {
            Dictionary<Tile, Tile> cameFrom = new Dictionary<Tile, Tile> { { from, null } };
            Queue<Tile> queue = new Queue<Tile>();
            queue.Enqueue(from);

            while (queue.Count > 0)
            {
                Tile current = queue.Dequeue();
                if (current == to)
                {
                    List<Tile> route = new List<Tile>();
                    for (Tile t = to; t != null; t = cameFrom[t]) route.Insert(0, t);
                    return route;
                }

                foreach (Direction direction in directions.Where(d => Utility.HasFlag(current.Directions, d)))
                {
                    Tile next = Neighbour(current, direction);
                    if (cameFrom.ContainsKey(next) || (blocked != null && blocked.Contains(next))) continue;
                    cameFrom[next] = current;
                    queue.Enqueue(next);
                }
            }

            return null;
        }
    }
}

using System;

namespace Core
{
    /// <summary>
    /// A tile position in the maze; X grows to the right, Y grows to the top.
    /// </summary>
    public struct Vector2
    {
        public int X;
        public int Y;


        public Vector2(int x, int y)
        {
            X = x;
            Y = y;
        }


        public override string ToString()
        {
            return string.Format("({0}, {1})", X, Y);
        }
    }


    /// <summary>
    /// A position between tiles, used for the walking character.
    /// </summary>
    public struct Vector2d
    {
        public double X;
        public double Y;


        public Vector2d(double x, double y)
        {
            X = x;
            Y = y;
        }
    }


    [Flags]
    public enum Direction
    {
        NONE = 0,
        TOP = 1,
        RIGHT = 2,
        BOTTOM = 4,
        LEFT = 8
    }


    public enum TileType
    {
        NORMAL,
        START,
        END,
        SUCCESS,
        FAILURE
    }


    public enum TileFlag
    {
        NONE,
        MARKED,
        SELECTED,
        HINT,
        WALKED
    }


    /// <summary>
    /// The names are the tile prefab's child names, lower-cased.
    /// </summary>
    public enum TreasureType
    {
        SUCCESS,
        FAILURE
    }


    public enum GameMode
    {
        Normal,
        Dark,
        Endless
    }


    public enum MazeType
    {
        Simple
    }


    public static class Utility
    {
        public static bool HasFlag(Direction directions, Direction flag)
        {
            return (directions & flag) == flag;
        }


        public static uint Count(Direction directions)
        {
            uint count = 0;
            for (int bits = (int)directions; bits != 0; bits >>= 1) count += (uint)(bits & 1);
            return count;
        }


        /// <summary>
        /// True for a straight piece: TOP with BOTTOM, or LEFT with RIGHT.
        /// </summary>
        public static bool Opposites(Direction directions)
        {
            return directions == (Direction.TOP | Direction.BOTTOM) || directions == (Direction.LEFT | Direction.RIGHT);
        }


        internal static Direction Opposite(Direction direction)
        {
            return (Direction)((((int)direction << 2) | ((int)direction >> 2)) & 15);
        }
    }
}

/*
 * A maze cell: Maze sets its openings and type while building, and Game replaces its flag as the
 * path is drawn and walked. Outside code reads all of these through the ITile getters.
 */
namespace Core
{
    public interface ITile
    {
        Direction GetDirections();
        TileFlag GetFlags();
        TileType GetTileType();
        Vector2 GetLocation();
    }


    public class Tile : ITile
    {
        /// <summary>
        /// The openings of this tile; an opening is always shared with the neighbour behind it.
        /// </summary>
        internal Direction Directions;
        /// <summary>
        /// Holds one flag at a time; Game overwrites it and then raises tileChanged.
        /// </summary>
        internal TileFlag Flags;
        internal TileType Type;
        private readonly Vector2 location;


        internal Tile(int x, int y)
        {
            location = new Vector2(x, y);
        }


        public Direction GetDirections()
        {
            return Directions;
        }


        public TileFlag GetFlags()
        {
            return Flags;
        }


        public TileType GetTileType()
        {
            return Type;
        }


        public Vector2 GetLocation()
        {
            return location;
        }
    }
}

namespace Core
{
    public interface ILevel
    {
        int GetId();
        bool Unlocked();
    }


    /// <summary>
    /// One line of the level overview: id;width;height;seed.
    /// </summary>
    public class Level : ILevel
    {
        private readonly Game game;
        private readonly int id;
        internal readonly int Width;
        internal readonly int Height;
        internal readonly int Seed;


        internal Level(Game game, int id, int width, int height, int seed)
        {
            this.game = game;
            this.id = id;
            Width = width;
            Height = height;
            Seed = seed;
        }


        public int GetId()
        {
            return id;
        }


        /// <summary>
        /// Level 1 is always open; every other level opens once the one before has a saved score.
        /// </summary>
        public bool Unlocked()
        {
            return id == 1 || game.GetSavedScore(id - 1) != null;
        }
    }
}

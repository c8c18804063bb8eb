/*
 * Records one run of a level and stores it. Game fills the counters while the character walks and
 * compares GetTotalScore with the saved score to keep the best. Write and Read must keep one field
 * order: level id, tiles, coins, chest, failed, time, best path, adequate path.
 */
using System.IO;

namespace Core
{
    public interface IScore
    {
        int GetTotalScore();
        int GetLevelId();
        bool FoundChest { get; }
        bool Failed { get; }
        double TimeNeeded { get; }
        int FoundCoins { get; }
        bool FoundBestPath { get; }
        bool FoundAdequatPath { get; }
    }


    /// <summary>
    /// One run of a level: 10 points per tile walked plus the coins found.
    /// </summary>
    public class Score : IScore
    {
        private const int pointsPerTile = 10;
        private readonly int levelId;
        /// <summary>
        /// Game adds one for each tile the character enters.
        /// </summary>
        internal int WalkedTiles;


        internal Score(int levelId)
        {
            this.levelId = levelId;
        }


        public bool FoundChest { get; internal set; }
        public bool Failed { get; internal set; }
        public double TimeNeeded { get; internal set; }
        public int FoundCoins { get; internal set; }
        public bool FoundBestPath { get; internal set; }
        public bool FoundAdequatPath { get; internal set; }


        public int GetTotalScore()
        {
            // 14 tiles walked plus a chest's 10 coins gives 14 * 10 + 10 = 150.
            return WalkedTiles * pointsPerTile + FoundCoins;
        }


        public int GetLevelId()
        {
            return levelId;
        }


        internal void Write(BinaryWriter writer)
        {
            writer.Write(levelId);
            writer.Write(WalkedTiles);
            writer.Write(FoundCoins);
            writer.Write(FoundChest);
            writer.Write(Failed);
            writer.Write(TimeNeeded);
            writer.Write(FoundBestPath);
            writer.Write(FoundAdequatPath);
        }


        /// <summary>
        /// Reads the fields in exactly the order Write wrote them, so a new field must go into both
        /// methods at the same place.
        /// </summary>
        internal static Score Read(BinaryReader reader)
        {
            return new Score(reader.ReadInt32())
                   {
                       WalkedTiles = reader.ReadInt32(),
                       FoundCoins = reader.ReadInt32(),
                       FoundChest = reader.ReadBoolean(),
                       Failed = reader.ReadBoolean(),
                       TimeNeeded = reader.ReadDouble(),
                       FoundBestPath = reader.ReadBoolean(),
                       FoundAdequatPath = reader.ReadBoolean()
                   };
        }
    }
}

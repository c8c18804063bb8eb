namespace Core
{
    public interface IUpgrade
    {
        int Id { get; }
    }


    /// <summary>
    /// One line of the upgrade overview: id;price. A price of 0 is owned from the start.
    /// </summary>
    public class Upgrade : IUpgrade
    {
        internal readonly int Price;
        internal bool Owned;


        internal Upgrade(int id, int price)
        {
            Id = id;
            Price = price;
            Owned = price == 0;
        }


        public int Id { get; private set; }
    }
}

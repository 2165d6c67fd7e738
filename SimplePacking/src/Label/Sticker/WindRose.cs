/*
 * Lists eight compass directions plus None, which is zero and so the enum's default value.
 */
namespace SimplePacking.Label.Sticker
{
    public enum WindRose
    {
        None = 0,
        North = 1,
        South = 2,
        West = 3,
        East = 4,

        NorthWest = 5,
        NorthEast = 6,
        SouthWest = 7,
        SouthEast = 8
    }

}

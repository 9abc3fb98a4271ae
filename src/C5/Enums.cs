/*
 * Declares the enumeration direction, a four-step speed ranking, an internal classification of how
 * two views overlap, and a shared hash factor constant for the C5 collections.
 */
namespace C5
{
    public enum EnumerationDirection
    {
        Forwards = 0,
        Backwards = 1,
    }

    internal enum MutualViewPosition
    {
        Contains = 0,
        ContainedIn = 1,
        NonOverlapping = 2,
        Overlapping = 3,
    }

    public enum Speed : short
    {
        PotentiallyInfinite = 1,
        Linear = 2,
        Log = 3,
        Constant = 4,
    }

    internal struct RecConst
    {
        public const int HASHFACTOR = 387281;
    }
}

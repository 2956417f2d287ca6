/*
 * Declares plain data holders: four sets eagerly create a fixed number of component objects in
 * public fields, so none start null, and a descriptor keeps an index, flags, count and value
 * array.
 */
namespace EvdeFen.Jira.Internal
{
    internal sealed class QuadComponentSet
    {
        public pgn First = new pgn();
        public pgn Second = new pgn();
        public pgn Third = new pgn();
        public pgn Fourth = new pgn();
    }

    internal sealed class DualComponentSet
    {
        public pwi First = new pwi();
        public pwi Second = new pwi();
    }

    internal sealed class QuintComponentSet
    {
        public pwi First = new pwi();
        public pwi Second = new pwi();
        public pwi Third = new pwi();
        public pwi Fourth = new pwi();
        public pwi Fifth = new pwi();
    }

    internal sealed class MixedComponentPair
    {
        public pwe Primary = new pwe();
        public pwi Secondary = new pwi();
    }

    internal sealed class TableDescriptor
    {
        public int Index;
        public uint Flags;
        public int Count;
        public uint[] Values;

        /// <summary>
        /// Stores each argument as given, with count held apart from the array's length; the array
        /// reference itself is kept, so later changes to it by the caller show through Values.
        /// </summary>
        public TableDescriptor(int index, uint flags, int count, uint[] values)
        {
            Index = index;
            Flags = flags;
            Count = count;
            Values = values;
        }
    }
}

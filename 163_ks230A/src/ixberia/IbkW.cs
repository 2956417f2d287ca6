/*
 * ValueListBuilder adds each value to an IVq, placing a semicolon before every value after the
 * first. CoderBase holds a twelve-state history, numbered 0 to 11, that tracks whether the last
 * symbol was a literal, a match, a rep or a short rep. It also maps lengths into four buckets.
 */
namespace ixberia
{
    internal sealed class ValueListBuilder
    {
        public void Append(string value)
        {
            // Putting the separator before the value leaves no trailing semicolon; for example, a,
            // b, c are stored as a, ;b, ;c.
            this.Values.PD(this.Values.H() == 0 ? value : (";" + value));
        }

        internal string Name;

        internal string Text;

        internal IVq Values = new IVq();
    }

    internal abstract class CoderBase
    {
        public static uint GetLenToPosState(uint len)
        {
            // Lengths start at 2, so 2..5 map to 0..3 and anything longer maps to 3. A len below 2
            // wraps as a uint and also maps to 3.
            len -= 2;
            if (len < 4U)
            {
                return len;
            }
            return 3U;
        }

        public struct State
        {
            public uint Index;
            public void Init()
            {
                this.Index = 0U;
            }

            public void UpdateChar()
            {
                // After a literal, states 0-3 go to 0, states 4-9 drop by 3, and states 10-11 drop
                // by 6; for example, 10 becomes 4.
                uint num = this.Index;
                if (num >= 4U)
                {
                    if (num >= 10U)
                    {
                        this.Index -= 6U;
                    }
                    else
                    {
                        this.Index -= 3U;
                    }
                }
                else
                {
                    this.Index = 0U;
                }
            }

            public void UpdateMatch()
            {
                // States below 7 follow a literal. Match, rep and short rep go to 7, 8 and 9 from
                // those states, and to 10 or 11 otherwise.
                this.Index = ((this.Index < 7U) ? 7U : 10U);
            }

            public void UpdateRep()
            {
                this.Index = ((this.Index < 7U) ? 8U : 11U);
            }

            public void UpdateShortRep()
            {
                this.Index = ((this.Index < 7U) ? 9U : 11U);
            }

            public bool IsCharState()
            {
                return this.Index < 7U;
            }
        }
    }
}

/*
 * Holds two public mutable integers, set directly by callers, both zero until assigned.
 */
namespace ODBCm.ExcelServices
{
    sealed class IntPair
    {
        public int First;
        public int Second;

        public IntPair()
        {
            // Default constructor
        }
    }
}

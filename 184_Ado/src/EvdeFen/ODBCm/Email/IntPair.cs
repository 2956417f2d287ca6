/*
 * Holds two mutable integers as a simple pair of public fields.
 */
namespace EvdeFen.ODBCm.Email {
    internal sealed class IntPair
    {
        public int First;

        public int Second;
    }
}

/*
 * Subclass of LHO that is always built from a code and message.
 */
namespace zenbeRia
{
    internal class LHM
        : LHO
    {
        public LHM(int code, string message)
            : base(code, message)
        {
        }
    }
}

/*
 * Subclass of LHO whose three constructors each hand their arguments to an LHO constructor.
 */
namespace zenbeRia
{
    internal class LHp
        : LHO
    {
        /// <summary>
        /// Passes 0 to LHO's one-argument constructor.
        /// </summary>
        public LHp()
            : base(0)
        {
        }

        public LHp(int code, string message)
            : base(code, message)
        {
        }

        public LHp(string message)
            : base(message)
        {
        }
    }
}

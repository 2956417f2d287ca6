/*
 * Subclass of MUH whose three constructors only forward their arguments to MUH constructors.
 */
namespace cos160A
{
    internal class MUC : MUH
    {
        /// <summary>
        /// Passes the fixed value 0 as the only base argument.
        /// </summary>
        public MUC() : base(0)
        {
        }

        public MUC(int code, string message) : base(code, message)
        {
        }

        public MUC(string message) : base(message)
        {
        }
    }
}

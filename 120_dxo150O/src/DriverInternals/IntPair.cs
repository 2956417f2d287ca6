/*
 * Holds two public mutable ints in one shareable reference object.
 */
using System.Runtime.CompilerServices;
using System.CodeDom.Compiler;

namespace DriverInternals
{
    internal sealed class IntPair
    {
        /// <summary>
        /// Both fields start at zero until assigned.
        /// </summary>
        public int First;
        public int Second;
    }
}

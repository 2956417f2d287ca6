/*
 * Subclasses BAj with constructors that forward to BAj's, and adds one static character array
 * shared across instances.
 */
namespace rno150c
{
#pragma warning disable IDE1006
    #region using

    using System.Data.Common;

    #endregion using

    internal class BAh : BAj
    {
        internal static char[] UL;

        /// <summary>
        /// Passes 0 to BAj's constructor.
        /// </summary>
        public BAh() : base(0)
        {
        }

        public BAh(int ordinal, string name) : base(ordinal, name)
        {
        }

        public BAh(string name) : base(name)
        {
        }
    }
#pragma warning restore  IDE1006
}

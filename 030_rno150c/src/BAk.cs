/*
 * Subclasses BAj, adding only a constructor that passes index and name to BAj's.
 */
namespace rno150c
{
#pragma warning disable IDE1006
    #region using

    using System.Data.Common;

    #endregion using

    internal class BAk : BAj
    {
        public BAk(int index, string name) : base(index, name)
        {
        }
    }
#pragma warning restore  IDE1006
}

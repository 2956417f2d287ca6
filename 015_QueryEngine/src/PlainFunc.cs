/*
 * Sealed FuncNode subclass with no members of its own; its constructor passes both arguments
 * unchanged to the base.
 */
using System.Data.Common;
using System.Dynamic;

namespace QueryEngine
{
    #region Garoon.PlainFunc

    internal sealed class PlainFunc : FuncNode
    {
        public PlainFunc(string c, IElementNode g)
            : base(c, g)
        {
        }
    }
    #endregion
}

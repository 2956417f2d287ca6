/*
 * Sealed FuncNode subclass that passes both constructor arguments unchanged to the base and
 * exposes one static string tag shared by all instances.
 */
using System.Data.Common;
using System.Dynamic;


namespace QueryEngine
{
    #region Garoon.ValueFunc

    internal sealed class ValueFunc : FuncNode
    {
        public ValueFunc(string c, IElementNode g)
            : base(c, g)
        {
        }

        public static string FuncValueTag = "VALUEOFFUNC";
    }
    #endregion
}

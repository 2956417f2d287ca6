/*
 * Holds two mutable integers, First and Second, in one object.
 */
using System.CodeDom.Compiler;
using System.Data.Odbc;
using System.Data.Common;
using System.Data.SqlTypes;
namespace HiveOdbc {
    /// <summary>
    /// Being a class, assigned copies share one instance and its writes.
    /// </summary>
    internal sealed class IntPair {
        public int First;
        public int Second;
    }
}

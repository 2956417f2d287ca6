/*
 * Declares a sealed settings node built on the composite condition base, and an abstract resolver
 * base whose empty case yields no column.
 */
namespace DataProvider {
    using System.Xml.Serialization;
    internal sealed class FunctionSettings : CompositeCondition {
        public FunctionSettings(string name, INode parent) : base(name, parent) {
        }
        public static string FunctionValueMarker = "VALUEOFFUNC";
    }
    internal abstract class ResolverBase : BinaryExpression2, INode, IObjectSink {
        public ResolverBase(string name, INode parent) : base(name, parent) {
        }
        /// <summary>
        /// Returns null, so resolving an empty case gives no column unless a subclass overrides
        /// this.
        /// </summary>
        protected override ColumnInfo ResolveEmpty() {
            ColumnInfo column = null;
            return column;
        }
    }
}

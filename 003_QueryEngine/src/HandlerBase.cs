/*
 * Abstract named channel node under a parent node, which also implements item matching.
 */
namespace QueryEngine {
	internal abstract class HandlerBase : ChannelBase, INodeBase, IItemMatcher {
		public HandlerBase(string name, INodeBase parent) : base(name, parent) {
		}

		/// <summary>
		/// Returns null instead of building an empty ColumnInfo.
		/// </summary>
		protected override ColumnInfo CreateEmpty() {
			ColumnInfo result = null;
			return result;
		}
	}
}

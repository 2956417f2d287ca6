/*
 * Abstract record node that also acts as a tree context and child node, producing no column items.
 */
using System.Data.Common;
using System.Data.Odbc;

namespace App.Keyed {
	abstract class StoreBase : RecordBase, ITreeContext, IChildNode {
		public StoreBase(string name, ITreeContext context):base(name, context) {
		}

		/// <summary>
		/// Always returns null, so anything in RecordBase that asks this store for a ColumnInfo
		/// gets none.
		/// </summary>
		protected override ColumnInfo CreateItem() {
			ColumnInfo item = null;
			return item;
		}
	}


}

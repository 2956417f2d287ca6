/*
 * Declares two RecordBase subclasses that add nothing but constructors, each passing its arguments
 * straight to the base.
 */
using evdefen.util;

namespace App.Labels {
	#region NamedRecord
	internal class NamedRecord:RecordBase {
		public NamedRecord(int index,string name):base(index,name) {}
	}
	#endregion

	#region DefaultRecord
	internal class DefaultRecord:RecordBase {
		/// <summary>
		/// Passes only index 0 to the base constructor.
		/// </summary>
		public DefaultRecord() : base(0) {}
		public DefaultRecord(int index,string name):base(index,name) {}
		public DefaultRecord(string name):base(name) {}
	}
	#endregion
}

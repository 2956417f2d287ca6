/*
 * Groups the procedure inputs belonging to one OData parameter, with its associated table and
 * parameter metadata.
 */
using Compression;
namespace Compression {
	internal sealed class AssociationTarget {
		public string ParameterName = null;
		public string TableName = null;
		public LookupTable<EntityProperty, ParameterInfo> ColumnMap = new LookupTable<EntityProperty, ParameterInfo>();
		public AssociationTarget() {
		}
	}
}

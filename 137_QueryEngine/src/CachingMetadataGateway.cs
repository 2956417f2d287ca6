/*
 * Adds to MetadataGateway two SyncHashtable maps, both created empty for each instance and keyed
 * by string: one maps to column collections, the other to procedure-parameter arrays.
 */
namespace QueryEngine
{
	internal sealed class CachingMetadataGateway : MetadataGateway
	{
		private readonly SyncHashtable<string, ColumnMetadataCollection> tableCache;

		private readonly SyncHashtable<string, IProcedureParameter[]> parameterCache;

		public CachingMetadataGateway(DataConnection conn)
			: base(conn)
		{
			tableCache = new SyncHashtable<string, ColumnMetadataCollection>();
			parameterCache = new SyncHashtable<string, IProcedureParameter[]>();
		}
	}
}

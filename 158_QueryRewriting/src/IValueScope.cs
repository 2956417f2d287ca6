/*
 * Field-set scope that binds to, fills from and finishes over record and buffer tables passed in
 * as string-keyed lookups. Finish returns an identity store.
 */
namespace QueryRewriting {
	internal interface IValueScope : IFieldSet, IValueHolder
	{
		ValueList<IFieldSet> CollectRows(ValueList<IFieldSet> fields);

		IDataValue Open(IRowList2 outer, IRowList2 inner, int level);

		string GetStoreName();

		string GetIndexName();

		/// <summary>
		/// TryBind, Fill and Finish all take the same two string-keyed tables, so they work against
		/// state the caller passes in.
		/// </summary>
		bool TryBind(LookupTable<string, IRecordCollection> records, LookupTable<string, IKeyedCollection<IValueList, IRowList2 > > buffers);

		void Fill(IRowList2 row, int level, LookupTable<string, IRecordCollection> records, LookupTable<string, IKeyedCollection<IValueList, IRowList2 > > buffers);

		IIdentityStore Finish(IExecutionContext context, int level, LookupTable<string, IRecordCollection> records, LookupTable<string, IKeyedCollection<IValueList, IRowList2 > > buffers);

		void Reset();

		void SetOffset(int offset);

		bool IsPassThrough();
	}
}

/*
 * Keyed collection from IRowList keys to IRowCollection values, with add-if-absent, try-get and
 * range removal.
 */
namespace QueryRewriting {
	internal interface IRecordCollection : IKeyedCollection<IRowList, IRowCollection>
	{
		void AddIfAbsent(IRowList key, IRowCollection rows);

		IRowCollection TryGet(IRowList key);

		bool IsEmpty();

		void RemoveRange(ValueList<IRowList> keys);
	}
}

/*
 * Reader-derived contract that takes column descriptors and queued row results, and can be marked
 * finished.
 */
namespace QueryRewriting {
	internal interface IBatchWriter : DataReaderWrapper
	{
		void SetResultItems(ColumnDescriptor[] columns);

		void EnqueueRows(IJoinResult rows);

		bool IsQueueEmpty();

		void MarkFinished();
	}
}

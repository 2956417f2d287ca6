/*
 * Guard-derived context that supplies a value codec, a serialization context, a value-list
 * comparer, a cancellation flag and a batch size hint.
 */
using System.Collections.Generic;

namespace QueryRewriting {

	internal interface ISchemaContext : IDisposalGuard
	{
		IValueCodec GetRowAccessor();

		ISerializationContext GetFileManager();

		IComparer<IValueList> GetComparer();

		CancellationFlag GetRunCursor();

		int GetBatchSizeHint();
	}
}

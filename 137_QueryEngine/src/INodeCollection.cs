/*
 * Enumerable node collection with an explicit cursor (MoveNext, MoveTo, current, next, first),
 * reset, editor and error links, and count, offset and page-size settings for paging. Since it
 * implements IEnumerable of IDocumentNode, foreach works alongside the explicit cursor.
 */
namespace QueryEngine {
    using System.Collections;
    using System.Collections.Generic;

	internal interface INodeCollection : IEnumerable<QueryEngine.IDocumentNode> {
		bool MoveNext();
		bool MoveTo(int index);
		QueryEngine.IDocumentNode GetCurrent();
		QueryEngine.IDocumentNode GetNext();
		void SetEditor(QueryEngine.IDocumentEditor editor);
		void Reset();
		void SetError(QueryEngine.CdcException error);
		QueryEngine.IDocumentNode GetFirst();
		bool IsEmpty();
		int GetCount();
		void SetCount(int count);
		int GetOffset();
		void SetOffset(int offset);
		int GetPageSize();
		void SetPageSize(int pageSize);
	}

}

/*
 * Enumerable of string-list records with cursor-style navigation and paging by page size, offset
 * and limit. It also holds a file-system view and an error slot.
 */
using System.Collections;
using System.Collections.Generic;

namespace QueryRewriting {
	internal interface IStringCollection : IEnumerable<IStringList>, IEnumerable
	{
		bool HasNext();

		bool MoveTo(int index);

		IStringList GetCurrent();

		IStringList Next();

		void SetFileSystem(IFileSystemView view);

		void Reset();

		void SetError(CodedException error);

		IStringList Peek();

		bool IsComplete();

		int GetPageSize();

		void SetPageSize(int size);

		int GetOffset();

		void SetOffset(int offset);

		int GetLimit();

		void SetLimit(int limit);
	}
}

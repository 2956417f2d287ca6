using System.Collections;
using System.Collections.Generic;

namespace ConnectionProperties
{
	/// <summary>
	/// MoveNext, Reset and Current belong to this interface, not to IEnumerator. A foreach loop
	/// uses GetEnumerator instead.
	/// </summary>
	interface IStringCollection : IEnumerable<IStringList>
	{
		bool MoveNext();

		bool MoveTo(int index);

		IStringList Current();

		IStringList GetPrevious();

		void SetAccessor(IDocumentAccessor accessor);

		void Reset();

		void SetError(ProviderException error);

		IStringList GetLast();

		bool HasItems();

		int GetSize();

		void SetStart(int start);

		int GetStart();

		void SetLimit(int limit);

		int GetLimit();

		void SetOffset(int offset);
    }
}

using System;

namespace ConnectionProperties
{
	/// <summary>
	/// Type parameter TItem is the element type of the buffered list. Buffer takes an index.
	/// </summary>
	interface IBufferedSink<TItem>
	{
		void Buffer(int index, ElementList<TItem> items);
    }
}

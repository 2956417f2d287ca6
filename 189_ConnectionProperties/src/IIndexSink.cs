using System;

namespace ConnectionProperties
{
	interface IIndexSink
	{
		void Index(IndexEntry entry);
	}
}

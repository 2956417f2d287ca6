/*
 * Holds an index and a name, both passed unchanged to FileEntryBase.
 */
using System;

namespace DbBatchProcessing
{
	internal sealed class FileEntry : FileEntryBase
	{
		public FileEntry(Int32 index, String name) : base(index, name) { }
	}
}

/*
 * Buffers keyed rows in a storage node and reads them back in key order, and merges several sorted
 * runs into one ordered stream. ExternalSorter initializes its storage lazily on the first insert
 * or read, forwards rows to it, and caches the sorted result it gets back. MergeIterator keeps one
 * head entry per run and emits the smallest head key each time, then refills that run from its
 * reader. It reads one row ahead so MoveNext knows whether another row exists, and it stops after
 * maxRows rows when that value is non-negative.
 */
using System;
using System.Collections.Generic;
using EvdeFen.Sql;

namespace QueryRewriting
{
	internal class ExternalSorter : IKeyedCollection<IValueList, IRowList2>
	{
		private readonly ITreeNode storage;
		private readonly ISchemaContext context;
		private readonly int maxRows;
		/// <summary>
		/// Set once storage.Initialize has run. Every entry point checks it first, and Clear lowers
		/// it so the next use initializes storage again.
		/// </summary>
		private bool initialized;
		private bool empty;
		/// <summary>
		/// Cached sorted output, null until the first GetValues or GetKeys and reset by Clear.
		/// </summary>
		private System.Collections.Generic.ICollection<IRowList2> values;
		private System.Collections.Generic.ICollection<IValueList> keys;

		public ExternalSorter(ITreeNode storage, ISchemaContext chunkSize, int maxRows)
		{
			this.storage = storage;
			this.context = chunkSize;
			this.maxRows = maxRows;
			this.initialized = false;
			values = null;
			empty = true;
		}

		public void Put222(IValueList key, IRowList2 value)
		{
			try
			{
				if (!this.initialized)
				{
					this.storage.Initialize(this.context);
					this.initialized = true;
				}

				this.storage.Insert(key, value);
				empty = false;
			}
			catch (System.Exception e)
			{
				throw ExceptionFactory.Wrap(e, new ErrorRecord("External sort: failed to add row."));
			}
		}

		public IRowList2 GetByKey222(IValueList a)
		{
			throw ExceptionFactory.NotSupported(new ErrorRecord("External sort: random access by key is not supported."));
		}

		public System.Collections.Generic.ICollection<IRowList2> GetValues()
		{
			if (values != null)
			{
				return values;
			}

			try
			{
				if (!this.initialized)
				{
					this.storage.Initialize(this.context);
					this.initialized = true;
				}

				// Later calls return this cached collection, so rows put afterwards are not
				// reflected until Clear.
				values = this.storage.GetSortedValues(maxRows);
			}
			catch (System.Exception e)
			{
				throw ExceptionFactory.Wrap(e, new ErrorRecord("External sort: failed to finalize sorted output."));
			}

			return values;
		}

		public System.Collections.Generic.ICollection<IValueList> GetKeys()
		{
			if (keys != null)
			{
				return keys;
			}

			try
			{
				if (!this.initialized)
				{
					this.storage.Initialize(this.context);
					this.initialized = true;
				}

				// Fetches keys and values together and caches both, so a following GetValues
				// reuses these values instead of reading storage again.
				SortedOutput result = this.storage.GetSortedEntries(maxRows);
				keys = result.Keys;
				values = result.Values;
			}
			catch (System.Exception e)
			{
				throw ExceptionFactory.Wrap(e, new ErrorRecord("External sort: failed to finalize sorted output with keys."));
			}

			return keys;
		}

		public bool IsEmpty()
		{
			bool result = empty;
			return result;
		}

		public void Clear()
		{
			values = null;
			keys = null;
			this.storage.Reset();
			this.initialized = false;
		}
	}

	internal sealed class MergeIterator : System.Collections.Generic.IEnumerator<IRowList2>
	{
		private readonly ValueList<IBinaryReader> runs;
		private readonly ValueList<IValueList> headKeys;
		private readonly ValueList<IRowList2> headValues;
		/// <summary>
		/// Count of unread entries in each run. The array is the caller's own and is decremented in
		/// place as heads are refilled.
		/// </summary>
		private readonly int[] remaining;
		private readonly ISchemaContext context;
		private readonly int maxRows;
		private int rowsRead;
		private IRowList2 nextValue;
		private IValueList nextKey;
		private IValueList currentKey;
		private IRowList2 current;

		internal MergeIterator(ValueList<IBinaryReader> runs, int[] remaining, ISchemaContext chunkSize, int maxRows)
		{
			this.runs = runs;
			this.remaining = remaining;
			this.context = chunkSize;
			this.maxRows = maxRows;
			rowsRead = 0;
			int count = runs.Count;
			this.headKeys = new ValueList<IValueList>();
			this.headValues = new ValueList<IRowList2>();
			for (int i = 0; i < count; i++)
			{
				this.headKeys.Add(null);
				this.headValues.Add(null);
			}

			try
			{
				for (int i = 0; i < count; i++)
				{
					this.Advance(i);
				}
			}
			catch (System.Exception e)
			{
				throw ExceptionFactory.WrapRead(e, new ErrorRecord("External sort: failed to initialize merge heads."));
			}

			// Prefetches the first merged row so the first MoveNext can already report an empty
			// merge.
			nextValue = this.ReadNext();
		}

		internal IValueList GetCurrentKey()
		{
			IValueList result = currentKey;
			return result;
		}

		public IRowList2 Current
		{
			get
			{
				IRowList2 result = this.current;
				return result;
			}
		}

		object System.Collections.IEnumerator.Current
		{
			get
			{
				object result = this.current;
				return result;
			}
		}

		public bool MoveNext()
		{
			bool result;
			if (nextValue == null)
			{
				result = false;
			}
			else
			{
				this.current = nextValue;
				currentKey = nextKey;
				nextValue = this.ReadNext();
				result = true;
			}

			return result;
		}

		public void Reset()
		{
			throw new System.NotSupportedException("External sort: merge iterator does not support reset.");
		}

		public void Dispose()
		{
		}

		private IRowList2 ReadNext()
		{
			IRowList2 result;
			try
			{
				// A negative maxRows means no limit. Otherwise, for example with 10, the stream
				// ends once rowsRead reaches 10.
				if (this.maxRows >= 0 && rowsRead >= this.maxRows)
				{
					return null;
				}

				// Checked once per row, so a cancelled run stops the merge between rows.
				this.context.GetRunCursor().ThrowIfCancelled();
				int p = this.FindSmallest();
				if (p < 0)
				{
					return null;
				}

				nextKey = headKeys.GetAt(p);
				result = this.headValues.GetAt(p);
				rowsRead++;
				// The winning run is refilled only after its key and row are taken, because
				// Advance overwrites that head.
				this.Advance(p);
			}
			catch (System.Exception e)
			{
				throw ExceptionFactory.WrapRead(e, new ErrorRecord("External sort: failed to read merged row."));
			}

			return result;
		}

		private void Advance(int a)
		{
			if (remaining[a] > 0)
			{
				IValueCodec codec = context.GetRowAccessor();
				IBinaryReader h = this.runs.GetAt(a);
				// Reads the key and then the row from the same reader, so each run entry must have
				// been written in that order.
				headKeys.SetAt(a, codec.ReadGroup(h));
				headValues.SetAt(a, codec.ReadNode(h));
				remaining[a]--;
			}
			else
			{
				headKeys.SetAt(a, null);
				headValues.SetAt(a, null);
			}
		}

		private int FindSmallest()
		{
			int d = -1;
			for (int i = 0; i < headKeys.Count; i++)
			{
				IValueList a = headKeys.GetAt(i);
				if (a == null)
				{
					continue;
				}

				// Strict less-than keeps the lower run index on ties. For example, heads [5, null,
				// 3, 3] pick index 2, and all-null heads give -1, which ends the merge.
				if (d < 0 || context.GetComparer().Compare(a, headKeys.GetAt(d)) < 0)
				{
					d = i;
				}
			}

			int result = d;
			return result;
		}
	}
}

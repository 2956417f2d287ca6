/*
 * Wraps another IPool and passes every operation to it unchanged except List, which flattens a
 * directory tree into one list. List reads the subdirectory settings and resets the results, then
 * AddEntries walks the inner listing depth-first. Each entry is added before the walk descends
 * into it, so a folder always comes before its contents.
 */
using System;
using System.Collections.Generic;

namespace DataProvider
{
	internal sealed class RecursiveStorage : IPool, IResettable
	{
		private readonly IPool inner;

		private readonly ConnectionSettings4 settings;

		private FilteredNodeList results;

		private bool includeSubdirectories;

		private int maxDepth;

		public RecursiveStorage(IPool inner, ConnectionSettings4 settings)
		{
			this.inner = inner;
			this.settings = settings;
		}

		public void Download(RemoteItem item)
		{
			inner.Download(item);
		}

		public FilteredNodeList List(RemoteItem item)
		{
			this.results = StorageHelper.I();
			includeSubdirectories = StringUtil.tX(settings.I("IncludeSubdirectories"), false);
			maxDepth = StringUtil.tk(settings.I("DirectoryRetrievalDepth"), -1);
			AddEntries(inner.List(item), 0);
			return this.results;
		}

		public void Flush()
		{
			inner.Flush();
		}

		public bool Exists(RemoteItem item)
		{
			return inner.Exists(item);
		}

		public void Copy(RemoteItem source, RemoteItem destination)
		{
			inner.Copy(source, destination);
		}

		public void Move(RemoteItem source, RemoteItem destination)
		{
			inner.Move(source, destination);
		}

		public void Upload(RemoteItem item, DataStream stream)
		{
			inner.Upload(item, stream);
		}

		public void ClearValue()
		{
			inner.ClearValue();
		}

		/// <summary>
		/// Depth is 0 for the top listing. A folder is listed again only when IncludeSubdirectories
		/// is on and maxDepth is -1 or above the current depth. For example, with maxDepth 1 the
		/// top level and the contents of its subfolders are returned, and the walk stops there.
		/// </summary>
		private void AddEntries(RecordList2<RemoteItem> entries, int depth)
		{
			ItemEnumerator<RemoteItem> enumerator = entries.CreateEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					RemoteItem entry = enumerator.Current;
					this.results.Add(entry);
					bool descend = !entry.IsFile() && includeSubdirectories && (maxDepth == -1 || depth < maxDepth);
					if (descend)
					{
						AddEntries(inner.List(entry), depth + 1);
					}
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((IDisposable)enumerator).Dispose();
				}
			}
		}
	}
}

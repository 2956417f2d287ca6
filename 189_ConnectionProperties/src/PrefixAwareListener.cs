/*
 * Receives blob listing callbacks from a BlobStorageClient and sends each one to sink.m with a
 * name relative to the client's current prefix. Emit and Finish drop everything while the client's
 * isBusy is set, so the listings done inside MoveItem and BlobExists never reach the sink. OnFile
 * forwards without that check. Both methods skip a name when prefix.GJ(name) is true. They mark a
 * name ending in "/" as a folder and shorten it with StringUtil.k, then apply StringUtil.AF with
 * prefix.H() when the name starts with the prefix.
 */
namespace ConnectionProperties
{
	internal sealed class PrefixAwareListener : LogForwarderBase, IStatementEmitter, IValueWriter, IBlockWriter
	{
		private BlobStorageClient folderSource;

		public PrefixAwareListener(StorageContext sink) : base(sink)
		{
		}

		public void SetFolderSource(BlobStorageClient source)
		{
			folderSource = source;
		}

		protected internal override bool IsSuppressed()
		{
			bool suppressed = folderSource != null && !folderSource.hU();
			return suppressed;
		}

		public void Emit(string name, string snapshot, int blobType, string url, long size, string contentType, string etag, string lastModified, string leaseState, bool isPrefix, bool isDeleted, int index)
		{
			TextBuilder prefix;
			bool isFolder;
			// folderSource is read without a null check, so SetFolderSource must be called before
			// any listing callback arrives.
			bool skip = sink == null || folderSource.isBusy;
			if (!skip)
			{
				prefix = new TextBuilder();
				prefix.B(folderSource.GetPrefix());
				skip = prefix.GJ(name);
				if (!skip)
				{
					isFolder = name.EndsWith("/", System.StringComparison.Ordinal);
					skip = !isFolder;
					if (!skip)
					{
						name = StringUtil.k(name, 0, name.Length - 1);
					}
					skip = prefix.H() <= 0 || !name.StartsWith(prefix.w(), System.StringComparison.Ordinal);
					if (!skip)
					{
						name = StringUtil.AF(name, prefix.H());
					}
					// The StartsWith test runs after the trailing "/" was handled, and an empty
					// prefix (H() of 0 or less) leaves the name unchanged.
					sink.m(name, isFolder, size, lastModified, "");
				}
			}
		}

		public void OnCount(string name, int count, int total)
		{
		}

		/// <summary>
		/// Passes true where Emit passes isFolder, with size 0, and is sent even while isBusy is
		/// set.
		/// </summary>
		public void OnFile(string name, string lastModified, string etag, bool flag, int index)
		{
			bool skip = sink == null;
			if (!skip)
			{
				sink.m(name, true, 0L, lastModified, "");
			}
		}

		public void OnLink(string name, string first, string second, string third, string fourth)
		{
		}

		public void Finish(string name)
		{
			TextBuilder prefix;
			bool isFolder;
			bool skip = sink == null || folderSource.isBusy;
			if (!skip)
			{
				prefix = new TextBuilder();
				prefix.B(folderSource.GetPrefix());
				skip = prefix.GJ(name);
				if (!skip)
				{
					isFolder = name.EndsWith("/", System.StringComparison.Ordinal);
					skip = !isFolder;
					if (!skip)
					{
						name = StringUtil.k(name, 0, name.Length - 1);
					}
					skip = prefix.H() <= 0 || !name.StartsWith(prefix.w(), System.StringComparison.Ordinal);
					if (!skip)
					{
						name = StringUtil.AF(name, prefix.H());
					}
					// Finish reports the same name handling as Emit but always sends size 0 and
					// empty time text.
					sink.m(name, isFolder, 0L, "", "");
				}
			}
		}
	}
}

/*
 * Reports buckets and files from a BucketStorageClient listing to the StorageContext sink and
 * ignores the ext, index and offset callbacks. WriteKeyed and WriteSpan drop entries while the
 * client's isBusy is set. Both read source without a null check, so SetBucketSource must be called
 * before any callback arrives.
 */
namespace ConnectionProperties
{
	internal sealed class S3Listener : LogForwarderBase, IStatWriterExt, IValueWriter, IBlockWriter
	{
		private BucketStorageClient source;

		public S3Listener(StorageContext sink) : base(sink)
		{
		}

		public void SetBucketSource(BucketStorageClient client)
		{
			source = client;
		}

		protected internal override bool IsSuppressed()
		{
			bool suppressed = source != null && !source.hU();
			return suppressed;
		}

		public void WriteExt(string first, string second, string third, string fourth, string fifth, long value)
		{
		}

		public void WriteKeyed(string bucketId, string bucketName, string bucketType, long revision)
		{
			bool skip = sink == null || source.isBusy;
			if (!skip)
			{
				sink.m(bucketName, true, 0L, "", "");
			}
		}

		public void WriteSpan(string fileId, string fileName, string contentType, long size, string contentSha1, long uploadTimestamp, long contentLength, string action, string bucketId)
		{
			TextBuilder prefix;
			bool isFolder;
			bool skip = sink == null || source.isBusy;
			if (!skip)
			{
				prefix = new TextBuilder();
				prefix.B(source.GetNamePrefix());
				skip = prefix.GJ(fileName);
				if (!skip)
				{
					// An entry counts as a folder only when action equals "folder", and only then
					// is a trailing "/" shortened with k. A name starting with the GetNamePrefix
					// text gets AF with prefix.H(). The upload time goes through FormatTime, which
					// skips formatting for 0.
					isFolder = action.Equals("folder");
					skip = !isFolder || !fileName.EndsWith("/", System.StringComparison.Ordinal);
					if (!skip)
					{
						fileName = StringUtil.k(fileName, 0, fileName.Length - 1);
					}
					skip = prefix.H() <= 0 || !fileName.StartsWith(prefix.w(), System.StringComparison.Ordinal);
					if (!skip)
					{
						fileName = StringUtil.AF(fileName, prefix.H());
					}
					sink.m(fileName, isFolder, size, source.FormatTime(uploadTimestamp), "");
				}
			}
		}

		public void WriteIndex(string first, string second, string third, string fourth)
		{
		}

		public void WriteOffset(int partNumber, string contentSha1, long contentLength, long uploadTimestamp, string fileId)
		{
		}
	}
}

/*
 * Maps paths onto bucket and file-name calls of the base FileStorageClient, passing each path
 * through TrimSlashes and then ParameterizedRequest.xJ. ResolveBucketId turns a bucket name into
 * an id. It first checks a cache kept in two parallel StringLists. On a miss it lists all buckets
 * and caches each entry it walks past until it finds a match. Listings page while V of the
 * pagination key is above zero, and delimiter and name filters are cleared in finally blocks.
 * isBusy is raised while Download resolves its bucket, so S3Listener skips the bucket entries that
 * resolving may report.
 */
namespace ConnectionProperties
{
	internal sealed class BucketStorageClient : FileStorageClient
	{
		public bool isBusy;

		/// <summary>
		/// A single scratch buffer that every TrimSlashes call reloads, so overlapping calls on one
		/// instance would share it.
		/// </summary>
		private TextBuilder pathBuffer = new TextBuilder();

		private DateFormatter2 dateFormatter = new DateFormatter2();

		private TextBuilder timeText = new TextBuilder();

		/// <summary>
		/// Parallel to bucketNames: index i here is the id for the name at index i there. Additions
		/// and removals always happen at matching positions.
		/// </summary>
		private StringList bucketIds = new StringList();

		private StringList bucketNames = new StringList();

		public BucketStorageClient(object owner, object context) : base(owner, context)
		{
			isBusy = false;
		}

		/// <summary>
		/// For a timestamp of 0, returns timeText.w() right after timeText.a(), with no formatting.
		/// A nonzero value is formatted with the pattern. If formatting throws,
		/// timeText.r(timestamp) is used instead.
		/// </summary>
		public string FormatTime(long timestamp)
		{
			timeText.a();
			string result;
			bool hasValue = timestamp != 0L;
			if (hasValue)
			{
				try
				{
					dateFormatter.w(timestamp);
					dateFormatter.D(timeText, "yyyy-MM-ddTHH:mm:ss.xxx'Z'");
				}
				catch (System.Exception)
				{
					timeText.r(timestamp);
				}
				result = timeText.w();
			}
			else
			{
				result = timeText.w();
			}
			return result;
		}

		/// <summary>
		/// Loads path into pathBuffer, applies z(1) when Gl("/") holds and a(0, H() - 1) when
		/// GC("/") holds, each at most once, and returns the buffer text.
		/// </summary>
		private string TrimSlashes(string path)
		{
			pathBuffer.B(path);
			string result;
			bool check = pathBuffer.Gl("/");
			if (check)
			{
				pathBuffer.z(1);
			}
			check = pathBuffer.GC("/");
			if (check)
			{
				pathBuffer.a(0, pathBuffer.H() - 1);
			}
			result = pathBuffer.w();
			return result;
		}

		/// <summary>
		/// Skips a name when V(bucketName) is 0 or y("/", bucketName) is 0. A name for which
		/// bucketNames.u already returns 0 or more is not added again, so each name keeps the first
		/// id cached for it.
		/// </summary>
		private void CacheBucket(string bucketName, string bucketId)
		{
			bool check = (V(bucketName) != 0 && y("/", bucketName) != 0);
			if (check)
			{
				bucketName = TrimSlashes(bucketName);
				check = bucketNames.u(bucketName) >= 0;
				if (!check)
				{
					bucketNames.a(bucketName);
					bucketIds.a(bucketId);
				}
			}
		}

		/// <summary>
		/// Searches bucketIds, not names, and removes the name and id at the found index together,
		/// keeping both lists aligned.
		/// </summary>
		private void RemoveCachedBucket(string bucketId)
		{
			int index = bucketIds.u(bucketId);
			bool found = index > -1;
			if (found)
			{
				bucketNames.N(index);
				bucketIds.N(index);
			}
		}

		/// <summary>
		/// Leaves bucketId untouched and returns false for names rejected by the same V/y test that
		/// CacheBucket uses. On a hit, it writes the cached id into bucketId.
		/// </summary>
		private bool TryGetCachedBucketId(string bucketName, TextBuilder bucketId)
		{
			int index;
			bool found;
			bool check = (V(bucketName) != 0 && y("/", bucketName) != 0);
			if (!check)
			{
				found = false;
			}
			else
			{
				bucketName = TrimSlashes(bucketName);
				index = bucketNames.u(bucketName);
				check = index > -1;
				if (check)
				{
					bucketId.B(bucketIds.X(index));
					found = true;
				}
				else
				{
					found = false;
				}
			}
			return found;
		}

		/// <summary>
		/// Callers pass bucket.w() and bucket itself, so on success the builder's text changes from
		/// the name to the id. The name was already copied into trimmed before bucketId is written.
		/// On a miss, every bucket listed before the match is cached. If nothing matches, bucketId
		/// gets a() and error 604 names the bucket.
		/// </summary>
		private void ResolveBucketId(string bucketName, TextBuilder bucketId)
		{
			TextBuilder trimmed = new TextBuilder();
			trimmed.B(TrimSlashes(bucketName));
			bool check = TryGetCachedBucketId(trimmed.w(), bucketId);
			if (!check)
			{
				TextBuilder bucket = new TextBuilder();
				TextBuilder fileName = new TextBuilder();
				ParameterizedRequest.xJ(trimmed.w(), bucket, fileName, true);
				ListBuckets();
				bool found = false;
				int index = 0;
				while (index < GetBuckets().Count)
				{
					LabelState entry = (LabelState)GetBuckets()[index];
					CacheBucket(entry.GetThird(), entry.GetFirst());
					check = !bucket.GJ(entry.GetThird());
					if (!check)
					{
						bucketId.B(entry.GetFirst());
						found = true;
						break;
					}
					index++;
				}
				check = found;
				if (!check)
				{
					bucketId.a();
					TextBuilder message = new TextBuilder();
					message.B("Bucket not found: ");
					message.G(bucket.w());
					throw new EdiException(604, message.w());
				}
			}
		}

		/// <summary>
		/// Resolves the bucket id and calls DeleteAllFileVersions with the file name. The listing
		/// delimiter that Download sets goes through base.SetDelimiter, not through this method.
		/// </summary>
		public void SetDelimiter(string path)
		{
			TextBuilder bucket = new TextBuilder();
			TextBuilder fileName = new TextBuilder();
			path = TrimSlashes(path);
			ParameterizedRequest.xJ(path, bucket, fileName, true);
			ResolveBucketId(bucket.w(), bucket);
			DeleteAllFileVersions(bucket.w(), fileName.w());
		}

		/// <summary>
		/// Passes the bucket name as given, not a resolved id, to DownloadFileByName.
		/// </summary>
		public void SetApplicationKeyId(string path)
		{
			TextBuilder bucket = new TextBuilder();
			TextBuilder fileName = new TextBuilder();
			path = TrimSlashes(path);
			ParameterizedRequest.xJ(path, bucket, fileName, true);
			DownloadFileByName(bucket.w(), fileName.w());
		}

		public void Download(string path, bool recursive)
		{
			TextBuilder bucket = new TextBuilder();
			TextBuilder prefix = new TextBuilder();
			path = TrimSlashes(path);
			ParameterizedRequest.xJ(path, bucket, prefix, true);
			bool check = bucket.H() != 0;
			if (!check)
			{
				ListBuckets();
				return;
			}
			try
			{
				// The finally lowers isBusy even when ResolveBucketId throws "Bucket not found".
				isBusy = true;
				ResolveBucketId(bucket.w(), bucket);
			}
			finally
			{
				isBusy = false;
			}
			check = recursive;
			if (!check)
			{
				base.SetDelimiter("/");
			}
			check = prefix.H() > 0;
			if (!check)
			{
			}
			else
			{
				check = !prefix.GC("/");
				if (!check)
				{
				}
				else
				{
					prefix.G("/");
				}
				TestPath(prefix.w());
			}
			try
			{
				do
				{
					ListFileNamesInBucket(bucket.w());
					check = V(GetPaginationKey()) > 0;
				}
				while (check);
			}
			finally
			{
				// Resets the delimiter and passes "" to TestPath and HasName, so a failed or
				// finished listing leaves no filter for the next call.
				base.SetDelimiter("");
				TestPath("");
				HasName("");
			}
		}

		/// <summary>
		/// With an empty file name, CreateBucket runs and its returned id is cached under the name,
		/// so later ResolveBucketId calls for it need no listing. Otherwise "/" is appended unless
		/// fileName.GC("/") holds, and UploadFile receives the resolved id.
		/// </summary>
		public void RemoveItem(string path)
		{
			TextBuilder bucket = new TextBuilder();
			TextBuilder fileName = new TextBuilder();
			path = TrimSlashes(path);
			ParameterizedRequest.xJ(path, bucket, fileName, true);
			bool check = fileName.H() != 0;
			string bucketId;
			if (!check)
			{
				bucketId = CreateBucket(bucket.w(), "");
				CacheBucket(bucket.w(), bucketId);
				return;
			}
			check = !fileName.GC("/");
			if (!check)
			{
			}
			else
			{
				fileName.G("/");
			}
			ResolveBucketId(bucket.w(), bucket);
			UploadFile(bucket.w(), fileName.w());
		}

		public void MoveItem(string path)
		{
			TextBuilder bucket = new TextBuilder();
			TextBuilder fileName = new TextBuilder();
			path = TrimSlashes(path);
			ParameterizedRequest.xJ(path, bucket, fileName, true);
			ResolveBucketId(bucket.w(), bucket);
			bool check = fileName.H() != 0;
			SpanState file;
			int index;
			if (!check)
			{
				// Without a file name, every listed version is removed from the last entry to the
				// first. Entries whose GetText() makes y("start", ...) zero go to CancelLargeFile,
				// and the rest go to DeleteFileVersion. Then the bucket itself is deleted.
				do
				{
					ListFileVersionsInBucket(bucket.w());
					check = V(GetAllowedCapabilities()) > 0;
				}
				while (check);
				file = null;
				index = GetFiles().Count - 1;
				while (index >= 0)
				{
					file = (SpanState)GetFiles()[index];
					check = !(y("start", file.GetText()) == 0);
					if (!check)
					{
						CancelLargeFile(file.GetKind());
					}
					else
					{
						DeleteFileVersion(file.GetKind());
					}
					index--;
				}
				DeleteBucket(bucket.w());
				// bucket holds the resolved id at this point, which matches RemoveCachedBucket's
				// search of bucketIds.
				RemoveCachedBucket(bucket.w());
				return;
			}
			check = !fileName.GC("/");
			if (!check)
			{
			}
			else
			{
				fileName.G("/");
			}
			DeleteAllFileVersions(bucket.w(), fileName.w());
		}

		public void Upload(string path, bool overwrite)
		{
			TextBuilder bucket = new TextBuilder();
			TextBuilder fileName = new TextBuilder();
			path = TrimSlashes(path);
			ParameterizedRequest.xJ(path, bucket, fileName, true);
			// When overwrite is true, TryDeleteFile is never called. When it is false, a true
			// result from TryDeleteFile on the bucket name raises 608 before the id is resolved.
			bool check = overwrite || !TryDeleteFile(bucket.w(), fileName.w());
			if (!check)
			{
				throw new EdiException(608, "Item with the same name already exists.");
			}
			ResolveBucketId(bucket.w(), bucket);
			UploadFile(bucket.w(), fileName.w());
		}

		public void CopyItem(string sourcePath, string destinationPath)
		{
			TextBuilder sourceBucket = new TextBuilder();
			TextBuilder sourceName = new TextBuilder();
			TextBuilder destinationBucket = new TextBuilder();
			TextBuilder destinationName = new TextBuilder();
			// Only sourcePath goes through TrimSlashes; destinationPath is passed to xJ as given.
			sourcePath = TrimSlashes(sourcePath);
			ParameterizedRequest.xJ(sourcePath, sourceBucket, sourceName, true);
			ParameterizedRequest.xJ(destinationPath, destinationBucket, destinationName, true);
			ResolveBucketId(destinationBucket.w(), destinationBucket);
			ResolveBucketId(sourceBucket.w(), sourceBucket);
			bool check;
			do
			{
				ListFileNamesInBucket(sourceBucket.w());
				check = V(GetPaginationKey()) > 0;
			}
			while (check);
			// Scans the listed files from last to first. The first whose GetLabel() makes
			// y(sourceName, ...) zero replaces sourceName with its GetKind(); when none matches,
			// CopyFile receives the plain name.
			SpanState file = null;
			int index = GetFiles().Count - 1;
			while (index >= 0)
			{
				file = (SpanState)GetFiles()[index];
				check = (y(sourceName.w(), file.GetLabel()) == 0);
				if (check)
				{
					sourceName.B(file.GetKind());
					break;
				}
				index--;
			}
			CopyFile(sourceName.w(), destinationBucket.w(), destinationName.w());
		}
	}
}

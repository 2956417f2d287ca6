/*
 * Passes each path to ParameterizedRequest.xJ with two fresh TextBuilders and treats the first as
 * the container and the second as the name. It selects the container with SetContainerName and
 * then makes one call on the base BlobClient for each public method. Download and MoveItem page
 * their listings, calling ListBlobs or ListContainers again while V of the returned marker is
 * above zero. They set the delimiter, prefix and store-prefix-list options first and clear them in
 * finally blocks. The public isBusy flag is raised around BlobExists and the MoveItem listing, and
 * PrefixAwareListener reads it to drop entries produced by those internal calls.
 */
namespace ConnectionProperties
{
	internal sealed class BlobStorageClient : BlobClient
	{
		/// <summary>
		/// Set to true only around internal calls whose results PrefixAwareListener must ignore,
		/// and set back to false after each one.
		/// </summary>
		public bool isBusy;

		public BlobStorageClient(object owner, object context) : base(owner, context)
		{
			isBusy = false;
		}

		/// <summary>
		/// Returns true when LoadBlobState returns normally and false when it throws EdiException;
		/// exceptions of any other type propagate to the caller.
		/// </summary>
		private bool BlobExists(string blobName)
		{
			bool exists = false;
			isBusy = true;
			try
			{
				this.LoadBlobState(blobName);
				exists = true;
			}
			catch (EdiException)
			{
			}
			isBusy = false;
			bool result = exists;
			return result;
		}

		/// <summary>
		/// Raises error 604 when container.H() is 0, so every method that calls this rejects a path
		/// with no container part before any request is sent.
		/// </summary>
		private void SelectContainer(TextBuilder container)
		{
			bool specified = container.H() != 0;
			if (!specified)
			{
				throw new EdiException(604, "RemotePath must be specified.");
			}
			SetContainerName(container.w());
		}

		public void CreateFolder(string path)
		{
			TextBuilder container = new TextBuilder();
			TextBuilder name = new TextBuilder();
			ParameterizedRequest.xJ(path, container, name, true);
			SelectContainer(container);
			bool hasName = name.H() != 0;
			if (!hasName)
			{
				throw new EdiException(604, "Invalid file name.");
			}
			// Because an empty name was rejected above, DeleteBlob is only reached with a name
			// whose H() is nonzero.
			DeleteBlob(name.w(), 0);
		}

		public void CreateFile(string path)
		{
			TextBuilder container = new TextBuilder();
			TextBuilder name = new TextBuilder();
			ParameterizedRequest.xJ(path, container, name, true);
			SelectContainer(container);
			bool hasName = name.H() != 0;
			if (!hasName)
			{
				throw new EdiException(604, "Invalid file name.");
			}
			DownloadBlob(name.w());
		}

		/// <summary>
		/// A missing container part is not an error here: it lists containers instead. With a
		/// container, a non-recursive call uses "/" as the delimiter, and a nonempty prefix gets
		/// "/" appended when prefix.GC("/") is false.
		/// </summary>
		public void Download(string path, bool recursive)
		{
			TextBuilder container = new TextBuilder();
			TextBuilder prefix = new TextBuilder();
			ParameterizedRequest.xJ(path, container, prefix, true);
			bool check = container.H() == 0;
			if (!check)
			{
				SetContainerName(container.w());
				check = recursive;
				if (!check)
				{
					SetDelimiter("/");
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
					SetPrefix(prefix.w());
					SetStorePrefixList(true);
				}
				try
				{
					do
					{
						ListBlobs();
						check = V(GetMarker()) > 0;
					}
					while (check);
				}
				finally
				{
					// Runs in finally, so an exception during paging still leaves delimiter,
					// prefix and the stored prefix list unset for the next call on this client.
					SetDelimiter("");
					SetPrefix("");
					SetStorePrefixList(false);
				}
			}
			else
			{
				do
				{
					ListContainers();
					check = V(GetContainerMarker()) > 0;
				}
				while (check);
			}
		}

		/// <summary>
		/// With an empty name, the path is treated as the container alone and CreateContainer runs.
		/// Otherwise "/" is appended unless name.GC("/") holds, and CreateBlob is called with 0 and
		/// -1.
		/// </summary>
		public void RemoveItem(string path)
		{
			TextBuilder container = new TextBuilder();
			TextBuilder name = new TextBuilder();
			ParameterizedRequest.xJ(path, container, name, true);
			SelectContainer(container);
			bool check = name.H() != 0;
			if (!check)
			{
				CreateContainer();
				return;
			}
			check = !name.GC("/");
			if (!check)
			{
			}
			else
			{
				name.G("/");
			}
			CreateBlob(name.w(), 0, -1L);
		}

		public void MoveItem(string path)
		{
			TextBuilder container = new TextBuilder();
			TextBuilder name = new TextBuilder();
			ParameterizedRequest.xJ(path, container, name, true);
			SelectContainer(container);
			bool check = name.H() != 0;
			string blobName;
			int index;
			if (!check)
			{
				DeleteContainer();
				return;
			}
			check = !name.GC("/");
			if (!check)
			{
			}
			else
			{
				name.G("/");
			}
			// Keeps PrefixAwareListener from forwarding the entries this internal listing reports;
			// the finally lowers the flag even if ListBlobs throws.
			isBusy = true;
			try
			{
				SetPrefix(name.w());
				do
				{
					ListBlobs();
					check = V(GetMarker()) > 0;
				}
				while (check);
			}
			finally
			{
				isBusy = false;
				SetPrefix("");
			}
			blobName = null;
			index = 0;
			// Deletes every entry held by GetBlobs whose Prefix() makes name.GJ false, then
			// deletes name itself last.
			while (index < GetBlobs().Count)
			{
				blobName = ((TransferState2)GetBlobs()[index]).Prefix();
				check = !name.GJ(blobName);
				if (!check)
				{
				}
				else
				{
					DeleteBlob(blobName, 0);
				}
				index++;
			}
			DeleteBlob(name.w(), 0);
		}

		public void Upload(string path)
		{
			TextBuilder container = new TextBuilder();
			TextBuilder name = new TextBuilder();
			ParameterizedRequest.xJ(path, container, name, true);
			SelectContainer(container);
			bool check = name.H() != 0;
			if (!check)
			{
				throw new EdiException(604, "Cannot upload files to the root of an AzureBlob account.");
			}
			// The existence probe runs only when eej is false; when eej is true, an existing blob
			// is not checked for and CreateBlob goes ahead.
			check = !eej && BlobExists(name.w());
			if (check)
			{
				throw new EdiException(608, "Item with the same name already exists.");
			}
			CreateBlob(name.w(), 0, -1L);
		}

		public void CommitBlockList(string sourcePath, string destinationPath)
		{
			TextBuilder sourceContainer = new TextBuilder();
			TextBuilder sourceName = new TextBuilder();
			TextBuilder destinationContainer = new TextBuilder();
			TextBuilder destinationName = new TextBuilder();
			ParameterizedRequest.xJ(sourcePath, sourceContainer, sourceName, true);
			ParameterizedRequest.xJ(destinationPath, destinationContainer, destinationName, true);
			// The destination container is selected first and the source second, so the source
			// container is the one left set when CopyBlob runs. The destination container name is
			// passed to CopyBlob explicitly.
			SelectContainer(destinationContainer);
			SelectContainer(sourceContainer);
			bool check = sourceName.H() != 0;
			if (!check)
			{
				throw new EdiException(604, "Invalid file name.");
			}
			check = destinationName.H() != 0;
			if (!check)
			{
				throw new EdiException(604, "Invalid file name.");
			}
			CopyBlob(sourceName.w(), destinationName.w(), destinationContainer.w());
		}
	}
}

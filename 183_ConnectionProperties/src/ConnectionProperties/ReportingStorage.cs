/*
 * Wraps base storage-client operations behind path-taking methods and passes each received chunk
 * to an optional handler. Open and Initialize delete the resource at the path, Append creates a
 * folder, Import copies it, and WriteEntry moves it. LoadArchive fills a new entry with the path's
 * metadata, makes it the only entry, then downloads.
 */
using System.Data.Common;
using System.Security;
using System.Windows.Forms;

namespace ConnectionProperties
{
	internal sealed class ReportingStorage : DropboxFilesClient
	{
		private ChunkHandler handler;
		public ReportingStorage(object owner, object settings, ChunkHandler chunkHandler) : base(owner, settings)
		{
			this.handler = chunkHandler;
		}
		protected internal override void OnChunk(MutableString chunk)
		{
			// With no handler, chunks are dropped without error.
			bool noHandler = this.handler == null;
			if (!noHandler)
			{
				this.handler.v(chunk);
			}
		}
		public void Open(string path)
		{
			this.DeleteResource(path);
		}
		public void LoadArchive(string path)
		{
			ArchiveEntry entry = new ArchiveEntry();
			GetMetadata(path, entry);
			// Clearing first leaves exactly one entry in the list.
			GetEntries().Clear();
			GetEntries().Add(entry);
			DownloadResource(path);
		}
		public bool TryLoad(string path)
		{
			ArchiveEntry entry = new ArchiveEntry();
			bool found;
			try
			{
				GetMetadata(path, entry);
				found = true;
			}
			catch (PgpException)
			{
				// Only PgpException becomes false; any other exception from GetMetadata reaches
				// the caller.
				found = false;
			}
			return found;
		}
		public void ReadAll(string path)
		{
			bool hasMore;
			do
			{
				this.ListFolderContents(path);
				// Listing repeats until MeasureLength of the list-folder source returns zero or
				// less.
				hasMore = MeasureLength(this.GetListFolderSource()) > 0;
			}
			while (hasMore);
		}
		public void Append(string path)
		{
			this.CreateFolder(path);
		}
		public void Initialize(string path)
		{
			Open(path);
		}
		public void WriteEntry(string path, string newName)
		{
			ByteBuffer2 target = new ByteBuffer2();
			target.O(path);
			target.Q(0, target.Ds('/') + 1);
			target.j(newName);
			MoveResource(path, target.a());
		}
		public void Prepare(string path)
		{
			U(true);
			JA(5242880);
			this.UploadFile(path);
		}
		public void Import(string source, string destination)
		{
			this.CopyResource(source, destination);
		}
	}
}

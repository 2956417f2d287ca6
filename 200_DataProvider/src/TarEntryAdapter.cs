/*
 * Adapts a TarComponent to the IArchiveReader calls used by TarArchiveReader. OpenArchive maps to
 * SaveTo, SetTempDirectory to SetRootFolder, SelectEntry to ExtractTo, Reset to
 * InitializeOperation and SetCompressed to SetStreamingOutput. Each of these rethrows
 * ArchiveException as AbortException. The On methods forward progress notifications to the
 * callbacks given at construction and do nothing without them. The parameterless constructor
 * supplies none.
 */
using System;

namespace DataProvider
{

	class TarEntryAdapter : ArchiveHost, IBlockWriter, IDisposable {
		public TarEntryAdapter() : this(null) {
		}
		public TarEntryAdapter(TarCallbacks callbacks) : this(callbacks, null)
		{
		}
		private TarComponent tarComponent = null;
		private TarCallbacks tarCallbacks = null;
		public TarEntryAdapter(TarCallbacks callbacks, System.Object owner) : base() {
			tarCallbacks = callbacks;
			try {
				// With no owner, the adapter itself is passed. The archive path and folders start
				// empty until OpenArchive and SetTempDirectory set them, and an ArchiveException
				// raised here is not rethrown.
				tarComponent = new TarComponent(this, owner == null ? this : owner);
				{
					tarComponent.SaveTo("");
					tarComponent.SetTargetFolder("");
					tarComponent.SetRootFolder("");
					tarComponent.SetPersistent(true);
                    tarComponent.SetRecurseSubfolders(true);
					{
						// The compressed flag starts false; TarArchiveReader turns it on through
						// SetCompressed for Tar_Gzip.
						tarComponent.SetStreamingOutput(false);
					}
				}
			}
			catch (ArchiveException) {
			}
		}
		public void Dispose() {
			if (tarComponent != null) {
				{
					tarComponent.Dispose();
					// Clearing the field makes a second Dispose do nothing.
					tarComponent = null;
				}
			}
		}
		public void OpenArchive(System.String path) {
			try {
				tarComponent.SaveTo(path);
			}
			catch (ArchiveException ex) {
				throw new AbortException(ex);
			}
		}
        public void SetTempDirectory(System.String path) {
			try {
				tarComponent.SetRootFolder(path);
			}
			catch (ArchiveException ex) {
				throw new AbortException(ex);
			}
		}
		public int EntryCount() {
			// The entry list is read from the component on every call, and callers evaluate
			// EntryCount on each loop pass.
			int count = tarComponent.GetEntries().Count;
			return count;
		}
		public System.String GetEntryName(int index) {
			// An entry that is not an ArchiveItem throws InvalidCastException; the name comes from
			// its d().
			System.String name = ((ArchiveItem)tarComponent.GetEntries()[index]).d();
			return name;
		}
		public void SetCompressed(bool compressed) {
			try {
                tarComponent.SetStreamingOutput(compressed);
			}
			catch (ArchiveException ex) {
				throw new AbortException(ex);
			}
		}
		public System.String ReadText(System.String fileExtension) {
			try {
				return tarComponent.cJ(fileExtension);
			}
			catch (ArchiveException ex) {
				throw new AbortException(ex);
			}
		}
		public void SelectEntry(System.String path) {
			try {
				// Callers set the folder first through SetTempDirectory, which maps to
				// SetRootFolder.
				tarComponent.ExtractTo(path);
			}
			catch (ArchiveException ex) {
				throw new AbortException(ex);
			}
		}
		public void Reset() {
			try {
				tarComponent.InitializeOperation();
			}
			catch (ArchiveException ex) {
				throw new AbortException(ex);
			}
		}
		public virtual void OnPartFlags(int tarFileNumber, System.Boolean[] tarEntries) {
			if (tarCallbacks != null) {
				tarCallbacks.I(tarFileNumber, tarEntries);
			}
		}
		public virtual void OnPartIndex(int fileNr) {
			if (tarCallbacks != null) {
				tarCallbacks.p(fileNr);
			}
		}
		public virtual void OnPartDetail(System.String totalFileSize, int numbTarFiles, int partCount, System.String ranges, bool[] flags) {
			if (tarCallbacks != null) {
				tarCallbacks.d(totalFileSize, numbTarFiles, partCount, ranges, flags);
			}
		}
		public virtual void OnPartList(System.String[] paths, System.Boolean[] states) {
			if (tarCallbacks != null) {
				tarCallbacks.O(paths, states);
			}
		}
		public virtual void OnPartBlock(System.Byte[] array, System.String destinationFolderPath, long position, int offset) {
			if (tarCallbacks != null) {
				tarCallbacks.I(array, destinationFolderPath, position, offset);
			}
		}
    }
}

/*
 * Adapts an ArchiveComponentBase to the IArchiveReader calls used by ZipArchiveReader. OpenArchive
 * maps to SaveTo, SetTempDirectory to SetRootFolder, SelectEntry to ExtractTo and Reset to
 * InitializeOperation, each rethrowing ArchiveException as AbortException. The On methods and
 * NotifyEntryLists forward notifications to the callbacks given at construction and do nothing
 * without them. The parameterless constructor supplies none.
 */
using System;

namespace DataProvider
{


	class ZipEntryAdapter : IExtendedBlockWriter, IBlockWriter, IDisposable {
		public ZipEntryAdapter() : this(null) {
		}
		public ZipEntryAdapter(ZipCallbacks callbacks) : this(callbacks, null)
		{
		}
		private ArchiveComponentBase zipComponent = null;
		private ZipCallbacks zipCallbacks = null;
		public ZipEntryAdapter(ZipCallbacks callbacks, System.Object owner) : base() {
			zipCallbacks = callbacks;
			try {
				// With no owner, the adapter itself is passed. The archive path and folders start
				// empty until OpenArchive and SetTempDirectory set them, and an ArchiveException
				// raised here is not rethrown.
				zipComponent = new ArchiveComponentBase(this, owner == null ? this : owner);
				{
					zipComponent.SaveTo("");
					zipComponent.bhh(4);
					zipComponent.U(0);
					zipComponent.B(0);
					zipComponent.SetTargetFolder("");
					zipComponent.SetRootFolder("");
					zipComponent.SetPersistent(true);
					zipComponent.x("");
					zipComponent.SetRecurseSubfolders(true);
					zipComponent.n("");
				}
			}
			catch (ArchiveException) {
			}
		}
		public void Dispose() {
			if (zipComponent != null) {
				{
					zipComponent.Dispose();
					// Clearing the field makes a second Dispose do nothing.
					zipComponent = null;
				}
			}
		}
        public void OpenArchive(System.String path) {
			try {
				zipComponent.SaveTo(path);
			}
			catch (ArchiveException ex) {
				throw new AbortException(ex);
			}
		}
		public void SetTempDirectory(System.String path) {
			try {
				zipComponent.SetRootFolder(path);
			}
			catch (ArchiveException ex) {
				throw new AbortException(ex);
			}
		}
		public int EntryCount() {
			// The entry list is read from the component on every call, and callers evaluate
			// EntryCount on each loop pass.
			int count = zipComponent.GetEntries().Count;
			return count;
		}
		public System.String GetEntryName(int index) {
			// An entry that is not a NativeZipEntry throws InvalidCastException; the name comes
			// from its d().
			System.String name = ((NativeZipEntry)zipComponent.GetEntries()[index]).d();
			return name;
		}
		public System.String ReadText(System.String fileExtension) {
			try {
				return zipComponent.cJ(fileExtension);
			}
			catch (ArchiveException ex) {
				throw new AbortException(ex);
			}
		}
		public void SelectEntry(System.String filepath) {
			try {
				// Callers set the folder first through SetTempDirectory, which maps to
				// SetRootFolder.
				zipComponent.ExtractTo(filepath);
			}
			catch (ArchiveException ex) {
				throw new AbortException(ex);
			}
		}
		public void Reset() {
			try {
				zipComponent.InitializeOperation();
			}
			catch (ArchiveException ex) {
				throw new AbortException(ex);
			}
		}
		public virtual void OnPartFlags(int i, System.Boolean[] flags) {
			if (zipCallbacks != null) {
				zipCallbacks.P(i, flags);
			}
		}
		public virtual void OnPartIndex(int fileNr) {
			if (zipCallbacks != null) {
				zipCallbacks.P(fileNr);
			}
		}
		public virtual void OnPartDetail(System.String totalFileSize, int numbTarFiles, int partCount, System.String ranges, bool[] flags) {
			if (zipCallbacks != null) {
				zipCallbacks.P(totalFileSize, numbTarFiles, partCount, ranges, flags);
			}
		}
		public virtual void OnPartList(System.String[] paths, System.Boolean[] states) {
			if (zipCallbacks != null) {
				zipCallbacks.t(paths, states);
			}
		}
		/// <summary>
		/// Only the zip adapter has this notification; it forwards the index and part names to
		/// zipCallbacks.U.
		/// </summary>
		public virtual void NotifyEntryLists(int index, System.String[] archiveParts) {
			if (zipCallbacks != null) {
				zipCallbacks.U(index, archiveParts);
			}
		}
		public virtual void OnPartBlock(System.Byte[] data, System.String absoluteTempFileToWrite, long bytesWritten, int numProcessedBytes) {
			if (zipCallbacks != null) {
				zipCallbacks.P(data, absoluteTempFileToWrite, bytesWritten, numProcessedBytes);
			}
		}
    }
}

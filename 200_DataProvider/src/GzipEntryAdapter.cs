/*
 * Adapts a CompressionComponent to the calls GzipArchiveReader needs. OpenArchive,
 * SetTempDirectory, Reset, CurrentEntryName and SelectDefault each forward to one component
 * method, and an ArchiveException from any of them except CurrentEntryName is rethrown as
 * AbortException. The On methods pass progress notifications to the callbacks given at
 * construction and do nothing without them. The parameterless constructor, which the readers use,
 * supplies none.
 */
using System;

namespace DataProvider
{
    class GzipEntryAdapter : ArchiveProgress, IBlockWriter, IDisposable
    {
		public GzipEntryAdapter() : this(null) {
		}
		public GzipEntryAdapter(GzipCallbacks callbacks) : this(callbacks, null)
		{
		}
		private CompressionComponent gzipComponent = null;
		private GzipCallbacks gzipCallbacks = null;
		public GzipEntryAdapter(GzipCallbacks callbacks, System.Object owner) : base() {
			gzipCallbacks = callbacks;
			try {
				// With no owner, the adapter itself is passed. The component starts with empty
				// settings until OpenArchive supplies a path, and an ArchiveException raised here
				// is not rethrown.
				gzipComponent = new CompressionComponent(this, owner == null ? this : owner);
				{
					gzipComponent.ResetArchive("");
					gzipComponent.bhh(4);
					gzipComponent.SetCompressionMode(0);
					gzipComponent.SetFolderPrefix("");
					gzipComponent.SetOutputPath("");
					gzipComponent.SetEntryName("");
				}
			}
			catch (ArchiveException) {
			}
		}
		public void Dispose() {
			if (gzipComponent != null) {
				{
					gzipComponent.Dispose();
					// Clearing the field makes a second Dispose do nothing.
					gzipComponent = null;
				}
			}
		}
        public void OpenArchive(System.String path) {
			try {
				gzipComponent.ResetArchive(path);
			}
			catch (ArchiveException ex) {
				throw new AbortException(ex);
			}
		}
		public void SetTempDirectory(System.String path) {
			try {
				gzipComponent.SetFolderPrefix(path);
			}
			catch (ArchiveException ex) {
				throw new AbortException(ex);
			}
		}
		public System.String CurrentEntryName() {
			// Errors here are not mapped to AbortException and reach the caller unchanged.
			System.String name = gzipComponent.GetEntryName();
			return name;
		}
		public System.String ReadText(System.String fileExtension) {
			try {
				return gzipComponent.cJ(fileExtension);
			}
			catch (ArchiveException ex) {
				throw new AbortException(ex);
			}
		}
		public void SelectDefault() {
			try {
				gzipComponent.Run();
			}
			catch (ArchiveException ex) {
				throw new AbortException(ex);
			}
		}
		public void Reset() {
			try {
				gzipComponent.Prepare();
			}
			catch (ArchiveException ex) {
				throw new AbortException(ex);
			}
		}
		public virtual void OnPartFlags(int i, System.Boolean[] flags) {
			if (gzipCallbacks != null) {
				gzipCallbacks.P(i, flags);
			}
		}
		public virtual void OnPartIndex(int fileNr) {
			if (gzipCallbacks != null) {
				gzipCallbacks.P(fileNr);
			}
		}
		public virtual void OnPartDetail(System.String totalFileSize, int numbTarFiles, int partCount, System.String ranges, bool[] flags) {
			if (gzipCallbacks != null) {
				gzipCallbacks.P(totalFileSize, numbTarFiles, partCount, ranges, flags);
			}
		}
		public virtual void OnPartList(System.String[] paths, System.Boolean[] states) {
			if (gzipCallbacks != null) {
				gzipCallbacks.t(paths, states);
			}
		}
		public virtual void OnPartBlock(System.Byte[] data, System.String absoluteTempFileToWrite, long bytesWritten, int numProcessedBytes) {
			if (gzipCallbacks != null) {
				gzipCallbacks.M(data, absoluteTempFileToWrite, bytesWritten, numProcessedBytes);
			}
		}
    }
}

namespace DataProvider {
	using System;

	/// <summary>
	/// Adapter around the MimeDocument engine. It converts text using the document's encoding,
	/// exposes the part list, and relays events to the optional handler.
	/// </summary>
	internal class FolderForwarder : IPartListener, IDisposable {
		/**
		 * Create an instance of FolderForwarder
		 */
		public FolderForwarder():this((FolderHandler)null) {
		}
		/**
		 * Create an instance of FolderForwarder
		 */
		public FolderForwarder(FolderHandler handler):this(handler, null) {
		}
		/// <summary>
		/// If the engine cannot be built, the constructor throws AbortException instead of leaving
		/// this null.
		/// </summary>
		private MimeDocument document = null;
		private FolderHandler handler = null;
		/**
		 * Create an instance of FolderForwarder
		 */
		public FolderForwarder(FolderHandler handler, object owner) {
			this.handler = handler;
			try {
				// When no owner is given, this instance serves as the owner.
				document = new MimeDocument(this, owner == null ? this : owner);
				// Boundary, content type, encoding and root name all start empty. A throwing
				// setter skips the rest.
				document.SetBoundary("");
				document.SetContentType("");
				document.SetContentEncoding("");
				document.SetRootName("");
			} catch(ArchiveException ex) {
				if(document == null) {
					throw new AbortException(ex);
				}
			}
		}

		/**
		 * Releases all resources
		 */
		public void Dispose() {
			// Clearing the field lets Dispose be called again without effect.
			bool noDocument = document == null;
			if(!noDocument)	{
				document.Dispose();
				document = null;
			}
		}
		public void WriteEncoded(string text) {
			try {
				// The text is encoded with the document's current encoding name, so that setting
				// must be in place first. Decoding in Describe uses the same name.
				document.SetContentBytes(CryptoHelper.GetBytes(text, document.GetEncodingName()));
			} catch(ArchiveException ex) {
				throw new AbortException(ex);
			}
		}
		public void Commit(string name) {
			try {
				// Despite its name, Commit only sets the root name.
				document.SetRootName(name);
			} catch(ArchiveException ex) {
				throw new AbortException(ex);
			}
		}
		public int Count() {
			int count = document.GetPartList().Count;
			return count;
		}
		public string Describe(int index) {
			try {
				// The index is not checked. Valid values run from 0 to Count() - 1.
				return CryptoHelper.GetString(((MimePart)document.GetPartList()[index]).GetContent(), document.GetEncodingName());
			} catch(ArchiveException ex) {
				throw new AbortException(ex);
			}
		}
		public string Query(string setting) {
			try {
				return document.Config(setting);
			} catch(ArchiveException ex) {
				throw new AbortException(ex);
			}
		}
		public void Flush() {
			try {
				// Flush runs the engine's in-memory processing rather than pushing anything to the
				// handler.
				document.ProcessMemory();
			} catch(ArchiveException ex) {
				throw new AbortException(ex);
			}
		}

		/// <summary>
		/// Events are dropped when the handler is null.
		/// </summary>
		public virtual void PostCode(int code, string text) {
			bool noHandler = handler == null;
			if(!noHandler)	{
				handler.OnCode(code, text);
			}
		}
		public virtual void PostBytes(int code, string text, byte[] data) {
			bool noHandler = handler == null;
			if(!noHandler)	{
				handler.OnBytes(code, text, data);
			}
		}
		public virtual void PostIndex(int index) {
			bool noHandler = handler == null;
			if(!noHandler)	{
				handler.OnIndex(index);
			}
		}
	}
}

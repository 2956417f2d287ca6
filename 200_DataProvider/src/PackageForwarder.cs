namespace DataProvider {
	using System;

	/// <summary>
	/// Adapter around the BerBuffer engine. It holds content bytes and file attributes, wraps
	/// setters to turn engine errors into AbortException, and relays events to the optional
	/// handler.
	/// </summary>
	internal class PackageForwarder : PackageSinkBase, IDisposable {
		/**
		 * Create an instance of PackageForwarder
		 */
		public PackageForwarder():this((PackageHandler)null) {
		}
		/**
		 * Create an instance of PackageForwarder
		 */
		public PackageForwarder(PackageHandler handler):this(handler, null) {
		}
		/// <summary>
		/// If the engine cannot be built, the constructor throws AbortException instead of leaving
		/// this null.
		/// </summary>
		private BerBuffer buffer = null;
		private PackageHandler handler = null;
		/**
		 * Create an instance of PackageForwarder
		 */
		public PackageForwarder(PackageHandler handler, object owner) {
			this.handler = handler;
			try {
				// With no owner given, this instance is used as the owner.
				buffer = new BerBuffer(this, owner == null ? this : owner);
				buffer.SetName("");
				buffer.SetPath("");
				buffer.SetOwner("");
				buffer.SetMode(0);
				// The default permissions are the string "0755", set alongside mode 0, format 1
				// and read-only off. A throwing setter skips the rest.
				buffer.SetPermissions("0755");
				buffer.SetReadOnly(false);
				buffer.SetFormat(1);
			} catch(ArchiveException ex) {
				if(buffer == null) {
					throw new AbortException(ex);
				}
			}
		}

		/**
		 * Release all resource
		 */
		public void Dispose() {
			// Clearing the field makes Dispose idempotent.
			bool noBuffer = buffer == null;
			if(!noBuffer)	{
				buffer.Dispose();
				buffer = null;
			}
		}
		public void Write(byte[] content) {
			try {
				buffer.SetContent(content);
			} catch(ArchiveException ex) {
				throw new AbortException(ex);
			}
		}
		public byte[] ReadBytes() {
			// Unlike the setters, this getter does not convert engine errors into AbortException.
			byte[] content = buffer.GetContent();
			return content;
		}
		public void SetPath(string path) {
			try {
				buffer.SetPath(path);
			} catch(ArchiveException ex) {
				throw new AbortException(ex);
			}
		}
		public void SetMode(int mode) {
			try {
				buffer.SetMode(mode);
			} catch(ArchiveException ex) {
				throw new AbortException(ex);
			}
		}
		public void SetFlag(bool readOnly) {
			try {
				buffer.SetReadOnly(readOnly);
			} catch(ArchiveException ex) {
				throw new AbortException(ex);
			}
		}
		public string Query(string setting) {
			try {
				return buffer.Config(setting);
			} catch(ArchiveException ex) {
				throw new AbortException(ex);
			}
		}
		public void Finish() {
			try {
				// Finish clears the buffer, so content written earlier is gone after this call.
				buffer.Clear();
			} catch(ArchiveException ex) {
				throw new AbortException(ex);
			}
		}

		/// <summary>
		/// Events are dropped when the handler is null.
		/// </summary>
		public virtual void WriteCode(int code, string text) {
			bool noHandler = handler == null;
			if(!noHandler)	{
				handler.OnCode(code, text);
			}
		}
		public virtual void WriteIndex(int index) {
			bool noHandler = handler == null;
			if(!noHandler)	{
				handler.OnIndex(index);
			}
		}
	}
}

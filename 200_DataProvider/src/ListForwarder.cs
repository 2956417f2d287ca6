namespace DataProvider {
	using System;
	using System.IO;

	/// <summary>
	/// Adapter around the ManifestArchive engine. It exposes the entry list and manifest text,
	/// wraps extract and load operations, and relays part events to the optional handler.
	/// </summary>
	internal class ListForwarder : ManifestSettings, IBlockWriter, IDisposable {
		/**
		 * Initializes a new instance of ListForwarder
		 */
		public ListForwarder():this((IBitmapWriter)null) {
		}
		/**
		 * Initializes a new instance of ListForwarder
		 */
		public ListForwarder(IBitmapWriter handler):this(handler, null) {
		}
		/// <summary>
		/// If the engine cannot be built, the constructor throws AbortException instead of leaving
		/// this null.
		/// </summary>
		private ManifestArchive component = null;
		private IBitmapWriter handler = null;
		/**
		 * Initializes a new instance of ListForwarder
		 */
		public ListForwarder(IBitmapWriter handler, object owner) {
			this.handler = handler;
			try {
				// With no owner given, this forwarder acts as the owner.
				component = new ManifestArchive(this, owner == null ? this : owner);
				component.SaveTo("");
				// The compression level is fixed at 4. Persistent mode and subfolder recursion are
				// switched on, and all path and content values start empty. If a setter throws,
				// the later ones are skipped.
				component.SetCompressionLevel(4);
				component.SetTargetFolder("");
				((ArchiveOperation)component).SetRootFolder("");
				component.SetManifestContent("");
				((ArchiveOperation)component).SetPersistent(true);
				component.SetRecurseSubfolders(true);
			} catch(ArchiveException ex) {
				if(component == null) {
					throw new AbortException(ex);
				}
			}
		}

		/**
		 * Releases all resources
		 */
		public void Dispose() {
			// Nulling the field after disposal makes repeated Dispose calls a no-op.
			bool noComponent = component == null;
			if(!noComponent)	{
				component.Dispose();
				component = null;
			}
		}
		public int Count() {
			int count = component.GetEntries().Count;
			return count;
		}
		public string GetItem(int index) {
			// The index goes straight to the entry list with no bounds check. Any valid range is 0
			// to Count() - 1.
			string name = ((ArchiveEntry)component.GetEntries()[index]).GetFileName();
			return name;
		}
		public string Current() {
			string content = component.GetManifestContent();
			return content;
		}
		public string Search(string setting) {
			try {
				return component.Config(setting);
			} catch(ArchiveException ex) {
				throw new AbortException(ex);
			}
		}
		public void Select(string path) {
			try {
				// Engine failures during extract, reload and load are rethrown as AbortException.
				component.ExtractTo(path);
			} catch(ArchiveException ex) {
				throw new AbortException(ex);
			}
		}
		public void Reset() {
			try {
				component.LoadManifestText();
			} catch(ArchiveException ex) {
				throw new AbortException(ex);
			}
		}
		public void Load(Stream stream) {
			try {
				// This cast throws InvalidCastException for any Stream that is not a
				// StreamWrapper. That exception is not wrapped in AbortException.
				component.LoadFrom((StreamWrapper)stream);
			} catch(ArchiveException ex) {
				throw new AbortException(ex);
			}
		}
		/// <summary>
		/// The part events are dropped when no handler is attached.
		/// </summary>
		public virtual void OnPartFlags(int index, bool[] flags) {
			bool noHandler = handler == null;
			if(!noHandler)	{
				handler.WritePartFlags(index, flags);
			}
		}
		public virtual void OnPartIndex(int index) {
			bool noHandler = handler == null;
			if(!noHandler)	{
				handler.WritePartIndex(index);
			}
		}
		public virtual void OnPartDetail(string name, int index, int count, string text, bool[] flags) {
			bool noHandler = handler == null;
			if(!noHandler)	{
				handler.WritePartDetail(name, index, count, text, flags);
			}
		}
		public virtual void OnPartList(string[] names, bool[] flags) {
			bool noHandler = handler == null;
			if(!noHandler)	{
				handler.WritePartList(names, flags);
			}
		}
		public virtual void OnPartBlock(byte[] data, string name, long position, int length) {
			bool noHandler = handler == null;
			if(!noHandler)	{
				handler.WritePartBlock(data, name, position, length);
			}
		}
	}
}

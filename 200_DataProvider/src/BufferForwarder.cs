namespace DataProvider {
	using System;

	/// <summary>
	/// Adapter around the GisbSenderOptions engine. It applies zero and empty defaults, passes
	/// configuration fetches through, and relays events to the optional handler.
	/// </summary>
	internal class BufferForwarder : BufferSinkBase, IEdiConfigurable, IDisposable {
		/**
		 * Initializes a new instance of BufferForwarder
		 */
		public BufferForwarder():this((BufferHandler)null) {
		}
		/**
		 * Initializes a new instance of BufferForwarder
		 */
		public BufferForwarder(BufferHandler handler):this(handler, null) {
		}
		/// <summary>
		/// If the engine cannot be built, the constructor throws AbortException instead of leaving
		/// this null.
		/// </summary>
		private GisbSenderOptions component = null;
		private BufferHandler handler = null;
		/**
		 * Initializes a new instance of BufferForwarder
		 */
		public BufferForwarder(BufferHandler handler, object owner) {
			this.handler = handler;
			try {
				// If owner is null, this instance is used in its place.
				this.component = new GisbSenderOptions(this, owner == null ? this : owner);
				// A failing setter aborts the remaining defaults, but the engine is kept.
				this.component.SetMode(0);
				this.component.SetIdentifier("");
				this.component.SetLevel(0);
			} catch(ArchiveException ex) {
				if(this.component == null) {
					throw new AbortException(ex);
				}
			}
		}

		/**
		 * Releases all resources
		 */
		public void Dispose() {
			// Clearing the field lets Dispose be called more than once.
			bool noComponent = this.component == null;
			if(!noComponent)	{
				this.component.Dispose();
				this.component = null;
			}
		}
		public string Fetch(string setting) {
			try {
				return this.component.Config(setting);
			} catch(ArchiveException ex) {
				throw new AbortException(ex);
			}
		}
		/// <summary>
		/// Events are dropped when no handler is attached.
		/// </summary>
		public virtual void PutCode(int code, string text) {
			bool noHandler = handler == null;
			if(!noHandler)	{
				handler.OnCode(code, text);
			}
		}
		public virtual void PutBytes(byte[] data) {
			bool noHandler = handler == null;
			if(!noHandler)	{
				handler.OnBytes(data);
			}
		}
		public virtual void PutRecord(int code, string first, int index, string second, string third, string fourth, int count) {
			bool noHandler = handler == null;
			if(!noHandler)	{
				handler.OnRecord(code, first, index, second, third, fourth, count);
			}
		}
	}
}

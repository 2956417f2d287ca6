namespace DataProvider {
	using System;

	/// <summary>
	/// Adapter around the TransferServer engine. It starts the server inactive, passes
	/// configuration lookups through, and relays events to the optional handler.
	/// </summary>
	internal class TableForwarder : ServerEventSink, IBufferWriter2, IDisposable {
		/**
		 * Create an instance of TableForwarder
		 */
		public TableForwarder():this((TableHandler)null) {
		}
		/**
		 * Create an instance of TableForwarder
		 */
		public TableForwarder(TableHandler handler):this(handler, null) {
		}
		/// <summary>
		/// If the engine cannot be built, the constructor throws AbortException instead of leaving
		/// this null.
		/// </summary>
		private TransferServer server = null;
		private TableHandler handler = null;
		/**
		 * Create an instance of TableForwarder
		 */
		public TableForwarder(TableHandler handler, object owner) {
			this.handler = handler;
			try {
				// If owner is null, this forwarder is passed in its place.
				server = new TransferServer(this, owner == null ? this : owner);
				// The server starts with mode 0, SSL off, port 0 and inactive, so it does not
				// listen until someone sets it active. A throwing setter skips the later ones.
				server.SetMode(0);
				server.SetSslEnabled(false);
				server.SetLocalPort(0);
				server.SetActive(false);
			} catch(ArchiveException ex) {
				if(server == null) {
					throw new AbortException(ex);
				}
			}
		}

		/**
		 * Releases all resources
		 */
		public void Dispose() {
			// Clearing the field makes a second Dispose call harmless.
			bool noServer = server == null;
			if(!noServer)	{
				server.Dispose();
				server = null;
			}
		}
		public string Find(string setting) {
			try {
				return server.Config(setting);
			} catch(ArchiveException ex) {
				throw new AbortException(ex);
			}
		}
		/// <summary>
		/// Each method only relays to its handler counterpart. The names Remove, Drop and Store
		/// describe the event, not an action taken here. All of these are no-ops without a handler.
		/// </summary>
		public virtual void ToggleFlag(string name, bool flag) {
			bool noHandler = handler == null;
			if(!noHandler)	{
				handler.OnToggle(name, flag);
			}
		}
		public virtual void SetFlagArray(string name, bool[] flags) {
			bool noHandler = handler == null;
			if(!noHandler)	{
				handler.OnFlagArray(name, flags);
			}
		}
		public virtual void SetCounted(string name, int count, string text) {
			bool noHandler = handler == null;
			if(!noHandler)	{
				handler.OnCounted(name, count, text);
			}
		}
		public virtual void SetCountedFlags(string name, int count, bool[] flags) {
			bool noHandler = handler == null;
			if(!noHandler)	{
				handler.OnCountedFlags(name, count, flags);
			}
		}
		public virtual void SetCountedText(string name, int count, string text) {
			bool noHandler = handler == null;
			if(!noHandler)	{
				handler.OnCountedText(name, count, text);
			}
		}
		public virtual void RemoveKey(string name) {
			bool noHandler = handler == null;
			if(!noHandler)	{
				handler.OnRemoveKey(name);
			}
		}
		public virtual void RemoveCounted(string name, int count, string text) {
			bool noHandler = handler == null;
			if(!noHandler)	{
				handler.OnRemoveCounted(name, count, text);
			}
		}
		public virtual void RemoveRange(string name, int count, string first, string second) {
			bool noHandler = handler == null;
			if(!noHandler)	{
				handler.OnRemoveRange(name, count, first, second);
			}
		}
		public virtual void WriteBinaryRow(string name, byte[] data, string first, string second, string third, bool[] flags) {
			bool noHandler = handler == null;
			if(!noHandler)	{
				handler.OnBinaryRow(name, data, first, second, third, flags);
			}
		}
		/// <summary>
		/// The four arrays are passed through as given. No check is made that their lengths match.
		/// </summary>
		public virtual void WriteTableRow(string name, string first, string second, int[] codes, string[] names, string[] values, string[] types) {
			bool noHandler = handler == null;
			if(!noHandler)	{
				handler.OnTableRow(name, first, second, codes, names, values, types);
			}
		}
		public virtual void WriteAttribute(string name, string value) {
			bool noHandler = handler == null;
			if(!noHandler)	{
				handler.OnAttribute(name, value);
			}
		}
		public virtual void DropKey(string name) {
			bool noHandler = handler == null;
			if(!noHandler)	{
				handler.OnDropKey(name);
			}
		}
		/// <summary>
		/// StoreBlock relays to the handler's OnBlock. The names differ.
		/// </summary>
		public virtual void StoreBlock(string name, long position, byte[] data) {
			bool noHandler = handler == null;
			if(!noHandler)	{
				handler.OnBlock(name, position, data);
			}
		}
	}
}

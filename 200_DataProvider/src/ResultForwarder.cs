namespace DataProvider {
	using System;

	/// <summary>
	/// Adapter around the GisbSenderTimer engine. It configures the engine to start disabled,
	/// passes configuration lookups through, and forwards events to the optional handler. With no
	/// handler, events are dropped.
	/// </summary>
	internal class ResultForwarder : ResultSinkBase, IEdiEventListener, IDisposable {
		/**
		 * Initializes a new instance of ResultForwarder
		 */
		public ResultForwarder():this((ResultHandler)null) {
		}
		/**
		 * Initializes a new instance of ResultForwarder
		 */
		public ResultForwarder(ResultHandler handler):this(handler, null) {
		}
		/// <summary>
		/// If the engine cannot be built, the constructor throws AbortException instead of leaving
		/// this null.
		/// </summary>
		private GisbSenderTimer component = null;
		private ResultHandler handler = null;
		/**
		 * Initializes a new instance of ResultForwarder
		 */
		public ResultForwarder(ResultHandler handler, object owner) {
			this.handler = handler;
			try {
				// When no owner is given, this forwarder stands in as the owner.
				component = new GisbSenderTimer(this, owner == null ? this : owner);
				// The engine starts disabled with a zero interval and no auto-reset, so nothing
				// fires until a caller changes these settings. If one setter throws, the settings
				// after it are skipped, but the engine is kept.
				component.SetEnabled(false);
				component.SetInterval(0);
				component.SetAutoReset(false);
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
			// Nulling the field after disposal makes repeated Dispose calls harmless.
			bool noComponent = component == null;
			if(!noComponent)	{
				component.Dispose();
				component = null;
			}
		}
		public string Lookup(string setting) {
			try {
				// ArchiveException is rethrown as AbortException, wrapping the original.
				return component.Config(setting);
			} catch(ArchiveException ex) {
				throw new AbortException(ex);
			}
		}
		/// <summary>
		/// The Store methods only relay events. A null handler means the event is discarded, not
		/// queued.
		/// </summary>
		public virtual void StoreEntry(string first, string second, int code, string text) {
			bool noHandler = this.handler == null;
			if(!noHandler)	{
				this.handler.OnEntry(first, second, code, text);
			}
		}
		public virtual void StoreRecord(string first, string second, string third) {
			bool noHandler = this.handler == null;
			if(!noHandler)	{
				this.handler.OnRecord(first, second, third);
			}
		}
		public virtual void Commit() {
			bool noHandler = this.handler == null;
			if(!noHandler)	{
				this.handler.OnCommit();
			}
		}
		public virtual void StoreMessage(string first, string second, int code, string text) {
			bool noHandler = this.handler == null;
			if(!noHandler)	{
				this.handler.OnMessage(first, second, code, text);
			}
		}
		public virtual void StoreCode(int code, string text) {
			bool noHandler = this.handler == null;
			if(!noHandler)	{
				this.handler.OnCode(code, text);
			}
		}
		public virtual void StoreNote(string first, string second) {
			bool noHandler = this.handler == null;
			if(!noHandler)	{
				this.handler.OnNote(first, second);
			}
		}
		public virtual void StoreDetail(string first, string second, string third, string fourth) {
			bool noHandler = this.handler == null;
			if(!noHandler)	{
				this.handler.OnDetail(first, second, third, fourth);
			}
		}
		public virtual void StoreWarning(string first, string second, string third) {
			bool noHandler = this.handler == null;
			if(!noHandler)	{
				this.handler.OnWarning(first, second, third);
			}
		}
		public virtual void StoreError(string first, string second, string third) {
			bool noHandler = this.handler == null;
			if(!noHandler)	{
				this.handler.OnError(first, second, third);
			}
		}
		public virtual void StoreLine(string text) {
			bool noHandler = this.handler == null;
			if(!noHandler)	{
				this.handler.OnLine(text);
			}
		}
		public virtual void StoreField(string first, string second, string third, string fourth) {
			bool noHandler = this.handler == null;
			if(!noHandler)	{
				this.handler.OnField(first, second, third, fourth);
			}
		}
		public virtual void StoreFull(int code, string first, int index, string second, string third, string fourth, string fifth, int count) {
			bool noHandler = this.handler == null;
			if(!noHandler)	{
				this.handler.OnFull(code, first, index, second, third, fourth, fifth, count);
			}
		}
	}
}

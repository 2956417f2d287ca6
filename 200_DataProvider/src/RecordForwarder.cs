namespace DataProvider {
	using System;

	/// <summary>
	/// Adapter around the GisbSenderDefaults engine. It applies default settings, passes
	/// configuration queries through, and forwards each engine event to the optional handler. With
	/// no handler, every event is dropped.
	/// </summary>
	internal class RecordForwarder : RecordSinkBase, EdiEventSink, IDisposable {
		/**
		 * Initializes a new instance of RecordForwarder
		 */
		public RecordForwarder():this((RecordHandler)null) {
		}
		/**
		 * Initializes a new instance of RecordForwarder
		 */
		public RecordForwarder(RecordHandler handler):this(handler, null) {
		}
		/// <summary>
		/// Set in the constructor. If the engine constructor throws an ArchiveException, the
		/// forwarder constructor throws AbortException.
		/// </summary>
		private GisbSenderDefaults component = null;
		private RecordHandler handler = null;
		/**
		 * Initializes a new instance of RecordForwarder
		 */
		public RecordForwarder(RecordHandler handler, object owner) {
			// The handler is stored before the engine is built, so events raised during
			// construction can already reach it.
			this.handler = handler;
			try {
				// With no owner given, the forwarder passes itself as owner, so the engine always
				// receives a non-null owner.
				component = new GisbSenderDefaults(this, owner == null ? this : owner);
				// Defaults are applied one by one. If one setter throws, the partly configured
				// engine is released and construction fails.
				component.SetVersion(0);
				component.SetSenderId("");
				component.SetRetries(0);
				component.SetReceiverId("");
			} catch(ArchiveException ex) {
				Dispose();
				throw new AbortException(ex);
			}
		}

		/**
		 * Releases all resources
		 */
		public void Dispose() {
			// Setting the field to null makes a second Dispose call do nothing.
			bool noComponent = component == null;
			if(!noComponent)	{
				component.Dispose();
				component = null;
			}
		}
		public string Query(string setting) {
			try {
				// Engine errors surface as the driver's AbortException, with the original error
				// kept as the inner exception.
				return component.Config(setting);
			} catch(ArchiveException ex) {
				throw new AbortException(ex);
			}
		}
		/// <summary>
		/// Every event method below follows the same pattern: a null handler means the event is
		/// silently discarded.
		/// </summary>
		public virtual void WriteEntry(string first, string second, int code, string text) {
			bool noHandler = handler == null;
			if(!noHandler)	{
				handler.OnEntry(first, second, code, text);
			}
		}
		public virtual void WriteRecord(string first, string second, string third) {
			bool noHandler = handler == null;
			if(!noHandler)	{
				handler.OnRecord(first, second, third);
			}
		}
		public virtual void Flush() {
			bool noHandler = handler == null;
			if(!noHandler)	{
				handler.OnFlush();
			}
		}
		public virtual void WriteMessage(string first, string second, int code, string text) {
			bool noHandler = handler == null;
			if(!noHandler)	{
				handler.OnMessage(first, second, code, text);
			}
		}
		public virtual void WriteCode(int code, string text) {
			bool noHandler = handler == null;
			if(!noHandler)	{
				handler.OnCode(code, text);
			}
		}
		public virtual void WriteNote(string first, string second) {
			bool noHandler = handler == null;
			if(!noHandler)	{
				handler.OnNote(first, second);
			}
		}
		public virtual void WriteDetail(string first, string second, string third, string fourth) {
			bool noHandler = handler == null;
			if(!noHandler)	{
				handler.OnDetail(first, second, third, fourth);
			}
		}
		public virtual void WriteWarning(string first, string second, string third) {
			bool noHandler = handler == null;
			if(!noHandler)	{
				handler.OnWarning(first, second, third);
			}
		}
		public virtual void WriteError(string first, string second, string third) {
			bool noHandler = handler == null;
			if(!noHandler)	{
				handler.OnError(first, second, third);
			}
		}
		public virtual void WriteLine(string text) {
			bool noHandler = handler == null;
			if(!noHandler)	{
				handler.OnLine(text);
			}
		}
		public virtual void WriteField(string first, string second, string third, string fourth) {
			bool noHandler = handler == null;
			if(!noHandler)	{
				handler.OnField(first, second, third, fourth);
			}
		}
		public virtual void WriteFull(int code, string first, int index, string second, string third, string fourth, string fifth, int count) {
			bool noHandler = handler == null;
			if(!noHandler)	{
				handler.OnFull(code, first, index, second, third, fourth, fifth, count);
			}
		}
	}
}

namespace DataProvider {
	using System;

	/// <summary>
	/// Adapter around the KeyEditor engine. It applies no defaults, only passes configuration
	/// resolution through and relays events to the optional handler.
	/// </summary>
	internal class ContextForwarder : IEditorListener, IDisposable {
		/**
		 * Create an instance of ContextForwarder
		 */
		public ContextForwarder():this((ContextHandler)null) {
		}
		/**
		 * Create an instance of ContextForwarder
		 */
		public ContextForwarder(ContextHandler handler):this(handler, null) {
		}
		/// <summary>
		/// If the engine cannot be built, the constructor throws AbortException instead of leaving
		/// this null.
		/// </summary>
		private KeyEditor component = null;
		private ContextHandler handler = null;
		/**
		 * Create an instance of ContextForwarder
		 */
		public ContextForwarder(ContextHandler handler, object owner) {
			this.handler = handler;
			try {
				// With no owner given, this forwarder is passed as the owner. Unlike the other
				// adapters, no defaults are applied after construction.
				component = new KeyEditor(this, owner == null ? this : owner);
			} catch(ArchiveException ex) {
				if(component == null) {
					throw new AbortException(ex);
				}
			}
		}

		/**
		 * Release all resource
		 */
		public void Dispose() {
			// Clearing the field makes Dispose idempotent.
			bool noComponent = component == null;
			if(!noComponent)	{
				component.Dispose();
				component = null;
			}
		}
		public string Resolve(string setting) {
			try {
				// An engine error is surfaced as AbortException, with the original as its inner
				// exception.
				return component.Config(setting);
			} catch(ArchiveException ex) {
				throw new AbortException(ex);
			}
		}
		/// <summary>
		/// Each event is relayed unchanged, with arguments in the same order. Nothing is relayed
		/// when the handler is null.
		/// </summary>
		public virtual void Bind(int code, string text) {
			bool noHandler = this.handler == null;
			if(!noHandler)	{
				this.handler.OnBind(code, text);
			}
		}
		public virtual void Invoke(string first, string second, string third, bool flag, string fourth, int code, string fifth) {
			bool noHandler = this.handler == null;
			if(!noHandler)	{
				this.handler.OnInvoke(first, second, third, flag, fourth, code, fifth);
			}
		}
		public virtual void Dispatch(string first, string second, string[] values) {
			bool noHandler = this.handler == null;
			if(!noHandler)	{
				this.handler.OnDispatch(first, second, values);
			}
		}
		/// <summary>
		/// Despite its name, Execute only forwards an event to the handler and runs nothing itself.
		/// The same holds for Cancel and Submit.
		/// </summary>
		public virtual void Execute(string first, string second, string third, string fourth, string fifth, string sixth, string seventh, int count, int flags) {
			bool noHandler = this.handler == null;
			if(!noHandler)	{
				this.handler.OnExecute(first, second, third, fourth, fifth, sixth, seventh, count, flags);
			}
		}
		public virtual void Cancel(string text) {
			bool noHandler = this.handler == null;
			if(!noHandler)	{
				this.handler.OnCancel(text);
			}
		}
		public virtual void Submit(string first, string second, string third, int code, string fourth, int count, string fifth, string sixth, string seventh, bool flag) {
			bool noHandler = this.handler == null;
			if(!noHandler)	{
				this.handler.OnSubmit(first, second, third, code, fourth, count, fifth, sixth, seventh, flag);
			}
		}
	}
}

namespace DataProvider {
	using System;

	/// <summary>
	/// Adapter around the AuthComponent engine. It sets connection defaults, passes configuration
	/// evaluation through, and relays log events to the optional handler.
	/// </summary>
	internal class PageForwarder : PageSinkBase, IDisposable {
		/**
		 * Create an instance of PageForwarder
		 */
		public PageForwarder():this((IRowCounter)null) {
		}
		/**
		 * Create an instance of PageForwarder
		 */
		public PageForwarder(IRowCounter handler):this(handler, null) {
		}
		/// <summary>
		/// If the engine cannot be built, the constructor throws AbortException instead of leaving
		/// this null.
		/// </summary>
		private AuthComponent component = null;
		private IRowCounter handler = null;
		/**
		 * Create an instance of PageForwarder
		 */
		public PageForwarder(IRowCounter handler, object owner) {
			this.handler = handler;
			try {
				// When no owner is given, this forwarder is used as the owner.
				component = new AuthComponent(this, owner == null ? this : owner);
				component.SetHost("");
				// The defaults are port 88, a timeout of 60 and UDP rather than TCP. Host, realm,
				// user and password start empty. A throwing setter skips the rest.
				component.SetPort(88);
				component.SetRealm("");
				component.SetUser("");
				component.SetPassword("");
				component.SetTimeout(60);
				component.SetServicePrincipal("");
				component.SetUseTcp(false);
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
			// Nulling the field after disposal makes repeated Dispose calls safe to make.
			bool noComponent = component == null;
			if(!noComponent)	{
				component.Dispose();
				component = null;
			}
		}
		public string Evaluate(string setting) {
			try {
				return component.Config(setting);
			} catch(ArchiveException ex) {
				throw new AbortException(ex);
			}
		}
		/// <summary>
		/// The events map onto differently named handler methods. Append goes to LogErrorCode,
		/// Prepend to LogMessage, and Attach to LogInfo.
		/// </summary>
		public virtual void Append(int code, string text) {
			bool noHandler = handler == null;
			if(!noHandler)	{
				handler.LogErrorCode(code, text);
			}
		}
		public virtual void Prepend(int code, string first, string second) {
			bool noHandler = handler == null;
			if(!noHandler)	{
				handler.LogMessage(code, first, second);
			}
		}
		public virtual void Attach(int code, string text) {
			bool noHandler = handler == null;
			if(!noHandler)	{
				handler.LogInfo(code, text);
			}
		}
	}
}

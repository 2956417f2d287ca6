namespace DataProvider {
	using System;

	/// <summary>
	/// Adapter around the SettingComponent engine. It sets empty data, key and value with format 1,
	/// passes configuration queries through, and relays one event.
	/// </summary>
	internal class SettingForwarder : SettingSinkBase, IDisposable {
		/**
		 * Create an instance of SettingForwarder
		 */
		public SettingForwarder():this((SettingHandler)null) {
		}
		/**
		 * Create an instance of SettingForwarder
		 */
		public SettingForwarder(SettingHandler handler):this(handler, null) {
		}
		/// <summary>
		/// If the engine cannot be built, the constructor throws AbortException instead of leaving
		/// this null.
		/// </summary>
		private SettingComponent component = null;
		private SettingHandler handler = null;
		/**
		 * Create an instance of SettingForwarder
		 */
		public SettingForwarder(SettingHandler handler, object owner) {
			this.handler = handler;
			try {
				// With no owner given, this forwarder acts as the owner. Data starts as an empty
				// array rather than null, and a throwing setter skips the rest.
				component = new SettingComponent(this, owner == null ? this : owner);
				component.SetData(new byte[0]);
				component.SetFormat(1);
				component.SetKey("");
				component.SetValue("");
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
			// Nulling the field after disposal lets Dispose be called twice.
			bool noComponent = component == null;
			if(!noComponent)	{
				component.Dispose();
				component = null;
			}
		}
		public string Query(string setting) {
			try {
				return component.Config(setting);
			} catch(ArchiveException ex) {
				throw new AbortException(ex);
			}
		}
		/// <summary>
		/// The event is discarded when no handler is attached.
		/// </summary>
		public virtual void WriteCode(int code, string text) {
			bool noHandler = handler == null;
			if(!noHandler)	{
				handler.OnCode(code, text);
			}
		}
	}
}

namespace DataProvider {
	using System;

	/// <summary>
	/// Adapter around the MqttClient engine. It sets connection defaults, installs certificates,
	/// passes configuration lookups through, and relays events to the optional handler.
	/// </summary>
	internal class StreamForwarder : StreamSinkBase, IChunkSink, IDisposable {
		/**
		 * Create an instance of StreamForwarder
		 */
		public StreamForwarder():this((StreamHandler)null) {
		}
		/**
		 * Create an instance of StreamForwarder
		 */
		public StreamForwarder(StreamHandler handler):this(handler, null) {
		}
		/// <summary>
		/// If the engine cannot be built, the constructor throws AbortException instead of leaving
		/// this null.
		/// </summary>
		private MqttClient client = null;
		private StreamHandler handler = null;
		/**
		 * Create an instance of StreamForwarder
		 */
		public StreamForwarder(StreamHandler handler, object owner) {
			this.handler = handler;
			try {
				// With no owner given, this forwarder serves as the owner.
				this.client = new MqttClient(this, owner == null ? this : owner);
				// The defaults are port 0, an empty server URI, security mode 0 and a timeout of
				// 60. If a setter throws, the rest are skipped.
				this.client.SetLocalPort(0);
				this.client.SetServerUri("");
				this.client.SetSecurityMode(0);
				this.client.SetTimeout(60);
			} catch(ArchiveException ex) {
				if(this.client == null) {
					throw new AbortException(ex);
				}
			}
		}

		/**
		 * Release all resource
		 */
		public void Dispose() {
			// Nulling the field after disposal makes Dispose safe to call again.
			bool noClient = this.client == null;
			if(!noClient)	{
				this.client.Dispose();
				this.client = null;
			}
		}
		public void Delete(string encoded) {
			try {
				// Despite its name, Delete installs a certificate built from an encoded string. It
				// does not remove one.
				this.client.SetCertificate(new CertStoreSettings(encoded));
			} catch(ArchiveException ex) {
				throw new AbortException(ex);
			}
		}
		public void DeleteEntry(int storeType, string store, string password, string subject) {
			try {
				// DeleteEntry likewise sets a certificate, built from store type, store, password
				// and subject.
				this.client.SetCertificate(new CertStoreSettings(storeType, store, password, subject));
			} catch(ArchiveException ex) {
				throw new AbortException(ex);
			}
		}
		public string Lookup(string setting) {
			try {
				return this.client.Config(setting);
			} catch(ArchiveException ex) {
				throw new AbortException(ex);
			}
		}
		/// <summary>
		/// All Send methods, and Close, only relay to the handler. Close does not close the client.
		/// Nothing happens when the handler is null.
		/// </summary>
		public virtual void SendCode(int code, string text) {
			bool noHandler = handler == null;
			if(!noHandler)	{
				handler.OnCode(code, text);
			}
		}
		public virtual void SendCounted(string name, int count, string text) {
			bool noHandler = handler == null;
			if(!noHandler)	{
				handler.OnCounted(name, count, text);
			}
		}
		public virtual void SendSignal(int code, string text) {
			bool noHandler = handler == null;
			if(!noHandler)	{
				handler.OnSignal(code, text);
			}
		}
		public virtual void SendRequest(int code, string text) {
			bool noHandler = handler == null;
			if(!noHandler)	{
				handler.OnRequest(code, text);
			}
		}
		public virtual void SendDetail(int code, string first, string second) {
			bool noHandler = handler == null;
			if(!noHandler)	{
				handler.OnDetail(code, first, second);
			}
		}
		public virtual void SendRange(int first, int second, int third, int fourth) {
			bool noHandler = handler == null;
			if(!noHandler)	{
				handler.OnRange(first, second, third, fourth);
			}
		}
		/// <summary>
		/// SendBlock and SendBlockAll share a signature but go to different handler methods. The
		/// duplicate and retained flags are passed through unchanged.
		/// </summary>
		public virtual void SendBlock(int code, string topic, int level, byte[] data, bool retained, bool duplicate) {
			bool noHandler = handler == null;
			if(!noHandler)	{
				handler.OnBlock(code, topic, level, data, retained, duplicate);
			}
		}
		public virtual void SendBlockAll(int code, string topic, int level, byte[] data, bool retained, bool duplicate) {
			bool noHandler = handler == null;
			if(!noHandler)	{
				handler.OnBlockAll(code, topic, level, data, retained, duplicate);
			}
		}
		public virtual void Close() {
			bool noHandler = handler == null;
			if(!noHandler)	{
				handler.OnClose();
			}
		}
		public virtual void OnEnvelope(byte[] data, string first, string second, string third, bool[] flags) {
			bool noHandler = handler == null;
			if(!noHandler)	{
				handler.OnEnvelope(data, first, second, third, flags);
			}
		}
		public virtual void OnMessage(string text) {
			bool noHandler = handler == null;
			if(!noHandler)	{
				handler.OnMessage(text);
			}
		}
		public virtual void SendPages(string name, int first, int second) {
			bool noHandler = handler == null;
			if(!noHandler)	{
				handler.OnPages(name, first, second);
			}
		}
		public virtual void SendCount(string name, int count) {
			bool noHandler = handler == null;
			if(!noHandler)	{
				handler.OnCount(name, count);
			}
		}
	}
}

namespace DataProvider {
	using System;

	/// <summary>
	/// Adapter around the MllpReceiver engine. It sets network defaults, installs certificates,
	/// passes configuration lookups through, and relays events to the optional handler.
	/// </summary>
	internal class FileForwarder : ReceiverListener, IChunkSink, IDisposable {
		/**
		 * Create an instance of FileForwarder
		 */
		public FileForwarder():this((FileHandler)null) {
		}
		/**
		 * Create an instance of FileForwarder
		 */
		public FileForwarder(FileHandler handler):this(handler, null) {
		}
		/// <summary>
		/// If the engine cannot be built, the constructor throws AbortException instead of leaving
		/// this null.
		/// </summary>
		private MllpReceiver receiver = null;
		private FileHandler handler = null;
		/**
		 * Create an instance of FileForwarder
		 */
		public FileForwarder(FileHandler handler, object owner) {
			this.handler = handler;
			try {
				// With no owner given, this forwarder is used as the owner.
				receiver = new MllpReceiver(this, owner == null ? this : owner);
				// The defaults are SSL off, ports 0, an empty local host and a timeout of 60. A
				// throwing setter skips the remaining defaults.
				receiver.SetSslEnabled(false);
				receiver.SetLocalPort(0);
				receiver.SetLocalHost("");
				receiver.SetRemotePort(0);
				receiver.SetTimeout(60);
			} catch(ArchiveException ex) {
				if(receiver == null) {
					throw new AbortException(ex);
				}
			}
		}

		/**
		 * Release all resources
		 */
		public void Dispose() {
			// Nulling the field after disposal makes repeated Dispose calls harmless.
			bool noReceiver = receiver == null;
			if(!noReceiver)	{
				receiver.Dispose();
				receiver = null;
			}
		}
		public void Append(string encoded) {
			try {
				// Despite its name, Append replaces the receiver's certificate with one built from
				// an encoded string. It does not add one.
				receiver.SetCertificate(new CertStoreSettings(encoded));
			} catch(ArchiveException ex) {
				throw new AbortException(ex);
			}
		}
		public void AppendEntry(int storeType, string store, string password, string subject) {
			try {
				// Also replaces the certificate, this time built from store type, store, password
				// and subject.
				receiver.SetCertificate(new CertStoreSettings(storeType, store, password, subject));
			} catch(ArchiveException ex) {
				throw new AbortException(ex);
			}
		}
		public string Lookup(string setting) {
			try {
				return receiver.Config(setting);
			} catch(ArchiveException ex) {
				throw new AbortException(ex);
			}
		}
		/// <summary>
		/// The Set methods only relay events. Reset and Finish also go only to the handler and do
		/// not reset or finish the receiver. With no handler, all of them do nothing.
		/// </summary>
		public virtual void SetFlag(bool flag) {
			bool noHandler = handler == null;
			if(!noHandler)	{
				handler.OnFlag(flag);
			}
		}
		public virtual void SetFlagArray(bool[] flags) {
			bool noHandler = handler == null;
			if(!noHandler)	{
				handler.OnFlagArray(flags);
			}
		}
		public virtual void SetCode(int code, string text) {
			bool noHandler = handler == null;
			if(!noHandler)	{
				handler.OnCode(code, text);
			}
		}
		public virtual void SetName(string first, int code, string text) {
			bool noHandler = handler == null;
			if(!noHandler)	{
				handler.OnName(first, code, text);
			}
		}
		public virtual void SetValue(int code, string text) {
			bool noHandler = handler == null;
			if(!noHandler)	{
				handler.OnValue(code, text);
			}
		}
		public virtual void Reset() {
			bool noHandler = handler == null;
			if(!noHandler)	{
				handler.OnReset();
			}
		}
		public virtual void SetLabel(int code, string text) {
			bool noHandler = handler == null;
			if(!noHandler)	{
				handler.OnLabel(code, text);
			}
		}
		public virtual void SetTitle(int code, string first, string second) {
			bool noHandler = handler == null;
			if(!noHandler)	{
				handler.OnTitle(code, first, second);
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
		public virtual void Finish() {
			bool noHandler = handler == null;
			if(!noHandler)	{
				handler.OnFinish();
			}
		}
		public virtual void SetBlock(long position, byte[] data) {
			bool noHandler = handler == null;
			if(!noHandler)	{
				handler.OnBlock(position, data);
			}
		}
	}
}

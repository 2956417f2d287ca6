namespace DataProvider {
	using System;

	/// <summary>
	/// Adapter around the OftpSession2 engine. It sets exchange defaults, installs certificates,
	/// passes configuration queries through, and relays transfer events to the optional handler.
	/// </summary>
	internal class ExportForwarder : EventListener, IChunkSink, IDisposable {
		/**
		 * Create an instance of ExportForwarder
		 */
		public ExportForwarder():this((ExportHandler)null) {
		}
		/**
		 * Create an instance of ExportForwarder
		 */
		public ExportForwarder(ExportHandler handler):this(handler, null) {
		}
		/// <summary>
		/// If the engine cannot be built, the constructor throws AbortException instead of leaving
		/// this null.
		/// </summary>
		private OftpSession2 session = null;
		private ExportHandler handler = null;
		/**
		 * Create an instance of ExportForwarder
		 */
		public ExportForwarder(ExportHandler handler, object owner) {
			this.handler = handler;
			try {
				// With no owner given, this forwarder is used as the owner.
				this.session = new OftpSession2(this, owner == null ? this : owner);
				this.session.SetExchangeIdentity("");
				this.session.SetDestinationSfid("");
				this.session.SetExchangePassword("");
				// The send path defaults to "./", which is relative to the process working
				// directory. Protocol version value 3 and a timeout of 60 are also set, and
				// identities and passwords start empty. A throwing setter skips the later
				// defaults.
				this.session.SetSendPath("./");
				this.session.SetMaxRecordSize(0);
				this.session.SetOverwrite(false);
				this.session.SetLocalHost("");
				this.session.SetPassword("");
				this.session.SetRemoteSfid("");
				this.session.SetSsid("");
				this.session.SetTimeout(60);
				this.session.SetProtocolVersionValue(3);
				this.session.SetDateFormat("");
			} catch(ArchiveException ex) {
				if(this.session == null) {
					throw new AbortException(ex);
				}
			}
		}

		/**
		 * Release all resource
		 */
		public void Dispose() {
			// Clearing the field makes repeated Dispose calls do nothing.
			bool noSession = this.session == null;
			if(!noSession)	{
				this.session.Dispose();
				this.session = null;
			}
		}
		public void Add(string encoded) {
			try {
				// Despite its name, Add replaces the session certificate with one built from an
				// encoded string.
				this.session.SetCertificate(new CertStoreSettings(encoded));
			} catch(ArchiveException ex) {
				throw new AbortException(ex);
			}
		}
		public void AddEntry(int storeType, string store, string password, string subject) {
			try {
				// Also replaces the certificate, built from store type, store, password and
				// subject.
				this.session.SetCertificate(new CertStoreSettings(storeType, store, password, subject));
			} catch(ArchiveException ex) {
				throw new AbortException(ex);
			}
		}
		public string Query(string setting) {
			try {
				return this.session.Config(setting);
			} catch(ArchiveException ex) {
				throw new AbortException(ex);
			}
		}
		/// <summary>
		/// The Send methods only relay events and send nothing over the session. They do nothing
		/// when the handler is null.
		/// </summary>
		public virtual void SendFull(string first, string second, string third, string fourth, bool[] accept, string[] names, bool[] flags, int[] codes, string[] texts) {
			bool noHandler = handler == null;
			if(!noHandler)	{
				handler.OnFull(first, second, third, fourth, accept, names, flags, codes, texts);
			}
		}
		public virtual void SendCount(string name, int count) {
			bool noHandler = handler == null;
			if(!noHandler)	{
				handler.OnCount(name, count);
			}
		}
		public virtual void SendFlagged(string first, string second, string third, string fourth, string fifth, int code, string sixth, string[] values, string seventh, int count) {
			bool noHandler = handler == null;
			if(!noHandler)	{
				handler.OnFlagged(first, second, third, fourth, fifth, code, sixth, values, seventh, count);
			}
		}
		public virtual void SendWide(int code, string first, string second, string third, string fourth, string fifth, int count, string sixth, long size, string seventh, bool[] flags) {
			bool noHandler = handler == null;
			if(!noHandler)	{
				handler.OnWide(code, first, second, third, fourth, fifth, count, sixth, size, seventh, flags);
			}
		}
		public virtual void SendCode(int code, string text) {
			bool noHandler = handler == null;
			if(!noHandler)	{
				handler.OnCode(code, text);
			}
		}
		public virtual void SendText(int code, string first, string second) {
			bool noHandler = handler == null;
			if(!noHandler)	{
				handler.OnText(code, first, second);
			}
		}
		public virtual void SendBytes(int code, byte[] data, int length, string text) {
			bool noHandler = handler == null;
			if(!noHandler)	{
				handler.OnBytes(code, data, length, text);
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
		public virtual void SendTable(int code, string[] values, string first, string second, string third, string fourth) {
			bool noHandler = handler == null;
			if(!noHandler)	{
				handler.OnTable(code, values, first, second, third, fourth);
			}
		}
		/// <summary>
		/// SendBlock relays to the handler's OnBlock with the position and data unchanged.
		/// </summary>
		public virtual void SendBlock(int code, string first, string second, string third, string fourth, string fifth, long position, byte[] data) {
			bool noHandler = handler == null;
			if(!noHandler)	{
				handler.OnBlock(code, first, second, third, fourth, fifth, position, data);
			}
		}
	}
}

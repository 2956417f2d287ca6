namespace DataProvider {
	using System;

	/// <summary>
	/// Adapter around the LdapSession engine. It sets search defaults, installs certificates,
	/// passes configuration queries through, and relays directory events to the optional handler.
	/// </summary>
	internal class ArchiveForwarder : SessionListener, IChunkSink, IDisposable {
		/**
		 * Create an instance of ArchiveForwarder
		 */
		public ArchiveForwarder():this((ArchiveHandler)null) {
		}
		/**
		 * Create an instance of ArchiveForwarder
		 */
		public ArchiveForwarder(ArchiveHandler handler):this(handler, null) {
		}
		/// <summary>
		/// If the engine cannot be built, the constructor throws AbortException instead of leaving
		/// this null.
		/// </summary>
		private LdapSession session = null;
		private ArchiveHandler handler = null;
		/**
		 * Create an instance of ArchiveForwarder
		 */
		public ArchiveForwarder(ArchiveHandler handler, object owner) {
			this.handler = handler;
			try {
				// With no owner given, the forwarder acts as the owner.
				this.session = new LdapSession(this, owner == null ? this : owner);
				this.session.SetResultCode(0);
				this.session.SetBaseDn("");
				// Search defaults are scope 2, protocol version 3 and a timeout of 60. Page size,
				// time limit and size limit are all 0, and attribute values are returned. If a
				// setter throws, the later ones are skipped.
				this.session.SetPageSize(0);
				this.session.SetDerefAliases(0);
				this.session.SetReturnValues(true);
				this.session.SetSearchScope(2);
				this.session.SetTimeLimit(0);
				this.session.SetSizeLimit(0);
				this.session.SetEncoding("");
				// An empty control spec is parsed here, not merely assigned.
				this.session.ParseControlSpec("");
				this.session.SetSecurityMode(0);
				this.session.SetLdapVersion(3);
				this.session.SetTimeout(60);
			} catch(ArchiveException ex) {
				if(this.session == null) {
					throw new AbortException(ex);
				}
			}
		}

		/**
		 * Release all resources
		 */
		public void Dispose() {
			// Nulling the field after disposal allows repeated Dispose calls.
			bool noSession = this.session == null;
			if(!noSession)	{
				this.session.Dispose();
				this.session = null;
			}
		}
		public void PushText(string encoded) {
			try {
				// Installs a certificate built from an encoded string. Despite the method name,
				// this does not push text anywhere.
				this.session.SetCertificate(new CertStoreSettings(encoded));
			} catch(ArchiveException ex) {
				throw new AbortException(ex);
			}
		}
		public void PushEntry(int storeType, string store, string password, string subject) {
			try {
				// The same certificate setter, taking the store type, store, password and subject.
				// The password is passed straight to CertStoreSettings.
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
		/// Directory events are dropped when no handler is attached.
		/// </summary>
		public virtual void WriteLink(string first, string second, string third, int code, string text) {
			bool noHandler = handler == null;
			if(!noHandler)	{
				handler.OnLink(first, second, third, code, text);
			}
		}
		public virtual void WriteCode(int code, string text) {
			bool noHandler = handler == null;
			if(!noHandler)	{
				handler.OnCode(code, text);
			}
		}
		public virtual void WriteTitle(string first, int code, string text) {
			bool noHandler = handler == null;
			if(!noHandler)	{
				handler.OnTitle(first, code, text);
			}
		}
		public virtual void WriteTag(int code, string text) {
			bool noHandler = handler == null;
			if(!noHandler)	{
				handler.OnTag(code, text);
			}
		}
		public virtual void WriteNode(int code, string text) {
			bool noHandler = handler == null;
			if(!noHandler)	{
				handler.OnNode(code, text);
			}
		}
		public virtual void WriteImage(int code, string first, int index, string second, string third, byte[] data) {
			bool noHandler = handler == null;
			if(!noHandler)	{
				handler.OnImage(code, first, index, second, third, data);
			}
		}
		public virtual void WriteRef(string first, string second, string third) {
			bool noHandler = handler == null;
			if(!noHandler)	{
				handler.OnRef(first, second, third);
			}
		}
		public virtual void WriteFlag(int code, string first, string second) {
			bool noHandler = handler == null;
			if(!noHandler)	{
				handler.OnFlag(code, first, second);
			}
		}
		public virtual void WriteSpan(int code, string first, int index, string second) {
			bool noHandler = handler == null;
			if(!noHandler)	{
				handler.OnSpan(code, first, index, second);
			}
		}
		public virtual void WriteRange(int code, string first, int index, string second) {
			bool noHandler = handler == null;
			if(!noHandler)	{
				handler.OnRange(code, first, index, second);
			}
		}
		public virtual void WriteMask(int code, string first, int index, string second, bool[] flags) {
			bool noHandler = handler == null;
			if(!noHandler)	{
				handler.OnMask(code, first, index, second, flags);
			}
		}
		public virtual void WriteSection(int code, string text) {
			bool noHandler = handler == null;
			if(!noHandler)	{
				handler.OnSection(code, text);
			}
		}
		public virtual void WriteQuote(int code, string text) {
			bool noHandler = handler == null;
			if(!noHandler)	{
				handler.OnQuote(code, text);
			}
		}
		/// <summary>
		/// OnEnvelope and OnMessage keep the On prefix and relay to handler methods with the same
		/// names.
		/// </summary>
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
		public virtual void WriteLabel(string first, string second, string third, string fourth, string fifth) {
			bool noHandler = handler == null;
			if(!noHandler)	{
				handler.OnLabel(first, second, third, fourth, fifth);
			}
		}
	}
}

/*
 * Wraps one FtpSession and exposes it through plain setters, getters and commands, each of which
 * forwards to a single session call and rethrows any ArchiveException as an AbortException. The
 * constructor passes this object to the session, together with the owner argument or this object
 * when no owner is given, and seeds the session's defaults. Setters are applied before commands
 * are sent. Events raised by the session arrive through the virtual Notify and On methods, which
 * relay to the optional IColumnWriter listener and do nothing when none is set. Dispose releases
 * the session, after which the other members have no session to use.
 */
using System;

namespace DataProvider
{
	/// <summary>
	/// Proxy class providing direct access to the driver internals.
	/// All functions declared 'virtual' are user-overridable.
	/// To override a function, re-declare it in the inherited proxy class (use the 'override' keyword).
	/// </summary>
	internal class FtpClientBase : ITableWriter, IChunkSink, IDisposable
	{
		public FtpClientBase() : this(null) {

		}

		public FtpClientBase(IColumnWriter listener) : this(listener, null) {

		}

		/// <summary>
		/// Created in the constructor and set to null by Dispose. Every member other than the
		/// constructors, Dispose, SetListener and the callbacks dereferences it.
		/// </summary>
		private FtpSession session = null;

		/// <summary>
		/// May stay null. In that case every callback below is a no-op unless a subclass overrides
		/// it.
		/// </summary>
		private IColumnWriter listener = null;

		/// <summary>
		/// If one of the default setters throws ArchiveException, the remaining defaults are
		/// skipped, but the session already assigned is kept.
		/// </summary>
		public FtpClientBase(IColumnWriter listener, object owner) {
			this.listener = listener;
			try {
				session = new FtpSession(this, (owner == null) ? this : owner);
				//initialization defaults for connection string properties
				session.SetAccount("");
				session.SetTargetPath("");
				session.SetDirEntryParser(false);
				session.SetActiveModeFlag(true);
				session.SetPassword("");
				session.SetRemoteFile("");
				session.SetServerUrl("");
				session.SetCurrentDirectory("");
				session.SetCertStoreType(0);
				// 3 is the value SetSslModeByName maps from NONE, so a new session starts in the
				// NONE mode until SetSslMode or SetSslModeByName changes it.
				session.SetSslStartMode(3);
				session.SetTimeoutLocked(60);
				session.SetTransferType(0);
				session.SetUserName("");
			} catch (ArchiveException e) {
				// no action taken.
			}
		}
		/// <summary>
		/// Calling Dispose twice is harmless because the field is cleared after the first release.
		/// </summary>
		public void Dispose() {
			if (session != null) {
				session.Dispose();
				session = null;
			}
		}

		public void SetListener(IColumnWriter listener) {
			this.listener = listener;
		}

		//config-props
		public int GetListingCount() {
			// GetNameAt and IsDirectoryAt index the same collection. Valid indexes therefore run
			// from 0 to this count minus one, and each entry must be a FileEntry for their casts
			// to succeed.
			int count = session.GetEntries().Count;
			return count;
		}

		public string GetNameAt(int index) {
			string name = ((FileEntry)session.GetEntries()[index]).GetDisplayName();
			return name;
		}

		public bool IsDirectoryAt(int index) {
			bool isDirectory = ((FileEntry)session.GetEntries()[index]).GetIsDirectory();
			return isDirectory;
		}

		public void ResetFirewall() {
			try {
				// Replaces the whole firewall object with a ClearRequest. The SetFirewall methods
				// below change fields of whatever object GetFirewall currently returns.
				session.SetFirewall(new ClearRequest());
			}
				catch (ArchiveException e) {
					throw new AbortException(e);
				}
		}

		public void SetFirewallType(int value) {
			try {
				session.GetFirewall().SetFirewallType(value);
			}
				catch (ArchiveException e) {
					throw new AbortException(e);
				}
		}

		public void SetFirewallHost(string value) {
			try {
				session.GetFirewall().SetHost(value);
			}
				catch (ArchiveException e) {
					throw new AbortException(e);
				}
		}

		public void SetFirewallPassword(string value) {
			try {
				session.GetFirewall().SetPassword(value);
			}
				catch (ArchiveException e) {
					throw new AbortException(e);
				}
		}

		public void SetFirewallPort(int value) {
			try {
				session.GetFirewall().SetPort(value);
			}
				catch (ArchiveException e) {
					throw new AbortException(e);
				}
		}

		public void SetFirewallUser(string value) {
			try {
				session.GetFirewall().SetUser(value);
			}
				catch (ArchiveException e) {
					throw new AbortException(e);
				}
		}

		/// <summary>
		/// Toggles the session's directory-entry parser. The constructor default is false;
		/// FtpSession3 sets it to true.
		/// </summary>
		public void SetFlag(bool value) {
			try {
				session.SetDirEntryParser(value);
			}
				catch (ArchiveException e) {
					throw new AbortException(e);
				}
		}

		/// <summary>
		/// The value goes to the session's password setter. FtpSession3 passes the password setting
		/// here.
		/// </summary>
		public void SetUser(string value) {
			try {
				session.SetPassword(value);
			}
				catch (ArchiveException e) {
					throw new AbortException(e);
				}
		}

		/// <summary>
		/// Returns the session's remote file name, which is the value SetFileName stores.
		/// FtpStorageAdapter saves and restores it around its probing listings.
		/// </summary>
		public string GetDirectory() {
			string value = session.GetRemoteFile();
			return value;
		}

		public void SetFileName(string value) {
			try {
				session.SetRemoteFile(value);
			}
				catch (ArchiveException e) {
					throw new AbortException(e);
				}
		}

		public void SetHostName(string value) {
			try {
				session.SetServerUrl(value);
			}
				catch (ArchiveException e) {
					throw new AbortException(e);
				}
		}

		/// <summary>
		/// Returns the session's working directory. FtpStorageAdapter uses it to resolve relative
		/// paths and to save the directory before probing.
		/// </summary>
		public string GetCurrentName() {
			string value = session.FetchWorkingDirectory();
			return value;
		}

		public void SetDirectory(string value) {
			try {
				session.SetCurrentDirectory(value);
			}
				catch (ArchiveException e) {
					throw new AbortException(e);
				}
		}

		public void SetPort(int value) {
			try {
				session.SetRemotePort(value);
			}
				catch (ArchiveException e) {
					throw new AbortException(e);
				}
		}

		public void LoadServerCertificateFile(string value) {
			try {
				session.SetServerCertificate(new CertStoreSettings(value));
			}
				catch (ArchiveException e) {
					throw new AbortException(e);
				}
		}

		public void LoadServerCertificateBytes(byte[] value) {
			try {
				// The array is cloned, so later changes the caller makes to its buffer do not
				// reach the certificate settings. A null array is passed on as null.
				session.SetServerCertificate(new CertStoreSettings((value != null) ? ((byte[])(value.Clone())) : null));
			}
				catch (ArchiveException e) {
					throw new AbortException(e);
				}
		}

		public void SetServerCertificate(int storeType, string store, string password, string subject) {
			try {
				session.SetServerCertificate(new CertStoreSettings(storeType, store, password, subject));
			}
				catch (ArchiveException e) {
					throw new AbortException(e);
				}
		}

		public void SetClientCertificate(int storeType, string store, string password, string subject) {
			try {
				session.SetClientCertificate(new CertStoreSettings(storeType, store, password, subject));
			}
				catch (ArchiveException e) {
					throw new AbortException(e);
				}
		}

		public void SetCertificateStore(int value) {
			try {
				session.SetCertStoreType(value);
			}
				catch (ArchiveException e) {
					throw new AbortException(e);
				}
		}

		public void SetSslMode(int value) {
			try {
				session.SetSslStartMode(value);
			}
				catch (ArchiveException e) {
					throw new AbortException(e);
				}
		}

		public void SetSslModeByName(string value) {
			try {
				if ((value == null)) {
					throw new ArchiveException("The Enum string value can\'t be null.");
				}
				string upperValue = value.ToUpper();
				if (upperValue != null) {
					// Names match case-insensitively: AUTOMATIC is 0, IMPLICIT 1, EXPLICIT 2 and
					// NONE 3. For example, "Explicit" becomes "EXPLICIT" and calls SetSslMode(2).
					switch (upperValue) {
						case "AUTOMATIC":
							this.SetSslMode(0);
							return;
						case "IMPLICIT":
							this.SetSslMode(1);
							return;
						case "EXPLICIT":
							this.SetSslMode(2);
							return;
						case "NONE":
							this.SetSslMode(3);
							return;
					}
				}
				// Reached for a non-null value that matches no case, such as "TLS". The message
				// quotes the caller's original spelling before the catch below wraps it.
				throw new ArchiveException((("The Enum string value \'" + value) + "\' is invalid."));
			}
				catch (ArchiveException e) {
					throw new AbortException(e);
				}
		}

		public void SetTimeout(int value) {
			try {
				session.SetTimeoutLocked(value);
			}
				catch (ArchiveException e) {
					throw new AbortException(e);
				}
		}

		public void SetDataType(int value) {
			try {
				session.SetTransferType(value);
			}
				catch (ArchiveException e) {
					throw new AbortException(e);
				}
		}

		public void SetCharset(string value) {
			try {
				// The value is stored as the session's user name. FtpSession3 passes the user
				// setting here.
				session.SetUserName(value);
			}
				catch (ArchiveException e) {
					throw new AbortException(e);
				}
		}

		//methods
		public string SendCommand(string command) {
			try {
				// Hands the text to the session's Config call and returns its result. FtpSession3
				// sends the name=value string "MaskSensitive=true" this way.
				return session.Config(command);
			} catch (ArchiveException e) {
				throw new AbortException(e);
			}
		}

		public void Remove(string path) {
			try {
				// In the command methods, the session call shown decides what is sent, not the
				// method name. Remove calls SendCwdCommand, CompleteTransfer calls
				// SendAbortCommand, Disconnect calls SendPwdCommand, Abort calls SendRmdCommand
				// and AbortTransfer calls SendListCommand.
				session.SendCwdCommand(path);
			}
				catch (ArchiveException e) {
					throw new AbortException(e);
				}
		}

		public void CompleteTransfer() {
			try {
				session.SendAbortCommand();
			}
				catch (ArchiveException e) {
					throw new AbortException(e);
				}
		}

		public void ResetListing() {
			try {
				session.Reset();
			}
				catch (ArchiveException e) {
					throw new AbortException(e);
				}
		}

		public void Disconnect() {
			try {
				session.SendPwdCommand();
			}
				catch (ArchiveException e) {
					throw new AbortException(e);
				}
		}

		public void Abort() {
			try {
				session.SendRmdCommand();
			}
				catch (ArchiveException e) {
					throw new AbortException(e);
				}
		}

		public void MakeDirectory(string path) {
			try {
				session.SendMkdCommand(path);
			}
				catch (ArchiveException e) {
					throw new AbortException(e);
				}
		}

		public void DeleteFile(string path) {
			try {
				session.SendDeleteCommand(path);
			}
				catch (ArchiveException e) {
					throw new AbortException(e);
				}
		}

		public void Upload(System.IO.Stream stream) {
			try {
				// The stream must be convertible to StreamWrapper for this cast. FtpSession3
				// passes DataStream instances here and in Download.
				session.StartUpload((StreamWrapper)stream);
			}
				catch (ArchiveException e) {
					throw new AbortException(e);
				}
		}

		public void Download(System.IO.Stream stream) {
			try {
				session.StartDownload((StreamWrapper)stream);
			}
				catch (ArchiveException e) {
					throw new AbortException(e);
				}
		}

		public void AbortTransfer() {
			try {
				session.SendListCommand();
			}
				catch (ArchiveException e) {
					throw new AbortException(e);
				}
		}

		/// <summary>
		/// Callback function that bubbles-up from the driver internals when various events occur.
		/// Users may override.
		/// </summary>
		/// <param name="message">Driver-specific message string.</param>
		/// <param name="code">Driver-specific integer indicating the event/message type.</param>
		/// <param name="detail">Driver-specific detail string.</param>
		public virtual void NotifyLog(string message, int code, string detail) {
			// Each callback below relays its arguments unchanged to the listener method paired
			// with it. FtpSession3 overrides NotifyResponse and OnEnvelope to route those two
			// events elsewhere.
			if ((listener != null)) {
				listener.WriteText(message, code, detail);
			}
		}

		public virtual void NotifyTransfer(string name, string path, bool isDirectory, long size, string timestamp) {
			if ((listener != null)) {
				listener.OnItemDetails(name, path, isDirectory, size, timestamp);
			}
		}

		public virtual void NotifyStatus(int code) {
			if ((listener != null)) {
				listener.OnStep(code);
			}
		}

		public virtual void NotifyReply(int code, string text) {
			if ((listener != null)) {
				listener.RecordMessage(code, text);
			}
		}

		public virtual void NotifyResponse(int code, string text) {
			if ((listener != null)) {
				listener.OnIdentity(code, text);
			}
		}

		public virtual void OnEnvelope(byte[] certificate, string subject, string issuer, string status, bool[] accept) {
			if ((listener != null)) {
				listener.HandleSslData(certificate, subject, issuer, status, accept);
			}
		}

		public virtual void OnMessage(string message) {
			if ((listener != null)) {
				listener.LogConnectionMessage(message);
			}
		}

		public virtual void NotifyCode(int code) {
			if ((listener != null)) {
				listener.OnProgress(code);
			}
		}

		public virtual void NotifyChunk(int direction, long bytesTransferred, int percentDone, byte[] text) {
			if ((listener != null)) {
				listener.OnData(direction, bytesTransferred, percentDone, text);
			}
		}
	}

}

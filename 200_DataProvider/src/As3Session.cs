/*
 * Runs an AS2 receiver over an FtpSession engine, replacing the AS2 header names with AS3-From,
 * AS3-To and AS3-Version. Engine events come back through the forwarding methods to an optional
 * SessionBase listener. ApplyConfigSetting reads a key when it has no value and writes it
 * otherwise, sending unmatched keys to the engine. ResetState rebuilds the engine and header names
 * the same way the constructor does. The deferMdn flag feeds ShouldDeferMdn and is cleared after
 * each MDN request is processed.
 */
using System;
using System.Threading;

using System.Net.Security;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;

namespace DataProvider {
	internal sealed class As3Session : As2Receiver, ITableWriter, IChunkSink {
		/// <summary>
		/// Internal and replaced by ResetState; only SetActive checks it for null.
		/// </summary>
		internal FtpSession engine = null;

		/// <summary>
		/// Starts false and is set false again after each ProcessMdnRequest.
		/// </summary>
		bool deferMdn = false;

		SessionBase sessionListener = null;

		/// <summary>
		/// The listener is taken before the engine exists, and the base gets a NullEventSink rather
		/// than the listener.
		/// </summary>
		public As3Session(object listener, object settings) : base(new NullEventSink(), settings) {
			bool noListener = !(listener is SessionBase);
			if (!noListener) {
				sessionListener = (SessionBase) listener;
			}

			this.engine = new FtpSession(this, settings);
			// Only ArchiveException is caught here; any other exception from these calls leaves
			// the constructor.
			try {
				this.engine.SetActiveModeFlag(true); this.engine.SetTransferType(2);
			} catch (ArchiveException) {
			}

			// Set after the base constructor, so these names replace the base's AS2 names.
			as2FromHeaderName = "AS3-From";
			as2ToHeaderName = "AS3-To";
			as2VersionHeaderName = "AS3-Version";
		}

		/// <summary>
		/// A listener that is not a SessionBase leaves the previous sessionListener in place, but
		/// the base still receives it.
		/// </summary>
		public override void SetEventListener(object listener) {
			bool noListener = !(listener is SessionBase);
			if (!noListener) {
				sessionListener = (SessionBase) listener;
			}

			base.SetEventListener(listener);
		}

		protected internal override bool ShouldDeferMdn() {
			bool result = deferMdn;
			return result;
		}

		public override void SetEngineKey(string key) {
			this.engine.fb(key);
		}

		public override string GetReturnAddress() {
			string address = this.engine.fS();
			return address;
		}

		public void SetPendingText(string text) {
			dispositionNotificationTo = text;
		}

		/// <summary>
		/// The base handles the request first; the flag is cleared only if that call returns
		/// normally.
		/// </summary>
		public override void ProcessMdnRequest() {
			base.ProcessMdnRequest();
			deferMdn = false;
		}

		public void ApplyText(string text) {
			this.SetAs2Version(text);
		}

		public void NotifyLog(string message, int level, string category) {
			bool noListener = sessionListener == null;
			if (!noListener) {
				sessionListener.hZ(message, level, category);
			}
		}

		public override void NotifyReply(int code, string text) {
			bool noListener = sessionListener == null;
			if (!noListener) {
				sessionListener.MN(code, text);
			}
		}

		public void SetLocalName(string name) {
			this.engine.SetCurrentDirectory(name);
		}

		/// <summary>
		/// The base reset runs first; the engine and header names are then rebuilt with the
		/// constructor's values, and sessionListener is kept.
		/// </summary>
		public override void ResetState() {
			base.ResetState();

			this.engine = new FtpSession(this, ((ByteConstants) this).P);
			try {
				this.engine.SetActiveModeFlag(true); this.engine.SetTransferType(2);
			} catch (ArchiveException) {
			}

			as2FromHeaderName = "AS3-From";
			as2ToHeaderName = "AS3-To";
			as2VersionHeaderName = "AS3-Version";
		}

		/// <summary>
		/// SignatureType and EncryptionType can only be read: given a value, they change nothing
		/// and return "". For example, SignatureType with a value falls through to the final
		/// return.
		/// </summary>
		protected internal override string ApplyConfigSetting(ConfigEntry entry) {
			if (entry.KeyIs("SignatureType")) {
				if (entry.IsBareKey()) {
					return GetSignatureType();
				}
			} else if (entry.KeyIs("EncryptionType")) {
				if (entry.IsBareKey()) {
					return GetEncryptionType();
				}
			} else if (entry.KeyIs("UseIPv6")) {
				if (entry.IsBareKey()) {
					return this.engine.mt() + "";
				}
				// Writes return "" after the engine is updated; only bare keys return a value.
				this.engine.SI(entry.GetBoolean());
			} else if (entry.KeyIs("LogFilename")) {
				if (entry.IsBareKey()) {
					return GetLogFilename();
				}
				SetLogFilename(entry.GetValue());
			} else if (entry.KeyIs("Timeout")) {
				if (entry.IsBareKey()) {
					return this.engine.fw() + "";
				}
				this.engine.SetTimeoutLocked(entry.GetInt());
			} else if (entry.KeyIs("MaskSensitive")) {
				if (entry.IsBareKey()) {
					return this.engine.fk() + "";
				}
				this.engine.Sk(entry.GetBoolean());
			} else if (entry.KeyIs("LogOptions")) {
				// These four keys are passed to the base, which reads or writes them.
				return base.ApplyConfigSetting(entry);
			} else if (entry.KeyIs("LogDebug")) {
				return base.ApplyConfigSetting(entry);
			} else if (entry.KeyIs("RequireEncrypt")) {
				return base.ApplyConfigSetting(entry);
			} else if (entry.KeyIs("RequireSign")) {
				return base.ApplyConfigSetting(entry);
			} else {
				// The engine's answer is returned for both reads and writes of unmatched keys.
				return this.engine.GetOptionValue(entry);
			}
			return "";
		}

		internal override void FlushEngine() {
			this.engine.fX();
		}

		public void SetServerName(string name) {
			this.engine.SetUserName(name);
		}

		public void SetPassword(string password) {
			this.engine.SetPassword(password);
		}

		public void SetCharset(string charset) {
			this.engine.SetServerUrl(charset);
		}

		/// <summary>
		/// Unlike SetActive, this does not check the engine for null.
		/// </summary>
		public void SetSocketTimeout(int timeout) {
			this.engine.SetTimeoutLocked(timeout);
		}

		public void NotifyTransfer(string name, string path, bool isDirectory, long size, string time) {
			bool noListener = sessionListener == null;
			if (!noListener) {
				sessionListener.ef(name, path, isDirectory, size, time);
			}
		}

		public void NotifyStatus(int status) {
			bool noListener = sessionListener == null;
			if (!noListener) {
				sessionListener.bwZ(status);
			}
		}

		/// <summary>
		/// Raw data goes only to the listener, and nothing happens without one.
		/// </summary>
		public override void OnRawData(string name, byte[] data) {
			bool noListener = sessionListener == null;
			if (!noListener) {
				sessionListener.Mi(name, data);
			}
		}

		public void NotifyResponse(int code, string text) {
			bool noListener = sessionListener == null;
			if (!noListener) {
				sessionListener.MO(code, text);
			}
		}

		public void NotifyCode(int code) {
			bool noListener = sessionListener == null;
			if (!noListener) {
				sessionListener.bQu(code);
			}
		}

		public void NotifyChunk(int direction, long position, int percent, byte[] data) {
			bool noListener = sessionListener == null;
			if (!noListener) {
				sessionListener.VG(direction, position, percent, data);
			}
		}

		public void OnMessage(string message) {
			bool noListener = sessionListener == null;
			if (!noListener) {
				sessionListener.Q(message);
			}
		}

		public void OnEnvelope(byte[] data, string first, string second, string third, bool[] flags) {
			bool noListener = sessionListener == null;
			if (!noListener) {
				sessionListener.u(data, first, second, third, flags);
			}
		}

		public void SetActive(bool active) {
			bool noEngine = this.engine == null;
			if (!noEngine) {
				this.engine.SetActiveModeFlag(active);
			}
		}

		public void ApplyCertificate(CertStoreSettings certificate) {
			this.engine.cc(certificate);
		}

		/// <summary>
		/// Goes to the same engine call that As3ExtendedSession uses for its retry limit.
		/// </summary>
		public void SetRetryCount2(int count) {
			this.engine.SA(count);
		}
	}
}

/*
 * Wraps an FtpSession engine in an AS3 session built on CipherSettings: settings and credentials
 * go to the engine, and engine callbacks come back through the Notify and On methods to an
 * optional ReceiptBase listener. The constructor and ResetSession each build a fresh engine with
 * this object as its callback target and apply the same startup settings. ResolveOptionValue reads
 * a key when it has no value and writes it otherwise. Each forwarding method does nothing when no
 * listener is held.
 */
using System;

namespace DataProvider {
	internal sealed class As3ExtendedSession : CipherSettings, ITableWriter, IChunkSink {
		/// <summary>
		/// Replaced by ResetSession; only SetTimeout, SetSecureMode and SetEngineActive check it
		/// for null before use.
		/// </summary>
		FtpSession engine = null;

	    /// <summary>
	    /// Stays null unless the constructor's listener is a ReceiptBase, in which case every
	    /// notification is dropped.
	    /// </summary>
	    ReceiptBase receiptListener = null;

		bool calculatePercentDone = false;

		bool logonAfterProcessing = false;

		/// <summary>
		/// The base gets a NullEventSink, not the listener, so listener events arrive only through
		/// this class's forwarding methods.
		/// </summary>
		public As3ExtendedSession(object listener, object settings) : base(new NullEventSink(), settings) {
			C("1.0");

			// Passing this makes the engine call back into this object's Notify and On methods.
			this.engine = new FtpSession(this, settings);

			// Any exception from these three setup calls is caught and discarded, so construction
			// still completes.
			try {
				this.engine.SetTransferType(2);
				this.engine.SA(3);
				// The engine is already assigned here, so the overridden SetTimeout reaches
				// SetTimeoutLocked instead of skipping it.
				this.SetTimeout(ekr);
			} catch (Exception) {
			}

            // A null listener or one of another type leaves receiptListener null.
            bool noListener = !(listener is ReceiptBase);
            if (!noListener) {
				receiptListener = (ReceiptBase) listener;
			}
		}

		/// <summary>
		/// A bare key is a read and returns the current value as text; a key with a value is a
		/// write and falls through to return "". For example, a bare CalculateProcessingPercentDone
		/// gives "False" by default. Unmatched keys go to the engine, whose result is returned for
		/// both reads and writes.
		/// </summary>
		protected internal override string ResolveOptionValue(ConfigEntry entry) {
			if (entry.KeyIs("LogFilename")) {
				if (entry.IsBareKey()) {
					return Kr();
				}
				UP(entry.GetValue());
			} else if (entry.KeyIs("CalculateProcessingPercentDone")) {
				if (entry.IsBareKey()) {
					return calculatePercentDone + "";
				}
				calculatePercentDone = entry.GetBoolean();
			} else if (entry.KeyIs("LogonAfterProcessing")) {
				if (entry.IsBareKey()) {
					return logonAfterProcessing ? "True" : "False";
				}
				logonAfterProcessing = entry.GetBoolean();
			} else if (entry.KeyIs("Timeout")) {
				if (entry.IsBareKey()) {
					// The timeout is read from the engine, not from any value kept here.
					return this.engine.fw() + "";
				}
				this.engine.SetTimeoutLocked(entry.GetInt());
			} else if (entry.KeyIs("MaskSensitive")) {
				if (entry.IsBareKey()) {
					return this.engine.fk() + "";
				}
				this.engine.Sk(entry.GetBoolean());
			} else if (entry.KeyIs("LogOptions")) {
				// These keys are passed to the base, which reads or writes them.
				return base.ResolveOptionValue(entry);
			} else if (entry.KeyIs("LogDebug")) {
				return base.ResolveOptionValue(entry);
			} else {
				return this.engine.GetOptionValue(entry);
			}
			return "";
		}

		/// <summary>
		/// Puts the AS3 header names in place, then runs the base defaults.
		/// </summary>
		protected internal override void SetDefaultHeaders() {
			Z = "AS3-From";
			mS = "AS3-To";
			mm = "AS3-Version";
			base.SetDefaultHeaders();
		}

		public void SetVersion(string version) {
			C(version);
		}

		public void SetLocation(string location) {
			U(location);
		}

		public void SetLabel(string label) {
			r(label);
		}

		public void NotifyLog(string message, int level, string category) {
            bool noListener = receiptListener == null;
            if (!noListener) {
                receiptListener.Xu(message, level, category);
            }
		}

        public override void NotifyReply(int code, string text) {
            bool noListener = receiptListener == null;
            if (!noListener) {
                receiptListener.MP(code, text);
            }
        }

		public void SetLocalAlias(string alias) {
			this.engine.SetCurrentDirectory(alias);
		}

		/// <summary>
		/// Resets the base first, then restores version "1.0" and replaces the engine with a new
		/// one built from the settings held as P; the listener is kept.
		/// </summary>
		public override void ResetSession() {
			base.ResetSession();

			C("1.0");

			this.engine = new FtpSession(this, ((ByteConstants) this).P);

			try {
				this.engine.SetTransferType(2);
				this.engine.SA(3);
				this.SetTimeout(ekr);
			} catch (Exception) {
			}
		}

		public void SetRemoteName(string name) {
			this.engine.SetUserName(name);
		}

		public void SetCredential(string credential) {
			this.engine.SetPassword(credential);
		}

		public override string GetStatusText() {
			string text = this.engine.Su();
			return text;
		}

		public override void SetEncoding(string encoding) {
			this.engine.SetServerUrl(encoding);
		}

		/// <summary>
		/// The null check lets this run before or without an engine.
		/// </summary>
		public override void SetTimeout(int timeout) {
			bool noEngine = this.engine == null;
			if (!noEngine) {
				this.engine.SetTimeoutLocked(timeout);
			}
		}

		/// <summary>
		/// The base records the mode first; the engine is updated only if one exists.
		/// </summary>
		public override void SetSecureMode(bool secure) {
			base.SetSecureMode(secure);

			bool noEngine = this.engine == null;
			if (!noEngine) {
				this.engine.cy(secure);
			}
		}

        public void NotifyTransfer(string name, string path, bool isDirectory, long size, string time) {
            bool noListener = receiptListener == null;
            if (!noListener) {
                receiptListener.eS(name, path, isDirectory, size, time);
            }
        }

        public void NotifyStatus(int status) {
            bool noListener = receiptListener == null;
            if (!noListener) {
                receiptListener.bQb(status);
            }
        }

        public void NotifyResponse(int code, string text) {
            bool noListener = receiptListener == null;
            if (!noListener) {
                receiptListener.Mc(code, text);
            }
        }

        public void NotifyCode(int code) {
            bool noListener = receiptListener == null;
            if (!noListener) {
                receiptListener.bQe(code);
            }
        }

        public void NotifyChunk(int direction, long position, int percent, byte[] data) {
            bool noListener = receiptListener == null;
            if (!noListener) {
                receiptListener.Vt(direction, position, percent, data);
            }
        }

        public void OnMessage(string message) {
            bool noListener = receiptListener == null;
            if (!noListener) {
                receiptListener.Q(message);
            }
        }

        public void OnEnvelope(byte[] data, string first, string second, string third, bool[] flags) {
            bool noListener = receiptListener == null;
            if (!noListener) {
                receiptListener.u(data, first, second, third, flags);
            }
        }

        public override void HandleDataReceived(string name, byte[] data) {
            bool noListener = receiptListener == null;
            if (!noListener) {
                receiptListener.Mf(name, data);
            }
        }

        public void SetEngineActive(bool active) {
			bool noEngine = this.engine == null;
            if (!noEngine) {
                this.engine.SetActiveModeFlag(active);
            }
		}

		public void SetCertificate(CertStoreSettings certificate) {
			this.engine.cc(certificate);
		}

		/// <summary>
		/// Goes to the same engine call that the constructor makes with 3.
		/// </summary>
		public void SetRetryLimit(int limit) {
			this.engine.SA(limit);
		}
	}
}

/*
 * Holds a gIP in dkf, created in the constructor with this object as its first argument. Setters
 * and a few getters pass values to it, to dkf.Jk() or to ((UIE)dkf).FW(). Each of those that wraps
 * its call in try rethrows a PgpException as an ImapStatusException, so callers see one exception
 * type. The setters whose names end in Name uppercase their input and map it to an integer for an
 * int setter, rejecting null and unknown names through the same exception path. The callback
 * methods forward their arguments to the Va listener given at construction and do nothing when
 * there is none. After Dispose dkf is null, so no setter may be called.
 */
using System;
using System.Web;
using System.Security.Principal;

namespace Ado.Email {
	/// <summary>
	/// Wraps a mail connection and forwards its events to an optional listener.
	/// </summary>
	internal class EmailConnection2 : UWV, UWQ, UWH, DC, IDisposable {

		/// <summary>
		/// Supports events that are not specifically related to any one connection.
		/// </summary>
		private Va eventListener;

		/// <summary>
		/// Initializes a new instance of the EmailConnection2 class.
		/// </summary>
		public EmailConnection2() : this((Va)null) { }

		/// <summary>
		/// Initializes a new instance of the EmailConnection2 class.
		/// </summary>
		/// <param name="listener"> An event listener object that supports some of your event handling needs (optional).</param>
		public EmailConnection2(Va listener) : this(listener, null) { }

		/// <summary>
		/// A null owner is replaced by this, so gIP always receives an owner. dkf is given fixed
		/// starting values, among them "us-east-1" through Fk and 60 through Ol, which SetRegion
		/// and SetTimeoutSeconds can later replace. A PgpException raised here is swallowed and
		/// construction still succeeds; if the gIP constructor itself threw, dkf stays null.
		/// </summary>
		public EmailConnection2(Va listener, object owner) {
			dkf = null;
			eventListener = null;
			eventListener = listener;
			try {
				dkf = new gIP(this, owner == null ? this : owner);
				dkf.y("");
				dkf.F(0);
				dkf.n("");
				dkf.S(0);
				dkf.Ji(0);
				dkf.H("");
				dkf.J(false);
				dkf.Fk("us-east-1");
				dkf.Fe("");
				dkf.iA(0);
				dkf.Ol(60);
			} catch (PgpException) {
			}
		}

		/// <summary>
		/// Releases all resources from the connection.
		/// </summary>
		public void Dispose() {
			// The null check and the reset make repeated Dispose calls do nothing after the first.
			if (dkf != null) {
				dkf.Dispose();
				dkf = null;
			}
		}

		public void SetHost(string value) {
			try {
				dkf.n(value);
			} catch (PgpException ex) {
				throw new ImapStatusException(ex);
			}
		}

		/// <summary>
		/// Goes through ((UIE)dkf).FW(), as do the setters down to SetProxyServer. The cast
		/// requires dkf to implement UIE; otherwise it throws InvalidCastException, which this
		/// catch does not convert.
		/// </summary>
		public void SetConnectionTimeout(int value) {
			try {
				((UIE)dkf).FW().U(value);
			} catch (PgpException ex) {
				throw new ImapStatusException(ex);
			}
		}

		public void SetProxyTypeName(string value) {
			try {
				if (value == null) throw new PgpException("The Enum string value can't be null.");
				switch (value.ToUpper()) {
				case "NONE": SetConnectionTimeout(0); break;
				case "TUNNEL": SetConnectionTimeout(1); break;
				case "SOCKS4": SetConnectionTimeout(2); break;
				case "SOCKS5": SetConnectionTimeout(3); break;
				case "SOCKS4A": SetConnectionTimeout(10); break;
				default: throw new PgpException("The Enum string value '" + value + "' is invalid.");
				}
			} catch (PgpException ex) {
				throw new ImapStatusException(ex);
			}
		}

		public void SetCertificateFile(string value) {
			try {
				((UIE)dkf).FW().X(value);
			} catch (PgpException ex) {
				throw new ImapStatusException(ex);
			}
		}

		public void SetUserName(string value) {
			try {
				((UIE)dkf).FW().J(value);
			} catch (PgpException ex) {
				throw new ImapStatusException(ex);
			}
		}

		public void SetIdleTimeout(int value) {
			try {
				((UIE)dkf).FW().r(value);
			} catch (PgpException ex) {
				throw new ImapStatusException(ex);
			}
		}

		public void SetProxyServer(string value) {
			try {
				((UIE)dkf).FW().P(value);
			} catch (PgpException ex) {
				throw new ImapStatusException(ex);
			}
		}

		/// <summary>
		/// Unlike the setters, this does not catch PgpException, so one escapes unwrapped.
		/// </summary>
		public byte[] ReadBytes() {
			byte[] v = dkf.X();
			return v;
		}

		public void WriteBytes(byte[] value) {
			try {
				dkf.X(value);
			} catch (PgpException ex) {
				throw new ImapStatusException(ex);
			}
		}

		public void SetEnabled(bool value) {
			try {
				dkf.J(value);
			} catch (PgpException ex) {
				throw new ImapStatusException(ex);
			}
		}

		/// <summary>
		/// The setters from here to SetProxyHost go through the object returned by dkf.Jk(), which
		/// is fetched again on each call.
		/// </summary>
		public void SetAuthMethod(int value) {
			try {
				dkf.Jk().P(value);
			} catch (PgpException ex) {
				throw new ImapStatusException(ex);
			}
		}

		public void SetAuthMethodName(string value) {
			try {
				if (value == null) throw new PgpException("The Enum string value can't be null.");
				// Matching ignores case because the input is uppercased, so "ntlm" becomes "NTLM"
				// and passes 4 to SetAuthMethod. The PgpException thrown for null or an unknown
				// name is caught below and rethrown as ImapStatusException, the same type
				// SetAuthMethod throws.
				switch (value.ToUpper()) {
				case "BASIC": SetAuthMethod(0); break;
				case "DIGEST": SetAuthMethod(1); break;
				case "PROPRIETARY": SetAuthMethod(2); break;
				case "NONE": SetAuthMethod(3); break;
				case "NTLM": SetAuthMethod(4); break;
				case "NEGOTIATE": SetAuthMethod(5); break;
				default: throw new PgpException("The Enum string value '" + value + "' is invalid.");
				}
			} catch (PgpException ex) {
				throw new ImapStatusException(ex);
			}
		}

		public void SetAutoRefresh(bool value) {
			try {
				dkf.Jk().o(value);
			} catch (PgpException ex) {
				throw new ImapStatusException(ex);
			}
		}

		public void SetMailbox(string value) {
			try {
				dkf.Jk().q(value);
			} catch (PgpException ex) {
				throw new ImapStatusException(ex);
			}
		}

		public void SetBufferSize(int value) {
			try {
				dkf.Jk().X(value);
			} catch (PgpException ex) {
				throw new ImapStatusException(ex);
			}
		}

		public void SetSearchFilter(string value) {
			try {
				dkf.Jk().U(value);
			} catch (PgpException ex) {
				throw new ImapStatusException(ex);
			}
		}

		public void SetProxyMode(int value) {
			try {
				dkf.Jk().C(value);
			} catch (PgpException ex) {
				throw new ImapStatusException(ex);
			}
		}

		public void SetProxyModeName(string value) {
			try {
				if (value == null) throw new PgpException("The Enum string value can't be null.");
				// AUTOMATIC, ALWAYS, NEVER and TUNNEL map to 0 through 3 in listed order.
				switch (value.ToUpper()) {
				case "AUTOMATIC": SetProxyMode(0); break;
				case "ALWAYS": SetProxyMode(1); break;
				case "NEVER": SetProxyMode(2); break;
				case "TUNNEL": SetProxyMode(3); break;
				default: throw new PgpException("The Enum string value '" + value + "' is invalid.");
				}
			} catch (PgpException ex) {
				throw new ImapStatusException(ex);
			}
		}

		public void SetProxyHost(string value) {
			try {
				dkf.Jk().H(value);
			} catch (PgpException ex) {
				throw new ImapStatusException(ex);
			}
		}

		/// <summary>
		/// Overrides the "us-east-1" value the constructor passes to Fk.
		/// </summary>
		public void SetRegion(string value) {
			try {
				dkf.Fk(value);
			} catch (PgpException ex) {
				throw new ImapStatusException(ex);
			}
		}

		public void SetStorageProvider(int value) {
			try {
				dkf.Fl(value);
			} catch (PgpException ex) {
				throw new ImapStatusException(ex);
			}
		}

		public void SetStorageProviderName(string value) {
			try {
				if (value == null) throw new PgpException("The Enum string value can't be null.");
				// Named providers map to 0 through 12 in listed order, but CUSTOM maps to 255. For
				// example, "wasabi" passes 3 to SetStorageProvider.
				switch (value.ToUpper()) {
				case "AMAZON_S3": SetStorageProvider(0); break;
				case "DIGITAL_OCEAN": SetStorageProvider(1); break;
				case "GOOGLE_STORAGE": SetStorageProvider(2); break;
				case "WASABI": SetStorageProvider(3); break;
				case "BACKBLAZE_B2": SetStorageProvider(4); break;
				case "HUAWEI": SetStorageProvider(5); break;
				case "ALIBABA": SetStorageProvider(6); break;
				case "IBM": SetStorageProvider(7); break;
				case "ORACLE": SetStorageProvider(8); break;
				case "LINODE": SetStorageProvider(9); break;
				case "CLOUDFLARE_R2": SetStorageProvider(10); break;
				case "SEAGATE_LYVE_CLOUD": SetStorageProvider(11); break;
				case "OORT_DSS": SetStorageProvider(12); break;
				case "CUSTOM": SetStorageProvider(255); break;
				default: throw new PgpException("The Enum string value '" + value + "' is invalid.");
				}
			} catch (PgpException ex) {
				throw new ImapStatusException(ex);
			}
		}

		/// <summary>
		/// Each call hands dkf.Oi a new gyy built only from the text; AddFilter below builds one
		/// from four separate arguments instead.
		/// </summary>
		public void AddFilterText(string value) {
			try {
				dkf.Oi(new gyy(value));
			} catch (PgpException ex) {
				throw new ImapStatusException(ex);
			}
		}

		public void AddFilter(int sig, string key, string algo, string sec) {
			try {
				dkf.Oi(new gyy(sig, key, algo, sec));
			} catch (PgpException ex) {
				throw new ImapStatusException(ex);
			}
		}

		public void SetTimeoutSeconds(int value) {
			try {
				dkf.Ol(value);
			} catch (PgpException ex) {
				throw new ImapStatusException(ex);
			}
		}

		/// <summary>
		/// Returns whatever dkf.QZ gives for the argument, with failures wrapped as in the setters.
		/// </summary>
		public string GetValue(string value) {
			try {
				return dkf.QZ(value);
			} catch (PgpException ex) {
				throw new ImapStatusException(ex);
			}
		}

		public void SetFolder(string value) {
			try {
				dkf.Fa(value);
			} catch (PgpException ex) {
				throw new ImapStatusException(ex);
			}
		}

		public string GetFolder() {
			try {
				return dkf.Fa();
			} catch (PgpException ex) {
				throw new ImapStatusException(ex);
			}
		}

		public void SetHeader(string value) {
			try {
				dkf.Fh(value);
			} catch (PgpException ex) {
				throw new ImapStatusException(ex);
			}
		}

		/// <summary>
		/// Callback forwarding starts here. Each of these methods checks eventListener and passes
		/// its arguments unchanged to one Va method, here kp; with no listener the event is
		/// dropped.
		/// </summary>
		public virtual void lQ(string mime, string filename, string content, string transferEncoding) {
			if (eventListener != null) eventListener.kp(mime, filename, content, transferEncoding);
		}

		public virtual void h(int status) {
			if (eventListener != null) eventListener.GM(status);
		}

		public virtual void p(int chr, string text) {
			if (eventListener != null) eventListener.De(chr, text);
		}

		public virtual void cG(int start, int end, bool[] specialIndexes) {
			if (eventListener != null) eventListener.lB(start, end, specialIndexes);
		}

		public virtual void hh(string folder, string account) {
			if (eventListener != null) eventListener.Ds(folder, account);
		}

		public virtual void cc(int ttl, string id, string hops) {
			if (eventListener != null) eventListener.le(ttl, id, hops);
		}

		public virtual void hx(string folder, string account) {
			if (eventListener != null) eventListener.Da(folder, account);
		}

		/// <summary>
		/// Overloaded with k(int, long, int, byte[]) below; the parameter list decides between
		/// forwarding to Y and to kh.
		/// </summary>
		public virtual void k(string sender, string subject, string time, long size, string id, string uidl, string msgno, string book, string extra, bool partial, bool inlineImage) {
			if (eventListener != null) eventListener.Y(sender, subject, time, size, id, uidl, msgno, book, extra, partial, inlineImage);
		}

		public virtual void D(int status, string method, string remote, long size, string id, string uid, string msgno) {
			if (eventListener != null) eventListener.l(status, method, remote, size, id, uid, msgno);
		}

		public virtual void hW(string key, string value) {
			if (eventListener != null) eventListener.DR(key, value);
		}

		public virtual void lR(int opCode, long size, long index, int flags) {
			if (eventListener != null) eventListener.kV(opCode, size, index, flags);
		}

		public virtual void Y(byte[] text, string sender, string time, string subject, bool[] chars) {
			if (eventListener != null) eventListener.s(text, sender, time, subject, chars);
		}

		public virtual void i(string line) {
			if (eventListener != null) eventListener.GB(line);
		}

		public virtual void x(int sig) {
			if (eventListener != null) eventListener.Ge(sig);
		}

		public virtual void k(int cookie, long microseconds, int status, byte[] payload) {
			if (eventListener != null) eventListener.kh(cookie, microseconds, status, payload);
		}

	}

}

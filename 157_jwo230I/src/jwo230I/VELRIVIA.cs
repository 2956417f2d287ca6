/*
 * Sends one request through DE for GET, POST or DELETE and collects the response. It passes itself
 * to S.C and copies body bytes into F up to the maxBufferedBytes limit. The body is fed through an
 * HD decoder that uq rebuilds from the Content-Type charset, and um forwards characters to the Yz
 * handler. Send and decode failures are converted by ToException and then either thrown or, when
 * dyk is set, passed to dyk.U together with the buffered bytes.
 */
using System;
namespace jwo230I {
	internal class VELRIVIA : fR, fo, YT {
		protected internal DE S = null;
		protected internal Dc dyj = null;
		protected internal Yz U = null;
		protected internal DMg dyk = null;
		protected internal System.Exception dyl = null;
		protected internal qP F = new qP();
		/// <summary>
		/// Checked before each chunk, so a chunk arriving while F.l() is still below 1024 is added
		/// whole, and the total can end above the limit.
		/// </summary>
		private int maxBufferedBytes = 1024;
		private HD decoder = null;
		private string decoderOption;

		public VELRIVIA(Dc request, Yz handler) : this(request, handler, null) {
		}
		public VELRIVIA(Dc request, Yz handler, string option) {
			this.U = handler;
			this.dyj = request;
			this.S = new DE(request);
			this.S.C(this);
			this.decoderOption = option;
			this.decoder = new HD(4096, request.g(), this.decoderOption, this);
		}
		public void H() {
			this.t("GET");
		}
		public void V() {
			this.t("POST");
		}
		public void Q() {
			this.t("DELETE");
		}
		/// <summary>
		/// The finally calls S.X on both paths. A send failure is reported at once, while a decode
		/// failure stored in dyl by A is reported only after the send returns.
		/// </summary>
		public virtual void t(string method) {
			try {
				try {
					this.S.O(method);
				}
				catch (Exception ex) {
					this.HandleError(ex);
					return;
				}
			}
			finally {
				this.S.X();
			}
			this.HandleError(this.dyl);
		}
		/// <summary>
		/// Without dyk, a non-null error is thrown and a null one is ignored. With dyk, the
		/// listener receives S.k(), the buffered bytes and the converted error or null. wH and EvT
		/// raised inside ToException still escape either way.
		/// </summary>
		private void HandleError(Exception error) {
			bool hasListener = this.dyk != null;
			if (!hasListener) {
				if (error != null) {
					throw this.ToException(error);
				}
			}
			else {
				this.dyk.U(this.S.k(), this.F.t(), error == null ? null : this.ToException(error));
			}
		}
		/// <summary>
		/// A qN passes through unchanged, while wH and EvT are thrown rather than returned. A wv
		/// whose message Hw.gp matches "Connection reset" becomes qN, one matching "HTTP protocol
		/// error. 401" becomes wH("401"), and any other wv stays as is. Any other exception becomes
		/// qo carrying Hw.ta's text, or Hw.tI's when that text fails the Hw.Fe check.
		/// </summary>
		private wv ToException(Exception error) {
			bool isConnectionError = error is qN;
			wv result;
			if (!isConnectionError) {
				if (error is wH) {
					throw (wH) error;
				}
				if (error is EvT) {
					throw (EvT) error;
				}
				bool isKnown = error is wv;
				if (!isKnown) {
					result = new qo(!Hw.Fe(Hw.ta(error)) ? Hw.ta(error) : Hw.tI(error));
				}
				else {
					string message = Hw.ta(error);
					if (Hw.gp(message, "Connection reset", true)) {
						result = new qN("", message);
					}
					else if (Hw.gp(message, "HTTP protocol error. 401", true)) {
						result = new wH("401", Hw.ta(error));
					}
					else {
						result = (wv) error;
					}
				}
			}
			else {
				result = (qN) error;
			}
			return result;
		}
		public byte[] M() {
			byte[] content = this.F.t();
			return content;
		}
		public DE b() {
			DE http = this.S;
			return http;
		}
		public void I(string value) {
			this.S.I(value);
		}
		public void um(int code, string text) {
		}
		public void B(string name, int code, string text) {
		}
		public void uu(int code, string text) {
		}
		public void h(int code) {
		}
		public void ui(int code, string text) {
		}
		public virtual void uq(string name, string value) {
			bool isContentType = Hw.HY(name, "Content-Type");
			if (isContentType) {
				if (this.dyk != null) {
					this.dyk.i(value);
				}
				bool hasCharset = value.ToLower().Contains("charset");
				if (hasCharset) {
					// The offset 8 skips "charset" and the character after it, and the value is
					// then cut at the next ';'. windows-31j is mapped to shift_jis, and if HD
					// rejects the charset the previous decoder stays in use.
					string charset = DDE.vj(value, value.ToLower().IndexOf("charset") + 8);
					if (charset.Contains(";")) {
						charset = DDE.M(charset, 0, charset.IndexOf(";"));
					}
					if (Hw.HY(charset, "windows-31j")) {
						charset = "shift_jis";
					}
					try {
						this.decoder = new HD(4096, charset, this.decoderOption, this);
					}
					catch (Exception) {
					}
				}
			}
		}
		public void d(int code, string name, string value) {
		}
		public void uA(string name, bool[] flags) {
		}
		public void i(string first, string second, string third, string fourth, string fifth, bool flag) {
		}
		public void K(string name, int code, string text) {
		}
		public void A(int type, long position, int length, byte[] data) {
			bool isBody = type == 1;
			if (isBody) {
				try {
					bool bufferFull = this.F.l() >= this.maxBufferedBytes;
					if (!bufferFull) {
						this.F.X(data);
					}
					// Once a decode error is stored, later chunks can still be buffered but are no
					// longer decoded.
					if (this.dyl == null) {
						this.decoder.b(data, 0, data.Length);
					}
				}
				catch (Exception ex) {
					this.dyl = ex;
				}
			}
		}
		public void um(int code) {
		}
		public void Z(string text) {
		}
		public void A(byte[] data, string first, string second, string third, bool[] flags) {
		}
		public virtual void um(char[] buffer, int offset, int count) {
			if (this.U != null) {
				this.U.ui(buffer, offset, count);
			}
		}
	}
}

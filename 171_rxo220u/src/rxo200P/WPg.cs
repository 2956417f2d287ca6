/*
 * Receives transfer events and sends the bytes that arrive on channel 1 to at most one sink: the
 * WTU resources, the output stream, or a writer fed through a decoder. The decoder's charset comes
 * from a Content-Type header unless overriding is on. Otherwise it comes from a marker at the
 * start of the data, with the configured charset as fallback. The first write or decode error is
 * kept in dhr. Close flushes the decoder, writer and output stream once, after which all data is
 * ignored. The class also answers certificate prompts and writes log lines to the configured file,
 * and most other handlers do nothing.
 */
using System;
using System.IO;
using EvdeFenSR;

namespace rxo200P {
	internal class WPg : OF, WPM, WPT, WPP, @is, iL, WPq, kHM {

		private const int LOG_LEVEL_VERBOSE = 3;

		private readonly Wq writer;
		private readonly WMT outputStream;
		private readonly gV logger;
		private readonly int verbosity;
		private int loggedBytes = 0;
		private string logFile;
		private readonly ked<string> logModules;
		private readonly string defaultCharset;
		private readonly bool overrideCharset;
		private string sslClientCert;
		private Oc decoder;
		private readonly WPX context;
		/// <summary>
		/// Set by Close; once true, data and characters are dropped and Close does nothing more.
		/// </summary>
		protected internal bool O = false;

		/// <summary>
		/// Holds the first error from writing the output stream or from decoding; once it is set,
		/// data meant for the writer is dropped.
		/// </summary>
		public System.Exception dhr;
		public WTU k;

		/// <summary>
		/// Copies its settings from the context once, so the context's output stream and writer
		/// must already be set.
		/// </summary>
		public WPg(WPX fO) {
			context = fO;
			verbosity = LF.Ch(fO.U("Verbosity"), 0);
			outputStream = fO.Q();
			defaultCharset = fO.A();
			overrideCharset = fO.e();
			logModules = WTO.n(fO);
			// An HB while reading these settings leaves both values empty, which turns off file
			// logging in GS and C.
			try {
				sslClientCert = LF.Cp(fO.U("SSLClientCert"), fO.U("SSLCert"));
				logFile = fO.U("Logfile");
			} catch (HB) {
				sslClientCert = "";
				logFile = "";
			}
			writer = fO.I();
			k = fO.F();
			logger = fO.U();
		}

		/// <summary>
		/// When resources are attached the status goes to them; otherwise a status of 1 closes the
		/// sink.
		/// </summary>
		public void b(int status) {
			if (k != null) {
				k.X(status);
			} else if (status == 1) {
				r();
			}
		}

		public void w(int channel, long total, int length, byte[] data) {
			r(channel, total, length, data, 0, data.Length);
		}

		/// <summary>
		/// Only channel 1 carries data, and each chunk is logged before it is routed; total and
		/// length are not used here.
		/// </summary>
		public void r(int channel, long total, int length, byte[] data, int offset, int count) {
			if (!O) {
				if (channel == 1) {
					LogBuffer(data, offset, count);

					if (k != null) {
						k.L(data, offset, count);
					} else if (outputStream != null) {
						WriteOutput(data, offset, count);
					} else if (writer != null && dhr == null) {
						int len = count;
						// The decoder is made on the first chunk unless a Content-Type header
						// already made one. Only in that case is a leading marker skipped,
						// shifting offset and shortening len for that chunk alone.
						if(decoder == null) {
							int[] range = CreateDecoder(data, offset, len);
							offset = range[0];
							len = range[1];
						}
						try {
							decoder.k(data, offset, len);
						} catch (System.Exception ex) {
							if (dhr == null) {
								dhr = ex;
							}
						}
					}

				}
			}
		}

		/// <summary>
		/// Characters go to the writer unless the sink is closed.
		/// </summary>
		public void S(char[] chars, int offset, int count) {
			if (!O) {
				writer.u(chars, offset, count);
			}
		}

		/// <summary>
		/// r closes with false and F closes with true; the flag is passed on to the decoder's Q.
		/// </summary>
		public virtual void r() {
			Close(false);
		}

		public virtual void F() {
			Close(true);
		}

        public void wH(string name, bool flag, long size, string text) {}
		public void K(int code, string message) {}
		/// <summary>
		/// A certificate already accepted stays accepted. Otherwise WH.h decides, and an HB from it
		/// leaves the answer unchanged.
		/// </summary>
		public void w(byte[] certificate, string subject, string issuer, string status, bool[] accept) {
			if (!accept[0]) {
				try {
					accept[0] = WH.h(sslClientCert, logFile, certificate, false);
				} catch (HB) {
				}
			}
		}
		public void K(string text) {}
		public void N(int code) {}

		public void HH(string name, string path, bool flag, long size, string text) {}
		public void GS(int level, string message) {
			if (!(LF.Sk(logFile))) {
				WTO.l(logFile, verbosity, level, message);
			}
		}

		public void L(int code, string text) {}
		public void q(string text, int code, string detail) {}
		public void b(string name, string path, bool flag, long size, string text, bool other) {}

		public void b(int code, string text) {}
		public void ab(int status, string description, string text) {
			b(status);
		}
        public void wf(int code, string text, string detail, string extra) {}
		public void ON(string[] values) {}
		public void Hf(string name, string text, string detail, string[] values, bool flag) {}
        public void P(byte[] certificate, string subject, string issuer, string status, string detail, string extra, bool[] accept) {}
        public void Oi(string text) {}
        public void aK(int code, string text, string detail) {
            N(code);
        }

        public void G(int channel, string name, string path, long total, int length, byte[] data, bool[] cancel) {
            w(channel, total, length, data);
        }

        public virtual void N(string n, string m) {
			try
			{
				// Only a Content-Type header sets the charset, and only when OverrideCharset is
				// off. The name runs from after "charset=" to the first ';' or space, whichever
				// comes first, or else to the end. So "text/html; charset=ISO-8859-1; x" gives
				// "ISO-8859-1" and "charset=utf-8 x" gives "utf-8".
				if (LF.CY(n, "Content-Type") && !overrideCharset)
				{
					int idx = m.IndexOf("charset=");

					if (idx >= 0)
					{
						string charset;
						idx += "charset=".Length;
						int end = m.IndexOf(';', idx);
						int spOffset = m.IndexOf(' ', idx);

						if (end > 0 && (spOffset < 0 || end < spOffset))
						{
							charset = iPV.A(m, idx, end);
						}
						else if (spOffset > 0)
						{
							charset = iPV.A(m, idx, spOffset);
						}
						else
						{
							charset = iPV.V(m, idx).Trim();
						}

                        decoder = new Oc(charset, this);
					}
				}
			}
			catch (System.Exception)
			{
                decoder = null;
			}
		}

        public void i(string text, bool[] cancel) {}
        public virtual void y(string name, string text, string detail, string extra, string value, bool flag) {}
        public void M(string text, int code, string detail) {}
        public void C(int level, string name, string message) {
            if (!LF.Sk(logFile)) {
                WTO.r(context, logModules, logFile, level, name, message);
            }
        }
        public void HD(int code, long current, long total, int percent) {}
        public void H(string name, string path, string text, string detail, string extra, string value, string other, bool flag) {}
        public void K(string name, string path, string text, long size, string detail, string extra) {}
        public void Ha(string name, string path, string text, string detail) {}
        public void wN(int code, int status, bool[] cancel) {}
        public void yO(string name, string value) {}
        public void f(string name, string path, string text, long size, string detail, string extra, string value, string other, string more, bool flag, bool option) {}
        public void y(int code, string name, string path, long size, string detail, string extra, string value) {}
        public void yv(string name, string value) {}



		/// <summary>
		/// When dV[0] is set, the detected name is returned, otherwise the fallback fR, and iI[0]
		/// gives the count of leading bytes to skip.
		/// </summary>
		protected internal virtual string B(byte[] data, string fR, bool[] dV, int[] iI) {
			string detected = LF.XK(data, dV, iI);

			string ret;

			if (dV[0]) {
				ret = detected;
			} else {
				ret = fR;
			}

			return ret;
		}

		/// <summary>
		/// Returns the adjusted {offset, length}. When OverrideCharset is on, the configured
		/// charset is used and no marker is skipped.
		/// </summary>
		private int[] CreateDecoder(byte[] data, int p, int q) {

			if (overrideCharset) {
				decoder = new Oc(defaultCharset, this);
			} else {
				bool[] z = new bool[1];
				int[] a = new int[1];
				string t = B(data, defaultCharset, z, a);
				// For example, a 3-byte marker on a 100-byte chunk gives offset 3 and length 97;
				// the offset becomes the previous offset plus the marker size.
				if (z[0]) {
					q = q - a[0];
					p = p + a[0];
				}
				decoder = new Oc(t, this);
			}

			return new int[]{p, q};
		}

		/// <summary>
		/// An IOException is stored in dhr and other exceptions propagate. Later chunks still reach
		/// the stream because this path does not check dhr.
		/// </summary>
		private void WriteOutput(byte[] data, int offset, int count) {
			try {
				outputStream.aD(data, offset, count);
			} catch (IOException e) {
				dhr = e;
			}
		}

		/// <summary>
		/// The counter adds the whole array length rather than count, and the limit is checked
		/// before each chunk, so the last logged chunk can pass 2097152. Nothing is counted while
		/// verbose logging is off.
		/// </summary>
		private void LogBuffer(byte[] data, int offset, int count) {
			if (loggedBytes < 2097152) { // 2097152 = 2^21 (2MB)
				if (logger != null && verbosity >= LOG_LEVEL_VERBOSE) {
					logger.wy(LOG_LEVEL_VERBOSE, "", "Current buffer data:");
					logger.wy(LOG_LEVEL_VERBOSE, "", LF.Xq(data, offset, count));
					loggedBytes += data.Length;
				}
			}
		}

        /// <summary>
        /// The decoder, writer and output stream are closed in that order. Each step has its own
        /// catch, so a failure in one does not stop the others.
        /// </summary>
        private void Close(bool a) {
			if (!O) {
				O = true;
				try {
					if (decoder != null) {
						decoder.Q(a);
					}
				} catch (System.Exception) {
				}
				try {
					if (writer != null) {
						writer.N();
					}
				} catch (System.Exception) {
				}
				try {
					if (outputStream != null) {
						outputStream.Pa();
					}
				} catch (System.Exception) {
				}
			}
		}

	} //CLASS
} //NAMESPACE

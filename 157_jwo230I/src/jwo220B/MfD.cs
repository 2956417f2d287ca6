/*
 * Runs a named report. Ux finds the report's URL among the "Reports" entries, uses MfK to build
 * the request paths and key/value parameters, fetches the source through B, and has JW parse it
 * with callbacks back into this object. During parsing, q sends response bytes to output unless P
 * has signalled a nonzero level, in which case the bytes go to errorText. Collected error text or
 * a caught exception becomes a thrown UV. ql must run after Ux, because it replays the parameters
 * Ux stored.
 */
using System;

using evdefen.util;
using evdefen.util.net;
using jwo220B.Mfu;


namespace jwo220B {
	internal class MfD : MYq, Vf, MM, Df, MN {
		private DZ errorText = null;
		private Exception failure = null;
		private tG output = null;
		private Ul reader = null;
		private String[] parameters;

		public void Ux(JGI context) {
			WK(context);

			qao query = (qao) context.aS("query");
			qaW table = query.w();
			String reportName = table.rD();

			qxN[] reports;
			try {
				// Any exception from the lookup is reported as the same "not found" error as an
				// empty result.
				reports = n.qE(n.Kq(), "Reports", reportName);
			} catch (Exception) {
				throw MfS.s("", "No report found with name [{0}].", reportName);
			}
			if (reports.Length == 0) {
				throw MfS.s("", "No report found with name [{0}].", reportName);
			}

			// When several reports share the name, only the first is used.
			String reportUrl = reports[0].SE("ReportURL");
			if (tx.hB(reportUrl)) {
                throw MfS.s("", "Report view [{0}] did not set a report URL.", reportName);
			}

            IJ reportTable = WP.X(n, n.Kq(), "Reports", table.rD());
			MfK builder = new MfK(reportTable);
			builder.T(table.CE());

            qCC<String> paths = builder.k();
            JSY<String, String> paramMap = builder.F();
            Jho iterator = tx.tB<String, String>(paramMap);
            // Pairs are stored flat, with the key at an even index and its value in the next slot,
            // so a map of 3 entries gives 6 slots.
            parameters = new String[paramMap.PC() * 2];
            for(int index = 0; iterator.Wb();) {
                String key = (String) iterator.WG();
                String value = paramMap.e(key);
                parameters[index] = key;
                parameters[index + 1] = value;
                index += 2;
            }

			output = new tG("utf-8", this);
			reader = new Ul(context);
			reader.p(this);
			((KE)reader).B(false);
            reader.B(false);
            reader.qP(builder.d(false));
            reader.qN(builder.d(true));
			reader.u("/Report_Data/Report_Entry");

			MD source;
            source = B(reportUrl, false, paths);

			JW parser = new JW(source);
			parser.m(this);
			// A failure already recorded by q during parsing wins over the exception caught here.
			try {
				parser.g();
			}
			catch (Exception ex) {
				if (failure == null) failure = ex;
			}
			finally {
				// v runs whether or not parsing threw.
				parser.v();
			}

			String message = null;
			if (errorText != null) message = errorText.F();
			// The message combines any buffered error text with the exception's text.
			if (failure != null) message = tx.Yv(message, tx.LY(failure));
			// A UV is thrown only if some message exists; the caught failure is attached as its
			// cause when present.
			if (!tx.hB(message)) {
				if (failure != null) {
					throw new UV("Workday", message, failure);
				}
				throw new UV("Workday", message);
			}

			reader.I();
		}

		public String Dh() {
			String result = null;
			return result;
		}

		public void ql(JGI context) {
			int i = 0;
			// The i + 1 bound stops before a lone trailing slot; with 6 slots, i takes 0, 2 and 4.
			while(i + 1 < parameters.Length) {
			    context.tS(parameters[i],parameters[i+1]);
			    i += 2;
			}
			context.NZ();
		}

		public void x(char[] cbuf, int start, int length) {
			reader.b(cbuf, start, length);
		}

        public void P(int level, String name) {
            // A new error buffer starts only at a nonzero level and only when none exists yet,
            // so earlier text is kept.
            if (level != 0 && errorText == null) {
                errorText = new DZ();
                try {
                    errorText.X("[").X(""+level).X("] ").X(name);
                } catch (UV e) {}
            }
        }
        public void    q(int i, byte[] buf, int offset, int length) {
            // Once a write has failed, later bytes are dropped.
            if (failure != null) return;
            if (errorText != null) {
                try {
                    errorText.X(buf, offset, offset+length);
                } catch (UV e) {}
            }
            else {
                try {
                    // A write error is recorded rather than thrown, so parsing continues and Ux
                    // reports it afterwards.
                    this.output.F(buf, offset, length);
                } catch (Exception e) { failure = e; }
            }
        }

        /// <summary>
        /// The remaining callbacks are accepted and ignored.
        /// </summary>
        public void    f(int i, String name) {
        }
        public void    S(String name, int level, String msg) {
        }
        public void    a(int i, String name) {
        }
        public void    N(String name, String msg) {
        }
        public void    C(int i, String name, String msg) {
        }
        public void    W(String name, bool[] yes0no) {
        }
        public void    J(String name, String header, String startSeq, String endSeq, String lineSep, bool appendNewFile) {
        }
        public void    q(byte[] buf, String name, String header, String lineSep, bool[] yes0no) {
        }
        public void    f(String terminalJavaMethod) {
        }
        public void    P(int i) {
        }
        public void    o(int i) {
        }
        public void    r(String name, int level, String msg) {
        }
	}
}

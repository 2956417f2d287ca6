/*
 * Parses an error or notice message from the backend into readable text and a flag for interrupted
 * processing. The payload is split into one-byte codes with their values, and the known codes are
 * joined into the message. R fields go to a log, and an interrupt that is not a cancel is passed
 * to the result handler.
 */
using System;

namespace frp240r {
	sealed class Ydi : OGr
	{
		// Fields
		string errorMessage;
		bool interrupted;

		// Methods
		private static bool isCancelState(string c) {
			bool statementCancelResultCode = c != null && c.Equals("57014");
			return statementCancelResultCode;
		}

		public override MessageType AK() {
			MessageType a = BackendMessageType.K;
			return a;
		}

		protected internal override byte[] TH(byte[] somethingInstance, YJS rowResHandlerParam) {
			JMJ<string[]> fields = new JMJ<string[]>();
			// The bound stops before the last byte. Each value runs from after its code byte to
			// one byte before the position j returns, and scanning resumes at that position.
			for (int n = 0; n < somethingInstance.Length - 1; ) {
				string code = this.P(somethingInstance, n, 1);
				n++;
				int end = j(somethingInstance, n);
				string value = this.P(somethingInstance, n, end - n - 1);
				n = end;
				fields.Add(new string[] {
					code,
					value
				});
			}
			bool error = false;
			OKc sbServErr = new OKc("Server error");
			OKc sbWireErr = new OKc("Wire error message:\n");
			string errCode = "";
			OHz<string[]> creNumeratedFieldList = fields.B();
			try {
				while (creNumeratedFieldList.MoveNext()) {
					string[] g = creNumeratedFieldList.Current;
					string s = g[0];
					if (OKV.B(s, "C")) {
						sbServErr.NH(" [SQL state: ").NH(g[1]).NH("]");
						errCode = g[1];
						continue;
					}
					if (OKV.B(s, "M")) {
						sbServErr.NH(": ").NH(g[1]);
						continue;
					}
					if (OKV.B(s, "P")) {
						sbServErr.NH(" (Character ").NH(g[1]).NH(")");
						continue;
					}
					if (OKV.B(s, "D")) {
						sbServErr.NH(" Details: ").NH(g[1]);
						continue;
					}
					if (OKV.B(s, "H")) {
						sbServErr.NH(". Server's hint: ").NH(g[1]);
						continue;
					}
					if (OKV.B(s, "W")) {
						sbServErr.NH("\n\n").NH(g[1]);
						continue;
					}
					if (!OKV.B(s, "R")) continue;
					string fiFF = g[1];
					// Each R field resets the flag, so only the last one decides.
					error = OKV.B(fiFF, "ProcessInterrupts");
					this.interrupted = error;

					sbWireErr.NH(s).NH(" : ").NH(g[1]).NH("\n");
				}
			} finally {
				if (creNumeratedFieldList != null) {
					((IDisposable)creNumeratedFieldList).Dispose();
				}
			}

			errorMessage = sbServErr.ToString();
			YTc.n(4, rowResHandlerParam.n(), sbWireErr.ToString());
			// The handler gets the message only when an R field read ProcessInterrupts, its AD
			// holds and the SQL state is not 57014.
			if (error && rowResHandlerParam.AD() && !isCancelState(errCode)) {
				rowResHandlerParam.q(errorMessage);
			}
			
			byte[] result = somethingInstance;
			return result;
			
		}

		public string W() {
			string errorMess = errorMessage;
			return errorMess;
		}

		public bool x()
		{
			bool query_execution_canceled = this.interrupted;
			return query_execution_canceled;
		}
	}
} // namespace

using System.Text;

namespace ruo220N {
	internal sealed class Ulg : Ulk, Hc, RRi {
		private USb reader;
		private RaD[] fields;
		private OU context;

		public Ulg(USb reader, bj serializer, OU context) : base(new nRF(serializer)) {
			this.reader = reader;
			this.context = context;
		}

		private void ensureSchema() {
			RMS<UFi> tokens = new RMS<UFi>();
			UFj.t<UFi>(165, this.reader.h(), tokens);
			UFj.t<UFi>(164, this.reader.h(), tokens);
			
			UFb[] fields = this.reader.B();

			// The details step runs only when exactly two tokens are found, and the casts rely on
			// the 165 search having added its match first.
			if (tokens.Sy() == 2) {
				UFa rows = (UFa)tokens.DH(0);
				UYl vals = (UYl)tokens.DH(1);

				for(int i = 0; i < rows.f(); i++) {
					// Both indexes are 1-based: rows.U(i) = 1 with rows.C(i) = 2 sets fields[0].P
					// to vals.m(1).
					UFb row = fields[rows.U(i) - 1];
					row.P = vals.m(rows.C(i) - 1);
					row.f = rows.P(i);
				}
			}

			this.fields = UHX.N(this.context, fields);
		}

		public bool Jr() {
			bool result = false;
			return result;
		}

		public bool JO() {
			bool fields = this.fields == null;
			if (fields) {
				this.ensureSchema();
			}
			bool result = this.reader.rk();
			return result;
		}

		public bool JW(int i) {
			bool result = false;
			return result;
		}

		public void Je() {
			this.reader.i();
		}
		
		public RaS[] JV() {
			bool fields = this.fields == null;
			if (fields) {
				this.ensureSchema();
			}
			RaS[] p = this.fields;
			return p;
		}

		public object JD(int i) {
			int f = this.fields[i].f();
			object result = this.QX(i, f);
			return result;
		}

		public object QX(int i, int targetType) {
			RaS field = this.fields[i];
			object v = this.reader.f(i);
			object result = this.w(v, field, targetType);
			return result;
		}
		
		public int Jc() {
			int Length = this.fields.Length;
			return Length;
		}

		public int JX() {
			int p = -1;
			return p;
		}

		public void Jn(bU h) {
	
		}		
	
		protected internal override UHn Ok() {
			UHn y = this.reader.y;
			return y;
		}

		public bool Je(int i, int type) {
			bool result;
			// Only requests for type code 16 qualify, and only for columns whose type code is in
			// one of the two listed groups.
			bool flag = 16 == type;
			if (flag) {
				UFb uFb = this.reader.B()[i];
				bool flag2 = uFb.y.dfb == 175 || uFb.y.dfb == 167 || uFb.y.dfb == 35;
				if (flag2) {
					result = true;
					return result;
				}
				flag2 = (uFb.y.dfb == 239 || uFb.y.dfb == 231 || uFb.y.dfb == 99 || uFb.y.dfb == 241);
				if (flag2) {
					result = true;
					return result;
				}
			}
			result = false;
			return result;
		}
		
		public bool I(int i, out byte[] buffer, out int offset, out int length, out Encoding encoding) {
			object obj = this.reader.N(i, true);
			bool flag = obj == null;
			bool result;
			if (flag) {
				buffer = null;
				offset = 0;
				length = -1;
				encoding = null;
				result = true;
			} else {
				UFb uFb = this.reader.B()[i];
				// For example, d = 2 and Q = 10 give offset 2 and length 8. A negative length
				// hands back no buffer, while a null value reports length -1.
				length = uFb.Q - uFb.d;
				buffer = ((length >= 0) ? ((byte[])obj) : null);
				offset = uFb.d;
				bool flag2 = uFb.y.dfb == 239 || uFb.y.dfb == 231 || uFb.y.dfb == 99 || uFb.y.dfb == 241;
				if (flag2) {
					encoding = UYH.J;
				} else {
					encoding = uFb.y.dfc.s();
				}
				result = true;
			}
			return result;
		}
	}
}

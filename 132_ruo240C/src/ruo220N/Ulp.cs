/*
 * Adapts a UHj reader to the row interface, including output parameters and a return status. Rows
 * come from rk through JO, and gz moves to the next set of rows and rebuilds fields. fields starts
 * empty when the reader has no columns. pD and gQ first call w until it returns false, then search
 * the tokens the reader has gathered.
 */
using System;
using System.Text;

namespace ruo220N {
	internal sealed class Ulp : Ulk, Hc, Fc, Fi, RRi {
		
		private readonly UHj results;
		private readonly RbM[] parameters;
		private RaD[] fields;
		private OU context;

		protected internal Ulp(UHj p, bj serializer, RbM[] parameters, OU context) 
			: base(new nRF(serializer)) {
			this.results = p;
			this.parameters = parameters;
			this.context = context;
			bool flag = p.B().Length > 0;
			if (flag) {
				this.fields = UHX.N(context, p.B());
			} else {
				this.fields = new RaD[0];
			}
		}

		public bool gz() {
			bool p = this.results.w();
			bool flag = p;
			if (flag) {
				this.fields = UHX.N(this.context, this.results.B());
			}
			bool result = p;
			return result;
		}

		public bool ul() {
			bool result = true;
			return result;
		}

		public RbM[] uQ() {
			RbM[] result = this.parameters;
			return result;
		}

		public object pD(string name, int type) {
			while (this.results.w()) {
			}
			RMS<UFi> tokens = new RMS<UFi>();
			UFj.t<UFi>(172, this.results.h(), tokens);
			nVO<UFi> item = tokens.h();
			object result;
			try {
				while (item.MoveNext()) {
					UFi uFi = item.Current;
					UOe uOe = (UOe)uFi;
					// Names without a leading @ get one, so "id" is compared as "@id". The prefix
					// is added at most once, since the next pass sees the @.
					bool flag = !(Sc.Cu(name) || name[0] == '@');
					if (flag) {
						name = "@" + name;
					}
					bool flag2 = Sc.Cf(uOe.r, name);
					if (flag2) {
						result = uOe.j;
						return result;
					}
				}
			} finally {
				bool flag3 = item != null;
				if (flag3) {
					((IDisposable)item).Dispose();
				}
			}
			result = null;
			return result;
		}

		public object gQ(int column) {
			while (this.results.w()) {
			}
			RMS<UFi> tokens = new RMS<UFi>();
			UFj.t<UFi>(121, this.results.h(), tokens);
			bool flag = tokens.Sy() > 0;
			object result;
			if (flag) {
				// Only the first code-121 token counts; with none, the result is null.
				UOM stat = (UOM)tokens.DH(0);
				result = stat.T;
			} else {
				result = null;
			}
			return result;
		}

		public bool Jr() {
			bool result = false;
			return result;
		}

		public bool JO() {
			bool result = this.results.rk();
			return result;
		}

		public bool JW(int i) {
			bool result = false;
			return result;
		}

		public void Je() {
			this.results.i();
		}
		
		public RaS[] JV() {
			RaS[] result = this.fields;
			return result;
		}

		public object JD(int i) {
			int f = this.fields[i].f();
			object result = this.QX(i, f);
			return result;
		}

		public object QX(int i, int targetType) {
			RaS field = this.fields[i];
			object v = this.results.f(i);
			object result = this.w(v, field, targetType);
			return result;
		}
		
		public int Jc() {
			int Length = this.fields.Length;
			return Length;
		}

		public int JX() {
			// The rows-affected count comes from the reader only when there are no columns; any
			// result with columns reports -1.
			int p = ((this.fields.Length <= 0) ? ((int)this.results.f()) : -1);
			return p;
		}

		public void Jn(bU h) {

		}		
	
		protected internal override UHn Ok() {
			UHn y = this.results.y;
			return y;
		}

		public bool Je(int i, int type) {
			bool result;
			// Same test as in Ulg: true only for type code 16 and the two listed column type
			// groups.
			bool flag = 16 == type;
			if (flag) {
				UFb uFb = this.results.B()[i];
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
			object obj = this.results.N(i, true);
			bool flag = obj == null;
			bool result;
			if (flag) {
				buffer = null;
				offset = 0;
				length = -1;
				encoding = null;
				result = true;
			} else {
				UFb uFb = this.results.B()[i];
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

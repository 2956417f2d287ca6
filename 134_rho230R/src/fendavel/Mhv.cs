/*
 * Serializes and parses four parts in the fixed order o, S, I, P. Writing collects them, plus this
 * object's fly, into a fresh buffer that is then passed to b. Reading stops at the first part
 * whose n flag is false.
 */
using System.Data.Common;
using System.Data.SqlTypes;
using System.Transactions;
#pragma warning disable CS0168
#pragma warning disable CS0219
#pragma warning disable CS0162
#pragma warning disable CS0236


namespace fendavel {
	internal sealed class Mhv : EJJ {
		internal MGt o = new MGt ();

		internal MMq S = new MMq ();

		internal MGJ I = new MGJ ();

		internal MMs P = new MMs ();

		public Mhv()
 {
			this.fly = 48;
			this.P.fly = 160;
		}

		public override void bM(EcE b) {
			EcE empty = new EcE ();
			this.o.bM (empty);
			this.S.bM (empty);
			this.I.bM (empty);
			this.P.bM (empty);
			empty.l (this.fly);
			b.T (empty.LG ());
		}

		protected internal override int EM(byte[] b,int d) {
			d = this.o.Eu (b, d);
			int result;
			bool n;
			if (!this.o.n) {
				result = d;
			} else {
				d = this.S.Eu (b, d);
				n = this.S.n;
				if (!n) {
					result = d;
				} else {
					d = this.I.Eu (b, d);
					n = this.I.n;
					if (!n) {
						result = d;
					} else {
						d = this.P.Eu (b, d);
						n = ((EJJ)this.P).n;
						if (!n) {
							result = d;
						} else {
							// Reached only when all four parts set n; H continues from the offset
							// after P.
							d = this.H (b, d);
							result = d;
						}
					}
				}
			}
			return result;
		}
	}
}

/*
 * Pairs a CellFont in coreFormat with a Wct in extraFormat and exposes their values through
 * getters and setters. Core values go through CellFont methods. Extra values are Wct fields, and
 * each setter for one also ORs 512 into extraFormat.dsz; core setters leave dsz alone. f() folds
 * coreFormat.duh and that dsz into one int. nc builds a new Wcf from coreFormat.Y() and
 * extraFormat.n(), and lN compares both parts.
 */
namespace rxo220u
{
	internal class Wcf
	{
		private CellFont coreFormat;
		private Wct extraFormat;

		public Wcf()
		{
			coreFormat = new CellFont();
			extraFormat = new Wct();
		}

		/// <summary>
		/// A null argument is replaced by a new instance. A passed extra is stored by reference,
		/// and its dsz is set to exactly 512, which clears its other bits for every holder of that
		/// object.
		/// </summary>
		public Wcf(CellFont core, Wct extra)
		{
			coreFormat = core == null ? new CellFont() : core;
			extraFormat = extra == null ? new Wct() : extra;

			if (extra != null) {
				extraFormat.dsz = 512;
			}
		}

		public CellFont n()
		{
			CellFont result = coreFormat;
			return result;
		}

		public Wct V()
		{
			Wct result = extraFormat;
			return result;
		}

		public int f()
		{
			// This is a bitwise OR: duh 3 and dsz 512 give 515.
			int result = coreFormat.duh | extraFormat.dsz;
			return result;
		}

		public int E()
		{
			int result = coreFormat.j();
			return result;
		}

		public int K()
		{
			int result = coreFormat.O();
			return result;
		}

		public void m(int value)
		{
			coreFormat.G(value);
		}

		public void l(int value)
		{
			coreFormat.O(value);
		}

		public string S()
		{
			string result = coreFormat.C();
			return result;
		}

		public void w(string value)
		{
			coreFormat.w(value);
		}

		public string G()
		{
			string result = extraFormat.J;
			return result;
		}

		public void q(string value)
		{
			extraFormat.J = value;
			extraFormat.dsz |= 512;
		}

		public int b()
		{
			int result = extraFormat.dsy;
			return result;
		}

		public void S(int value)
		{
			extraFormat.dsy = value;
			extraFormat.dsz |= 512;
		}

		public int x()
		{
			int result = coreFormat.q();
			return result;
		}

		public void U(int value)
		{
			coreFormat.E(value);
		}

		public string Y()
		{
			string result = coreFormat.T();
			return result;
		}

		public void A(string value)
		{
			coreFormat.f(value);
		}

		public double d()
		{
			double result = coreFormat.U();
			return result;
		}

		public void E(double value)
		{
			coreFormat.T(value);
		}

		public string i()
		{
			string result = coreFormat.R();
			return result;
		}

		public void R(string value)
		{
			coreFormat.A(value);
		}

		public int z()
		{
			int result = coreFormat.p();
			return result;
		}

		public void p(int value)
		{
			coreFormat.m(value);
		}

		public string nW()
		{
			string result = coreFormat.h();
			return result;
		}

		public void O(string value)
		{
			coreFormat.Qb(value);
		}

		public string nn()
		{
			string result = coreFormat.S();
			return result;
		}

		public void d(string value)
		{
			coreFormat.Qr(value);
		}

		public string nV()
		{
			string result = extraFormat.G;
			return result;
		}

		public void C(string value)
		{
			extraFormat.G = value;
			extraFormat.dsz |= 512;
		}

		public int nQ()
		{
			int result = extraFormat.j;
			return result;
		}

		public void G(int value)
		{
			extraFormat.j = value;
			extraFormat.dsz |= 512;
		}

		public string nf()
		{
			string result = coreFormat.z();
			return result;
		}

		public void K(string value)
		{
			coreFormat.QG(value);
		}

		public string nE()
		{
			string result = extraFormat.P;
			return result;
		}

		public void z(string value)
		{
			extraFormat.P = value;
			extraFormat.dsz |= 512;
		}

		public int nK()
		{
			int result = extraFormat.M;
			return result;
		}

		public void lm(int value)
		{
			extraFormat.M = value;
			extraFormat.dsz |= 512;
		}

		public int nS()
		{
			int result = coreFormat.WY();
			return result;
		}

		public void ll(int value)
		{
			coreFormat.QL(value);
		}

		public string nG()
		{
			string result = extraFormat.v;
			return result;
		}

		public void lw(string value)
		{
			extraFormat.v = value;
			extraFormat.dsz |= 512;
		}

		public int nL()
		{
			int result = extraFormat.X;
			return result;
		}

		public void ly(int value)
		{
			extraFormat.X = value;
			extraFormat.dsz |= 512;
		}

		public bool nb()
		{
			bool result = coreFormat.E();
			return result;
		}

		public void lq(bool value)
		{
			coreFormat.QJ(value);
		}

		public void lS(int value)
		{
			coreFormat.QQ(value);
		}

		public int no()
		{
			int result = coreFormat.V();
			return result;
		}

		public string nH()
		{
			string result = coreFormat.Wj();
			return result;
		}

		public void lU(string value)
		{
			coreFormat.QO(value);
		}

		public Wcf nc()
		{
			// The parts that new Wcf() makes are replaced at once by the results of coreFormat.Y()
			// and extraFormat.n().
			Wcf copy = new Wcf();
			copy.coreFormat = coreFormat.Y();
			copy.extraFormat = extraFormat.n();
			Wcf result = copy;
			return result;
		}

		public bool lN(Wcf other)
		{
			bool result;

			// A null other gives false rather than throwing. Otherwise both parts must match,
			// through CellFont.b and Wct.x.
			if (other == null)
			{
				result = false;
			}
			else
			{
				result = coreFormat.b(other.coreFormat) && extraFormat.x(other.extraFormat);
			}

			return result;
		}

		/// <summary>
		/// One shared static instance, not read-only. Setters called through Wcf.J change it for
		/// every user of J.
		/// </summary>
		public static Wcf J = new Wcf();
	}
}

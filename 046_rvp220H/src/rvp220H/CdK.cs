/*
 * Defines CdK, a ShY implementation whose value methods return default values or zero-length
 * arrays and whose void methods have empty bodies, plus Cdg, whose e passes a condition on to u
 * with a fixed label. Nothing is stored in fields, so calls can come in any order and give the
 * same result each time.
 */
namespace rvp220H
{
	sealed class CdK : ShY
	{
		/// <summary>
		/// ShY is a class or interface, so its default is null, and null is what this returns.
		/// </summary>
		public ShY aG()
		{
			ShY result = default(ShY);
			return result;
		}
		/// <summary>
		/// Returns 0 every time.
		/// </summary>
		public int aB()
		{
			int result = default(int);
			return result;
		}
		/// <summary>
		/// Returns false every time.
		/// </summary>
		public bool ad()
		{
			bool result = default(bool);
			return result;
		}
		public CSS[] aE()
		{
			CSS[] result = default(CSS[]);
			// The zero-length array replaces the null default, so callers can loop over the result
			// without a null check.
			result = new CSS[0];
			return result;
		}
		/// <summary>
		/// The arguments are never read, so any input, null included, gives an empty array.
		/// </summary>
		public Cee[] cc(string ms)
		{
			Cee[] result = default(Cee[]);
			result = new Cee[0];
			return result;
		}
		public Ceb[] iB(string ms0, string ms1, string ms2, string[] mms)
		{
			Ceb[] result = default(Ceb[]);
			result = new Ceb[0];
			return result;
		}
		public CSe[] LO(string ms0, string ms1, string ms2)
		{
			CSe[] result = default(CSe[]);
			result = new CSe[0];
			return result;
		}
		public CSW[] LM(string ms0, string ms1, string ms2)
		{
			CSW[] result = default(CSW[]);
			result = new CSW[0];
			return result;
		}
		public CSM[] id(string ms0, string ms1, string ms2, int mn)
		{
			CSM[] result = default(CSM[]);
			result = new CSM[0];
			return result;
		}
		public CSv[] LG(string ms0, string ms1, string ms2)
		{
			CSv[] result = default(CSv[]);
			result = new CSv[0];
			return result;
		}
		public CeI[] LB(string ms0, string ms1, string ms2)
		{
			CeI[] result = default(CeI[]);
			result = new CeI[0];
			return result;
		}
		public CeP[] Ld(string ms0, string ms1, string ms2)
		{
			CeP[] result = default(CeP[]);
			result = new CeP[0];
			return result;
		}
		public SYn ch(CeX @object)
		{
			SYn result = default(SYn);
			return result;
		}
		public CSo cw(SYn date)
		{
			CSo result = default(CSo);
			return result;
		}
		public SdX LE(SYn mymDate, Cel table, int nDate)
		{
			SdX result = default(SdX);
			return result;
		}
		/// <summary>
		/// These void methods, and those below, have empty bodies, so arguments such as newEval,
		/// nDistVal and myDate have no effect.
		/// </summary>
		public void aQ()
		{
		}
		public void aR()
		{
		}
		public void aj()
		{
		}
		public void @as()
		{
		}
		public void cY(bool newEval)
		{
		}
		public void aZ()
		{
		}
		public void Nv()
		{
		}
		public void Ni()
		{
		}
		public void cX(int nDistVal)
		{
		}
		public void cO(SYn myDate)
		{
		}
	}
	class Cdg
	{
		/// <summary>
		/// For example, e(false) calls u(false, "Assertion"), and u's empty body means nothing is
		/// thrown for either value.
		/// </summary>
		public static void e(bool condition)
		{
			Cdg.u(condition, "Assertion");
		}
		public static void u(bool condition, string szCall)
		{
		}
	}
}

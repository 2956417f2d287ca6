/*
 * Lazily builds shared static precomputed data, each piece behind its own double-checked lock. s
 * fills the base point, then derives baseExtended and baseProjective from it. w builds the comb
 * table F with fixed parameters, and T fills the 448-entry array a from baseExtended. G wraps a
 * fixed word array in v, which the table builder reads. w and T start from the base forms that s
 * fills, so s must run before them or they work from default-constructed points.
 */
using ceo230G;
using System.Security.Cryptography;
using System.Threading;

namespace ceo230G
{
	internal sealed class YPZ
	{
		public static int gaq;

		public static int K;

		public static int c;

		private static YPv basePoint = new YPv();

		private static YPc baseExtended = new YPc();

		public static YPI[] F = null;

		public static YPc[] a;

		private static YPO baseProjective = new YPO();

		public static YPS v = null;

		private static uint[] orderComplement = new uint[7] { 1420278541u, 3699850605u, 1916432554u, 3734191501u, 1361693039u, 1001465014u, 2201345046u };

		public static uint[] P;

		private static bool initialized = false;

		private static object initLock = new object();

		private static object tableLock = new object();

		private static object multiplesLock = new object();

		public static void s()
		{
			// The unlocked test skips locking once setup is done; the second test under the lock
			// stops a waiting thread from repeating it.
			if (!initialized)
			{
				bool lockTaken = false;
				object obj = null;
				try
				{
					// Passing lockTaken by ref lets the finally block exit only if Enter really
					// acquired the lock.
					Monitor.Enter(obj = initLock, ref lockTaken);
					if (!initialized)
					{
						Yad.Bq(basePoint);
						Yad.IY(ref baseExtended, basePoint);
						Yad.Ip(ref baseProjective, baseExtended);
						// Set only after all three base forms are filled, so a caller that sees
						// true finds them complete.
						initialized = true;
					}
				}
				finally
				{
					if (lockTaken)
					{
						Monitor.Exit(obj);
					}
				}
			}
		}

		public static void w()
		{
			if (F == null || F.Length == 0)
			{
				bool lockTaken = false;
				object obj = null;
				try
				{
					Monitor.Enter(obj = tableLock, ref lockTaken);
					if (F == null || F.Length == 0)
					{
						// The product of these three must reach 446 or BuildCombTable returns
						// null; here 8 * 4 * 14 = 448.
						gaq = 8;
						K = 4;
						c = 14;
						// If the builder returns null, F stays null and the next call to w tries
						// again.
						F = BuildCombTable(gaq, K, c);
					}
				}
				finally
				{
					if (lockTaken)
					{
						Monitor.Exit(obj);
					}
				}
			}
		}

		public static void T()
		{
			if (a == null || a.Length == 0)
			{
				bool lockTaken = false;
				object obj = null;
				try
				{
					Monitor.Enter(obj = multiplesLock, ref lockTaken);
					if (a == null || a.Length == 0)
					{
						a = B();
					}
				}
				finally
				{
					if (lockTaken)
					{
						Monitor.Exit(obj);
					}
				}
			}
		}

		public static YPc[] B()
		{
			if (a == null || a.Length == 0)
			{
				YPc current = new YPc();
				Yad.IC(ref current, baseExtended);
				// Entry i holds current after i applications of Yad.Bk, starting from the base in
				// entry 0.
				YPc[] multiples = new YPc[448];
				for (int i = 0; i < multiples.Length; i++)
				{
					multiples[i] = new YPc();
				}
				Yad.IC(ref multiples[0], current);
				for (int i = 1; i <= multiples.Length - 1; i++)
				{
					Yad.Bk(current);
					Yad.IC(ref multiples[i], current);
				}
				return multiples;
			}
			return a;
		}

		private static YPI[] BuildCombTable(int combs, int teeth, int spacing)
		{
			if (combs >= 1 && teeth >= 1 && spacing >= 1 && combs * teeth * spacing >= 446)
			{
				YPO point = new YPO();
				YPO combPoint = new YPO();
				YPe niels = new YPe();
				YPx temp = new YPx();
				// The recoding below reads v.J, v.w, v.N and v.gap, so v must exist first.
				if (v == null)
				{
					G();
				}
				Yad.IK(ref point, baseProjective);
				YPe[] doublings = new YPe[teeth - 1];
				for (int i = 0; i < doublings.Length; i++)
				{
					doublings[i] = new YPe();
				}
				// Shift binds looser than subtraction, so the size is combs << (teeth - 1) = 8 <<
				// 3 = 64 entries.
				YPx[] zValues = new YPx[combs << teeth - 1];
				YPx[] zInverses = new YPx[combs << teeth - 1];
				YPI[] table = new YPI[combs << teeth - 1];
				for (int i = 0; i < table.Length; i++)
				{
					table[i] = new YPI();
				}
				for (int i = 0; i < zValues.Length; i++)
				{
					zValues[i] = new YPx();
					zInverses[i] = new YPx();
				}
				uint[] recoded = new uint[28];
				// 448 / 32 + 1 = 15 words, at least the 14 the recoding copies.
				int scalarWords = combs * teeth * spacing / 32 + 1;
				if (scalarWords < 14)
				{
					throw new CryptographicException("Should not happen.");
				}
				uint[] scalar = new uint[scalarWords];
				int allOnes = -1;
				for (int i = 0; i < scalarWords; i++)
				{
					scalar[i] = (uint)allOnes;
				}
				// With 448 % 32 = 0 the top word gets all-ones plus 1, which wraps to 0 in
				// unchecked uint arithmetic, leaving 448 one bits in the lower 14 words.
				scalar[scalarWords - 1] = (uint)((scalar[scalarWords - 1] & uint.MaxValue) + ((uint)(1 << combs * teeth * spacing % 32) & uint.MaxValue));
				Yad.I(ref scalar, scalarWords, 0u, v);
				// One offset is 0 and the other 14: an odd scalar[0] gives evenOffset 14 and
				// oddOffset 0, choosing which half of the 28 words takes the copy and which takes
				// Yad.I's result.
				int evenOffset = 14 * ((int)scalar[0] & 1);
				int oddOffset = 14 * (~(int)scalar[0] & 1);
				for (int i = 0; i <= 13; i++)
				{
					recoded[evenOffset + i] = scalar[i];
				}
				Yad.I(ref recoded, oddOffset, scalar, 14, v.J, v.w, -1);
				if (v.gap != 0)
				{
					// With v.N = 14 this is the top word of the Yad.I half, which gets 1 << v.gap
					// added (1 << 30 here).
					int topIndex = oddOffset + v.N - 1;
					recoded[topIndex] = (uint)((long)(recoded[topIndex] & uint.MaxValue) + (1 << (int)v.gap & uint.MaxValue));
				}
				P = recoded;
				// For each comb, combPoint starts as point at tooth 0 and takes in each later
				// tooth; point goes through Yad.BS spacing times between teeth, 14 here, and the
				// last tooth of the last comb breaks early.
				for (int i = 0; i <= combs - 1; i++)
				{
					for (int j = 0; j <= teeth - 1; j++)
					{
						if (j > 0)
						{
							Yad.Iu(ref niels, point);
							Yad.Is(ref combPoint, niels);
						}
						else
						{
							Yad.IK(ref combPoint, point);
						}
						if (j == teeth - 1 && i == combs - 1)
						{
							break;
						}
						Yad.BS(point);
						if (j < teeth - 1)
						{
							Yad.Iu(ref doublings[j], point);
						}
						for (int k = 0; k <= spacing - 2; k++)
						{
							Yad.BS(point);
						}
					}
					// Walks the 8 Gray codes per comb; index = (((i + 1) << 3) - 1) ^ gray, so
					// comb 0 writes 7, 6, 4, ... and comb 1 writes 15, 14, 12, ....
					for (int j = 0; j <= (1 << teeth - 1) - 1; j++)
					{
						int gray = j ^ j >> 1;
						int index = ((i + 1 << teeth - 1) - 1) ^ gray;
						Yad.Iu(ref niels, combPoint);
						Yad.IT(ref table[index], niels.B);
						Yad.gA(ref zValues[index], niels.P);
						if (j >= (1 << teeth - 1) - 1)
						{
							break;
						}
						// Consecutive Gray codes differ in one bit; e.g. j = 1 gives gray 1, the
						// next is 3, changed = 2, bit = 1, and because bit 1 of gray is clear, Ih
						// applies doublings[1].
						int changed = (j + 1 ^ ((j + 1) >> 1)) ^ gray;
						int bit;
						for (bit = 0; changed > 1; bit++)
						{
							changed >>= 1;
						}
						if ((gray & (1 << bit)) == 0)
						{
							Yad.Ih(ref combPoint, doublings[bit]);
						}
						else
						{
							Yad.Is(ref combPoint, doublings[bit]);
						}
					}
				}
				// Takes all 64 z values together, then each of the three coordinates of every
				// entry is combined with its own inverse through Bk and u and written back.
				Yad.Bv(ref zInverses, zValues, combs << teeth - 1);
				for (int i = 0; i <= (combs << teeth - 1) - 1; i++)
				{
					Yad.Bk(ref temp, table[i].N, zInverses[i]);
					Yad.u(ref temp);
					Yad.gA(ref table[i].N, temp);
					Yad.Bk(ref temp, table[i].w, zInverses[i]);
					Yad.u(ref temp);
					Yad.gA(ref table[i].w, temp);
					Yad.Bk(ref temp, table[i].h, zInverses[i]);
					Yad.u(ref temp);
					Yad.gA(ref table[i].h, temp);
				}
				if (Yad.p(zInverses[0]) != 0)
				{
					throw new CryptographicException("Should not happen.");
				}
				return table;
			}
			// Reached when any parameter is below 1 or the product is below 446.
			return null;
		}

		public static void G()
		{
			// Builds v once from the seven-word array with limb count 14 and gap 30;
			// BuildCombTable calls this under tableLock.
			if (v == null)
			{
				int limbCount = 14;
				uint gap = 30u;
				int length = orderComplement.Length;
				v = new YPS(limbCount, gap, length, orderComplement);
			}
		}
	}
}

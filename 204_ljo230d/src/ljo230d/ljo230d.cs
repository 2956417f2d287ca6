/*
 * Groups several parts of a data-access layer. CvS is a streaming hash that folds 16-byte blocks
 * into two 64-bit lanes and returns them as decimal text. Cvl picks an encrypt/decrypt strategy by
 * method name and derives fixed-length keys from text. CvG is a bounded ring of page slots: a
 * writer pushes numbered pages of rows and a reader takes them strictly in order. CvD is an
 * abstract page provider that fetches the first non-empty page, splits off leading schema rows,
 * trims rows by fetch type and builds column metadata, caching the result until lS clears it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;

namespace ljo230d
{
	/// <summary>
	/// Incremental hash state: P mixes bytes into hash1 and hash2, and V finalizes both lanes with
	/// the running length and returns the two values concatenated.
	/// </summary>
	internal class CvS : lF
	{
		public CvS()
		{
			// The writer is given this instance, and V calls the writer's K before it finalizes,
			// so that call happens before the length is mixed in.
			this.writer = new vr("utf-8", this);
			// Both lanes start from the same 32-bit seed, so identical input always yields
			// identical output.
			this.hash1 = CvS.seed & 4294967295UL;
			this.hash2 = CvS.seed & 4294967295UL;
		}

		public void o(string c)
		{
			this.writer.L(c);
		}

		public void P(byte[] c, int d, int e)
		{
			ulong c1 = 9782798678568883157UL;
			ulong c2 = 5545529020109919103UL;
			ulong k1 = 0UL;
			ulong k2 = 0UL;
			// Masking with -16 rounds the length down to whole 16-byte blocks; for example d=0 and
			// e=37 gives blockEnd=32, so two blocks run through the loop and 5 bytes remain for
			// the tail.
			int blockEnd = d + (int)(e & -16);
			int position = d;
			while (position < blockEnd)
			{
				// Each block is read as two 64-bit words through BitConverter, so the word values
				// follow the machine's byte order; the tail code below assembles bytes low-first
				// explicitly.
				k1 = CvS.L(c, position);
				k2 = CvS.L(c, position + 8);
				k1 *= c1;
				k1 = (k1 << 31 | k1 >> 33);
				k1 *= c2;
				this.hash1 ^= k1;
				this.hash1 = (this.hash1 << 27 | this.hash1 >> 37);
				this.hash1 += this.hash2;
				this.hash1 = this.hash1 * 5UL + 1390208809UL;
				k2 *= c2;
				k2 = (k2 << 33 | k2 >> 31);
				k2 *= c1;
				this.hash2 ^= k2;
				this.hash2 = (this.hash2 << 31 | this.hash2 >> 33);
				this.hash2 += this.hash1;
				this.hash2 = this.hash2 * 5UL + 944331445UL;
				position += 16;
			}
			// Only this call's tail is mixed here, so the final value depends on how the input is
			// split across P calls, not just on the concatenated bytes.
			k2 = 0UL;
			k1 = 0UL;
			int rest = e & 15;
			// Tail bytes 8 to 15 go into k2 and bytes 0 to 7 into k1; for example a 13-byte tail
			// puts bytes 8 to 12 into k2 and the first 8 bytes into k1.
			if (rest > 8)
			{
				for (int index = rest - 1; index >= 8; index--)
				{
					k2 |= ((ulong)c[blockEnd + index] & 255UL) << ((index - 8) * 8);
				}
				k2 *= c2;
				k2 = (k2 << 33 | k2 >> 31);
				k2 *= c1;
				this.hash2 ^= k2;
			}
			if (rest > 0)
			{
				for (int index = Math.Min(rest, 8) - 1; index >= 0; index--)
				{
					k1 |= ((ulong)c[blockEnd + index] & 255UL) << (index * 8);
				}
				k1 *= c1;
				k1 = (k1 << 31 | k1 >> 33);
				k1 *= c2;
				this.hash1 ^= k1;
			}
			// The length is accumulated in an int and mixed into both lanes in V, so inputs that
			// differ only by trailing zero bytes still hash differently.
			this.totalLength += e;
		}

		public string V()
		{
			this.writer.K();
			// The int length is widened through long, so a negative total would sign-extend to the
			// full 64 bits.
			this.hash1 ^= (ulong)((long)this.totalLength);
			this.hash2 ^= (ulong)((long)this.totalLength);
			this.hash1 += this.hash2;
			this.hash2 += this.hash1;
			this.hash1 = CvS.Mix(this.hash1);
			this.hash2 = CvS.Mix(this.hash2);
			this.hash1 += this.hash2;
			this.hash2 += this.hash1;
			// The two unsigned values are concatenated in decimal with no separator; for example
			// 12 and 345 give "12345", so the text length varies.
			return string.Concat(this.hash1, this.hash2);
		}

		/// <summary>
		/// Finalizer that alternates xor-shift by 33 with two multiplications so every input bit
		/// affects every output bit.
		/// </summary>
		private static ulong Mix(ulong value)
		{
			value ^= value >> 33;
			value *= 18397679294719823053UL;
			value ^= value >> 33;
			value *= 14181476777654086739UL;
			value ^= value >> 33;
			return value;
		}

		public static ulong L(byte[] c, int d)
		{
			return BitConverter.ToUInt64(c, d);
		}

		public void fv(byte[] c, int d, int e)
		{
			this.P(c, d, e);
		}

		private ulong hash1;

		private ulong hash2;

		/// <summary>
		/// Sum of every e passed to P; it is read only when V finalizes.
		/// </summary>
		private int totalLength;

		private vr writer;

		private byte[] buffer = new byte[8];

		private static ulong seed = 3782874213UL;
	}
}

namespace ljo230d
{
	internal class CvF : Fa
	{
		public CvF(string message) : base("", message)
		{
		}
	}
}

namespace ljo230d
{
	internal abstract class Cvl
	{
		/// <summary>
		/// Maps a method name to a strategy using exact, case-sensitive comparison; any other name
		/// returns null, so callers must check the result.
		/// </summary>
		public static Cvl Ej(string method, string key)
		{
			Cvl result;
			if (method.Equals("AES256"))
			{
				result = Cvv.lR(key);
			}
			else if (method.Equals("AES256PK"))
			{
				result = CvP.B(key);
			}
			else if (method.Equals("AES256PKNEW"))
			{
				result = CvP.U(key);
			}
			else if (method.Equals("PASSWORD"))
			{
				result = CvJ.lR(key);
			}
			else
			{
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Copies the bytes from vE.nb into an array of exactly the given length, truncating longer
		/// input and leaving zeros after shorter input; for example a 10-byte text with length 48
		/// gives 10 bytes followed by 38 zero bytes.
		/// </summary>
		public static byte[] Eu(string text, int length)
		{
			byte[] array = vE.nb(text);
			byte[] array2 = new byte[length];
			int num = (array.Length <= length) ? array.Length : length;
			IIY.H(array, 0, array2, 0, num);
			return array2;
		}

		public abstract string kS();

		public abstract string lE(string p0);

		public abstract string lt(string p0);

		public abstract void kA();

		protected Cvl()
		{
		}

		public static byte[] V = new byte[]
		{
			0,
			0,
			0,
			0,
			0,
			0,
			0,
			0
		};
	}
}

namespace ljo230d
{
	/// <summary>
	/// Strategy that keeps a 32-byte key and a 16-byte IV and runs them through one YYP cipher
	/// object.
	/// </summary>
	internal sealed class Cvv : Cvl
	{
		private Cvv(byte[] key, byte[] iv)
		{
			this.cipher = new YYP();
			this.cipher.g(1);
			this.cipher.P(3);
			this.key = key;
			this.iv = iv;
		}

		/// <summary>
		/// The text is fitted to 48 bytes: the first 32 become the key and the next 16 become the
		/// IV.
		/// </summary>
		public static Cvv lR(string text)
		{
			byte[] array = Cvl.Eu(text, 48);
			byte[] array2 = new byte[32];
			byte[] array3 = new byte[16];
			IIY.H(array, 0, array2, 0, 32);
			IIY.H(array, 32, array3, 0, 16);
			return new Cvv(array2, array3);
		}

		public override string kS()
		{
			return "AES256";
		}

		public override string lE(string text)
		{
			byte[] c = vE.yX(text, "utf-8");
			// The key and IV are loaded before each encryption, so every call starts from the same
			// cipher settings.
			this.cipher.N(this.key);
			this.cipher.r(this.iv);
			this.cipher.e(c);
			byte[] bytes = this.cipher.s();
			return vE.qp(bytes);
		}

		public override string lt(string text)
		{
			byte[] bytes = vE.no(text);
			this.cipher.e(bytes);
			this.cipher.w();
			byte[] bytes2 = this.cipher.s();
			return vE.yp(bytes2, "utf-8");
		}

		public override void kA()
		{
		}

		private readonly byte[] key;

		private readonly byte[] iv;

		private readonly YYP cipher;
	}
}

namespace ljo230d
{
	/// <summary>
	/// Strategy that keeps only a 32-byte key and passes it to HJ on every call; isRawKey records
	/// whether that key came from decoded text or from padded text.
	/// </summary>
	internal sealed class CvP : Cvl
	{
		private CvP(byte[] key, bool isRawKey)
		{
			this.cipher = new HJ();
			this.key = key;
			this.isRawKey = isRawKey;
		}

		/// <summary>
		/// Uses only the first 32 of the 48 fitted bytes, so text beyond 32 bytes has no effect on
		/// the key.
		/// </summary>
		public static CvP B(string text)
		{
			byte[] c = Cvl.Eu(text, 48);
			byte[] array = new byte[32];
			IIY.H(c, 0, array, 0, 32);
			return new CvP(array, false);
		}

		/// <summary>
		/// Tries to decode the text with vE.no and uses the first 32 decoded bytes as the key; if
		/// decoding throws or yields fewer than 32 bytes, it falls back to B, and kS then reports
		/// AES256PK rather than AES256PKNEW.
		/// </summary>
		public static CvP U(string text)
		{
			CvP result;
			try
			{
				byte[] array = vE.no(text);
				if (array != null && array.Length >= 32)
				{
					byte[] array2 = new byte[32];
					IIY.H(array, 0, array2, 0, 32);
					result = new CvP(array2, true);
					return result;
				}
			}
			catch (Exception)
			{
			}
			result = CvP.B(text);
			return result;
		}

		public override string kS()
		{
			// The reported name depends on how the key was actually built, not on the name the
			// factory was asked for.
			return this.isRawKey ? "AES256PKNEW" : "AES256PK";
		}

		public override string lE(string text)
		{
			byte[] data = vE.yX(text, "utf-8");
			byte[] data2 = this.cipher.N(this.key, data);
			return vE.qp(data2);
		}

		public override string lt(string text)
		{
			byte[] data = vE.no(text);
			byte[] data2 = this.cipher.m(this.key, data);
			return vE.yp(data2, "utf-8");
		}

		public override void kA()
		{
		}

		private readonly byte[] key;

		private readonly HJ cipher;

		private readonly bool isRawKey;
	}
}

namespace ljo230d
{
	/// <summary>
	/// Strategy that hands the stored password to Pu; lE converts the text with vE.nM before Pu.V,
	/// and lt converts Pu.K's output with vE.nJ.
	/// </summary>
	internal sealed class CvJ : Cvl
	{
		public CvJ(string password)
		{
			this.password = password;
		}

		public static CvJ lR(string password)
		{
			return new CvJ(password);
		}

		public override string kS()
		{
			return "PASSWORD";
		}

		public override string lE(string text)
		{
			return Pu.V(this.password, vE.nM(text));
		}

		public override string lt(string text)
		{
			return vE.nJ(Pu.K(this.password, text));
		}

		public override void kA()
		{
		}

		private readonly string password;
	}
}

namespace ljo230d
{
	/// <summary>
	/// Ring of pageSize slots where page p lives in slot p % pageSize during round p / pageSize;
	/// for example, with pageSize 4, page 6 uses slot 2 in round 1 and can be written only after
	/// page 2 has been read.
	/// </summary>
	internal class CvG : Hv, CSE
	{
		public CvG(int _int_pageSize, int _int_fetchType, oC _log)
		{
			this.fetchType = _int_fetchType;
			this.pageSize = _int_pageSize;
			this.log = _log;
			this.readCounter = new Cva(0);
			this.writeCounter = new Cva(0);
			// Every slot starts in state 0 with round 0, so pages 0 to pageSize-1 can be written
			// immediately.
			this.slots = new Cvr[this.pageSize];
			for (int _int_index = 0; _int_index < this.pageSize; _int_index++)
			{
				this.slots[_int_index] = new Cvr(0);
			}
		}

		public void ES(int _int_page, Car<ICF> _rows)
		{
			// With fetch type 2 the caller's page number is ignored and writeCounter hands out 0,
			// 1, 2 and so on, so pages are numbered in arrival order.
			if (this.fetchType == 2)
			{
				_int_page = this.writeCounter.w();
			}
			this.WritePage(_int_page, _rows);
		}

		/// <summary>
		/// The argument is passed to ReadPage as a start time and is used only to compute the
		/// elapsed time that gets logged.
		/// </summary>
		public Car<ICF> P(long _int_timeout)
		{
			Car<ICF> result = this.ReadPage(_int_timeout);
			return result;
		}

		public void Rb()
		{
			this.slots = null;
		}

		public int B()
		{
			return this.readCounter.s();
		}

		/// <summary>
		/// Never blocks: it returns null when the next page in order is not yet written, so the
		/// caller must poll again.
		/// </summary>
		private Car<ICF> ReadPage(long _int_startTime)
		{
			Car<ICF> rows = null;
			int page = this.readCounter.s();
			int slotIndex = page % this.pageSize;
			int round = page / this.pageSize;
			Cvr slot = this.slots[slotIndex];
			lock (slot)
			{
				// The round check stops a page from a later round that has already filled this
				// slot from being taken out of order.
				if (slot.c.s() != 1 || slot.K != round)
				{
					return null;
				}
				rows = slot.H;
				// Advancing the slot's round and resetting its state to 0, then pulsing, releases
				// the writer that is waiting for this slot's next round.
				slot.K = round + 1;
				this.readCounter.w();
				slot.c.V(0);
				this.Notify(slot);
			}
			if (rows != null)
			{
				long now = IIY.K();
				if (this.log != null)
				{
					this.log.fR(2, lv.m, "[Read] page [{0} {1}/{2}], rows[{3}], time [{4}].", new object[]
					{
						page,
						slotIndex,
						round,
						slot.H.WM(),
						now - _int_startTime
					});
				}
			}
			return rows;
		}

		/// <summary>
		/// Blocks until the slot is empty and in the page's round, so a writer that runs ahead of
		/// the reader by pageSize pages or more waits here.
		/// </summary>
		private void WritePage(int _int_requestedPage, Car<ICF> _rows)
		{
			int slotIndex = _int_requestedPage % this.pageSize;
			int round = _int_requestedPage / this.pageSize;
			if (this.log != null)
			{
				this.log.fR(2, lv.m, "[Download ] prepare push page [{0}, {1}/{2}], rows [{3}].", new object[]
				{
					_int_requestedPage,
					slotIndex,
					round,
					_rows.WM()
				});
			}
			Cvr slot = this.slots[slotIndex];
			long start = IIY.K();
			lock (slot)
			{
				// The 20 ms timed wait makes the loop re-check the slot condition even if a pulse
				// is missed.
				while (round != slot.K || slot.c.s() != 0)
				{
					this.WaitOn(slot, 20);
				}
				slot.H = _rows;
				// State 1 marks the slot as full; ReadPage accepts only this state.
				slot.c.V(1);
			}
			long end = IIY.K();
			if (this.log != null)
			{
				this.log.fR(2, lv.m, "[Download ] push page [{0}, {1}/{2}] rows [{3}] time [{4}].", new object[]
				{
					_int_requestedPage,
					slotIndex,
					round,
					_rows.WM(),
					end - start
				});
			}
		}

		/// <summary>
		/// An interrupt is swallowed, so a waiting writer keeps looping until its slot is free
		/// rather than abandoning the page.
		/// </summary>
		private void WaitOn(object _obj_waitParam, int _int_waitTime)
		{
			try
			{
				System.Threading.Monitor.Wait(_obj_waitParam, _int_waitTime);
			}
			catch (System.Threading.ThreadInterruptedException)
			{
			}
		}

		private void Notify(object _obj_waitParam)
		{
			System.Threading.Monitor.PulseAll(_obj_waitParam);
		}

		private int fetchType;

		private Cva readCounter;

		private Cva writeCounter;

		private int pageSize;

		private Cvr[] slots;

		private oC log;
	}
}

namespace ljo230d
{
	/// <summary>
	/// One ring slot: K is the round the slot expects next, c holds 0 for empty or 1 for full, and
	/// H holds the stored rows.
	/// </summary>
	internal sealed class Cvr
	{
		public Cvr(int _int_state)
		{
			this.K = 0;
			this.c = new Cva(_int_state);
		}

		public int K;

		public Cva c;

		public Car<ICF> H;
	}
}

namespace ljo230d
{
	internal sealed class Cva
	{
		public Cva(int _int_start)
		{
			this.count = _int_start;
		}

		public Cva() : this(0)
		{
		}

		public int s()
		{
			int num = this.count;
			return num;
		}

		/// <summary>
		/// Atomic fetch-and-increment that returns the value before the increment; for example a
		/// count of 5 returns 5 and leaves 6.
		/// </summary>
		public int w()
		{
			return System.Threading.Interlocked.Increment(ref this.count) - 1;
		}

		public void V(int _int_val)
		{
			System.Threading.Interlocked.Exchange(ref this.count, _int_val);
		}

		private int count;
	}
}

namespace ljo230d
{
	internal abstract class CvD : CSv, CSr, lm
	{
		/// <summary>
		/// Registers this provider under "pageprovider" in the connection properties and records
		/// its creation time in cdo.
		/// </summary>
		protected internal CvD(CNY _dataAdapter, oC _logProvider, uWB _connProp, IIQ _virtualProps, DK __dPlatform, uCY _query, object expression, int _int_type)
		{
			this.x = _dataAdapter;
			this.C = _logProvider;
			this.y = _virtualProps;
			this.cdj = __dPlatform;
			this.cdk = _query;
			this.cdl = _int_type;
			this.cdh = _connProp;
			this.cdi = expression;
			this.cdq = false;
			this.cdo = IIY.K();
			this.cdu = new Queue<string>();
			this.cdh.qA("pageprovider", this);
		}

		public Car<ICF> lD()
		{
			Car<ICF> result = this.cds;
			return result;
		}

		public WW lb()
		{
			WW result = this.cdt;
			return result;
		}

		/// <summary>
		/// Returns the cached rows once set. Otherwise it fetches with kO, and while lA reports
		/// more pages it keeps fetching until a non-empty page arrives. The rows are then trimmed
		/// by cdl: KE.P gives an empty list, KE.K keeps only the first row, and any other type
		/// keeps all rows.
		/// </summary>
		public Car<ICF> ln()
		{
			if (this.cdr != null)
			{
				return this.cdr;
			}
			Car<ICF> car = null;
			try
			{
				car = this.kO();
			}
			catch (Fa ex)
			{
				// A key-not-found failure becomes an empty page kept in cdp, unless the
				// ThrowsKeyNotFound setting asks for it to be rethrown; every other Fa is always
				// rethrown.
				bool keyNotFound = vE.yC(ex, typeof(CYm));
				if (!keyNotFound || this.C.pu("ThrowsKeyNotFound", false))
				{
					throw;
				}
				car = new Car<ICF>();
				this.cdp = ex;
			}
			if (!this.cdq)
			{
				while (!this.cdq)
				{
					if (Hl.Kb(this.cdk, this.C))
					{
						Col col;
						if (this.cdk.U().K() == null)
						{
							col = (Col)this.cdk.H().o("SpName");
						}
						else
						{
							col = this.cdk.U().K().Wn();
						}
						if (col == null)
						{
							col = new Col("DUMMY");
						}
						if (this.lq(car))
						{
							this.cdt = null;
						}
						else
						{
							this.cdt = this.BuildColumns(col.e(), col.g(), col.U(), car);
						}
						// Under KE.K an empty page leaves cdr unchanged, so it can stay null.
						if (KE.P(this.cdl))
						{
							this.cdr = new Car<ICF>();
						}
						else if (KE.K(this.cdl))
						{
							if (car != null && car.WM() > 0)
							{
								Car<ICF> firstRow = new Car<ICF>();
								firstRow.Add(car.lO(0));
								this.cdr = firstRow;
							}
						}
						else
						{
							this.cdr = car;
						}
					}
					else if (this.lq(car))
					{
						// Schema rows are moved into cds only until the first data row that
						// follows a schema row; for example S,S,D,S gives cds=[S,S] and
						// rows=[D,S], while D,S,D gives cds=[S] and rows=[D,D].
						bool leadingSchema = true;
						this.cds = new Car<ICF>();
						Car<ICF> _rows_ = new Car<ICF>();
						for (int int_a = 0; int_a < car.WM(); int_a++)
						{
							ICF _rowa = car.lO(int_a);
							if (leadingSchema && _rowa.OC("@isschema") != null)
							{
								this.cds.Add(_rowa);
							}
							else
							{
								if (this.cds.WM() > 0)
								{
									leadingSchema = false;
								}
								_rows_.Add(_rowa);
							}
						}
						if (KE.P(this.cdl))
						{
							this.cdr = new Car<ICF>();
						}
						else if (KE.K(this.cdl))
						{
							if (_rows_ != null && _rows_.WM() > 0)
							{
								Car<ICF> firstRow = new Car<ICF>();
								firstRow.Add(_rows_.lO(0));
								this.cdr = firstRow;
							}
						}
						else
						{
							this.cdr = _rows_;
						}
					}
					else
					{
						if (KE.P(this.cdl))
						{
							this.cdr = new Car<ICF>();
						}
						else if (KE.K(this.cdl))
						{
							if (car != null && car.WM() > 0)
							{
								Car<ICF> firstRow = new Car<ICF>();
								firstRow.Add(car.lO(0));
								this.cdr = firstRow;
							}
						}
						else
						{
							this.cdr = car;
						}
					}
					// An empty page triggers another kO only while lA reports more; otherwise cdq
					// is set, which ends the loop with whatever cdr the last pass set.
					if (car != null && car.WM() > 0)
					{
						this.cdq = true;
					}
					else if (this.lA())
					{
						car = this.kO();
					}
					else
					{
						this.cdq = true;
					}
				}
			}
			else
			{
				// Once cdq is set, later calls skip column and schema handling and only advance
				// past empty pages.
				while (car == null || car.WM() == 0)
				{
					if (!this.lA())
					{
						break;
					}
					car = this.kO();
				}
				this.cdr = car;
			}
			return this.cdr;
		}

		public abstract bool lA();

		public abstract string lO();

		/// <summary>
		/// Runs a Crv for the given type and rethrows only the first exception it collected.
		/// </summary>
		protected internal static void P(oC _logProvider, Cmz _type)
		{
			Crv value = new Crv(_logProvider, _type);
			value.lM();
			Car<vu> _exceptions = value.K();
			if (_exceptions.WM() > 0)
			{
				throw _exceptions.lO(0);
			}
		}

		/// <summary>
		/// Collects the rows first and then throws the first collected exception, so on failure the
		/// rows are discarded.
		/// </summary>
		protected internal Car<ICF> lR(Crv _rowsWrapper)
		{
			Car<ICF> result = _rowsWrapper.lh();
			Car<vu> _exceptions = _rowsWrapper.K();
			if (_exceptions.WM() > 0)
			{
				throw _exceptions.lO(0);
			}
			return result;
		}

		/// <summary>
		/// Copies the properties key by key into a new IIQ; null input gives an empty IIQ, so
		/// callers always get a separate object.
		/// </summary>
		protected internal static IIQ lv(IIQ _props)
		{
			if (_props == null)
			{
				return new IIQ();
			}
			IIQ iIQ = new IIQ();
			IIr _iterator = _props.m();
			while (_iterator.DE())
			{
				object _key = _iterator.DC();
				iIQ.N(_key, _props.K(_key));
			}
			return iIQ;
		}

		protected internal abstract Car<ICF> kO();

		public abstract void pM(string _string_attribute);

		/// <summary>
		/// Dropping the cached rows makes the next ln fetch again, and the state store, if one is
		/// registered, is reset through kk.
		/// </summary>
		public virtual void lS()
		{
			if (this.cdr != null)
			{
				this.cdr = null;
			}
			CSH _stateset = (CSH)this.cdh.Aj("statestore");
			if (_stateset != null)
			{
				_stateset.kk();
			}
		}

		public System.Exception lG()
		{
			System.Exception result = this.cdp;
			return result;
		}

		protected internal bool lq(Car<ICF> _rows)
		{
			if (_rows != null && _rows.WM() > 0)
			{
				for (int int_j = 0; int_j < _rows.WM(); int_j++)
				{
					ICF rowJ = _rows.lO(int_j);
					try
					{
						if (rowJ.OC("@isschema") != null)
						{
							return true;
						}
					}
					catch (Fa)
					{
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Starts with the metadata entries whose ky is 6. Unless a wildcard setting turns it off,
		/// it then adds string columns found in the rows. Names are deduplicated through
		/// ContainsKey, and each added column takes the next running index in the argument where
		/// fixed columns pass their scale.
		/// </summary>
		private WW BuildColumns(string catalog, string schema, string table, Car<ICF> rows)
		{
			CaS cas_ = this.C.r(catalog, schema, table);
			Car<uNu> car = new Car<uNu>();
			Car<string> columnNames = new Car<string>();
			for (int int_i = 0; int_i < ((Kr<uCS>)cas_).P(); int_i++)
			{
				if (cas_.ky(int_i) == 6)
				{
					string string_catalog = cas_.lb(int_i);
					string string_schema = cas_.lG(int_i);
					string string_tablename = cas_.lj(int_i);
					string string_columnname = cas_.lu(int_i);
					int int_datatype = cas_.lZ(int_i);
					int int_scale = cas_.kf(int_i);
					string datatype = Clo.d(cas_.lI(int_i));
					car.Add(Clo.D(string_catalog, string_schema, string_tablename, string_columnname, int_datatype.ToString(), int_scale, datatype, false, true, null, "", "", "", false, null, false));
					columnNames.Add(string_columnname);
				}
			}
			string string_Catalog = catalog;
			if (string_Catalog == null)
			{
				string_Catalog = this.C.Eh();
			}
			string string_Schema = schema;
			if (string_Schema == null)
			{
				string_Schema = this.C.ES();
			}
			int int_indx = 0;
			System.Collections.Hashtable _hashUsedAttribs = null;
			// Dynamic columns are skipped only when option 191 is set and the table's
			// WildcardOutput attribute is not true.
			bool skipDynamic = this.C.Cf((uNv)191, false);
			if (skipDynamic)
			{
				uCm[] _attributes = this.C.pX(string_Catalog, string_Schema, table);
				string attribValue = _attributes[0].kb("WildcardOutput");
				skipDynamic = !vE.pl(attribValue, false);
			}
			if (!skipDynamic)
			{
				// If the first row provides its own set of used attributes, those names alone
				// define the dynamic columns and the per-row scan below is skipped.
				if (rows != null && rows.WM() > 0 && ((ICl)rows.lO(0)).nA())
				{
					_hashUsedAttribs = ((ICl)rows.lO(0)).nO();
				}
				if (_hashUsedAttribs != null)
				{
					Crt _htwrg = new Crt(_hashUsedAttribs);
					_htwrg.K();
					for (int int_i = 0; int_i < _htwrg.P(); int_i++)
					{
						string attribName = _htwrg.g(int_i);
						if (!this.ContainsKey(columnNames, attribName))
						{
							car.Add(Clo.D(string_Catalog, string_Schema, table, _htwrg.g(int_i), "2000", int_indx++, "string", false, true, null, "", "", "", false, null, false));
							columnNames.Add(attribName);
						}
					}
				}
				else if (rows != null)
				{
					IIx<ICF> _ice_iter = rows.x();
					try
					{
						while (_ice_iter.MoveNext())
						{
							ICF iCF2 = _ice_iter.Current;
							string[] jsonKeys = iCF2.nS();
							for (int int_i = 0; int_i < jsonKeys.Length; int_i++)
							{
								string key = jsonKeys[int_i];
								// Here _hashUsedAttribs is always null, so the count comes from
								// OE; when C.d() is true the count is clamped to 0 or 1.
								int int_count = (_hashUsedAttribs != null) ? 1 : iCF2.OE(key);
								if (this.C.d())
								{
									int_count = ((int_count > 0) ? 1 : 0);
								}
								// A key seen several times yields a marker column "key#" plus one
								// numbered column per occurrence; for example a count of 3 for
								// "tag" adds "tag#" and then "tag#" followed by vE.op of 1, 2 and
								// 3, while a count of 0 adds nothing.
								if (int_count > 1)
								{
									string sOutKey = key + "#";
									if (!this.ContainsKey(columnNames, sOutKey))
									{
										car.Add(Clo.D(string_Catalog, string_Schema, table, sOutKey, "2000", int_indx++, "string", false, true, null, "", "", "", false, null, false));
										columnNames.Add(sOutKey);
									}
								}
								for (int int_j = 0; int_j < int_count; int_j++)
								{
									string sOutKey2 = (int_count > 1) ? (key + "#" + vE.op(int_j + 1)) : key;
									// The rows@next entry is never turned into a column.
									if (!vE.pb(sOutKey2, "rows@next"))
									{
										if (!this.ContainsKey(columnNames, sOutKey2))
										{
											car.Add(Clo.D(string_Catalog, string_Schema, table, sOutKey2, "2000", int_indx++, "string", false, true, null, "", "", "", false, null, false));
											columnNames.Add(sOutKey2);
										}
									}
								}
							}
						}
					}
					finally
					{
						if (_ice_iter != null)
						{
							((IDisposable)_ice_iter).Dispose();
						}
					}
				}
			}
			WW result = new WW(car.g(typeof(uNu)));
			return result;
		}

		/// <summary>
		/// Linear scan using vE.pb for equality, so building columns costs time proportional to the
		/// column count for every candidate name.
		/// </summary>
		private bool ContainsKey(Car<string> keys, string key)
		{
			IIx<string> _ix_iter = keys.x();
			try
			{
				while (_ix_iter.MoveNext())
				{
					string _jsonKey = _ix_iter.Current;
					if (vE.pb(_jsonKey, key))
					{
						return true;
					}
				}
			}
			finally
			{
				if (_ix_iter != null)
				{
					((IDisposable)_ix_iter).Dispose();
				}
			}
			return false;
		}

		protected internal CNY x;

		protected internal oC C;

		protected internal IIQ y;

		protected internal uWB cdh;

		protected internal object cdi;

		protected internal DK cdj;

		protected internal uCY cdk;

		protected internal int cdl;

		protected internal int cdm;

		protected internal long cdn;

		protected internal long cdo;

		/// <summary>
		/// Holds the swallowed key-not-found exception from ln, exposed through lG.
		/// </summary>
		protected internal System.Exception cdp;

		/// <summary>
		/// Set once ln has loaded a first page or run out of pages; it switches later ln calls to
		/// the short path.
		/// </summary>
		protected internal bool cdq;

		/// <summary>
		/// Cached result of ln; lS clears it.
		/// </summary>
		protected internal Car<ICF> cdr;

		/// <summary>
		/// Leading schema rows split off by ln, returned by lD.
		/// </summary>
		protected internal Car<ICF> cds;

		/// <summary>
		/// Column metadata built by ln, returned by lb; it is null when the page held schema rows.
		/// </summary>
		protected internal WW cdt;

		protected internal Queue<string> cdu;
	}
}

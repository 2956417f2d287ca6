/*
 * Pools byte buffers in three fixed size classes plus a first-fit list for larger requests, and
 * reads a token stream into column values, counts and collected message tokens. KYs hands out KWH
 * buffers, each of which carries its owning pool so that KWH.y can put it back; one lock guards
 * all pool state. KWR forwards connection, proxy, authentication, region and credential settings
 * to its die object, rethrowing lJP as NFF, and relays callbacks to an optional Ci provider. KWt
 * parses tokens through one dispatcher, A, and its subclasses KWO and KWa implement Ta to advance
 * to the next count result or the next row.
 */
using System;
using System.Collections.Generic;
using System.Threading;
namespace ruo240C
{
	/// <summary>
	/// Callers must pass sizes in rising order, because r tests small, then medium, then large with
	/// &lt;=. With 1024, 8192 and 65536, a request for 3000 gets an 8192-byte buffer and one for
	/// 70000 goes to RentOversized.
	/// </summary>
	internal class KYs
	{
		private readonly int smallBufferSize;
		private readonly int mediumBufferSize;
		private readonly int largeBufferSize;
		/// <summary>
		/// One lock covers all four free lists and allocatedBytes, so every rent and return is
		/// serialised.
		/// </summary>
		private readonly object syncRoot = new object();
		private KYq<KWH> smallBuffers = new KYq<KWH>();
		private KYq<KWH> mediumBuffers = new KYq<KWH>();
		private KYq<KWH> largeBuffers = new KYq<KWH>();
		/// <summary>
		/// Oversized buffers are kept in arrival order and searched first-fit, so their lengths are
		/// not sorted.
		/// </summary>
		private vaG<KWH> oversizedBuffers = new vaG<KWH>();
		/// <summary>
		/// Grows by the length of each newly created buffer and is never lowered in this class, so
		/// it counts bytes ever allocated, not bytes currently rented.
		/// </summary>
		private long allocatedBytes = 0L;
		public KYs(int smallSize, int mediumSize, int largeSize)
		{
			smallBufferSize = smallSize;
			mediumBufferSize = mediumSize;
			this.largeBufferSize = largeSize;
		}
		/// <summary>
		/// Reads the counter under the lock because a 64-bit read is not guaranteed atomic on
		/// 32-bit runtimes.
		/// </summary>
		public long p()
		{
			bool lockTaken = false;
			long result;
			object obj = default;
			try
			{
				Monitor.Enter(obj = syncRoot, ref lockTaken);
				result = allocatedBytes;
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(obj);
				}
			}
			return result;
		}
		/// <summary>
		/// The returned buffer can be longer than size: a fixed class is rounded up to its class
		/// length, and an oversized request gets a pooled or power-of-two buffer.
		/// </summary>
		public KWH r(int size)
		{
			KWH result;
			if (size <= smallBufferSize)
			{
				result = RentSmall();
			}
			else if (size <= mediumBufferSize)
			{
				result = RentMedium();
			}
			else if (size <= this.largeBufferSize)
			{
				result = RentLarge();
			}
			else
			{
				result = RentOversized(size);
			}
			return result;
		}
		/// <summary>
		/// Routes by exact buffer length. A length above the medium size that matches no class goes
		/// to the oversized list, and any other unmatched length is not kept. Null is ignored, and
		/// the same buffer passed twice is queued twice.
		/// </summary>
		public void S(KWH buffer)
		{
			if (!(buffer == null))
			{
				if (buffer.v() == smallBufferSize)
				{
					ReturnSmall(buffer);
				}
				else if (buffer.v() == mediumBufferSize)
				{
					ReturnMedium(buffer);
				}
				else if (buffer.v() == this.largeBufferSize)
				{
					ReturnLarge(buffer);
				}
				else if (buffer.v() > mediumBufferSize)
				{
					ReturnOversized(buffer);
				}
			}
		}
		private KWH RentSmall()
		{
			object obj = default(object);
			bool flag = false;
			KWH result;
			try
			{
				Monitor.Enter(obj = this.syncRoot, ref flag);
				// Reuses a queued buffer when one exists, otherwise allocates and counts a new
				// one. Checking W first keeps U from dequeuing an empty queue, which would throw.
				bool flag2 = this.smallBuffers.W() > 0;
				if (flag2)
				{
					result = this.smallBuffers.U();
				}
				else
				{
					this.allocatedBytes += (long)this.smallBufferSize;
					// The new buffer records this pool as its owner so that KWH.y can return it
					// here.
					result = new KWH(this.smallBufferSize, this);
				}
			}
			finally
			{
				bool flag2 = flag;
				if (flag2)
				{
					Monitor.Exit(obj);
				}
			}
			return result;
		}
		private void ReturnSmall(KWH buffer)
		{
			bool flag = false;
			object obj = default(object);
			try
			{
				Monitor.Enter(obj = this.syncRoot, ref flag);
				// The queue has no cap, so every returned buffer stays pooled until rented again.
				this.smallBuffers.m(buffer);
			}
			finally
			{
				bool flag2 = flag;
				if (flag2)
				{
					Monitor.Exit(obj);
				}
			}
		}
		/// <summary>
		/// Same pattern as RentSmall, at the medium size.
		/// </summary>
		private KWH RentMedium()
		{
			object obj = default(object);
			bool flag = false;
			KWH result;
			try
			{
				Monitor.Enter(obj = this.syncRoot, ref flag);
				bool flag2 = this.mediumBuffers.W() > 0;
				if (flag2)
				{
					result = this.mediumBuffers.U();
				}
				else
				{
					this.allocatedBytes += (long)this.mediumBufferSize;
					result = new KWH(this.mediumBufferSize, this);
				}
			}
			finally
			{
				bool flag2 = flag;
				if (flag2)
				{
					Monitor.Exit(obj);
				}
			}
			return result;
		}
		private void ReturnMedium(KWH buffer)
		{
			bool flag = false;
			object obj = default(object);
			try
			{
				Monitor.Enter(obj = this.syncRoot, ref flag);
				this.mediumBuffers.m(buffer);
			}
			finally
			{
				bool flag2 = flag;
				if (flag2)
				{
					Monitor.Exit(obj);
				}
			}
		}
		/// <summary>
		/// Same pattern as RentSmall, at the large size.
		/// </summary>
		private KWH RentLarge()
		{
			object obj = default(object);
			bool flag = false;
			KWH result;
			try
			{
				Monitor.Enter(obj = this.syncRoot, ref flag);
				bool flag2 = this.largeBuffers.W() > 0;
				if (flag2)
				{
					result = this.largeBuffers.U();
				}
				else
				{
					this.allocatedBytes += (long)this.largeBufferSize;
					result = new KWH(this.largeBufferSize, this);
				}
			}
			finally
			{
				bool flag2 = flag;
				if (flag2)
				{
					Monitor.Exit(obj);
				}
			}
			return result;
		}
		private void ReturnLarge(KWH buffer)
		{
			bool flag = false;
			object obj = default(object);
			try
			{
				Monitor.Enter(obj = this.syncRoot, ref flag);
				this.largeBuffers.m(buffer);
			}
			finally
			{
				bool flag2 = flag;
				if (flag2)
				{
					Monitor.Exit(obj);
				}
			}
		}
		/// <summary>
		/// First-fit search: with pooled lengths 16384 then 8192, a request for 5000 takes the
		/// 16384 buffer even though 8192 would also fit.
		/// </summary>
		private KWH RentOversized(int size)
		{
			object obj = default(object);
			bool flag = false;
			KWH result = null;
			try
			{
				Monitor.Enter(obj = this.syncRoot, ref flag);
				for (int i = 0; i < this.oversizedBuffers.Rl(); i++)
				{
					KWH candidate = this.oversizedBuffers.Vc(i);
					if (size <= candidate.v())
					{
						// Removing at i and breaking at once keeps the loop index valid.
						this.oversizedBuffers.RemoveAt(i);
						result = candidate;
						break;
					}
				}
				if (result == null)
				{
					// Rounding up lets this buffer, once returned, serve any later request up to
					// that power of two.
					int num = this.RoundUpToPowerOfTwo(size);
					this.allocatedBytes += (long)num;
					result = new KWH(num, this);
				}
			}
			finally
			{
				bool flag2 = flag;
				if (flag2)
				{
					Monitor.Exit(obj);
				}
			}
			return result;
		}
		private void ReturnOversized(KWH buffer)
		{
			bool flag = false;
			object obj = default(object);
			try
			{
				Monitor.Enter(obj = this.syncRoot, ref flag);
				// Appends at the end, so RentOversized finds older buffers first.
				this.oversizedBuffers.Add(buffer);
			}
			finally
			{
				bool flag2 = flag;
				if (flag2)
				{
					Monitor.Exit(obj);
				}
			}
		}
		/// <summary>
		/// Copies the highest set bit of c-1 into all lower bits, then adds one: 5000 becomes 4999,
		/// then 8191, then 8192. An exact power such as 4096 stays 4096 because the decrement comes
		/// first.
		/// </summary>
		private int RoundUpToPowerOfTwo(int c)
		{
			c--;
			c |= c >> 1;
			c |= c >> 2;
			c |= c >> 4;
			c |= c >> 8;
			c |= c >> 16;
			c++;
			int result = c;
			return result;
		}
	}
	/// <summary>
	/// FIFO wrapper with no locking of its own; KYs calls it only while holding syncRoot.
	/// </summary>
	internal sealed class KYq<TItem>
	{
		private Queue<TItem> items = new Queue<TItem>();
		public int W()
		{
			int result = this.items.Count;
			return result;
		}
		public void m(TItem item)
		{
			this.items.Enqueue(item);
		}
		/// <summary>
		/// Queue.Dequeue throws when empty, so callers check W first.
		/// </summary>
		public TItem U()
		{
			TItem result = this.items.Dequeue();
			return result;
		}
	}
	/// <summary>
	/// Each buffer remembers its pool. Its length never changes after construction, and that length
	/// is what KYs.S routes on.
	/// </summary>
	internal class KWH
	{
		private byte[] data;
		private int position;
		private KYs pool;
		public KWH(int size, KYs owner)
		{
			data = new byte[size];
			position = 0;
			pool = owner;
		}
		/// <summary>
		/// Returns the backing array itself, so writes through it change the buffer's contents.
		/// </summary>
		public byte[] H()
		{
			byte[] result = this.data;
			return result;
		}
		public int v()
		{
			int result = this.data.Length;
			return result;
		}
		public void n(int value)
		{
			position = value;
		}
		/// <summary>
		/// Resets position before handing the buffer back, so the next renter starts at zero. With
		/// no pool the buffer is only reset.
		/// </summary>
		public void y()
		{
			position = 0;
			bool flag = this.pool != null;
			if (flag)
			{
				pool.S(this);
			}
		}
	}
	/// <summary>
	/// Each setter forwards to die or to one of its sub-objects (Bz or uA), and an lJP reaches the
	/// caller as NFF. The callback methods instead forward to provider when one is set.
	/// </summary>
	internal class KWR : KWK, KWG, KWv, vx, IDisposable
	{
		private Ci provider;

		/// <summary>
		/// The parameterless and one-argument constructors chain down to the three-argument one,
		/// passing nulls.
		/// </summary>
		public KWR() : this(null)
		{
		}

		public KWR(Ci provider) :
			this(provider, null)
		{
		}

		/// <summary>
		/// When eventSource is null, the wrapper itself is used as the source. The calls that
		/// follow set initial values, among them the region string and the 60 passed to aw, the
		/// setter EE also uses. An lJP from any of them is swallowed, so the later defaults are
		/// skipped and die may be only partly set, or null if the llv constructor threw.
		/// </summary>
		public KWR(Ci provider, object eventSource)
		{
			die = null;
			this.provider = null;
			this.provider = provider;
			try
			{
				die = new llv(this, (eventSource == null) ? this : eventSource);
				die.O("");
				die.L(0);
				die.y("");
				die.C(0);
				die.Vb(0);
				((RlW)die).E("");
				die.j(false);
				die.Nr("us-east-1");
				die.NH("");
				die.mB(0);
				die.aw(60);
			}
			catch (lJP)
			{
			}
		}

		public void Dispose()
		{
			// Setting die to null after disposing makes a second Dispose a no-op.
			bool flag = die != null;
			if (flag)
			{
				die.Dispose();
				die = null;
			}
		}

		public void E(string mhost)
		{
			try
			{
				die.y(mhost);
			}
			catch (lJP e)
			{
				throw new NFF(e);
			}
		}

		public void O(int mtype)
		{
			try
			{
				die.Bz().G(mtype);
			}
			catch (lJP e)
			{
				throw new NFF(e);
			}
		}

		/// <summary>
		/// Maps text case-insensitively through ToUpper; for example "socks4a" becomes SOCKS4A and
		/// calls O(10). The lJP thrown here for null or unknown text is caught below and rethrown
		/// as NFF.
		/// </summary>
		public void q(string mtypeValue)
		{
			try
			{
				bool flag = mtypeValue == null;
				if (flag)
				{
					throw new lJP("The Enum string value can't be null.");
				}
				switch (mtypeValue.ToUpper())
				{
				case "NONE":
					this.O(0);
					break;
				case "TUNNEL":
					this.O(1);
					break;
				case "SOCKS4":
					this.O(2);
					break;
				case "SOCKS5":
					this.O(3);
					break;
				case "SOCKS4A":
					this.O(10);
					break;
				default:
					throw new lJP("The Enum string value '" + mtypeValue + "' is invalid.");
				}
			}
			catch (lJP e)
			{
				throw new NFF(e);
			}
		}

		public void U(string muser)
		{
			try
			{
				die.Bz().x(muser);
			}
			catch (lJP e)
			{
				throw new NFF(e);
			}
		}

		public void r(string mbouncePassword)
		{
			try
			{
				die.Bz().p(mbouncePassword);
			}
			catch (lJP e)
			{
				throw new NFF(e);
			}
		}

		public void D(int mport)
		{
			try
			{
				die.Bz().S(mport);
			}
			catch (lJP e)
			{
				throw new NFF(e);
			}
		}

		public void m(string mpassword)
		{
			try
			{
				die.Bz().A(mpassword);
			}
			catch (lJP e)
			{
				throw new NFF(e);
			}
		}

		/// <summary>
		/// Unlike the setters, this getter has no try block, so any exception from die.C passes
		/// through unchanged.
		/// </summary>
		public byte[] I()
		{
			byte[] result = die.C();
			return result;
		}

		public void H(byte[] data)
		{
			try
			{
				die.A(data);
			}
			catch (lJP e)
			{
				throw new NFF(e);
			}
		}

		public void I(bool enabled)
		{
			try
			{
				die.j(enabled);
			}
			catch (lJP e)
			{
				throw new NFF(e);
			}
		}

		public void z(int authScheme)
		{
			try
			{
				die.uA().C(authScheme);
			}
			catch (lJP e)
			{
				throw new NFF(e);
			}
		}

		/// <summary>
		/// Same string-to-code pattern as q, but here NONE maps to 3, not 0.
		/// </summary>
		public void cE(string authSchemeValue)
		{
			try
			{
				bool flag = authSchemeValue == null;
				if (flag)
				{
					throw new lJP("The Enum string value can't be null.");
				}
				switch (authSchemeValue.ToUpper())
				{
				case "BASIC":
					this.z(0);
					break;
				case "DIGEST":
					this.z(1);
					break;
				case "PROPRIETARY":
					this.z(2);
					break;
				case "NONE":
					this.z(3);
					break;
				case "NTLM":
					this.z(4);
					break;
				case "NEGOTIATE":
					this.z(5);
					break;
				default:
					throw new lJP("The Enum string value '" + authSchemeValue + "' is invalid.");
				}
			}
			catch (lJP e)
			{
				throw new NFF(e);
			}
		}

		public void cO(bool enabled)
		{
			try
			{
				die.uA().p(enabled);
			}
			catch (lJP e)
			{
				throw new NFF(e);
			}
		}

		public void cq(string value)
		{
			try
			{
				die.uA().O(value);
			}
			catch (lJP e)
			{
				throw new NFF(e);
			}
		}

		public void cU(int value)
		{
			try
			{
				die.uA().W(value);
			}
			catch (lJP e)
			{
				throw new NFF(e);
			}
		}

		public void cr(string value)
		{
			try
			{
				die.uA().A(value);
			}
			catch (lJP e)
			{
				throw new NFF(e);
			}
		}

		public void cD(int sslMode)
		{
			try
			{
				die.uA().I(sslMode);
			}
			catch (lJP e)
			{
				throw new NFF(e);
			}
		}

		/// <summary>
		/// ALWAYS maps to 1 and TUNNEL to 3. Any other text, an empty string included, is rejected.
		/// </summary>
		public void cm(string sslModeValue)
		{
			try
			{
				bool flag = sslModeValue == null;
				if (flag)
				{
					throw new lJP("The Enum string value can't be null.");
				}
				switch (sslModeValue.ToUpper())
				{
				case "AUTOMATIC":
					this.cD(0);
					break;
				case "ALWAYS":
					this.cD(1);
					break;
				case "NEVER":
					this.cD(2);
					break;
				case "TUNNEL":
					this.cD(3);
					break;
				default:
					throw new lJP("The Enum string value '" + sslModeValue + "' is invalid.");
				}
			}
			catch (lJP e)
			{
				throw new NFF(e);
			}
		}

		public void cH(string value)
		{
			try
			{
				die.uA().E(value);
			}
			catch (lJP e)
			{
				throw new NFF(e);
			}
		}

		public void cI(string mregion)
		{
			try
			{
				die.Nr(mregion);
			}
			catch (lJP e)
			{
				throw new NFF(e);
			}
		}

		public void cz(int s3Provider)
		{
			try
			{
				die.Ky(s3Provider);
			}
			catch (lJP e)
			{
				throw new NFF(e);
			}
		}

		/// <summary>
		/// Codes run from 0 to 12 in the listed order, and CUSTOM is set apart as 255.
		/// </summary>
		public void Es(string s3ProviderValue)
		{
			try
			{
				bool flag = s3ProviderValue == null;
				if (flag)
				{
					throw new lJP("The Enum string value can't be null.");
				}
				switch (s3ProviderValue.ToUpper())
				{
				case "AMAZON_S3":
					this.cz(0);
					break;
				case "DIGITAL_OCEAN":
					this.cz(1);
					break;
				case "GOOGLE_STORAGE":
					this.cz(2);
					break;
				case "WASABI":
					this.cz(3);
					break;
				case "BACKBLAZE_B2":
					this.cz(4);
					break;
				case "HUAWEI":
					this.cz(5);
					break;
				case "ALIBABA":
					this.cz(6);
					break;
				case "IBM":
					this.cz(7);
					break;
				case "ORACLE":
					this.cz(8);
					break;
				case "LINODE":
					this.cz(9);
					break;
				case "CLOUDFLARE_R2":
					this.cz(10);
					break;
				case "SEAGATE_LYVE_CLOUD":
					this.cz(11);
					break;
				case "OORT_DSS":
					this.cz(12);
					break;
				case "CUSTOM":
					this.cz(255);
					break;
				default:
					throw new lJP("The Enum string value '" + s3ProviderValue + "' is invalid.");
				}
			}
			catch (lJP e)
			{
				throw new NFF(e);
			}
		}

		public void Ec(string iamRole)
		{
			try
			{
				die.aR(new RdE(iamRole));
			}
			catch (lJP e)
			{
				throw new NFF(e);
			}
		}

		public void I(int credentialsType, string iamroleOrAccesskey, string secretkey, string sessionToken)
		{
			try
			{
				die.aR(new RdE(credentialsType, iamroleOrAccesskey, secretkey, sessionToken));
			}
			catch (lJP e)
			{
				throw new NFF(e);
			}
		}

		public void EE(int timeoutIamcredentials)
		{
			try
			{
				die.aw(timeoutIamcredentials);
			}
			catch (lJP e)
			{
				throw new NFF(e);
			}
		}

		/// <summary>
		/// Looks up a value by name through die.aP, wrapped like the setters.
		/// </summary>
		public string EO(string name)
		{
			string result;
			try
			{
				result = die.aP(name);
			}
			catch (lJP e)
			{
				throw new NFF(e);
			}
			return result;
		}

		public void Ew(string value)
		{
			try
			{
				die.Nz(value);
			}
			catch (lJP e)
			{
				throw new NFF(e);
			}
		}

		public string x()
		{
			string result;
			try
			{
				result = die.Yz();
			}
			catch (lJP e)
			{
				throw new NFF(e);
			}
			return result;
		}

		public void Eq(string value)
		{
			try
			{
				die.KL(value);
			}
			catch (lJP e)
			{
				throw new NFF(e);
			}
		}

		/// <summary>
		/// From here on, each virtual method passes its arguments unchanged to a differently named
		/// provider method and does nothing when no provider was given; subclasses can override
		/// them.
		/// </summary>
		public virtual void Pi(string ansi, string logFile, string mask, string filter)
		{
			bool flag = this.provider != null;
			if (flag)
			{
				provider.sY(ansi, logFile, mask, filter);
			}
		}

		public virtual void R(int rows)
		{
			bool flag = this.provider != null;
			if (flag)
			{
				provider.lc(rows);
			}
		}

		public virtual void g(int size, string sizeType)
		{
			bool flag = this.provider != null;
			if (flag)
			{
				provider.XN(size, sizeType);
			}
		}

		public virtual void wg(int rowSet, int count, bool[] found)
		{
			bool flag = this.provider != null;
			if (flag)
			{
				provider.PJ(rowSet, count, found);
			}
		}

		public virtual void RR(string conn, string type)
		{
			bool flag = this.provider != null;
			if (flag)
			{
				provider.XF(conn, type);
			}
		}

		public virtual void wY(int connectionType, string conn, string command)
		{
			bool flag = this.provider != null;
			if (flag)
			{
				provider.Pi(connectionType, conn, command);
			}
		}

		public virtual void RM(string conn, string txid)
		{
			bool flag = this.provider != null;
			if (flag)
			{
				provider.Xc(conn, txid);
			}
		}

		public virtual void s(string traceId, string bridgeName, string tableName, long bytesRead, string transform, string error, string mask, string transformValue, string maskValue, bool skipFirstRow, bool encodingMismatch)
		{
			bool flag = this.provider != null;
			if (flag)
			{
				provider.d(traceId, bridgeName, tableName, bytesRead, transform, error, mask, transformValue, maskValue, skipFirstRow, encodingMismatch);
			}
		}

		public virtual void K(int bridgeMode, string cli, string tableName, long bytesRead, string transform, string error, string mask)
		{
			bool flag = this.provider != null;
			if (flag)
			{
				provider.X(bridgeMode, cli, tableName, bytesRead, transform, error, mask);
			}
		}

		public virtual void RN(string conn, string tid)
		{
			bool flag = this.provider != null;
			if (flag)
			{
				provider.Xe(conn, tid);
			}
		}

		public virtual void PJ(int type, long columns, long fixedSize, int rowSize)
		{
			bool flag = this.provider != null;
			if (flag)
			{
				provider.sg(type, columns, fixedSize, rowSize);
			}
		}

		public virtual void d(byte[] buff, string fieldDelim, string lineDelim, string mask, bool[] result)
		{
			bool flag = this.provider != null;
			if (flag)
			{
				provider.c(buff, fieldDelim, lineDelim, mask, result);
			}
		}

		public virtual void Y(string conn)
		{
			bool flag = this.provider != null;
			if (flag)
			{
				provider.le(conn);
			}
		}

		public virtual void M(int columns)
		{
			bool flag = this.provider != null;
			if (flag)
			{
				provider.lo(columns);
			}
		}

		public virtual void s(int recordLength, long columns, int i0, byte[] col7)
		{
			bool flag = this.provider != null;
			if (flag)
			{
				provider.sV(recordLength, columns, i0, col7);
			}
		}
	}
	/// <summary>
	/// The CY provider is cast to Ci for the base constructor, and the parameterless constructor
	/// chains to KWR() with no provider.
	/// </summary>
	[Obsolete]
	internal class KWl : KWR
	{
		[Obsolete]
		public KWl()
		{
		}

		[Obsolete]
		public KWl(CY provider) :
			base((Ci)provider)
		{
		}
	}
	/// <summary>
	/// Holds the state one result reader needs: the token source l, the connection S and the object
	/// c that BK returns from it, column metadata r, the current row's values V, and collected
	/// message tokens E. Subclasses implement Ta to advance, and can extend token parsing through W
	/// and L.
	/// </summary>
	internal abstract class KWt
	{
		protected internal readonly Kdl l;
		protected internal readonly KxE c;
		protected internal readonly KWi S;
		protected internal Kzl r;
		/// <summary>
		/// Holds one slot per column, filled by KCN when token 209 or 210 is parsed. A slot can
		/// hold an Exception instead of a value.
		/// </summary>
		protected internal object[] V;
		/// <summary>
		/// Stays -1 until a count is added; each addition first lifts it to 0.
		/// </summary>
		protected internal long N;
		/// <summary>
		/// Maps column name to index for the lookup by name in C(string).
		/// </summary>
		protected internal GYl<string, int> dif;
		protected internal readonly vaG<KsJ> E;
		protected internal vaG<Kzm> dig;
		private bool closed;
		/// <summary>
		/// Set by TQ. Ta in each subclass throws instead of advancing once it is true.
		/// </summary>
		protected internal bool F;
		public abstract bool Ta();
		protected internal KWt(Kdl reader, KWi tdsConnection, int readerOptions)
		{
			closed = false;
			F = false;
			this.l = reader;
			c = tdsConnection.BK();
			S = tdsConnection;
			this.N = -1L;
			// This uo(false) is paired with uo(true) when Ta reaches the end of the stream or when
			// q closes the reader.
			S.uo(false);
			E = new vaG<KsJ>();
			dig = new vaG<Kzm>();
			// The constructor pre-reads tokens only when bit 1 of readerOptions is set, collecting
			// messages and counts and capturing column metadata up to the first 209 or 210. The
			// two-argument constructor passes 1.
			bool flag = (readerOptions & 1) == 1;
			if (flag)
			{
				KzN columnMetadata = new KzN(new KsE[0]);
				bool flag2 = false;
				int nextToken = 0;
				bool flag4;
				do
				{
					// aK is checked before A, so a 209 or 210 ends the loop without being parsed
					// here.
					nextToken = reader.aK();
					flag2 = (nextToken == 209);
					flag4 = flag2;
					if (flag4)
					{
						break;
					}
					flag2 = (nextToken == 210);
					flag4 = flag2;
					if (flag4)
					{
						break;
					}
					KsJ token = this.A(reader, this.c.dir);
					// A returns null for token 120 and from the default L hook, so those are
					// skipped.
					if (token == null)
					{
						continue;
					}
					flag2 = (token.Y == 129);
					flag4 = flag2;
					if (flag4)
					{
						columnMetadata = (KzN)token;
					}
					else
					{
						flag2 = (token.Y == 165);
						flag4 = flag2;
						if (flag4)
						{
							this.E.Add(token);
						}
						else
						{
							flag2 = (token.Y == 164);
							flag4 = flag2;
							if (flag4)
							{
								this.E.Add(token);
							}
							else
							{
								flag2 = (token.Y == 170);
								flag4 = flag2;
								if (flag4)
								{
									KzF errorToken = (KzF)token;
									this.E.Add(errorToken);
								}
								else
								{
									flag2 = (token.Y == 253);
									flag4 = flag2;
									if (flag4)
									{
										KzO doneToken = (KzO)token;
										flag2 = KzO.D(doneToken.C);
										flag4 = flag2;
										if (flag4)
										{
											// Counts are added only when KzO.D accepts the token's
											// flags. With flagged counts 4 and 6, N goes from -1
											// to 4, then to 10.
											this.N = ((this.N < 0L) ? 0L : this.N) + (long)doneToken.H;
										}
										this.E.Add(token);
									}
									else
									{
										flag2 = (token.Y == 229);
										flag4 = flag2;
										if (flag4)
										{
											KzU typedToken = (KzU)token;
											this.E.Add(typedToken);
										}
										else
										{
											flag2 = (token.Y == 172);
											flag4 = flag2;
											if (flag4)
											{
												RHR returnValueToken = (RHR)token;
												this.E.Add(returnValueToken);
												// Token 172 is kept and ends the pre-read at once,
												// before any later metadata.
												break;
											}
											flag2 = (token.Y == 121);
											flag4 = flag2;
											if (flag4)
											{
												RHK returnStatusToken = (RHK)token;
												this.E.Add(returnStatusToken);
											}
											else
											{
												flag2 = (token.Y == 255);
												flag4 = flag2;
												if (flag4)
												{
													Kza doneInProcToken = (Kza)token;
													flag2 = KzO.D(doneInProcToken.t);
													flag4 = flag2;
													if (flag4)
													{
														this.N = ((this.N < 0L) ? 0L : this.N) + (long)doneInProcToken.N;
													}
													this.E.Add(token);
												}
												else
												{
													flag2 = (token.Y == 254);
													flag4 = flag2;
													if (flag4)
													{
														KsP doneProcToken = (KsP)token;
														flag2 = KzO.D(doneProcToken.j);
														flag4 = flag2;
														if (flag4)
														{
															this.N = ((this.N < 0L) ? 0L : this.N) + doneProcToken.Y;
														}
														this.E.Add(token);
													}
													else
													{
														flag2 = (token.Y == 227);
														flag4 = flag2;
														if (flag4)
														{
															KzJ envChangeToken = (KzJ)token;
															// Only env-change tokens with u equal to 8, 9, 10 or
															// 17 are acted on and kept. KYY.x reads the value
															// from the start of the byte array, and a null value
															// gives 0. Other env-change tokens are dropped.
															bool flag5 = envChangeToken.u == 8 || envChangeToken.u == 9 || envChangeToken.u == 10 || envChangeToken.u == 17;
															if (flag5)
															{
																flag2 = (envChangeToken.S == null);
																flag4 = flag2;
																if (flag4)
																{
																	S.ue(0L);
																}
																else
																{
																	S.ue(KYY.x((byte[])envChangeToken.S, 0));
																}
																this.E.Add(envChangeToken);
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
				while (reader.TP());
				// If no 129 token arrived, r is built from the empty KzN created before the loop.
				this.r = new Kzl(columnMetadata.E);
				this.V = new object[this.r.f];
				this.dif = new GYl<string, int>();
				for (int j = 0; j < this.r.P.Length; j++)
				{
					KsE column = this.r.P[j];
					this.dif.f(column.g, j);
				}
			}
		}

		protected internal KWt(Kdl reader, KWi tdsConnection) :
			this(reader, tdsConnection, 1)
		{
		}

		public long v()
		{
			long count = this.N;
			return count;
		}

		/// <summary>
		/// Repeat calls do nothing once closed is set. If the reader still has tokens, TQ is called
		/// first, which also sets F; then the connection is marked with uo(true).
		/// </summary>
		public void q()
		{
			bool flag = this.closed;
			if (!flag)
			{
				flag = this.l.TP();
				if (flag)
				{
					this.TQ();
				}
				S.uo(true);
				this.closed = true;
			}
		}

		public KsE[] m()
		{
			KsE[] result = this.r.P;
			return result;
		}

		public object H(int i)
		{
			object result = this.G(i, false);
			return result;
		}

		/// <summary>
		/// Returns null for an unknown name, which a caller cannot tell apart from a null column
		/// value.
		/// </summary>
		public object C(string columnName)
		{
			bool flag = !this.dif.ContainsKey(columnName);
			object result;
			if (flag)
			{
				result = null;
			}
			else
			{
				result = this.H(this.dif.E(columnName));
			}
			return result;
		}

		/// <summary>
		/// A stored exception is thrown on access, so a column that failed to parse fails only when
		/// it is read. raw returns the stored object as is; otherwise A converts it using column
		/// i's metadata.
		/// </summary>
		public object G(int i, bool raw)
		{
			object obj = this.V[i];
			bool flag = obj is Exception;
			if (flag)
			{
				throw (Exception)obj;
			}
			flag = raw;
			object result;
			if (flag)
			{
				result = obj;
			}
			else
			{
				result = this.A(obj, this.m()[i], raw);
			}
			return result;
		}

		public vaG<KsJ> C()
		{
			return this.E;
		}

		/// <summary>
		/// The subclass hook runs first: when W accepts the type, L parses it and the switch is
		/// skipped. In the switch, types 1, 136, 211 and 228 and any unlisted type throw the
		/// exception from KqO.D with the type number, and 120 yields null.
		/// </summary>
		protected internal KsJ A(Kdl reader, long state)
		{
			int tokenType = reader.TX();
			KsJ result = null;
			bool flag = this.W(tokenType);
			if (flag)
			{
				result = this.L(reader, tokenType, state);
			}
			else
			{
				switch (tokenType)
				{
				case 1:
				case 136:
				case 211:
				case 228:
				{
					string text = "parseTokens";
					string text2 = "The token type {0} is not supported.";
					object[] array = new object[1];
					array[0] = tokenType;
					throw KqO.D(text, text2, array);
				}
				case 34:
					result = KqF.L(reader);
					break;
				case 120:
					break;
				case 121:
					result = KqF.S(reader, state);
					break;
				case 129:
					result = KqF.D(this.l, this.c.dir, this.c.dje, this.dig, this.c.djd);
					break;
				case 164:
					result = KqF.f(reader, this.c.dir);
					break;
				case 165:
					result = KqF.j((KYi)reader, this.c.dir);
					break;
				case 169:
					result = KqF.W((KYi)reader, this.c.dir);
					break;
				case 170:
					result = KqF.KS(reader, state);
					break;
				case 171:
					result = KqF.KC(reader, state);
					break;
				case 172:
					result = KqF.C((KYi)reader, state);
					break;
				case 173:
					result = KqF.KA(reader, state);
					break;
				case 209:
					result = KCN.q(reader, this.r.P, this.V, state);
					break;
				case 210:
					result = KCN.r(reader, this.r.P, this.V, this.c.dir);
					break;
				case 226:
					result = KqF.I(reader);
					break;
				case 227:
					result = KqF.KW(reader, state);
					break;
				case 237:
					result = KqF.v(reader);
					break;
				case 253:
					result = KqF.q((KYi)reader, state);
					break;
				case 254:
					result = KqF.U(this.l, this.c.dir);
					break;
				case 255:
					result = KqF.A(this.l, this.c.dir);
					break;
				default:
				{
					string text3 = "parseToken";
					string text4 = "The token type {0} is not supported.";
					object[] array2 = new object[1];
					array2[0] = tokenType;
					throw KqO.D(text3, text4, array2);
				}
				}
			}
			return result;
		}

		protected internal virtual bool W(int tokenType)
		{
			bool result = false;
			return result;
		}

		protected internal virtual KsJ L(Kdl reader, int type, long state)
		{
			KsJ result = null;
			return result;
		}

		protected internal virtual void TQ()
		{
			this.F = true;
			this.l.aX();
		}

		/// <summary>
		/// Converts by col.h.dnc, reading the bytes between col.N and col.A. raw affects only the
		/// two groups that check it: the other listed types are converted either way, and unlisted
		/// types or null come back unchanged.
		/// </summary>
		protected internal virtual object A(object obj, KsE col, bool raw)
		{
			int offset = col.N;
			int end = col.A;
			bool flag = obj != null;
			if (flag)
			{
				switch (col.h.dnc)
				{
				case 35:
				case 167:
				case 175:
					if (!raw)
					{
						obj = col.h.dnd.p((byte[])obj, offset, end - offset);
					}
					break;
				case 36:
					obj = this.l.uu((byte[])obj, offset);
					break;
				case 40:
					obj = this.l.uI((byte[])obj, offset);
					break;
				case 41:
					obj = this.l.q((byte[])obj, offset, col.h.dne);
					break;
				case 42:
					obj = this.l.y((byte[])obj, offset, col.h.dne, -1);
					break;
				case 43:
				{
					// Type 43 also passes a value read from the last two bytes before col.A, and
					// takes a different reader call when UK.Xd matches c.uG against "LOCAL".
					bool flag2 = UK.Xd(this.c.uG, "LOCAL");
					if (flag2)
					{
						obj = this.l.W((byte[])obj, offset, col.h.dne, KYY.m((byte[])obj, end - 2), true);
					}
					else
					{
						obj = this.l.y((byte[])obj, offset, col.h.dne, KYY.m((byte[])obj, end - 2));
					}
					break;
				}
				case 58:
				case 61:
				case 111:
					obj = this.l.I((byte[])obj, col.N, col.A, this.c.dir);
					break;
				case 99:
				case 231:
				case 239:
				case 241:
					if (!raw)
					{
						obj = KYY.PJ((byte[])obj, offset, end - offset, Kqv.l);
					}
					break;
				}
			}
			return obj;
		}

		/// <summary>
		/// Like G, but always converts through l.f with the column's offset and dne, whatever its
		/// type code.
		/// </summary>
		protected internal virtual object b(int i)
		{
			object obj = this.V[i];
			bool flag = obj is Exception;
			if (flag)
			{
				throw (Exception)obj;
			}
			KsE col = this.m()[i];
			object result = this.l.f((byte[])obj, col.N, col.h.dne);
			return result;
		}
	}
	/// <summary>
	/// Passes option 0, so the base constructor reads no tokens and r, V and dif stay null. Each Ta
	/// call instead advances to the next done token that carries a count.
	/// </summary>
	internal sealed class KWO : KWt
	{
		private int rowCount;
		private string errorMessage;
		private bool hasError = false;
		protected internal KWO(Kdl reader, KWi tdsConnection) : base(reader, tdsConnection, 0)
		{
		}

		public int O()
		{
			int result = this.rowCount;
			return result;
		}

		/// <summary>
		/// True if the last 253 token had bit 2 set or if any error message has been seen.
		/// errorMessage is never cleared, so a single 170 token keeps this true for later results.
		/// </summary>
		public bool t()
		{
			bool flag = this.hasError || (!string.IsNullOrEmpty(this.errorMessage) && this.errorMessage.Length > 0);
			return flag;
		}

		public string y()
		{
			string result = this.errorMessage;
			return result;
		}

		/// <summary>
		/// Returns true at each 253 or 254 token, and false once the stream ends, after marking the
		/// connection with uo(true). A 255 token adds to the counts but does not stop the loop.
		/// Env-change handling matches the base constructor except that nothing is added to E.
		/// </summary>
		public override bool Ta()
		{
			bool flag = this.F;
			if (flag)
			{
				throw KqO.D(null, "The query was canceled.", new object[0]);
			}
			while (this.l.TP())
			{
				KsJ token = this.A(this.l, this.c.dir);
				flag = (token.Y == 227);
				if (flag)
				{
					KzJ envChangeToken = (KzJ)token;
					bool flag4 = envChangeToken.u == 8 || envChangeToken.u == 9 || envChangeToken.u == 10 || envChangeToken.u == 17;
					if (flag4)
					{
						flag = (envChangeToken.S == null);
						if (flag)
						{
							this.S.ue(0L);
						}
						else
						{
							this.S.ue(KYY.x((byte[])envChangeToken.S, 0));
						}
					}
				}
				else
				{
					flag = (token.Y == 253);
					if (flag)
					{
						KzO doneToken = (KzO)token;
						// N starts at -1 to mean that no count has been reported yet, so the first
						// done token moves it to 0 before adding.
						this.N = ((this.N < 0L) ? 0L : this.N) + (long)doneToken.H;
						// With bit 2 set, only hasError is set and rowCount keeps its previous
						// value. Otherwise rowCount takes this token's count, so a count of 7
						// gives rowCount 7.
						flag = ((doneToken.V & 2) != 0);
						if (flag)
						{
							this.hasError = true;
						}
						else
						{
							this.hasError = false;
							this.rowCount = (int)doneToken.H;
						}
						return true;
					}
					flag = (token.Y == 254);
					if (flag)
					{
						KsP doneProcToken = (KsP)token;
						// A 254 token sets only the error flag and its count is not added, unlike
						// in the base constructor.
						this.hasError = ((doneProcToken.V & 2) != 0);
						return true;
					}
					flag = (token.Y == 255);
					if (flag)
					{
						Kza doneInProcToken = (Kza)token;
						this.N = ((this.N < 0L) ? 0L : this.N) + (long)doneInProcToken.N;
						this.rowCount = (int)doneInProcToken.N;
					}
					else
					{
						flag = (token.Y == 170);
						if (flag)
						{
							KzF errorToken = (KzF)token;
							this.errorMessage = errorToken.r;
						}
					}
				}
			}
			this.S.uo(true);
			return false;
		}
	}
	/// <summary>
	/// Uses the base constructor's pre-read, so the columns are known before the first Ta; each Ta
	/// then moves to the next row.
	/// </summary>
	internal sealed class KWa : KWt
	{
		public KWa(Kdl reader, KWi tdsConnection) :
			base(reader, tdsConnection)
		{
		}

		public override bool Ta()
		{
			bool flag = this.F;
			if (flag)
			{
				throw KqO.D(null, "The query was canceled.", new object[0]);
			}
			((KdN)this.l).I();
			flag = !this.l.TP();
			bool result;
			if (flag)
			{
				this.S.uo(true);
				result = false;
			}
			else
			{
				do
				{
					KsJ token = this.A(this.l, this.c.dir);
					flag = (token.Y == 210);
					if (flag)
					{
						// KCN has just parsed this 209 or 210 token into V, so the row is ready
						// for G, H and C.
						result = true;
						return result;
					}
					flag = (token.Y == 209);
					if (flag)
					{
						result = true;
						return result;
					}
					flag = (token.Y == 253);
					if (flag)
					{
						KzO doneToken = (KzO)token;
						// Added without the KzO.D check that the base constructor uses.
						this.N = ((this.N < 0L) ? 0L : this.N) + (long)doneToken.H;
					}
					else
					{
						flag = (token.Y == 170);
						if (flag)
						{
							vaG<KsJ> errors = new vaG<KsJ>();
							errors.Add(token);
							// Error tokens go to Kdi.A in a one-item list instead of being stored
							// in E.
							Kdi.A(170, errors);
						}
					}
				}
				while (this.l.TP());
				this.S.uo(true);
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Sets F, then calls Td with c.dir on the object reached through S.BY().Bu(), in place of
		/// the base's l.aX.
		/// </summary>
		protected internal override void TQ()
		{
			this.F = true;
			this.S.BY().Bu().Td(this.c.dir);
		}
	}
}

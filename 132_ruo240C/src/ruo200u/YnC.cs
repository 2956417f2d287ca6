/*
 * Encrypts written bytes in 16-byte blocks, feeds the encrypted bytes to the keyed hash S, and
 * passes both to the wrapped YnS B. The constructor derives the keys and writes H and t first. UQ
 * holds partial blocks in G. Finish flushes the last partial block and appends 10 bytes of the
 * hash, and after that more writes throw.
 */
using System;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using ruo200z;using rup005R;
using System.IO;
namespace ruo200u
{
	internal sealed class YnC : YnS
	{
		/// <summary>
		/// Must complete before UQ or Finish can run, because both use y and S; every failure is
		/// rethrown as IOException.
		/// </summary>
		private void DeriveKeys(int strength, byte[] password, YHK keys)
		{
			Yiz spec = new Yiz(strength);
			keys.H(password, spec);
			this.H = keys.T();
			this.d = keys.x();
			this.m = keys.L();
			this.t = keys.i();
			try
			{
				this.y = new YHu(this.d);
				this.S = new WCz(this.m);
				this.S.Initialize();
			}
			catch (System.Exception ex)
			{
				throw new System.IO.IOException(ruiw377u.YKM.K(ex));
			}
		}
		
		internal YnS B = null;
		internal byte[] d = null;
		internal byte[] m = null;
		internal byte[] H = null;
		internal byte[] t = null;
		internal YHu y = null;
		internal WCz S = null;
		internal int ghj = 0;
		internal bool ghk = false;
		/// <summary>
		/// Holds a partly filled block; l counts its filled bytes and stays within 0..15 between
		/// calls.
		/// </summary>
		internal byte[] G = new byte[16];
		internal int l = 0;
		public YnC(YnS output, int strength, byte[] password, YHK keys)
		{
			this.B = output;
			try
			{
				this.DeriveKeys(strength, password, keys);
			}
			catch (System.Exception ex)
			{
				throw new System.IO.IOException(ruiw377u.YKM.K(ex));
			}
			output.UQ(this.H, 0, this.H.Length);
			output.UQ(this.t, 0, this.t.Length);
			this.ghj += this.H.Length + this.t.Length;
		}
		
		public int x()
		{
			return this.ghj;
		}
		
		public void EE(bool value)
		{
		}
		
		public void UQ(byte[] buffer, int offset, int count)
		{
			if (this.ghk)
			{
				throw new System.IO.IOException("Zip AES output was already finished.");
			}
			try
			{
				// Fills the pending block first. Example: l = 10 and count = 20 copy 6 bytes,
				// which completes and writes the block, and leave 14 bytes for the next step.
				if (this.l > 0)
				{
					int toCopy = 16 - this.l;
					if (count < toCopy)
					{
						toCopy = count;
					}
					SystemUtil.M(buffer, offset, this.G, this.l, toCopy);
					this.l += toCopy;
					if (this.l == 16)
					{
						// Hashing comes after the in-place transform, so S sees exactly the bytes
						// written to B.
						this.y.D(this.G);
						byte[] macOutput = new byte[this.G.Length];
						this.S.TransformBlock(this.G, 0, this.G.Length, macOutput, 0);
						this.B.UQ(this.G, 0, 16);
						this.l = 0;
					}
					offset += toCopy;
					count -= toCopy;
				}
				if (count > 0)
				{
					int wholeBlocks = count - count % 16;
					if (wholeBlocks > 0)
					{
						byte[] block = YKd.L(buffer, offset, wholeBlocks);
						this.y.D(block);
						this.S.TransformBlock(block, 0, block.Length, block, 0);
						this.B.UQ(block, 0, block.Length);
					}
					// l is 0 at this point, so the remaining count % 16 bytes start a new pending
					// block at index 0.
					SystemUtil.M(buffer, offset + wholeBlocks, this.G, 0, count % 16);
					this.l = count % 16;
				}
			}
			catch (System.Exception ex)
			{
				throw new System.IO.IOException(ruiw377u.YKM.K(ex));
			}
		}
		
		public void Ez(int value)
		{
			byte[] single = new byte[1];
			single[0] = (byte)value;
			this.UQ(single, 0, 1);
		}
		
		public YnS N()
		{
			if (!this.ghk)
			{
				this.Finish();
			}
			return this.B;
		}
		
		private void Finish()
		{
			try
			{
				// The last block is transformed in full, but only its first l bytes are hashed and
				// written.
				if (this.l > 0)
				{
					this.y.D(this.G);
					this.S.TransformBlock(this.G, 0, this.l, this.G, 0);
					this.B.UQ(this.G, 0, this.l);
				}
				this.S.TransformFinalBlock(WQt.ecv, 0, 0);
				byte[] mac = WSv.p(this.S);
				// Only the first 10 bytes of the hash value are appended.
				this.B.UQ(mac, 0, 10);
				this.ghj += 10;
				this.ghk = true;
			}
			catch (System.Exception ex)
			{
				throw new System.IO.IOException(ruiw377u.YKM.K(ex));
			}
		}
		
		public void hIA()
		{
			if (!this.ghk)
			{
				this.Finish();
			}
			else
			{
				throw new System.IO.IOException("Zip AES output was already finished.");
			}
		}
		
		public void hIn()
		{
			this.B.hIn();
		}
		
		public void zI(string value)
		{
			throw new System.IO.IOException("Not supported.");
		}
		
		public bool zh(string value)
		{
			throw new System.IO.IOException("Not supported.");
		}
		
		public void hIB()
		{
			throw new System.IO.IOException("Not supported.");
		}
		
		public bool hIf()
		{
			return false;
		}
	}
}

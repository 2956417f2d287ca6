/*
 * Computes UMAC tags of 4, 8, 12 or 16 bytes over a message that arrives in pieces, and also
 * declares a cipher description with a 64-bit block. RET wraps one ulong for the arithmetic. REP
 * and REq hold the per-stream NH and polynomial state that REv updates. REv.l must run first: it
 * derives every subkey from the user key and fills that state. Then e feeds message bytes. m,
 * given an 8-byte nonce, finishes the tag, resets the state for the next message and XORs in a
 * pad, and A reads the result back. Bytes flow through NH in 32-byte strides inside 1024-byte
 * blocks; each block result is folded by PolyStep, and L3Sum and L3Reduce turn each stream into 32
 * tag bits.
 */
using System;
using System.Security.Cryptography;

namespace fn240G
{
	/// <summary>
	/// RET
	/// Implements work with 64-bit unsigned integers
	/// </summary>
	internal sealed class RET
	{
		/// <summary>
		/// Each arithmetic method below returns a new RET and leaves this value unchanged; in an
		/// unchecked context the ulong operations wrap modulo 2^64.
		/// </summary>
		ulong value;

		public RET()
		{
			this.value = 0;
		}	

		public RET(ulong value)
		{
			this.value = value;
		}

		public RET(byte[] buffer, int offset) : this(buffer, offset, 8)
		{
		}

		public RET(byte[] buffer, int offset, int length)
		{
			this.value = ARH.li(buffer, offset, length);
		}
	
		/// <summary>
		/// Unlike the arithmetic methods, N and K overwrite this instance in place, so FinishShort
		/// can reuse a single RET for every stream.
		/// </summary>
		public void N(byte[] buffer, int offset)
		{
			K(buffer, offset, 8);
		}

		public void K(byte[] buffer, int offset, int length)
		{
			this.value = ARH.li(buffer, offset, length);
		}
	
		/// <summary>
		/// Serialises big-endian, most significant byte first: a value of 0x0102 gives 00 00 00 00
		/// 00 00 01 02. FinishLong and FinishShort rely on this order when they keep the last 4
		/// bytes as the low 32 bits.
		/// </summary>
		public byte[] U()
		{
			byte[] data = {
				(byte)(this.value >> 56 & 0xff),
				(byte)(this.value >> 48 & 0xff),
				(byte)(this.value >> 40 & 0xff),
				(byte)(this.value >> 32 & 0xff),
				(byte)(this.value >> 24 & 0xff),
				(byte)(this.value >> 16 & 0xff),
				(byte)(this.value >>  8 & 0xff),
				(byte)(this.value       & 0xff),
			};
			return data;
		}

		public ulong l()
		{
			ulong data;
			data = this.value;
			return data;
		}
	
		/// <summary>
		/// Zeroes in place, so NhReset can clear the shared NH accumulators without replacing the
		/// objects in REP.eqk.
		/// </summary>
		public void q()
		{
			this.value = 0;
		}

		/// <summary>
		/// Wrapping addition. PolyStep detects a carry out of 64 bits by checking whether the sum
		/// came out smaller than one of the operands.
		/// </summary>
		public RET e(RET x)
		{
			RET t = new RET();
			t.value = this.value + x.value;
			return t;
		}
		
		public RET Y(uint x)
		{
			RET t = new RET();
			t.value = this.value + x;
			return t;
		}
	
		public RET R(RET x)
		{
			RET t = new RET();
			t.value = this.value - x.value;
			return t;
		}
		/// <summary>
		/// x is cast to ulong, so a negative x is sign-extended and the subtraction acts as an
		/// addition modulo 2^64.
		/// </summary>
		public RET D(int x)
		{
			RET t = new RET();
			t.value = this.value - (ulong)x;
			return t;
		}
	
		public RET b(RET x)
		{
			RET t = new RET();
			t.value = this.value * x.value;
			return t;
		}
	
		public RET A(int x)
		{
			RET t = new RET();
			t.value = this.value * (ulong)x;
			return t;
		}
	
		/// <summary>
		/// Full product of two 32-bit values; it cannot overflow, because (2^32-1)^2 &lt; 2^64. The
		/// NH loops and PolyStep build on this.
		/// </summary>
		public static RET c(uint x, uint y)
		{
			RET t = new RET();
			t.value = (ulong)x * (ulong)y;
			return t;
		}
	
		/// <summary>
		/// Remainder; a zero divisor throws DivideByZeroException. REv.l uses it to reduce the L3
		/// keys modulo eqn.
		/// </summary>
		public RET K(RET x)
		{
			RET t = new RET();
			t.value = this.value % x.value;
			return t;
		}
	
		/// <summary>
		/// Logical right shift of the unsigned value; C# masks the shift count to its low 6 bits.
		/// </summary>
		public RET o(int x)
		{
			RET t = new RET();
			t.value = this.value >> x;
			return t;
		}
	
		public RET V(RET x)
		{
			RET t = new RET();
			t.value = this.value & x.value;
			return t;
		}
	
		/// <summary>
		/// XOR, used to mix the 4-byte pad taken from REq.u into each reduced L3 value.
		/// </summary>
		public RET c(RET x)
		{
			RET t = new RET();
			t.value = this.value ^ x.value;
			return t;
		}
	
		/// <summary>
		/// Unsigned comparison that returns a negative, zero or positive int; PolyStep, FinishLong
		/// and L3Reduce test its sign against zero.
		/// </summary>
		public int F(RET x)
		{
			int t = this.value.CompareTo(x.value);
			return t;
		}
		
		public override string ToString()
		{
			string s = ARH.lH(this.U());
			return s;
		}
	}
	
	/// <summary>
	/// REP
	/// NH work state for the REv class
	/// </summary>
	internal sealed class REP
	{
		/// <summary>
		/// nh is the stream count. U stays null until REv.l stores the NH key bytes in it.
		/// </summary>
		public REP(int nh)
		{
			this.U = null;
			this.l = new byte[64];
			this.eqi = 0;
			this.eqj = 0;
			this.eqk = new RET[nh];
			for (int i = 0; i < nh; i++)
				eqk[i] = new RET();
		}
	
		/// <summary>
		/// NH key bytes; NhProcess and HashBlock read them starting at offset eqj.
		/// </summary>
		public byte[] U;
		/// <summary>
		/// 64-byte staging buffer for message bytes that have not yet formed a full 64-byte chunk.
		/// </summary>
		public byte[] l;
		/// <summary>
		/// Number of bytes currently held in l, from 0 to 64.
		/// </summary>
		public int eqi;
		/// <summary>
		/// Message bytes already run through NH in the current block. It also serves as the key
		/// offset, so the key position tracks the message position.
		/// </summary>
		public int eqj;
		/// <summary>
		/// Running NH sums, one per stream; NhFinal adds the bit length to them before output.
		/// </summary>
		public RET[] eqk;
	}
	
	/// <summary>
	/// REq
	/// Work state for the REv class
	/// </summary>
	internal sealed class REq
	{
		/// <summary>
		/// Every array has room for nh streams. d holds four keys per stream and u four pad bytes
		/// per stream.
		/// </summary>
		public REq(int nh)
		{
			this.U = new REP(nh);
			this.eql = new RET[nh];
			this.l = new RET[nh];
			for (int i = 0; i < nh; i++)
			{
				this.eql[i] = new RET();
				this.l[i] = new RET();
			}
			this.d = new RET[nh * 4];
			for (int i = 0; i < nh * 4; i++)
				this.d[i] = new RET();
			this.u = new byte[nh * 4];
			// eqm counts every byte passed to REv.e since the last reset, and decides between the
			// short and the long finish.
			this.eqm = 0;
		}
	
		public REP U;
		public RET[] eql;
		public RET[] l;
		public RET[] d;
		public byte[] u;
		public int eqm;
	}
	
	/// <summary>
	/// REv
	/// Class that implements the UMAC Message Authentication Code algorithm
	/// UMAC is defined by RFC 4418: http://www.ietf.org/rfc/rfc4418.txt
	/// </summary>
	internal sealed class REv
	{
		/// <summary>
		/// Modulus of the L3 stage; REv.l reduces the L3 keys by it, and L3Reduce reduces its sums
		/// by it.
		/// </summary>
		public static RET eqn = new RET(68719476731);     /* 2^36 - 5 */
		/// <summary>
		/// Modulus of the polynomial stage; PolyStep folds by 59 because 2^64 leaves remainder 59
		/// modulo this value.
		/// </summary>
		public static RET eqo = new RET(18446744073709551557); /* 2^64 - 59 */
		/// <summary>
		/// Mask that L3Reduce ANDs with the sum to keep the bits below the 36-bit shift.
		/// </summary>
		public static RET d    = new RET(68719476735);
		/// <summary>
		/// Mask that REv.l ANDs with each polynomial key as it reads the key.
		/// </summary>
		public static RET n    = new RET(144115183814443007);
		
		/// <summary>
		/// AES-ECB keyed with the first 16 key bytes; Hash uses it to derive all other subkeys.
		/// </summary>
		private ICryptoTransform keyCipher;
		/// <summary>
		/// AES keyed with Hash(0, 16); it encrypts nonceBlock into padBlock.
		/// </summary>
		private ICryptoTransform padCipher;
		/// <summary>
		/// Cached encryption of nonceBlock; ApplyPad re-encrypts only when the nonce-derived bytes
		/// change.
		/// </summary>
		private byte[] padBlock;
		private byte[] nonceBlock;
		
		private int tagLength;
		/// <summary>
		/// Number of parallel 32-bit streams: tagLength 4, 8, 12 or 16 gives 1, 2, 3 or 4.
		/// </summary>
		private int streamCount;
		
		private REq work;   /* Work area for computing the UMAC */
		private byte[] macValue; /* Resultant UMAC */
	
		public REv()
		{
		}
		
		/// <summary>
		/// Returns the internal tag array itself, so the next call to m overwrites the bytes a
		/// caller holds.
		/// </summary>
		public byte[] A()
		{
			byte[] result = this.macValue;
			return result;
		}
		
		/// <summary>
		/// nn is the tag size in bits. key must have at least 16 bytes, or Array.Copy throws; only
		/// those 16 bytes are used. Example: nn = 64 gives tagLength 8 and streamCount 2. This
		/// method must precede e and m, because it creates work and both ciphers.
		/// </summary>
		public void l(byte[] key, int nn)
		{
			if (nn != 32 && nn != 64 && nn != 96 && nn != 128)
				throw new CryptographicException("Unsupported UMAC Size");
			
			this.tagLength = nn / 8;
			this.streamCount = (this.tagLength + 3) / 4;
			this.macValue = new byte[this.tagLength];
	
			byte[] aesKey = new byte[16];
			Array.Copy(key, 0, aesKey, 0, 16);
			SymmetricAlgorithm aes = Rgb.s("AES");
			Rgb.N(aes, CipherMode.ECB);
			Rgb.w(aes, 128);
			// The IV passed here has no effect, because the mode is set to ECB.
			this.keyCipher = aes.CreateEncryptor(aesKey, new byte[16]);
	
			/* Set key variables */
			this.nonceBlock = new byte[16];
			this.padBlock = new byte[16];
			byte[] padKey = Hash(0, 16);
			this.padCipher = aes.CreateEncryptor(padKey, new byte[16]);
			try
			{
				// Precomputes the pad for the initial nonceBlock, so ApplyPad has a consistent
				// cached pair to compare against.
				this.padCipher.TransformBlock(nonceBlock, 0, nonceBlock.Length, padBlock, 0);
			}
			catch(Exception ex) {
				throw new CryptographicException(ex.Message);
			}
			
			this.work = new REq(this.streamCount);
			// NH key length: 1024 bytes plus 16 more for each extra stream, since stream j reads
			// the key shifted by 16*j bytes. With 4 streams that is 1072 bytes.
			this.work.U.U = Hash(1, 1024 + (this.streamCount-1) * 16);
			// NhReset reads tagLength and work, so it can only run after both are set.
			this.NhReset();
			// Example with 2 streams: L is 160 bytes, and keys come from offsets 0 and 24. Only 8
			// of each 24 bytes are used, masked with n.
			byte[] L = Hash(2, ((this.streamCount * 8) + 4) * 8);
			for (int i = 0; i < this.streamCount; i++)
			{
			    work.eql[i] = new RET(L, i*24, 8).V(n);
			    // Each polynomial accumulator starts at 1; ResetPoly restores this after every
			    // tag.
			    work.l[i] = new RET(1);
			}
			
			// Each stream owns a 64-byte segment of m and reads its four L3 keys from the second
			// half, offsets 64*i+32 to 64*i+63.
			byte[] m = this.Hash(3, this.streamCount * 64);
			for (int i = 0; i < this.streamCount; i++)
			{
				this.work.d[i*4].N(m, ((8*i)+4)*8);
				this.work.d[i*4+1].N(m, ((8*i)+4)*8+8);
				this.work.d[i*4+2].N(m, ((8*i)+4)*8+16);
				this.work.d[i*4+3].N(m, ((8*i)+4)*8+24);	
			}
			for (int i = 0; i < this.streamCount * 4; i++)
			{
				// Reduces each L3 key modulo eqn, so the keys fed to L3Sum are below 2^36-5.
				work.d[i] = work.d[i].K(eqn);
			}
			byte[] H = this.Hash(4, this.streamCount * 4);
			this.work.u = H;
		}
		
		/// <summary>
		/// While the running total stays at or below 1024, bytes go only to the NH buffer. Beyond
		/// that, the open block is completed and folded into the polynomial, whole 1024-byte blocks
		/// are hashed directly, and the rest is buffered. Example: eqm = 1000 and len = 100 gives c
		/// = 24, so the block closes at eqm = 1024 and 76 bytes are buffered, leaving eqm = 1100.
		/// </summary>
		public void e(byte[] msg, int ofs, int len)
		{
			if ((this.work.eqm + len) <= 1024)
			{
				this.work.eqm += len;
				this.NhUpdate(msg, ofs, len);
				return;
			}
			int fill = this.work.eqm % 1024;
			// At exactly 1024, eqm % 1024 would give 0 and skip closing the first block. Forcing
			// fill to 1024 makes c = 0, so NhFinal closes that block before new data arrives.
			if (this.work.eqm == 1024)
				fill = 1024;
			if ((fill + len) >= 1024 && fill != 0)
			{
				int c = 1024 - fill;
				this.NhUpdate(msg, ofs, c);
				byte[] nhResult = this.NhFinal();
				this.work.eqm += c;
				this.PolyUpdate(nhResult);
				len -= c;
				ofs += c;
			}
			while (len >= 1024)
			{
				byte[] nhResult = this.HashBlock(msg, ofs);
				this.work.eqm += 1024;
				len -= 1024;
				ofs += 1024;
				this.PolyUpdate(nhResult);
			}
			if (len > 0)
			{
				this.NhUpdate(msg, ofs, len);
				this.work.eqm += len;
			}
		}
	
		/// <summary>
		/// After m the NH and polynomial state are reset and the keys are kept, so the same
		/// instance can authenticate another message.
		/// </summary>
		public void m(byte[] nonce)
		{
			if (nonce.Length != 8)
				throw new CryptographicException("Unsupported nonce Size");

			this.Finish();
			this.ApplyPad(nonce);
		}
	
		/// <summary>
		/// A total of 1024 bytes or fewer skips the polynomial and sends the single NH result
		/// straight to L3. Longer input folds in a pending partial block first. When the total is a
		/// multiple of 1024, that last block was already folded inside e.
		/// </summary>
		private void Finish()
		{
			byte[] nhResult = null;
			if (this.work.eqm <= 1024)
			{
				nhResult = this.NhFinal();
				this.FinishShort(nhResult);
			}
			else
			{
				if (this.work.eqm % 1024 != 0)
				{
					nhResult = this.NhFinal();
					this.PolyUpdate(nhResult);
				}
				this.FinishLong();
			}
			this.ResetPoly();
		}
	
		/// <summary>
		/// NhReset here repeats the reset that NhFinal performs, which also covers the long path
		/// when no partial block was pending.
		/// </summary>
		private void ResetPoly()
		{
			this.NhReset();
			this.work.eqm = 0;
			this.work.l[0] = new RET(1);
			if (this.tagLength >= 8)
				this.work.l[1] = new RET(1);
			if (this.tagLength >= 12)
				this.work.l[2] = new RET(1);
			if (this.tagLength == 16)
				this.work.l[3] = new RET(1);
		}
	
		/// <summary>
		/// For 4- and 8-byte tags, the low 2 bits or low 1 bit of nonce[7] select a slice of the
		/// 16-byte pad. Those bits are cleared before encryption, so nonces that differ only there
		/// share one AES call. Example with tagLength 4: nonce[7] = 0x06 gives i = 2, so pad bytes
		/// 8 to 11 are used and 0x04 is stored.
		/// </summary>
		private void ApplyPad(byte[] nonce)
		{
			int index = 0;
			if (this.tagLength == 4)
				index = 3;
			else if (this.tagLength == 8)
				index = 1;
			else if (this.tagLength > 8)
				index = 0;
			
			int i = 0;
			if (index != 0)
				i = (nonce[7] & index);
			byte[] nonceTail = new byte[4];
			Array.Copy(nonce, 4, nonceTail, 0, 4);
			nonceTail[3] &= (byte)(~index);
	
			// Only bytes 0 to 7 of nonceBlock are ever written, so bytes 8 to 15 keep their
			// initial zero values in every encrypted block.
			bool equal = (nonceTail[0] == this.nonceBlock[4] && nonceTail[1] == this.nonceBlock[5]
					&& nonceTail[2] == this.nonceBlock[6] && nonceTail[3] == this.nonceBlock[7]
					&& nonce[0] == this.nonceBlock[0] && nonce[1] == this.nonceBlock[1]
					&& nonce[2] == this.nonceBlock[2] && nonce[3] == this.nonceBlock[3]);
	
			if (!equal)
			{
				Array.Copy(nonce, 0, this.nonceBlock, 0, 4);
				Array.Copy(nonceTail, 0, this.nonceBlock, 4, 4);
				try 
				{
					this.padCipher.TransformBlock(nonceBlock, 0, nonceBlock.Length, padBlock, 0);
				}
				catch(Exception ex) {
					throw new CryptographicException(ex.Message);
				}
			}
	
			if (this.tagLength == 4)
			{
				this.macValue[0] ^= this.padBlock[i * 4 + 0];
				this.macValue[1] ^= this.padBlock[i * 4 + 1];
				this.macValue[2] ^= this.padBlock[i * 4 + 2];
				this.macValue[3] ^= this.padBlock[i * 4 + 3];
			}
			else if (this.tagLength == 8)
			{
				this.macValue[0] ^= this.padBlock[i * 8 + 0];
				this.macValue[1] ^= this.padBlock[i * 8 + 1];
				this.macValue[2] ^= this.padBlock[i * 8 + 2];
				this.macValue[3] ^= this.padBlock[i * 8 + 3];
				this.macValue[4] ^= this.padBlock[i * 8 + 4];
				this.macValue[5] ^= this.padBlock[i * 8 + 5];
				this.macValue[6] ^= this.padBlock[i * 8 + 6];
				this.macValue[7] ^= this.padBlock[i * 8 + 7];
			}
			else if (this.tagLength == 12 || this.tagLength == 16)
			{
				this.macValue[0] ^= this.padBlock[0];
				this.macValue[1] ^= this.padBlock[1];
				this.macValue[2] ^= this.padBlock[2];
				this.macValue[3] ^= this.padBlock[3];
				this.macValue[4] ^= this.padBlock[4];
				this.macValue[5] ^= this.padBlock[5];
				this.macValue[6] ^= this.padBlock[6];
				this.macValue[7] ^= this.padBlock[7];
				this.macValue[8] ^= this.padBlock[8];
				this.macValue[9] ^= this.padBlock[9];
				this.macValue[10] ^= this.padBlock[10];
				this.macValue[11] ^= this.padBlock[11];
				if (this.tagLength == 16)
				{
					this.macValue[12] ^= this.padBlock[12];
					this.macValue[13] ^= this.padBlock[13];
					this.macValue[14] ^= this.padBlock[14];
					this.macValue[15] ^= this.padBlock[15];
				}
			}
		}
	
		/// <summary>
		/// Reads 8 bytes of NH output per stream. A value whose top 32 bits are all ones is fed as
		/// two steps, the constant eqo-1 and then p-59, instead of p itself.
		/// </summary>
		private void PolyUpdate(byte[] bytes)
		{
			RET m16 = new RET(0xffffffff);
			for (int i = 0; i < this.streamCount; i++)
			{
				RET p = new RET(bytes, i * 8);
				if (p.o(32).F(m16) == 0)
				{
					work.l[i] = PolyStep(work.l[i], work.eql[i], eqo.D(1));
					work.l[i] = PolyStep(work.l[i], work.eql[i], p.D(59));
				}
				else
					work.l[i] = PolyStep(work.l[i], work.eql[i], p);
			}
		}
	
		/// <summary>
		/// Returns y*k1 + x modulo eqo, possibly not fully reduced, using 32-bit halves. The
		/// high-by-high product is scaled by 59, because 2^64 leaves remainder 59. The middle cross
		/// terms are split into t (low 32 bits, shifted up as z) and t1 (high 32 bits, also scaled
		/// by 59). After each wrapping addition, a result smaller than the operand just added shows
		/// a lost 2^64, which is made up by adding 59.
		/// </summary>
		private RET PolyStep(RET y, RET k1, RET x)
		{
			uint k10 = (uint)(k1.l() >> 32);
			uint k11 = (uint)(k1.l());
			uint yh = (uint)(y.l() >> 32);
			uint yl = (uint)(y.l());
			uint t = (uint)RET.c(k10, yl).e(RET.c(yh, k11)).l();
			uint t1 = (uint)(RET.c(k10, yl).e(RET.c(yh, k11)).l() >> 32);
			RET z = new RET((ulong)t << 32);
			RET p = RET.c(k10, yh).Y(t1).A(59).e(RET.c(yl, k11)).e(z);
			if (p.F(z) < 0)
				p = p.Y(59);
			p = p.e(x);
			if (p.F(x) < 0)
				p = p.Y(59);
			return p;
		}
		
		/// <summary>
		/// The accumulator may end at or above eqo, so one subtraction brings it into range first.
		/// Then L3 hashing with the stream's four keys runs, the result is XORed with 4 bytes of u,
		/// and the low 4 big-endian bytes go to macValue at 4*i.
		/// </summary>
		private void FinishLong()
		{
			for (int i = 0; i < this.streamCount; i++)
			{
				if (work.l[i].F(eqo) >= 0)
					work.l[i] = work.l[i].R(eqo);
	
				RET p = this.L3Sum(this.work.d, i * 4, this.work.l[i]);
				byte[] tmp = this.L3Reduce(p).c(new RET(this.work.u, 4 * i, 4)).U();
				Array.Copy(tmp, tmp.Length - 4, this.macValue, 4 * i, 4);
			}
		}
	
		/// <summary>
		/// Same L3 stage as FinishLong, applied to each stream's 8-byte NH output directly, with no
		/// polynomial step.
		/// </summary>
		private void FinishShort(byte[] nhOutput)
		{
			RET nhValue = new RET();
			nhValue.N(nhOutput, 0);
			
			RET p = this.L3Sum(this.work.d, 0, nhValue);
			byte[] tmp = this.L3Reduce(p).c(new RET(this.work.u, 0, 4)).U();
			Array.Copy(tmp, tmp.Length - 4, this.macValue, 0, 4);
	
			if (this.tagLength >= 8)
			{
				nhValue.N(nhOutput, 8);
				p = this.L3Sum(this.work.d, 4, nhValue);
				tmp = this.L3Reduce(p).c(new RET(this.work.u, 4, 4)).U();
				Array.Copy(tmp, tmp.Length - 4, this.macValue, 4, 4);
			}
	
			if (this.tagLength >= 12)
			{
				nhValue.N(nhOutput, 16);
				p = this.L3Sum(this.work.d, 8, nhValue);
				tmp = this.L3Reduce(p).c(new RET(this.work.u, 8, 4)).U();
				Array.Copy(tmp, tmp.Length - 4, this.macValue, 8, 4);
			}
	
			if (this.tagLength >= 16)
			{
				nhValue.N(nhOutput, 24);
				p = this.L3Sum(this.work.d, 12, nhValue);
				tmp = this.L3Reduce(p).c(new RET(this.work.u, 12, 4)).U();
				Array.Copy(tmp, tmp.Length - 4, this.macValue, 12, 4);
			}
		}
	
		/// <summary>
		/// Takes n's big-endian bytes as four 2-byte slices, most significant first, multiplies
		/// each slice by one of the keys k[iv] to k[iv+3], and sums the products with wrapping
		/// addition.
		/// </summary>
		private RET L3Sum(RET[] k, int iv, RET n)
		{
			RET y = new RET(0);
			byte[] t = n.U();
			y = y.e(k[iv].b(new RET(t, 0, 2)));
			y = y.e(k[iv+1].b(new RET(t, 2, 2)));
			y = y.e(k[iv+2].b(new RET(t, 4, 2)));
			y = y.e(k[iv+3].b(new RET(t, 6, 2)));
			return y;
		}
	
		/// <summary>
		/// Folds the sum as (y &gt;&gt; 36)*5 + (y &amp; d), because 2^36 leaves remainder 5 modulo
		/// eqn, then subtracts eqn once if needed and keeps the low 32 bits. Example: y = 2^36 + 3
		/// gives r = 5 + 3 = 8.
		/// </summary>
		private RET L3Reduce(RET y)
		{
			RET r = y.o(36).A(5).e(y.V(d));
			if (r.F(eqn) >= 0)
				r = r.R(eqn);
			RET v = r.V(new RET(0xffffffff));
			return v;
		}
		
		/// <summary>
		/// Runs NH over one full 1024-byte block straight from the caller's array, without the
		/// staging buffer, and leaves the shared accumulators untouched. The output layout matches
		/// NhFinal: 8 big-endian bytes per stream.
		/// </summary>
		private byte[] HashBlock(byte[] buf, int ofs)
		{
			RET[] s = new RET[this.streamCount];
			int initSize = 8192;
			byte[] initBytes = ARH.di(initSize);
			s[0] = new RET(initBytes, 0);
			if (this.tagLength >= 8)
				s[1] = new RET(initBytes, 0);
			if (this.tagLength >= 12)
				s[2] = new RET(initBytes, 0);
			if (this.tagLength >= 16)
				s[3] = new RET(initBytes, 0);
			byte[] tag = new byte[this.streamCount * 8];
			
			switch (this.tagLength)
			{
				case 4:
					this.Nh32(this.work.U.U, this.work.U.eqj, buf, ofs, s, 1024);
					break;
				case 8:
					this.Nh64(this.work.U.U, this.work.U.eqj, buf, ofs, s, 1024);
					break;
				case 12:
					this.Nh96(this.work.U.U, this.work.U.eqj, buf, ofs, s, 1024);
					break;
				case 16:
					this.Nh128(this.work.U.U, this.work.U.eqj, buf, ofs, s, 1024);
					break;
			}
			Array.Copy(s[0].U(), 0, tag, 0, 8);
			if (this.tagLength >= 8)
				Array.Copy(s[1].U(), 0, tag, 8, 8);
			if (this.tagLength >= 12)
				Array.Copy(s[2].U(), 0, tag, 16, 8);
			if (this.tagLength >= 16)
				Array.Copy(s[3].U(), 0, tag, 24, 8);
			return tag;
		}
		
		/// <summary>
		/// Example: eqi = 10 and len = 200. The buffer is filled with 54 bytes and processed; the
		/// next 128 bytes are processed in place; 18 bytes are left buffered. When exactly 64 bytes
		/// remain they are buffered rather than processed, and are handled on the next call or by
		/// NhFinal.
		/// </summary>
		private void NhUpdate(byte[] msg, int ofs, int len)
		{
			int i;
			int fill = this.work.U.eqi;
	
			if (fill + len >= 64)
			{
				if (fill > 0)
				{
					i = 64 - fill;
					Array.Copy(msg, ofs, this.work.U.l, fill, i);
					this.NhProcess(this.work.U.l, 0, 64);
					len -= i;
					ofs += i;
					this.work.U.eqj += 64;
				}
				if (len > 64)
				{
					i = (len & ~(64 - 1));
					this.NhProcess(msg, ofs, i);
					len -= i;
					ofs += i;
					this.work.U.eqj += i;
				}
				fill = 0;
			}
			Array.Copy(msg, ofs, this.work.U.l, fill, len);
			this.work.U.eqi = (fill + len);
		}
		
		/// <summary>
		/// Zero-pads the buffered bytes up to a multiple of 32, as the NH loops need; for example,
		/// 40 bytes become 64. An empty message is hashed as 32 zero bytes. eqj counts real bytes
		/// only, so the bit length added is exact: 100 bytes add 800. The state is then reset for
		/// the next block.
		/// </summary>
		private byte[] NhFinal()
		{
			int paddedLength;
			byte[] result;

			if (this.work.U.eqi > 0)
			{
				paddedLength = this.work.U.eqi + 31 & ~31;
				for (int i = this.work.U.eqi; i < paddedLength; i++)
					this.work.U.l[i] = 0;
	
				this.NhProcess(this.work.U.l, 0, paddedLength);
				this.work.U.eqj += this.work.U.eqi;
			}
			else if (this.work.U.eqj == 0)
			{
				paddedLength = 32;
				for (int i = 0; i < paddedLength; i++)
					this.work.U.l[i] = 0;
				this.NhProcess(this.work.U.l, 0, paddedLength);
			}
	
			int fillbits = this.work.U.eqj * 8;
	
			result = new byte[this.streamCount * 8];
			Array.Copy(this.work.U.eqk[0].Y((uint)fillbits).U(), 0, result, 0, 8);
			if (this.tagLength >= 8)
				Array.Copy(this.work.U.eqk[1].Y((uint)fillbits).U(), 0, result, 8, 8);
			if (this.tagLength >= 12)
				Array.Copy(this.work.U.eqk[2].Y((uint)fillbits).U(), 0, result, 16, 8);
			if (this.tagLength >= 16)
				Array.Copy(this.work.U.eqk[3].Y((uint)fillbits).U(), 0, result, 24, 8);
			this.NhReset();
			return result;
		}
		
		private void NhReset()
		{
			this.work.U.eqj = 0;
			this.work.U.eqi = 0;
			this.work.U.eqk[0].q();
			if (this.tagLength >= 8)
				this.work.U.eqk[1].q();
			if (this.tagLength >= 12)
				this.work.U.eqk[2].q();
			if (this.tagLength >= 16)
				this.work.U.eqk[3].q();
		}
	
		/// <summary>
		/// The key offset eqj is read before the callers advance it, so each chunk is paired with
		/// the key bytes at its own position in the block.
		/// </summary>
		private void NhProcess(byte[] buffer, int BufferOffset, int length)
		{
			switch (this.tagLength)
			{
				case 4:
					this.Nh32(this.work.U.U, this.work.U.eqj, buffer, BufferOffset, this.work.U.eqk, length);
					break;
				case 8:
					this.Nh64(this.work.U.U, this.work.U.eqj, buffer, BufferOffset, this.work.U.eqk, length);
					break;
				case 12:
					this.Nh96(this.work.U.U, this.work.U.eqj, buffer, BufferOffset, this.work.U.eqk, length);
					break;
				case 16:
					this.Nh128(this.work.U.U, this.work.U.eqj, buffer, BufferOffset, this.work.U.eqk, length);
					break;
			}
		}
	
		/// <summary>
		/// length must be a positive multiple of 32, because the do-while always runs at least one
		/// stride. Message words are read little-endian and key words big-endian. Each stride adds
		/// four products (K_i+M_i)*(K_{i+4}+M_{i+4}), with the uint sums wrapping modulo 2^32.
		/// </summary>
		private void Nh32(byte[] KeyStreamBuffer, int KeyStreamIndex, byte[] buffer, int BufferOffset, RET[] s, int length)
		{	
			RET S = s[0];
			int inner = length / 32;
	
			do
			{
				uint M1 = LittleEndian(buffer, BufferOffset + 0);
				uint M2 = LittleEndian(buffer, BufferOffset + 4);
				uint M3 = LittleEndian(buffer, BufferOffset + 8);
				uint M4 = LittleEndian(buffer, BufferOffset + 12);
				uint M5 = LittleEndian(buffer, BufferOffset + 16);
				uint M6 = LittleEndian(buffer, BufferOffset + 20);
				uint M7 = LittleEndian(buffer, BufferOffset + 24);
				uint M8 = LittleEndian(buffer, BufferOffset + 28);
				
				uint K1 = BigEndian(KeyStreamBuffer, KeyStreamIndex);
				uint K2 = BigEndian(KeyStreamBuffer, KeyStreamIndex + 4);
				uint K3 = BigEndian(KeyStreamBuffer, KeyStreamIndex + 8);
				uint K4 = BigEndian(KeyStreamBuffer, KeyStreamIndex + 12);
				uint K5 = BigEndian(KeyStreamBuffer, KeyStreamIndex + 16);
				uint K6 = BigEndian(KeyStreamBuffer, KeyStreamIndex + 20);
				uint K7 = BigEndian(KeyStreamBuffer, KeyStreamIndex + 24);
				uint K8 = BigEndian(KeyStreamBuffer, KeyStreamIndex + 28);
	
				S = S.e(RET.c(K1 + M1, K5 + M5));
				S = S.e(RET.c(K2 + M2, K6 + M6));
				S = S.e(RET.c(K3 + M3, K7 + M7));
				S = S.e(RET.c(K4 + M4, K8 + M8));
	
				BufferOffset += 32;
				KeyStreamIndex += 32;
			}
			while (--inner != 0);
			s[0] = S;
		}
	
		
		/// <summary>
		/// The second stream hashes the same message words with the key shifted by 16 bytes. K1 to
		/// K4 of the next stride equal this stride's K9 to K12, so only eight key words are read
		/// per iteration.
		/// </summary>
		private void Nh64(byte[] KeyStreamBuffer, int KeyStreamIndex, byte[] buffer, int BufferOffset, RET[] s, int length)
		{	
			RET S = s[0];
			RET S2 = s[1];
			int inner = length / 32;
	
			uint K1 = BigEndian(KeyStreamBuffer, KeyStreamIndex);
			uint K2 = BigEndian(KeyStreamBuffer, KeyStreamIndex + 4);
			uint K3 = BigEndian(KeyStreamBuffer, KeyStreamIndex + 8);
			uint K4 = BigEndian(KeyStreamBuffer, KeyStreamIndex + 12);
	
			do
			{
				uint M1 = LittleEndian(buffer, BufferOffset + 0);
				uint M2 = LittleEndian(buffer, BufferOffset + 4);
				uint M3 = LittleEndian(buffer, BufferOffset + 8);
				uint M4 = LittleEndian(buffer, BufferOffset + 12);
				uint M5 = LittleEndian(buffer, BufferOffset + 16);
				uint M6 = LittleEndian(buffer, BufferOffset + 20);
				uint M7 = LittleEndian(buffer, BufferOffset + 24);
				uint M8 = LittleEndian(buffer, BufferOffset + 28);
	
				uint K5 = BigEndian(KeyStreamBuffer, KeyStreamIndex + 16);
				uint K6 = BigEndian(KeyStreamBuffer, KeyStreamIndex + 20);
				uint K7 = BigEndian(KeyStreamBuffer, KeyStreamIndex + 24);
				uint K8 = BigEndian(KeyStreamBuffer, KeyStreamIndex + 28);
				uint K9 = BigEndian(KeyStreamBuffer, KeyStreamIndex + 32);
				uint K10 = BigEndian(KeyStreamBuffer, KeyStreamIndex + 36);
				uint K11 = BigEndian(KeyStreamBuffer, KeyStreamIndex + 40);
				uint K12 = BigEndian(KeyStreamBuffer, KeyStreamIndex + 44);
	
				S = S.e(RET.c(K1 + M1, K5 + M5));
				S2 = S2.e(RET.c(K5 + M1, K9 + M5));
	
				S = S.e(RET.c(K2 + M2, K6 + M6));
				S2 = S2.e(RET.c(K6 + M2, K10 + M6));
	
				S = S.e(RET.c(K3 + M3, K7 + M7));
				S2 = S2.e(RET.c(K7 + M3, K11 + M7));
	
				S = S.e(RET.c(K4 + M4, K8 + M8));
				S2 = S2.e(RET.c(K8 + M4, K12 + M8));
	
				K1 = K9;
				K2 = K10;
				K3 = K11;
				K4 = K12;
	
				BufferOffset += 32;
				KeyStreamIndex += 32;
	
			}
			while (--inner != 0);
			s[0] = S;
			s[1] = S2;
		}
	
		/// <summary>
		/// The third stream uses the key shifted by 32 bytes. Eight words carry over between
		/// strides, so each iteration reads eight new key words.
		/// </summary>
		private void Nh96(byte[] KeyStreamBuffer, int KeyStreamIndex, byte[] buffer, int BufferOffset, RET[] s, int length)
		{	
			RET S = s[0];
			RET S2 = s[1];
			RET S3 = s[2];
			int inner = length / 32;
	
			uint K1 = BigEndian(KeyStreamBuffer, KeyStreamIndex);
			uint K2 = BigEndian(KeyStreamBuffer, KeyStreamIndex + 4);
			uint K3 = BigEndian(KeyStreamBuffer, KeyStreamIndex + 8);
			uint K4 = BigEndian(KeyStreamBuffer, KeyStreamIndex + 12);
			uint K5 = BigEndian(KeyStreamBuffer, KeyStreamIndex + 16);
			uint K6 = BigEndian(KeyStreamBuffer, KeyStreamIndex + 20);
			uint K7 = BigEndian(KeyStreamBuffer, KeyStreamIndex + 24);
			uint K8 = BigEndian(KeyStreamBuffer, KeyStreamIndex + 28);
			
			do
			{
				uint M1 = LittleEndian(buffer, BufferOffset + 0);
				uint M2 = LittleEndian(buffer, BufferOffset + 4);
				uint M3 = LittleEndian(buffer, BufferOffset + 8);
				uint M4 = LittleEndian(buffer, BufferOffset + 12);
				uint M5 = LittleEndian(buffer, BufferOffset + 16);
				uint M6 = LittleEndian(buffer, BufferOffset + 20);
				uint M7 = LittleEndian(buffer, BufferOffset + 24);
				uint M8 = LittleEndian(buffer, BufferOffset + 28);
	
				uint K9 = BigEndian(KeyStreamBuffer, KeyStreamIndex + 32);
				uint K10 = BigEndian(KeyStreamBuffer, KeyStreamIndex + 36);
				uint K11 = BigEndian(KeyStreamBuffer, KeyStreamIndex + 40);
				uint K12 = BigEndian(KeyStreamBuffer, KeyStreamIndex + 44);
				uint K13 = BigEndian(KeyStreamBuffer, KeyStreamIndex + 48);
				uint K14 = BigEndian(KeyStreamBuffer, KeyStreamIndex + 52);
				uint K15 = BigEndian(KeyStreamBuffer, KeyStreamIndex + 56);
				uint K16 = BigEndian(KeyStreamBuffer, KeyStreamIndex + 60);
	
				S = S.e(RET.c(K1 + M1, K5 + M5));
				S2 = S2.e(RET.c(K5 + M1, K9 + M5));
				S3 = S3.e(RET.c(K9 + M1, K13 + M5));
	
				S = S.e(RET.c(K2 + M2, K6 + M6));
				S2 = S2.e(RET.c(K6 + M2, K10 + M6));
				S3 = S3.e(RET.c(K10 + M2, K14 + M6));
	
				S = S.e(RET.c(K3 + M3, K7 + M7));
				S2 = S2.e(RET.c(K7 + M3, K11 + M7));
				S3 = S3.e(RET.c(K11 + M3, K15 + M7));
	
				S = S.e(RET.c(K4 + M4, K8 + M8));
				S2 = S2.e(RET.c(K8 + M4, K12 + M8));
				S3 = S3.e(RET.c(K12 + M4, K16 + M8));
	
				K1 = K9;
				K2 = K10;
				K3 = K11;
				K4 = K12;
				K5 = K13;
				K6 = K14;
				K7 = K15;
				K8 = K16;
	
				BufferOffset += 32;
				KeyStreamIndex += 32;
			}
			while (--inner != 0);
			s[0] = S;
			s[1] = S2;
			s[2] = S3;
		}
	
		/// <summary>
		/// The fourth stream uses the key shifted by 48 bytes, so each stride reads key bytes up to
		/// offset KeyStreamIndex+80. Twelve words are carried forward.
		/// </summary>
		private void Nh128(byte[] KeyStreamBuffer, int KeyStreamIndex, byte[] buffer, int BufferOffset, RET[] s, int length)
		{	
			RET S = s[0];
			RET S2 = s[1];
			RET S3 = s[2];
			RET S4 = s[3];
			int inner = length / 32;
	
			uint K1 = BigEndian(KeyStreamBuffer, KeyStreamIndex);
			uint K2 = BigEndian(KeyStreamBuffer, KeyStreamIndex + 4);
			uint K3 = BigEndian(KeyStreamBuffer, KeyStreamIndex + 8);
			uint K4 = BigEndian(KeyStreamBuffer, KeyStreamIndex + 12);
			uint K5 = BigEndian(KeyStreamBuffer, KeyStreamIndex + 16);
			uint K6 = BigEndian(KeyStreamBuffer, KeyStreamIndex + 20);
			uint K7 = BigEndian(KeyStreamBuffer, KeyStreamIndex + 24);
			uint K8 = BigEndian(KeyStreamBuffer, KeyStreamIndex + 28);
			
			do
			{
				uint M1 = LittleEndian(buffer, BufferOffset + 0);
				uint M2 = LittleEndian(buffer, BufferOffset + 4);
				uint M3 = LittleEndian(buffer, BufferOffset + 8);
				uint M4 = LittleEndian(buffer, BufferOffset + 12);
				uint M5 = LittleEndian(buffer, BufferOffset + 16);
				uint M6 = LittleEndian(buffer, BufferOffset + 20);
				uint M7 = LittleEndian(buffer, BufferOffset + 24);
				uint M8 = LittleEndian(buffer, BufferOffset + 28);
	
				uint K9  = BigEndian(KeyStreamBuffer, KeyStreamIndex + 32);
				uint K10 = BigEndian(KeyStreamBuffer, KeyStreamIndex + 36);
				uint K11 = BigEndian(KeyStreamBuffer, KeyStreamIndex + 40);
				uint K12 = BigEndian(KeyStreamBuffer, KeyStreamIndex + 44);
				uint K13 = BigEndian(KeyStreamBuffer, KeyStreamIndex + 48);
				uint K14 = BigEndian(KeyStreamBuffer, KeyStreamIndex + 52);
				uint K15 = BigEndian(KeyStreamBuffer, KeyStreamIndex + 56);
				uint K16 = BigEndian(KeyStreamBuffer, KeyStreamIndex + 60);
	
				uint K17 = BigEndian(KeyStreamBuffer, KeyStreamIndex + 64);
				uint K18 = BigEndian(KeyStreamBuffer, KeyStreamIndex + 68);
				uint K19 = BigEndian(KeyStreamBuffer, KeyStreamIndex + 72);
				uint K20 = BigEndian(KeyStreamBuffer, KeyStreamIndex + 76);
	
				S = S.e(RET.c(K1 + M1, K5 + M5));
				S2 = S2.e(RET.c(K5 + M1, K9 + M5));
				S3 = S3.e(RET.c(K9 + M1, K13 + M5));
				S4 = S4.e(RET.c(K13 + M1, K17 + M5));
	
				S = S.e(RET.c(K2 + M2, K6 + M6));
				S2 = S2.e(RET.c(K6 + M2, K10 + M6));
				S3 = S3.e(RET.c(K10 + M2, K14 + M6));
				S4 = S4.e(RET.c(K14 + M2, K18 + M6));
	
				S = S.e(RET.c(K3 + M3, K7 + M7));
				S2 = S2.e(RET.c(K7 + M3, K11 + M7));
				S3 = S3.e(RET.c(K11 + M3, K15 + M7));
				S4 = S4.e(RET.c(K15 + M3, K19 + M7));
	
				S = S.e(RET.c(K4 + M4, K8 + M8));
				S2 = S2.e(RET.c(K8 + M4, K12 + M8));
				S3 = S3.e(RET.c(K12 + M4, K16 + M8));
				S4 = S4.e(RET.c(K16 + M4, K20 + M8));
				
				K1 = K9; 
				K2 = K10; 
				K3 = K11; 
				K4 = K12; 
				K5 = K13; 
				K6 = K14; 
				K7 = K15; 
				K8 = K16; 
				K9 = K17; 
				K10 = K18; 
				K11 = K19; 
				K12 = K20;
	
				BufferOffset += 32;
				KeyStreamIndex += 32;
			}
			while (--inner != 0);
				
			s[0] = S;
			s[1] = S2;
			s[2] = S3;
			s[3] = S4;
		}
	
		/// <summary>
		/// Builds a uint from four bytes, most significant first; NH key words are read this way.
		/// </summary>
		private static uint BigEndian(byte[] stream, int offset)
		{
			uint result = ((uint)stream[offset]   << 24 & 0xff000000) |
				      ((uint)stream[offset+1] << 16 & 0x00ff0000) |
				      ((uint)stream[offset+2] << 8  & 0x0000ff00) |
				      (stream[offset+3]       & 0x000000ffu);
			return result;
		}
	
		/// <summary>
		/// Builds a uint from four bytes, least significant first; NH message words are read this
		/// way.
		/// </summary>
		private static uint LittleEndian(byte[] stream, int offset)
		{
			uint result = ((uint)stream[offset+3] << 24 & 0xff000000) |
				      ((uint)stream[offset+2] << 16 & 0x00ff0000) |
				      ((uint)stream[offset+1] << 8  & 0x0000ff00) |
				      (stream[offset]         & 0x000000ffu);
			return result;
		}
	
		/// <summary>
		/// Derives n bytes by encrypting 16-byte blocks that hold index in byte 7 and a counter in
		/// byte 15, starting at 1. Example: n = 24 takes two encryptions, passing all 16 bytes of
		/// the first and 8 bytes of the second. The counter is stored as a byte, so it wraps after
		/// 255 blocks.
		/// </summary>
		private byte[] Hash(int index, int n)
		{
			ARw output = new ARw();
			int counter = 1;
			byte[] k = new byte[16];
			byte[] k2 = new byte[16];
			k[7] = (byte)index;
			k[15] = (byte)counter;
	
			while (n >= 16)
			{
				try
				{
					this.keyCipher.TransformBlock(k, 0, 16, k2, 0);
				} 
				catch(Exception ex) {
					throw new CryptographicException(ex.Message);
				}
				output.Y(k2, 0, 16);
				k[15] = (byte)(++counter);
				n -= 16;
			}
			if (n > 0)
			{
				try
				{
					this.keyCipher.TransformBlock(k, 0, 16, k2, 0);
				}
				catch(Exception ex) {
					throw new CryptographicException(ex.Message);
				}
				output.Y(k2, 0, n);
	
			}
			byte[] z = output.N();
			return z;
		}
	}
	
	
	/// <summary>
	/// REH
	/// Symmetric algorithm with a 64-bit block and a 128-bit key
	/// </summary>
	internal class REH : RiX
	{
		/// <summary>
		/// Fixes a 128-bit key and a 64-bit block, CBC mode and no padding; lengthValue defaults to
		/// 64.
		/// </summary>
		public REH()
		{
			this.LegalKeySizesValue = new KeySizes[] { new KeySizes(128, 128, 0)};
			this.LegalBlockSizesValue = new KeySizes[] {new KeySizes(64, 64, 0)};
			this.lengthValue = 64;
			this.BlockSizeValue = 64;
			this.FeedbackSizeValue = 64;
			this.KeySizeValue = 128;
			this.ModeValue = CipherMode.CBC;
			this.PaddingValue = PaddingMode.None;
		}
	
		public override void GenerateKey()
		{
			this.OC(Rgb.ll(this.KeySizeValue / 8));
		}
	
		public override void GenerateIV()
		{
			this.Of(Rgb.ll(this.BlockSizeValue / 8));
		}
	
		/// <summary>
		/// Sets the value passed as the length argument to transforms created afterwards;
		/// transforms already created keep the int they were given.
		/// </summary>
		public void U(int nLen)
		{
			this.lengthValue = nLen;
		}
	
		/// <summary>
		/// Sets the value passed as the enOnly argument to transforms created afterwards.
		/// </summary>
		public void l(int enOnly)
		{
			this.enOnlyValue = enOnly;
		}
		
		/// <summary>
		/// Passes the current mode, padding, length, enOnly and feedback settings, so U and l must
		/// be called before this if they are to apply.
		/// </summary>
		public override ICryptoTransform CreateDecryptor(byte[] rgbKey, byte[] rgbIV)
		{
			ICryptoTransform transform = new REJ(rgbKey, rgbIV, this.ModeValue, this.PaddingValue, this.lengthValue, this.enOnlyValue, this.FeedbackSizeValue);
			return transform;
		}
	
		public override ICryptoTransform CreateEncryptor(byte[] rgbKey, byte[] rgbIV)
		{
			ICryptoTransform transform = new REu(rgbKey, rgbIV, this.ModeValue, this.PaddingValue, this.lengthValue, this.enOnlyValue, this.FeedbackSizeValue);
			return transform;
		}
		
		private int lengthValue = 0;
		private int enOnlyValue = 0;
	}
}

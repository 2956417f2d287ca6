/*
 * Passes every written byte range to an inner StreamWrapper and then feeds the same bytes into a
 * HashAlgorithm, so the digest covers exactly what was forwarded. The digest is completed once, by
 * whichever of GetHash or CloseStream runs first, with the finalized flag preventing a second
 * completion.
 */
using System.IO;
using System.Security.Cryptography;

namespace DataProvider
{
	internal sealed class HashingWriter : StreamWrapper
	{
		internal HashingWriter(string a, StreamWrapper c) : this(ArrayUtil.o(a), c)
		{
		}

		private HashAlgorithm hash;
		private StreamWrapper inner;
		private bool finalized;

		internal HashingWriter(HashAlgorithm a, StreamWrapper c)
		{
			hash = a;
			this.inner = c;
			finalized = false;
		}

		public override void Write(int a)
		{
			HashingWriter f;
			f = this;
			f.WriteRange(new byte[] {(byte) a }, 0, 1);
		}

		public override void Write(byte[] a)
		{
			WriteRange(a, 0, a.Length);
		}

		public override void WriteRange(byte[] a, int c, int f)
		{
			// The inner write goes first, so bytes it rejects are never hashed; a later hashing
			// failure surfaces as IOException.
			this.inner.WriteRange(a, c, f);
			try
			{
				hash.TransformBlock(a, c, f, a, c);
			}
			catch (CryptographicException)
			{
				throw new IOException("Could not compute hash.");
			}
		}

		private void FinalizeHash()
		{
			try
			{
				try
				{
					hash.TransformFinalBlock(EnvironmentInfo.v, 0, 0);
				}
				catch (CryptographicException)
				{
					throw new ArchiveException(751, "Could not compute hash.");
				}
			}
			finally
			{
				// Set in finally, so a failed finalisation is not attempted again by GetHash or
				// CloseStream.
				finalized = true;
			}
		}

		public byte[] GetHash()
		{
			byte[] a;
			bool c;
			c = finalized;
			if (!c)
			{
				FinalizeHash();
			}
			a = ArrayUtil.A(hash);
			return a;
		}

		public override void FlushStream()
		{
			this.inner.FlushStream();
		}

		public override void CloseStream()
		{
			FlushStream();
			this.inner.CloseStream();
			bool a;
			a = finalized;
			if (!a)
			{
				FinalizeHash();
			}
		}
	}
}

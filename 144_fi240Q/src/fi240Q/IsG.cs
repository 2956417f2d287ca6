using System;
using System.IO;
using System.Security.Cryptography;

namespace fi240Q
{
	/// <summary>
	/// Output stream that passes writes through to the underlying stream and feeds the same bytes
	/// into a hash.
	/// </summary>
	sealed class IsG : CLY
	{
		// Creates an output stream that computes the hash of the data as the data written through it.

		internal IsG(string algorithm, CLY output)
			: this(CPV.s(algorithm), output)
		{
		}

		private System.Security.Cryptography.HashAlgorithm hash = null;
		// The hash function being used.
		private CLY output = null;
		// The underlying output stream.
		private Boolean finalized = false;

		internal IsG(HashAlgorithm hashAlgorithm, CLY stream)
		{
			hash = hashAlgorithm;
			output = stream;
		}

		public override void MMY(int value)
		{
			EY(new byte[1] { (byte)value }, 0, 1);
		}

		public override void MMY(byte[] data)
		{
			EY(data, 0, data.Length);
		}

		// Writes data to the output stream, and compute the hash using data.
		public override void EY(byte[] data, int offset, int count)
		{
			// Data is written before it is hashed, so if hashing fails the bytes have already been
			// output.
			output.EY(data, offset, count);
			try
			{
				hash.TransformBlock(data, offset, count, data, offset);
			}
			catch(CryptographicException)
			{
				throw new IOException("Could not compute hash.");
			}
		}

		// Completes the hash computation. It must be finalized before the underlying stream is closed.
		private void FinishHash()
		{
			try
			{
				// An empty final block finishes the digest; the flag is set even when this fails,
				// so a failure is not retried.
				hash.TransformFinalBlock(CjA.c, 0, 0);
			}
			catch(CryptographicException)
			{
				throw new IUF(751, "Could not compute hash.");
			}
			finally
			{
				finalized = true;
			}
		}

		// Returns the computed hash value.
		public byte[] r()
		{
			// The first call finishes the hash, and writes made after that are not reflected in
			// the value.
			if (!finalized)
			{
				FinishHash();
			}
			return CPV.A(hash);
		}

		public override void MJO()
		{
			output.MJO();
		}

		public override void MJR()
		{
			MJO();
			output.MJR();
			// The hash is finished after the underlying stream has been closed.
			if (!finalized)
			{
				FinishHash();
			}
		}
	}
}

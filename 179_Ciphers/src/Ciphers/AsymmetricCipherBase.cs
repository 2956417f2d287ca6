/*
 * Declares an abstract asymmetric-algorithm base whose derived classes create and apply a
 * FormControlHelper context, with the cipher's keys, buffers, counters and flags held here in
 * fields.
 */
using System.Runtime.InteropServices;
namespace Ciphers
{
	internal abstract class AsymmetricCipherBase : System.Security.Cryptography.AsymmetricAlgorithm
	{
		/// <summary>
		/// Because LayoutKind.Auto lets the runtime reorder fields, this struct has no fixed memory
		/// layout for marshalling.
		/// </summary>
		[StructLayout(LayoutKind.Auto)]
		internal struct WorkBuffer
		{
			internal uint[] Words;
		}

		public abstract FormControlHelper CreateContext(bool p0);

		public abstract void ApplyContext(FormControlHelper p0);

		protected AsymmetricCipherBase()
		{
		}

		internal byte[] KeyBytes;

		internal byte[] IvBytes;

		internal byte[] DataBytes;

		internal int BlockSize;

		internal bool IsEncrypting;

		internal bool IsInitialized;

		internal int Rounds;

		internal int Offset;

		internal int Length;

		internal int Position;
	}
}

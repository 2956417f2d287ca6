/*
 * Exposes SymmetricAlgorithm's key size, block size, feedback size, IV and key through virtual
 * getter and setter methods, cloning arrays on set, and overrides Mode.
 */
using System.Security.Cryptography;

namespace pelnefen
{
	internal abstract class SymmetricCipherBase : SymmetricAlgorithm
	{
		public virtual int r()
		{
			return base.KeySize;
		}

		public virtual void K(int keySize)
		{
			base.KeySize = keySize;
		}

		public virtual int u()
		{
			return base.BlockSize;
		}

		public virtual void B(int blockSize)
		{
			base.BlockSize = blockSize;
		}

		public virtual int P()
		{
			return base.FeedbackSize;
		}

		public virtual void l(int feedbackSize)
		{
			base.FeedbackSize = feedbackSize;
		}

		public virtual byte[] vU()
		{
			return base.IV;
		}

		public virtual void Di(byte[] iv)
		{
			base.IV = (byte[])iv.Clone();
		}

		public virtual byte[] V()
		{
			return base.Key;
		}

		public virtual void Dz(byte[] key)
		{
			base.Key = (byte[])key.Clone();
		}

		public override CipherMode Mode
		{
			get
			{
				return base.Mode;
			}
			set
			{
				// CTS, mode 6 and CBC through CFB skip the base setter; every value still ends up
				// in ModeValue.
				if (!(value == CipherMode.CTS || value == (CipherMode)6 || (value >= CipherMode.CBC && value <= CipherMode.CFB)))
				{
					base.Mode = value;
				}
				ModeValue = value;
			}
		}

		protected SymmetricCipherBase()
		{
		}
	}
}

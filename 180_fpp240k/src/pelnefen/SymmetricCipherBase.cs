using System.Security.Cryptography;

namespace pelnefen
{
	internal abstract class SymmetricCipherBase : SymmetricAlgorithm
	{
		public virtual int r()
		{
			int keySize = base.KeySize;
			return keySize;
		}

		public virtual void K(int keySize)
		{
			base.KeySize = keySize;
		}

		public virtual int u()
		{
			int blockSize = base.BlockSize;
			return blockSize;
		}

		public virtual void B(int blockSize)
		{
			base.BlockSize = blockSize;
		}

		public virtual int P()
		{
			int feedbackSize = base.FeedbackSize;
			return feedbackSize;
		}

		public virtual void l(int feedbackSize)
		{
			base.FeedbackSize = feedbackSize;
		}

		public virtual byte[] vU()
		{
			byte[] iV = base.IV;
			return iV;
		}

		public virtual void Di(byte[] iv)
		{
			base.IV = (byte[])iv.Clone();
		}

		public virtual byte[] V()
		{
			byte[] key = base.Key;
			return key;
		}

		public virtual void Dz(byte[] key)
		{
			base.Key = (byte[])key.Clone();
		}

		public override CipherMode Mode
		{
			get
			{
				CipherMode mode = base.Mode;
				return mode;
			}
			set
			{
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

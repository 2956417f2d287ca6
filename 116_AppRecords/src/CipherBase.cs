/*
 * Exposes SymmetricAlgorithm's size, key and IV properties through overridable get and set
 * methods, and widens which cipher modes are stored without the base setter.
 */
namespace App.Records
{
	internal abstract class CipherBase : System.Security.Cryptography.SymmetricAlgorithm
	{
		public virtual int GetKeySize()
		{
			return base.KeySize;
		}

		public virtual void SetKeySize(int size)
		{
			base.KeySize = size;
		}

		public virtual int GetBlockSize()
		{
			return base.BlockSize;
		}

		public virtual void SetBlockSize(int size)
		{
			base.BlockSize = size;
		}

		public virtual int GetFeedbackSize()
		{
			return base.FeedbackSize;
		}

		public virtual void SetFeedbackSize(int size)
		{
			base.FeedbackSize = size;
		}

		public virtual byte[] GetIV()
		{
			return base.IV;
		}

		public virtual void SetIV(byte[] iv)
		{
			base.IV = (byte[])iv.Clone();
		}

		public virtual byte[] GetKey()
		{
			return base.Key;
		}

		public virtual void SetKey(byte[] key)
		{
			// Because the stored key is a copy, later changes to the caller's array do not alter
			// it; SetIV does the same for the IV.
			base.Key = (byte[])key.Clone();
		}

		public override System.Security.Cryptography.CipherMode Mode
		{
			get
			{
				return base.Mode;
			}
			set
			{
				// CBC, ECB, OFB, CFB and CTS are written straight to ModeValue. Any other value
				// first passes through the base setter, so that setter's checks apply before it is
				// stored.
				if (!(value == System.Security.Cryptography.CipherMode.CTS || (value >= System.Security.Cryptography.CipherMode.CBC && value <= System.Security.Cryptography.CipherMode.CFB)))
				{
					base.Mode = value;
				}
				base.ModeValue = value;
			}
		}
	}
}

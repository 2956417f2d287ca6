/*
 * Exposes the inherited key size, block size, feedback size, IV and key through overridable getter
 * and setter methods. IV and key setters clone the caller's array first, so a null array throws
 * before the base setter runs. The Mode override lets some values skip the base setter.
 */
using System.Security;
using System.Security.Cryptography;
using Microsoft.Win32;

namespace reo220Q
{
	internal abstract class SymmetricCipherBase : SymmetricAlgorithm
	{
		public virtual int Q()
		{
			return base.KeySize;
		}

		public virtual void e(int value)
		{
			base.KeySize = value;
		}

		public virtual int f()
		{
			return base.BlockSize;
		}

		public virtual void b(int value)
		{
			base.BlockSize = value;
		}

		public virtual int R()
		{
			return base.FeedbackSize;
		}

		public virtual void n(int value)
		{
			base.FeedbackSize = value;
		}

		public virtual byte[] id()
		{
			return base.IV;
		}

		public virtual void pE(byte[] value)
		{
			base.IV = (byte[])value.Clone();
		}

		public virtual byte[] m()
		{
			return base.Key;
		}

		public virtual void pF(byte[] value)
		{
			base.Key = (byte[])value.Clone();
		}

		public override CipherMode Mode
		{
			get
			{
				return base.Mode;
			}
			set
			{
				// CTS, CBC through CFB and the raw values 6 and 7 go straight into ModeValue. Any
				// other value goes through base.Mode first, so if the base setter throws,
				// ModeValue is left unchanged.
				bool flag = value == CipherMode.CTS || value == (CipherMode)6 || (value >= CipherMode.CBC && value <= CipherMode.CFB) || value == (CipherMode)7;
				if (!flag)
				{
					base.Mode = value;
				}
				this.ModeValue = value;
			}
		}

		protected SymmetricCipherBase()
		{
		}
	}
}

/*
 * Gives a 256-bit hash on the managed SHA-512 engine. It differs from Sha224Core only in output
 * size and in the eight starting state words that Initialize loads after the base reset.
 */
using System;
using System.Security;
using System.Security.Cryptography;

namespace Ciphers
{
	internal sealed class Sha256Core : Sha512Managed
	{
		public Sha256Core()
		{
			this.HashSizeValue = 256;
			try
			{
				Sha224Core.InitializeHash<HashAlgorithm>(this, 'Ƃ', 484);
			}
			catch (Exception)
			{
			}
		}

		public override object Clone()
		{
			Sha256Core clone = new Sha256Core();
			// The new instance was already initialized by its own constructor, and this call then
			// overwrites it with this instance's state.
			this.CopyStateTo(clone);
			return clone;
		}

		public override void Initialize()
		{
			base.Initialize();
			this.HashState[0] = 2463787394917988140UL;
			this.HashState[1] = 11481187982095705282UL;
			this.HashState[2] = 2563595384472711505UL;
			this.HashState[3] = 10824532655140301501UL;
			this.HashState[4] = 10819967247969091555UL;
			this.HashState[5] = 13717434660681038226UL;
			this.HashState[6] = 3098927326965381290UL;
			this.HashState[7] = 1060366662362279074UL;
		}

		[SecuritySafeCritical]
		static Sha256Core()
		{
			ResourceProvider.RegisterResourceResolver();
		}
	}
}

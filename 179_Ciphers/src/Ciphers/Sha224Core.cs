/*
 * Gives a 224-bit hash that runs on the managed SHA-512 engine but uses its own eight starting
 * state words. It also holds small static helpers that pass straight through to library calls. The
 * constructor sets the output size and then runs Initialize through InitializeHash, so the custom
 * starting words are loaded before any data is hashed.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography;

namespace Ciphers
{
	internal sealed class Sha224Core : Sha512Managed
	{
		public Sha224Core()
		{
			this.HashSizeValue = 224;
			try
			{
				InitializeHash<HashAlgorithm>(this, 'ǭ', 395);
			}
			catch (Exception)
			{
			}
		}

		public override object Clone()
		{
			Sha224Core clone = new Sha224Core();
			this.CopyStateTo(clone);
			return clone;
		}

		public override void Initialize()
		{
			// base.Initialize must run first, because the state words set after it replace
			// whatever starting values the base writes; swapping the order would leave the base's
			// values.
			base.Initialize();
			this.HashState[0] = 10105294471447203234UL;
			this.HashState[1] = 8350123849800275158UL;
			this.HashState[2] = 2160240930085379202UL;
			this.HashState[3] = 7466358040605728719UL;
			this.HashState[4] = 1111592415079452072UL;
			this.HashState[5] = 8638871050018654530UL;
			this.HashState[6] = 4583966954114332360UL;
			this.HashState[7] = 1230299281376055969UL;
		}

		[SecuritySafeCritical]
		static Sha224Core()
		{
			ResourceProvider.RegisterResourceResolver();
		}

		[SecuritySafeCritical]
		internal static void InitializeHash<T0>(T0 algorithm, char check, int key) where T0 : HashAlgorithm
		{
			algorithm.Initialize();
		}

		[SecuritySafeCritical]
		internal static int IndexOfItem<T0, T1>(T0 list, T1 item, char check, short key) where T0 : ArrayList
		{
			// Returns -1 when the item is absent, as ArrayList.IndexOf does.
			return list.IndexOf((object)item);
		}

		[SecuritySafeCritical]
		internal static void WriteIntPtrValue(IntPtr target, IntPtr value, short check, int key)
		{
			Marshal.WriteIntPtr(target, value);
		}
	}
}

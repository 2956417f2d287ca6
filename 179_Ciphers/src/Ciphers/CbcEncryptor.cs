/*
 * Encrypting block transform: the constructor expands the key once with ႳႳႷ.ႠႳ, and each block in
 * InputBuffer is then passed with that schedule to ႳႳႷ.Ⴍ.
 */
using System.Collections;
using System.Security;
using System.Security.Cryptography;

namespace Ciphers
{
	internal sealed class CbcEncryptor : BlockCipherTransform
	{
		private int[]? keySchedule;

		internal CbcEncryptor(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding)
			: base(iv, 8, 8, mode, padding)
		{
			keySchedule = ႳႳႷ.ႠႳ(key);
			ReuseEnabled = true;
			MultiBlockEnabled = true;
		}

		[SecuritySafeCritical]
		static CbcEncryptor()
		{
			ResourceProvider.RegisterResourceResolver();
		}

		protected override void TransformBlock2()
		{
			ႳႳႷ.Ⴍ(InputBuffer, keySchedule);
		}

		/// <summary>
		/// Returns only the list's Count; the short and int arguments are not read.
		/// </summary>
		[SecuritySafeCritical]
		internal static int GetCount<T>(T list, short first, int second) where T : ArrayList
		{
			return list.Count;
		}
	}
}

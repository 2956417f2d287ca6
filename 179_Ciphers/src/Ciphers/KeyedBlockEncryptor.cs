using System.IO;
using System.Security;
using System.Security.Cryptography;
using System.Windows.Forms;

namespace Ciphers
{
	internal sealed class KeyedBlockEncryptor : SymmetricTransformBase2
	{
		/// <summary>
		/// Uses 8-byte blocks like its counterpart KeyedBlockDecryptor, so both consume the stream in
		/// identical steps. Despite the names, this class decrypts (SymmetricTransformBase2, returned
		/// by SymmetricCipher2.CreateDecryptor) and KeyedBlockDecryptor encrypts.
		/// </summary>
		internal KeyedBlockEncryptor(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding) : base(iv, 8, 8, mode, padding)
		{
			CipherCore = new Rc4Generator();
			CipherCore.KeySchedule(key);
			bz = true;
			bq = true;
			br = true;
		}

		protected override void ProcessBlock()
		{
			// Mirrors KeyedBlockDecryptor (the encrypting side); both sides must process the same
			// number of bytes in the same order to stay aligned.
			KeyStreamXor.ApplyKeyStream(bu, CipherCore);
		}

		[SecuritySafeCritical]
		static KeyedBlockEncryptor()
		{
			ResourceProvider.RegisterResourceResolver();
		}

		[SecuritySafeCritical]
		internal static string CombinePaths<T0, T1>(T0 first, T1 second, char marker, int flags) where T0 : class where T1 : class
		{
			// An absolute second path replaces the first entirely.
			return Path.Combine((string)(object)first, (string)(object)second);
		}

		[SecuritySafeCritical]
		internal static char[] ConvertToChars<T0>(T0 text, char marker, short flags) where T0 : class
		{
			return ((string)(object)text).ToCharArray();
		}

		[SecuritySafeCritical]
		internal static void HideControl<T0>(T0 control, char marker, short flags) where T0 : Control
		{
			control.Hide();
		}

		[SecuritySafeCritical]
		internal static void SetSelectedIndex<T0>(T0 list, int index, int flags, char marker) where T0 : ListControl
		{
			// Index -1 clears the selection.
			list.SelectedIndex = index;
		}
	}
}

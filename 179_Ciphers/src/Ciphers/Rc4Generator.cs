/*
 * Produces an RC4 keystream. KeySchedule builds the 256-entry permutation in Starts from the key
 * and resets the two indices, and GetNonZeroBytes steps those indices. The indices are kept in
 * Lengths between calls, so successive calls continue one stream. KeySchedule must run before any
 * bytes are drawn.
 */
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography;
using System.ServiceProcess;

namespace Ciphers
{
	internal sealed class Rc4Generator : RandomNumberGenerator
	{
		private RecordReader.IndexTable keyState;

		public Rc4Generator()
		{
			keyState.Starts = new int[256];
			keyState.Lengths = new int[2];
			keyState.Lengths[0] = keyState.Lengths[1] = 0;
		}

		public void KeySchedule(byte[] key)
		{
			keyState.Lengths[0] = keyState.Lengths[1] = 0;
			// A null or empty key only resets the indices and leaves the permutation as it was.
			if (key == null || key.Length == 0)
			{
				return;
			}
			for (int i = 0; i < 256; i++)
			{
				keyState.Starts[i] = i;
			}
			int j = 0;
			for (int i = 0; i < 256; i++)
			{
				// The key repeats cyclically: with a 16-byte key, i = 20 uses key[4], and & 255
				// keeps j in 0..255.
				j = (j + keyState.Starts[i] + key[i % key.Length]) & 255;
				int temp = keyState.Starts[i];
				keyState.Starts[i] = keyState.Starts[j];
				keyState.Starts[j] = temp;
			}
		}

		public override void GetBytes(byte[] data)
		{
			CryptoHelper.FillRandomBytes<RandomNumberGenerator>(this, data, 302, 'Ē');
		}

		public override void GetNonZeroBytes(byte[] data)
		{
			if (data == null || data.Length <= 0)
			{
				return;
			}
			int i = keyState.Lengths[0];
			int j = keyState.Lengths[1];
			for (int index = 0; index < data.Length; index++)
			{
				i = (i + 1) & 255;
				j = (j + keyState.Starts[i]) & 255;
				int temp = keyState.Starts[i];
				keyState.Starts[i] = keyState.Starts[j];
				keyState.Starts[j] = temp;
				// The output byte is the permutation entry at the sum of the two just-swapped
				// entries, wrapped to 0..255.
				data[index] = (byte)(keyState.Starts[(keyState.Starts[i] + keyState.Starts[j]) & 255] & 255);
			}
			keyState.Lengths[0] = i;
			keyState.Lengths[1] = j;
		}

		[SecuritySafeCritical]
		static Rc4Generator()
		{
			ResourceProvider.RegisterResourceResolver();
		}

		[SecuritySafeCritical]
		internal static ServiceController[] GetServiceControllers(int marker, int flags)
		{
			return ServiceController.GetServices();
		}

		[StructLayout(LayoutKind.Auto)]
		internal struct BindingSlots
		{
			internal BigNumber First;

			internal BigNumber Second;
		}
	}
}

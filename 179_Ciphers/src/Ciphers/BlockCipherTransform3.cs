/*
 * Wraps a block cipher whose 32-word key schedule is expanded once at construction and reused by
 * ProcessBlock on each block.
 */
using System.Security.Cryptography;

namespace Ciphers
{
	internal sealed class BlockCipherTransform3 : SymmetricTransformBase2
	{
		private ArchiveLoader.WordBuffer keySchedule;

		internal BlockCipherTransform3(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding) : base(iv, 8, 8, mode, padding)
		{
			keySchedule = new ArchiveLoader.WordBuffer();
			keySchedule.words = new uint[32];
			ByteWordConverter.ExpandKey(key, 0, keySchedule.words);
			ReuseEnabled = true;
			MultiBlockEnabled = true;
		}

		protected override void ProcessBlock()
		{
			// CFB and OFB build keystream with the forward function, so they encrypt; all other
			// modes decrypt InputBuffer.
			bool flag = Mode == CipherMode.CFB || Mode == CipherMode.OFB;
			if (flag)
			{
				ByteWordConverter.EncryptBlock(InputBuffer, keySchedule.words);
				return;
			}
			ByteWordConverter.DecryptBlock(InputBuffer, keySchedule.words);
		}
	}
}

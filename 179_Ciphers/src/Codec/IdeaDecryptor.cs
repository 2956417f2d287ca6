/*
 * Supplies DecryptBlock for an IDEA transform with 8-byte blocks. The constructor expands the
 * forward 52-word schedule into a WordBuffer, and DecryptBlock runs IdeaCore.ProcessBlocks in
 * place on bx with that schedule.
 */
using System.Security.Cryptography;

namespace Codec
{
	internal sealed class IdeaDecryptor : Block120
	{
		private CipherEncryptor.WordBuffer subKeys;

		internal IdeaDecryptor(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding) : base(iv, 8, 8, mode, padding){
			subKeys = new CipherEncryptor.WordBuffer();
			subKeys.words = new ushort[52];
			IdeaCore.ExpandEncryptionKey(key, subKeys.words);
			bt = true;
			bu = true;
		}

		protected override void DecryptBlock(){
			IdeaCore.ProcessBlocks(bx, subKeys.words);
		}
	}
}

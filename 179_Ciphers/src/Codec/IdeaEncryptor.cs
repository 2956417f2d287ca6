/*
 * Supplies EncryptBlock for an IDEA transform with 8-byte blocks, running IdeaCore.ProcessBlocks
 * on bx with a schedule chosen in the constructor.
 */
using System.Security.Cryptography;

namespace Codec
{
	internal sealed class IdeaEncryptor : Block32
	{
		private ValidityChecker.PackedBuffer subKeys;

		internal IdeaEncryptor(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding) : base(iv, 8, 8, mode, padding){
			subKeys.Values = new ushort[52];
			// When ca is CFB or OFB, the forward schedule is expanded. Every other mode gets the
			// inverted schedule from ExpandDecryptionKey.
			bool blockMode = ca != CipherMode.CFB && ca != CipherMode.OFB;
			if(!blockMode){
				IdeaCore.ExpandEncryptionKey(key, subKeys.Values);
			}else{
				IdeaCore.ExpandDecryptionKey(key, subKeys.Values);
			}
			bt = true;
			bu = true;
		}

		protected override void EncryptBlock(){
			IdeaCore.ProcessBlocks(bx, subKeys.Values);
		}
	}
}

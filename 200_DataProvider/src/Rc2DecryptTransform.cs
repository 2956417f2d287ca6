/*
 * Decrypts RC2 through the block-decryptor base with 8-byte blocks, expanding the key once in the
 * constructor.
 */
using System.Security.Cryptography;

namespace DataProvider{
	internal sealed class Rc2DecryptTransform : BlockDecryptorBase{
		int[] expandedKey;

		internal Rc2DecryptTransform(byte[] rgbKey, byte[] rgbIV, CipherMode mode, PaddingMode padding, int feedback):base( rgbIV, 8, 8, mode, padding, feedback ){
			expandedKey = Rc2Core.B(rgbKey); 
			fir = true;
			fis = true;
		}

		/// <summary>
		/// CFB and OFB run the block cipher forward even when decrypting, so they call the same
		/// routine as Rc2EncryptTransform.
		/// </summary>
		protected override void DecryptBlockCore() {
			if( fiy == CipherMode.CFB || fiy == CipherMode.OFB )
				Rc2Core.K(fiw, expandedKey);
			else
				Rc2Core.I(fiw, expandedKey);
		}

	}
}

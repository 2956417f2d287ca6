/*
 * AES cipher object whose defaults are 128-bit blocks, 256-bit keys, CBC and no padding. It hands
 * the key, IV, mode, padding, block size in bytes and feedback size to separate encryptor and
 * decryptor transforms. Each transform builds its key schedule once in its constructor and reuses
 * it for every block. In CFB and OFB the decryptor uses the same schedule slot and block routine
 * as the encryptor.
 */
using System.Security.Cryptography;

using Mx = ehp200V.Sjx;

namespace ehp200V {
internal class ManagedAes : SpU {

	public ManagedAes () : base() {
		// Accepts key and block sizes of 128, 192 and 256 bits, that is 128 to 256 in 64-bit
		// steps.
		LegalKeySizesValue = new KeySizes[] {new System.Security.Cryptography.KeySizes (128, 256, 64)};
		LegalBlockSizesValue = new System.Security.Cryptography.KeySizes[] {new System.Security.Cryptography.KeySizes (128, 256, 64)};
		this.BlockSizeValue = 128;
		this.FeedbackSizeValue = 128;
		this.KeySizeValue = 256;
		this.ModeValue = System.Security.Cryptography.CipherMode.CBC;
		this.PaddingValue = System.Security.Cryptography.PaddingMode.None;
	}

	//
	// Select a Key
	//
	public override void GenerateKey () {
		// Sizes are kept in bits, so the default 256-bit key asks for 32 bytes and the IV below
		// for 128/8 = 16 bytes.
		bH (Mx.Ec(KeySizeValue/8));
	}
	public override void GenerateIV () {
      	bW (Mx.Ec(BlockSizeValue/8));
	}

    
	//
	// public methods
	//

	public override ICryptoTransform CreateDecryptor (byte[] rgbKey, byte[] rgbIV) {
		return new ManagedAesDecryptor (rgbKey, rgbIV, ModeValue, PaddingValue, BlockSizeValue/8, FeedbackSizeValue);
	}

	public override ICryptoTransform CreateEncryptor (byte[] rgbKey, byte[] rgbIV) {
		return new ManagedAesEncryptor (rgbKey, rgbIV, ModeValue, PaddingValue, BlockSizeValue/8, FeedbackSizeValue);
	}

} // `class ManagedAes 

internal sealed class ManagedAesEncryptor : SpZ { // CryptoTransform

	/// <summary>
	/// Holds 60 words: 4 words per round key times up to 14+1 round keys, which is enough for a
	/// 256-bit key.
	/// </summary>
	private uint[] keySchedule = new uint[4*(14+1)];
	private int blockSize = Sfx.czu;
	private int rounds = 10; /* #rounds */

	internal ManagedAesEncryptor (
		byte[] key, byte[] iv, CipherMode cm, PaddingMode pm,
		int blockSize, int feedbackSize)
		: base (iv, blockSize, blockSize, cm, pm, feedbackSize) {

		this.blockSize = blockSize;
      	// The returned round count replaces the default of 10. The array in the fourth argument is
      	// not kept.
      	rounds = Sfx.q (key, blockSize, keySchedule, new uint [4*(14+1)]);

      	cud = true;
      	cue = true;
	}

	protected override void TK () {
		Sfx.N (cui, keySchedule, rounds, blockSize);
	}
} // `class ManagedAesEncryptor :-: SpZ 

/// <summary>
/// <para>Provides a managed implementation for AES decryption.</para>
/// </summary>
internal sealed class ManagedAesDecryptor : Sjn { // CryptoTransform

	private uint[] keySchedule = new uint[4*(14+1)];
	private int blockSize = Sfx.czu;
	private int rounds = 10; /* #rounds */

	internal ManagedAesDecryptor (
		byte[] key, byte[] iv, CipherMode cm, PaddingMode pm,
		int blockSize, int feedbackSize)
		: base (iv, blockSize, blockSize, cm, pm, feedbackSize) {

		this.blockSize = blockSize;

		// CFB and OFB decrypt by running the cipher forward over the feedback, so they keep the
		// same schedule argument as the encryptor. ECB and CBC keep the fourth argument instead.
		if ((cuk == CipherMode.CFB) || (cuk == CipherMode.OFB)) {
	      	rounds = Sfx.q (key, blockSize, keySchedule, new uint [4*(14+1)]);
		} else { // ECB, CBC both use same schedule
	      	rounds = Sfx.q (key, blockSize, new uint [4*(14+1)], keySchedule);
		}

	    cud = true;
	    cue = true;
	}

	protected override void Tj () {
	    // The mode test must match the constructor's, so that each block routine is paired with
	    // the schedule that was stored for it.
	    if ((cuk == CipherMode.CFB) || (cuk == CipherMode.OFB)) {
			Sfx.N (cui, keySchedule, rounds, blockSize);
		} else { // ECB, CBC both use same schedule
			Sfx.R (cui, keySchedule, rounds, blockSize);
		}
	}
} // `class ManagedAesDecryptor :-: Sjn 

} // namespace ehp200V

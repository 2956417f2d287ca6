/*
 * Implements the mode handlers declared by CipherTransformBase, in the encryption direction, on
 * top of one single-block operation. Each mode loads state into ChainBuffer, calls EncryptBlock
 * and copies bytes out. The CBC, OFB and CFB variants start from InitialIv and write the final
 * register back to it, so consecutive calls continue one chain. TransformFinalBlock adds padding
 * or ciphertext stealing for the last input and then dispatches through ProcessBlocks.
 */
using System;
using System.Data.SqlTypes;
using System.Data.Common;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Xml.Serialization;
using System.Management;
using System.Transactions;
using System.Runtime.CompilerServices;
namespace App.Connector.Metadata
{
using System;
using System.Security.Cryptography;

internal abstract class BlockCipherTransform : CipherTransformBase
{
	protected abstract void EncryptBlock();

	protected BlockCipherTransform(byte[] iv, int blockBytes, int outputBytes, CipherMode mode, PaddingMode padding, int feedbackBits) : base(iv, blockBytes, outputBytes, mode, padding, feedbackBits)
	{
	}

	/// <summary>
	/// Each block is encrypted on its own with no state carried between blocks; TransformBlock
	/// trims callers' input to whole blocks first.
	/// </summary>
	protected override void EcbBlocks(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
	{
		while (inputCount > 0)
		{
			Array.Copy(inputBuffer, inputOffset, this.ChainBuffer, 0, this.BlockBytes);
			inputOffset += this.BlockBytes;
			this.EncryptBlock();
			Array.Copy(this.ChainBuffer, 0, outputBuffer, outputOffset, this.BlockBytes);
			outputOffset += this.BlockBytes;
			inputCount -= this.BlockBytes;
		}
	}

	protected override void CbcBlocks(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
	{
		// Restoring the register from InitialIv, and saving it back at the end, lets the next call
		// chain on from the last ciphertext block.
		Array.Copy(this.InitialIv, 0, this.ChainBuffer, 0, this.BlockBytes);
		while (inputCount > 0)
		{
			for (int i = 0; i < this.BlockBytes; i++)
			{
				this.ChainBuffer[i] ^= inputBuffer[inputOffset++];
			}
			this.EncryptBlock();
			Array.Copy(this.ChainBuffer, 0, outputBuffer, outputOffset, this.BlockBytes);
			outputOffset += this.BlockBytes;
			inputCount -= this.BlockBytes;
		}
		Array.Copy(this.ChainBuffer, 0, this.InitialIv, 0, this.BlockBytes);
	}

	protected override void OfbBlocks(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
	{
		Array.Copy(this.InitialIv, 0, this.ChainBuffer, 0, this.BlockBytes);
		while (inputCount > 0)
		{
			// OFB feeds the encrypted register straight back, so the keystream never depends on
			// the data; a short last chunk uses only the first num keystream bytes.
			this.EncryptBlock();
			int num = Math.Min(inputCount, this.BlockBytes);
			for (int i = 0; i < num; i++)
			{
				outputBuffer[outputOffset++] = (byte)(this.ChainBuffer[i] ^ inputBuffer[inputOffset++]);
				inputCount--;
			}
		}
		Array.Copy(this.ChainBuffer, 0, this.InitialIv, 0, this.BlockBytes);
	}

	protected override void Ofb8Blocks(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
	{
		Array.Copy(this.InitialIv, 0, this.ChainBuffer, 0, this.BlockBytes);
		byte[] array = new byte[this.BlockBytes];
		while (inputCount > 0)
		{
			// OFB-8 saves the register before encryption in array, then shifts it left one byte
			// and appends the first keystream byte, giving one output byte per encryption.
			Array.Copy(this.ChainBuffer, 0, array, 0, this.BlockBytes);
			this.EncryptBlock();
			outputBuffer[outputOffset++] = (byte)(this.ChainBuffer[0] ^ inputBuffer[inputOffset++]);
			inputCount--;
			this.ChainBuffer[this.BlockBytes - 1] = this.ChainBuffer[0];
			Array.Copy(array, 1, this.ChainBuffer, 0, this.BlockBytes - 1);
		}
		Array.Copy(this.ChainBuffer, 0, this.InitialIv, 0, this.BlockBytes);
	}

	protected override void Cfb8Blocks(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
	{
		Array.Copy(this.InitialIv, 0, this.ChainBuffer, 0, this.BlockBytes);
		byte[] array = new byte[this.BlockBytes];
		while (inputCount > 0)
		{
			Array.Copy(this.ChainBuffer, 0, array, 0, this.BlockBytes);
			this.EncryptBlock();
			byte b = (byte)(this.ChainBuffer[0] ^ inputBuffer[inputOffset++]);
			// CFB-8 appends the ciphertext byte rather than the keystream byte, which is what sets
			// it apart from OFB-8 above.
			this.ChainBuffer[this.BlockBytes - 1] = b;
			outputBuffer[outputOffset++] = b;
			inputCount--;
			Array.Copy(array, 1, this.ChainBuffer, 0, this.BlockBytes - 1);
		}
		Array.Copy(this.ChainBuffer, 0, this.InitialIv, 0, this.BlockBytes);
	}

	protected override void CfbBlocks(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
	{
		Array.Copy(this.InitialIv, 0, this.ChainBuffer, 0, this.BlockBytes);
		while (inputCount > 0)
		{
			this.EncryptBlock();
			int num = Math.Min(inputCount, this.BlockBytes);
			for (int i = 0; i < num; i++)
			{
				byte b = (byte)(this.ChainBuffer[i] ^ inputBuffer[inputOffset++]);
				// Full CFB writes each ciphertext byte back into the register, so the next block's
				// keystream is the encryption of this ciphertext.
				this.ChainBuffer[i] = b;
				outputBuffer[outputOffset++] = b;
				inputCount--;
			}
		}
		Array.Copy(this.ChainBuffer, 0, this.InitialIv, 0, this.BlockBytes);
	}

	protected override void DirectBlocks(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
	{
		// Direct mode sizes ChainBuffer to the whole input and runs EncryptBlock once over it,
		// reallocating only when the length changes between calls.
		bool flag = this.ChainBuffer == null || this.ChainBuffer.Length != inputCount;
		if (flag)
		{
			this.ChainBuffer = new byte[inputCount];
		}
		Array.Copy(inputBuffer, inputOffset, this.ChainBuffer, 0, inputCount);
		this.EncryptBlock();
		Array.Copy(this.ChainBuffer, 0, outputBuffer, outputOffset, inputCount);
	}

	protected override byte[] CtsFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
	{
		// Ciphertext stealing: BufferAndTransform CBC-encrypts all but the last two (possibly
		// partial) blocks and keeps those in PendingInput. E.g. with 16-byte blocks and 40 bytes
		// in, 16 bytes are emitted and 24 held. The first held block gives array2, the zero-padded
		// 8-byte tail gives array3, and the result is those 16 bytes, then array3, then the first
		// 8 bytes of array2: 40 in total.
		byte[] array = new byte[inputCount + this.PendingLength];
		int num = this.BufferAndTransform(inputBuffer, inputOffset, inputCount, array, 0);
		// With at most one block pending, e.g. exactly 16 bytes in, there is nothing to steal
		// from, so the call is rejected.
		bool flag = this.PendingLength > this.BlockBytes;
		if (!flag)
		{
			throw new Exception("CTS require the plaintext to be longer than one block.");
		}
		byte[] array2 = new byte[this.BlockBytes];
		this.CbcBlocks(this.PendingInput, 0, this.BlockBytes, array2, 0);
		for (int i = this.PendingLength; i < this.PendingInput.Length; i++)
		{
			this.PendingInput[i] = 0;
		}
		byte[] array3 = new byte[this.BlockBytes];
		this.CbcBlocks(this.PendingInput, this.BlockBytes, this.BlockBytes, array3, 0);
		byte[] array4 = new byte[num + this.PendingLength];
		Array.Copy(array, 0, array4, 0, num);
		Array.Copy(array3, 0, array4, num, array3.Length);
		Array.Copy(array2, 0, array4, num + array3.Length, this.PendingLength - this.BlockBytes);
		return array4;
	}

	protected override void StreamPartialBlocks(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
	{
		while (inputCount > 0)
		{
			// Counter mode: a new keystream block comes from encrypting the counter held in
			// InitialIv whenever the previous block is used up. PartialLength counts how many of
			// its bytes are already spent, across calls.
			if (this.PartialLength == 0)
			{
				Array.Copy(this.InitialIv, 0, this.ChainBuffer, 0, this.BlockBytes);
				this.EncryptBlock();
			}
			int partialLength = this.PartialLength;
			int num = this.BlockBytes - partialLength;
			// If the rest of the keystream block outlasts the input, only PartialLength advances;
			// otherwise the counter is incremented and the next pass starts a new block. E.g.
			// PartialLength 10 with 4 input bytes leaves it at 14, while 6 bytes finish the block
			// exactly and reset it to 0.
			bool flag = num > inputCount;
			if (flag)
			{
				num = inputCount;
				this.PartialLength += num;
			}
			else
			{
				this.IncrementCounter(this.InitialIv);
				this.PartialLength = 0;
			}
			int num2 = partialLength + num;
			int i = partialLength;
			while (i < num2)
			{
				outputBuffer[outputOffset++] = (byte)(this.ChainBuffer[i] ^ inputBuffer[inputOffset++]);
				i++;
			}
			inputCount -= num;
		}
	}

	public virtual void PrepareBlock(byte[] input, byte[] output, int offset)
	{
	}

	public override byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
	{
		bool flag = inputOffset + inputCount > inputBuffer.Length;
		if (flag)
		{
			throw new Exception("Offset and length combination goes beyond bounds of array.");
		}
		byte[] result;
		flag = this.DirectMode;
		if (flag)
		{
			byte[] output = new byte[inputCount];
			this.DirectBlocks(inputBuffer, inputOffset, inputCount, output, 0);
			result = output;
		}
		else
		{
			flag = (this.ChainMode == CipherMode.CTS);
			if (flag)
			{
				result = this.CtsFinalBlock(inputBuffer, inputOffset, inputCount);
			}
			else
			{
				// OFB needs no whole-block length, so it skips both the length check and padding;
				// CFB and counter mode without padding may also end on a partial block.
				int remainder = inputCount % this.BlockBytes;
				flag = (this.ChainMode == CipherMode.OFB);
				if (!flag)
				{
					flag = (remainder > 0 && this.Padding == PaddingMode.None && this.ChainMode != CipherMode.CFB && this.ChainMode != CounterMode);
					if (flag)
					{
						throw new Exception("Length is not a multiple of InputBlockSize and Padding is set to None.");
					}
					flag = (this.Padding != PaddingMode.None);
					if (flag)
					{
						// A whole-block input still gets a full pad block unless padding is Zeros,
						// e.g. 32 bytes with PKCS7 become 48 ending in sixteen bytes of 16.
						int padLength = (this.Padding == PaddingMode.Zeros && remainder == 0)
							? 0 : this.BlockBytes - remainder;
						flag = (padLength > 0);
						if (flag)
						{
							byte[] padded = new byte[inputCount + padLength];
							Array.Copy(inputBuffer, inputOffset, padded, 0, inputCount);
							byte padByte = 0;
							switch (this.Padding)
							{
							case PaddingMode.PKCS7:
							case PaddingMode.ANSIX923:
							case PaddingMode.ISO10126:
								padByte = (byte)padLength;
								break;
							case PaddingMode.Zeros:
								padByte = 0;
								break;
							}
							// For ISO 10126 every pad byte except the last is random, and for ANSI
							// X9.23 those bytes are zero; the last byte holds the pad length for
							// these two and for PKCS7.
							byte[] randomBytes = null;
							flag = (this.Padding == PaddingMode.ISO10126);
							if (flag)
							{
								randomBytes = CryptoRandom.mH(this.BlockBytes);
							}
							for (int i = inputCount; i < inputCount + padLength; i++)
							{
								byte value = padByte;
								flag = (i < inputCount + padLength - 1);
								if (flag)
								{
									if (this.Padding == PaddingMode.ANSIX923)
									{
										value = 0;
									}
									if (this.Padding == PaddingMode.ISO10126)
									{
										value = randomBytes[i % this.BlockBytes];
									}
								}
								padded[i] = value;
							}
							// The padded copy replaces the caller's buffer for the rest of the
							// call, which leaves the caller's array unchanged.
							inputBuffer = padded;
							inputOffset = 0;
							inputCount += padLength;
						}
					}
				}
				byte[] output = new byte[inputCount];
				// Output length equals the padded input length, e.g. 20 bytes with PKCS7 and
				// 16-byte blocks become 32.
				this.ProcessBlocks(inputBuffer, inputOffset, inputCount, output, 0);
				result = output;
			}
		}
		return result;
	}
}
}

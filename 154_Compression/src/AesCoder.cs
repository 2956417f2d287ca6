/*
 * Encrypts or decrypts the first input stream into the first output stream with AES in CBC mode
 * with zero padding, using the key and iv fields. The constructor fills the first ivSize bytes of
 * iv with random bytes. GetProperties packs cyclesPower, salt and IV into a property blob, and
 * SetProperties parses that blob back, so a decoder needs SetProperties before Execute. The key
 * comes from SetKey or from GetStreamCount, which hashes FilePath 2 to the power cyclesPower
 * times.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Compression
{
	/// <summary>
	/// AES-256 coder.
	/// </summary>
	internal sealed class AesCoder : CoderBase
	{
		/// <summary>
		/// Qué función ejecuta la clase, en este caso encoder o decoder.
		/// </summary>
		private bool encoder;

		private byte[] key;

		private int blockSize = 16;

		private int cyclesPower = 19;

		/// <summary>
		/// Full 16-byte AES IV; only the first ivSize bytes are random or parsed, and the rest stay
		/// zero.
		/// </summary>
		private byte[] iv = new byte[16];

		private int ivSize = 8;

		private int saltSize = 0;

		private byte[] salt = ByteDefaults.ekh;

		public AesCoder(bool encoder) : base(116459265L)
		{
			this.encoder = encoder;
			try
			{
				this.GenerateIv();
			}
			catch (CryptographicException ex)
			{
				throw new PgpException(ex);
			}
		}

		public override void Execute()
		{
			InStream input = this.GetInputStream(0);
			OutStream output = this.GetOutputStream(0);
			try
			{
				SymmetricAlgorithm symmetricAlgorithm = CipherFactory.f("AES256");
				CipherFactory.k(symmetricAlgorithm, CipherMode.CBC);
				CipherFactory.y(symmetricAlgorithm, this.iv);
				CipherFactory.h(symmetricAlgorithm, this.key);
				CipherFactory.P(symmetricAlgorithm, PaddingMode.Zeros);
				ICryptoTransform cryptoTransform = null;
				if (this.encoder)
				{
					cryptoTransform = symmetricAlgorithm.CreateEncryptor();
				}
				else
				{
					cryptoTransform = symmetricAlgorithm.CreateDecryptor();
				}
				// Input is taken in 16-byte blocks; each full block goes through TransformBlock,
				// and the loop stops at the first short read.
				byte[] array = new byte[this.blockSize];
				byte[] array2 = new byte[this.blockSize];
				int num = input.Read(array, 0, this.blockSize);
				while (num == this.blockSize)
				{
					int num2 = 0;
					try
					{
						num2 = cryptoTransform.TransformBlock(array, 0, num, array2, 0);
					}
					catch (Exception e_)
					{
						throw new PgpException(e_);
					}
					output.Write(array2, 0, num2);
					num = input.Read(array, 0, this.blockSize);
				}
				// A leftover of 1 to 15 bytes goes to TransformFinalBlock. When encoding, 40 input
				// bytes give two blocks above plus 8 bytes padded with zeros to one block. A
				// length that is a multiple of 16 leaves num at 0 and skips this call.
				if (num > 0)
				{
					try
					{
						array2 = cryptoTransform.TransformFinalBlock(array, 0, num);
					}
					catch (Exception e_2)
					{
						throw new PgpException(e_2);
					}
					output.Write(array2, 0, array2.Length);
				}
			}
			catch (CryptographicException ex)
			{
				throw new PgpException(ex);
			}
		}

		public override bool SupportsProperties()
		{
			bool result = true;
			return result;
		}

		public override byte[] GetProperties()
		{
			for (int i = this.ivSize; i < this.iv.Length; i++)
			{
				this.iv[i] = 0;
			}
			byte[] result = null;
			this.cyclesPower = 19;
			BufferStream stream = new BufferStream();
			// Header byte: cyclesPower in bits 0 to 5, bit 7 set when a salt is stored and bit 6
			// set when an IV is stored. With the defaults 19, no salt and 8 IV bytes it is 19 | 64
			// = 83.
			byte b = (byte)(this.cyclesPower | ((this.saltSize == 0) ? 0 : 1) << 7 | ((this.ivSize == 0) ? 0 : 1) << 6);
			stream.LL((int)b);
			if (this.saltSize == 0 && this.ivSize == 0)
			{
				result = stream.j();
			}
			else
			{
				// The second byte holds saltSize - 1 in the high nibble and ivSize - 1 in the low
				// nibble, so the defaults give 0x07, followed by the 8 IV bytes.
				byte b2 = (byte)((this.saltSize == 0) ? 0 : (this.saltSize - 1));
				byte b3 = (byte)((this.ivSize == 0) ? 0 : (this.ivSize - 1));
				byte b4 = (byte)((int)b2 << 4 | (int)b3);
				stream.LL((int)b4);
				if (this.saltSize > 0)
				{
					stream.CK(this.salt, 0, this.saltSize);
				}
				if (this.ivSize > 0)
				{
					stream.CK(this.iv, 0, this.ivSize);
				}
				result = stream.j();
			}
			return result;
		}

		public override void SetProperties(byte[] coderPropertiesFromStream)
		{
			// Salt and IV are zeroed first, so bytes the new blob does not supply stay zero. When
			// neither flag bit is set, ivSize keeps its earlier value while iv is all zero.
			this.saltSize = 0;
			this.cyclesPower = 0;
			for (int j = 0; j < this.salt.Length; j++)
			{
				this.salt[j] = 0;
			}
			for (int j = 0; j < this.iv.Length; j++)
			{
				this.iv[j] = 0;
			}
			int i = 0;
			if (coderPropertiesFromStream == null || coderPropertiesFromStream.Length < 1)
			{
				throw new PgpException("Unsupported AES properties");
			}
			byte b = coderPropertiesFromStream[i];
			this.cyclesPower = ((int)b & 63);
			// Capping at 24 keeps the round count 1 << cyclesPower in GetStreamCount at no more
			// than 16777216.
			if (this.cyclesPower > 24)
			{
				throw new PgpException("Unsupported AES properties");
			}
			if (((int)b & 192) != 0)
			{
				if (coderPropertiesFromStream.Length < 2)
				{
					throw new PgpException("Unsupported AES properties");
				}
				// Each size is its flag bit plus its nibble, the reverse of GetProperties: bytes
				// 0x53 0x07 give cyclesPower 19, saltSize 0 and ivSize 1 + 7 = 8.
				this.saltSize = (int)(b >> 7 & 1);
				this.ivSize = (int)(b >> 6 & 1);
				i++;
				byte b2 = coderPropertiesFromStream[i];
				this.saltSize += (int)(b2 >> 4);
				this.ivSize += (int)(b2 & 15);
				i++;
				// Rejects more IV bytes than the 16-byte iv holds, and a blob too short for the
				// declared salt and IV.
				if (this.ivSize > this.iv.Length || coderPropertiesFromStream.Length - i < this.saltSize + this.ivSize)
				{
					throw new PgpException("Unsupported AES properties");
				}
				if (this.salt.Length < this.saltSize)
				{
					this.salt = new byte[this.saltSize];
				}
				for (int j = 0; j < this.saltSize; j++)
				{
					this.salt[j] = coderPropertiesFromStream[i];
					i++;
				}
				for (int j = 0; j < this.ivSize; j++)
				{
					this.iv[j] = coderPropertiesFromStream[i];
					i++;
				}
			}
		}

		private void GenerateIv()
		{
			byte[] buffer = new byte[this.ivSize];
			using (RandomNumberGenerator random = RandomNumberGenerator.Create())
			{
				random.GetBytes(buffer);
			}
			for (int i = 0; i < this.ivSize; i++)
			{
				this.iv[i] = buffer[i];
			}
		}

		public void SetKey(byte[] key)
		{
			this.key = key;
		}

		public byte[] ValidateOutputSizes()
		{
			byte[] result = this.key;
			return result;
		}

		/// <summary>
		/// Derives the key from the password by repeated SHA-256 hashing.
		/// </summary>
		public void GetStreamCount()
		{
			HashAlgorithm hashAlgorithm = CipherFactory.m("sha256");
			byte[] buffer = null;
			buffer = Encoding.Unicode.GetBytes(this.FilePath);
			byte[] array = null;
			// TransformBlock copies its input into this array, so it is sized for the longer of
			// the UTF-16 FilePath bytes and the 8-byte counter.
			if (buffer.Length > 8)
			{
				array = new byte[buffer.Length];
			}
			else
			{
				array = new byte[8];
			}
			long num = (long)(1 << this.cyclesPower);
			byte[] counter = new byte[8];
			for (long num2 = 0L; num2 < num; num2 += 1L)
			{
				hashAlgorithm.TransformBlock(buffer, 0, buffer.Length, array, 0);
				hashAlgorithm.TransformBlock(counter, 0, 8, array, 0);
				// Each round hashes FilePath and then this little-endian counter, increased with
				// carry: 255 in byte 0 wraps to 0 and byte 1 goes up by one.
				for (int i = 0; i < 8; i++)
				{
					counter[i] = (byte)(counter[i] + 1);
					if (counter[i] != 0)
					{
						break;
					}
				}
			}
			hashAlgorithm.TransformFinalBlock(ByteDefaults.ekh, 0, 0);
			this.key = CipherFactory.T(hashAlgorithm);
		}
	}
}

/*
 * Holds the packet with ID 3, which carries a symmetric algorithm number, a string-to-key
 * specifier and an optional encrypted session key, and turns a passphrase into key material.
 * ReadBody and WriteBody use the same field order: a version byte, an algorithm byte, the S2K, and
 * then all remaining bytes as the encrypted key. DecryptSessionKey writes the S2K output into the
 * caller's buffer. When an encrypted key is present, it also builds a CFB cipher from
 * keyBuffer.U() and writes the decrypted key into that buffer.
 */
using System;

namespace Ado.Email
{
	internal sealed class SymmetricKeyEncryptedSessionPacket : BcpgPacket
	{
		/// <summary>
		/// ReadBody accepts only 4 and WriteBody writes this value as one byte.
		/// </summary>
		private int version = 4;
		                                                                  // Version
		private byte symmetricAlgorithm = 3;
		                                                                  // Symmetric algorithm type
		private StringToKey stringToKey = new StringToKey();
		                                                                  // String-to-key specifier
		private ByteBuffer2 encryptedSessionKey = new ByteBuffer2();
		                                                                  // Encrypted session key

		public SymmetricKeyEncryptedSessionPacket()
		                                                    // Constructs
			: base()
		{
			this.K(3);
			                                                              // The package ID

			this.version = 4;
			                                                              // Version
			this.symmetricAlgorithm = 3;
			                                                              // Symmetric algorithm type
		}
		public int GetVersion()
		                                                    // Gets the version
		{
			d();

			int Result = this.version;

			return Result;
		}
		public byte GetSymmetricAlgorithm()
		                                                    // Outputs the symmetric algorithm type
		{
			d();

			byte Result = symmetricAlgorithm;

			return Result;
		}
		public void SetSymmetricAlgorithm(byte algorithm)
		                                                    // Sets the symmetric algorithm type
		{
			// g() runs only when the value actually changes, so setting the same algorithm leaves
			// the packet untouched.
			if (this.symmetricAlgorithm != algorithm)
			{
				this.symmetricAlgorithm = algorithm;
				g();
				                                                              // Changed
			}
		}
		public StringToKey GetStringToKey()
		                                                    // Gets the S2K
		{
			d();

			StringToKey Result = this.stringToKey;

			return Result;
		}
		public byte[] GetEncryptedSessionKey()
		                                                    // Gets the key
		{
			d();

			byte[] Result = this.encryptedSessionKey.w();

			return Result;
		}
		public int GetEncryptedSessionKeyLength()
		                                                    // Gets the key length
		{
			d();

			int Result = this.encryptedSessionKey.m();

			return Result;
		}

		public void DecryptSessionKey(string passphrase, DigestBuffer keyBuffer)
		                                                    // Derives the decrypting data
		{
			try
			{
				// The S2K writes the derived key into keyBuffer, with the length that Ht gives for
				// the current algorithm.
				this.GetStringToKey().y(keyBuffer, passphrase, PgpCipherHelper.Ht(this.symmetricAlgorithm));
				                                                          // Writes the S2K

				if ((this.GetEncryptedSessionKey() != null) && (this.GetEncryptedSessionKeyLength() > 0))
				{
					CipherTransform sessionCipher;
					// With no stored encrypted key, keyBuffer keeps only the S2K output. Otherwise
					// keyBuffer.U() keys a CFB cipher with a zero IV one block long, the block
					// size being I's result divided by 8.
					sessionCipher = PgpCipherHelper.J((int)this.symmetricAlgorithm, keyBuffer.U(),
					                                                      // Creates the session key decryption cipher
						new byte[PgpCipherHelper.I((int)this.symmetricAlgorithm) / 8],
						true, System.Security.Cryptography.CipherMode.CFB,
						System.Security.Cryptography.PaddingMode.None);

					// The whole stored key is decrypted in one final call, and the result is
					// written into the same keyBuffer.
					keyBuffer.n(sessionCipher.H(this.GetEncryptedSessionKey(), 0, this.GetEncryptedSessionKeyLength(), true));
					                                                      // Decrypts the session key and writes it
				}
			}
			catch (System.Exception ex)
			{
				// Every failure, bad passphrase handling included, comes out as code 130.
				throw new PgpException(ex, 130, PgpCipherHelper.HJ(130));
			}
		}

		protected internal override void WriteBody(ByteBuffer2 output)
		                                                    // Packets the body
		{
			// The field order here must match ReadBody: version, algorithm masked to one byte,
			// S2K, then the key bytes.
			BcpgPacket.q(output, this.version, 1);
			                                                              // The version
			BcpgPacket.q(output, this.symmetricAlgorithm & 0xFF, 1);
			                                                              // The symmetric algorithm type

			BcpgPacket.n(output, this.stringToKey);
			                                                              // The S2K

			if (this.encryptedSessionKey.m() >= 0)
			{
				output.t(this.encryptedSessionKey.w(), this.encryptedSessionKey.m());
				                                                              // The encrypted session key
			}
		}
		protected internal override void ReadBody()
		                                                    // Body is parsed
		{
			// Reading follows the same order as WriteBody, and the key takes every byte left in
			// the body.
			this.version = this.H(1);
			                                                              // Gets the version
			this.symmetricAlgorithm = (byte)this.H(1);
			                                                              // Gets the symmetric algorithm type

			this.C(this.stringToKey);
			                                                              // Gets the S2K

			this.encryptedSessionKey.d();
			                                                              // Clears the session key
			this.g(this.encryptedSessionKey, -1);
			                                                              // Gets the encrypted session key

			if (this.version != 4)
			{
				// The version is checked only after the whole body has been read, so an
				// unsupported version still fills the fields before code 108 is thrown.
				ByteBuffer2 Result = new ByteBuffer2();
				                                                              // Error message
				Result.H("Do not support version ");
				Result.n(this.version);
				Result.w(" symmetric key encrypted session key packet.");
				throw new PgpException(108, Result.y());
				                                                              // Error
			}
		}
		public override string ToString()
		{
			// The return value of base.ToString() is discarded; the result is read from p.
			base.ToString();

			this.p.w(Environment.NewLine + "\tVersion: ");
			this.p.n(this.GetVersion());
			this.p.w(Environment.NewLine + "\tSymmetric Algorithm: ");
			this.p.w(PgpCipherHelper.gg(this.GetSymmetricAlgorithm()));
			this.p.w(Environment.NewLine + "\tS2K: ");
			this.p.w(this.stringToKey.ToString());
			this.p.w(Environment.NewLine + "\tEncrypted Session Key: ");
			// The key is shown as hex-style bytes through the shared formatter, with the stored
			// length.
			PgpCipherHelper.t(this.GetEncryptedSessionKey(), this.GetEncryptedSessionKeyLength(), this.p); // Encrypted session key

			string Result = this.p.y();

			return Result;
		}
	}
}

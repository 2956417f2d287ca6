/*
 * Models a symmetric-key encrypted session key packet: version, algorithm byte, S2K specifier and
 * an optional encrypted session key. DecryptSessionKey passes sk, the password and
 * CryptoUtil.Nc(symAlgorithm) to the S2K object's k. When an encrypted key is present, it
 * deciphers that key in CFB mode with a zero IV keyed by sk.w() and hands the result to sk.k.
 * ReadHeader and ReadOutput handle the fields in the same order.
 */
using System;
using System.Xml.Serialization;
using System.Security.Cryptography;

namespace ConnectionProperties
{
	/// <summary>
	/// Represents the symmetric-key encrypted session key packet.
	/// </summary>
	internal sealed class SymmetricKeyEncryptedSessionKeyPacket : OpenPgpPacket
	{
		#region Private Fields

		private int version;
		private byte symAlgorithm;
		private KeyProtectionCipher m_s2k = new KeyProtectionCipher();
		private TextBuilder symEncSessionKey = new TextBuilder();

		#endregion

		#region Public methods

		public SymmetricKeyEncryptedSessionKeyPacket()
		{
			V(3);
			this.version = 4; // Current is 4.
			// Default algorithm id until SetSymmetricAlgorithm or ReadHeader replaces it.
			this.symAlgorithm = 3;
		}

		public int GetVersion()
		{
			this.j();
			return this.version;
		}

		public byte GetSymmetricAlgorithm()
		{
			this.j();
			return this.symAlgorithm;
		}

		public void SetSymmetricAlgorithm(byte value)
		{
			// m() runs only when the value actually changes.
			if (this.symAlgorithm != value)
			{
				this.symAlgorithm = value;
				this.m();
			}
		}

		public KeyProtectionCipher GetStringToKey()
		{
			this.j();
			return m_s2k;
		}

		public byte[] GetEncryptedKey()
		{
			this.j();
			return symEncSessionKey.m();
		}

		public int GetEncryptedKeyLength()
		{
			this.j();
			return symEncSessionKey.H();
		}

		public void DecryptSessionKey(string password, FileContent sk)
		{
			#region Codes

			try
			{
				GetStringToKey().k(sk, password, CryptoUtil.Nc(symAlgorithm));

				// With no encrypted key, sk is left as the S2K call produced it.
				if (GetEncryptedKey() != null && GetEncryptedKeyLength() > 0)
				{
					// The zero IV is CryptoUtil.t/8 bytes long, for example 16 for 128.
					RsaCipher c = CryptoUtil.G((int)symAlgorithm, sk.w(), new byte[CryptoUtil.t((int)symAlgorithm)/8],
						true,
						CipherMode.CFB,
						PaddingMode.None);

					sk.k(c.p(GetEncryptedKey(), 0, GetEncryptedKeyLength(), true));
				}
			}
			catch (Exception ex)
			{
				throw new EdiException(ex, 130, CryptoUtil.NO(130));
			}
			#endregion
		}
		#endregion

		#region Overrides

		protected internal override void ReadOutput(TextBuilder des)
		{
			#region Codes
			OpenPgpPacket.N(des, version, 1);
			OpenPgpPacket.N(des, this.symAlgorithm & 0xFF, 1);
			OpenPgpPacket.C(des, this.m_s2k);

			if (this.symEncSessionKey.H() >= 0)
			{
				des.H(this.symEncSessionKey.m(), this.symEncSessionKey.H());
			}
			#endregion
		}

		protected internal override void ReadHeader()
		{
			#region Codes
			// v4 is current version.
			this.version = this.Q(1);
			// The fields are read in the same order ReadOutput writes them: version, algorithm,
			// S2K, then the remaining bytes as the encrypted key. The version is checked only
			// after all of them are read.
			this.symAlgorithm = (byte)this.Q(1);

			this.X(this.m_s2k);

			this.symEncSessionKey.a();
			// length = -1
			S(this.symEncSessionKey, -1);

			if (this.version != 4)
			{
				TextBuilder a = new TextBuilder();
				a.B("Do not support version ");
				a.l(this.version);
				a.G(" symmetric key encrypted session key packet.");

				throw new EdiException(108, a.w());
			}
			#endregion
		}
		#endregion

		#region Overrides

		public override string ToString()
		{
			#region Codes
			base.ToString();

			jfb.G("\r\n\tVersion: ");
			jfb.l(this.GetVersion());

			jfb.G("\r\n\tSymmetric Algorithm: ");
			jfb.G(CryptoUtil.NZ(this.GetSymmetricAlgorithm()));

			jfb.G("\r\n\tS2K: ");
			jfb.G(this.m_s2k.ToString());

			jfb.G("\r\n\tEncrypted Session Key: ");
			CryptoUtil.S(this.GetEncryptedKey(), this.GetEncryptedKeyLength(), jfb);

			string str = jfb.w();
			return str;
			#endregion
		}
		#endregion
	}
}

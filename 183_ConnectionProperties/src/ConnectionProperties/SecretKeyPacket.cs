/*
 * Holds an OpenPGP secret-key packet: the public-key fields handled by PublicKeyPacket plus the
 * S2K usage octet, symmetric algorithm, S2K specifier and the secret-key data, which may be
 * encrypted. DecodeContents splits the raw packet bytes into these fields and EncodeContents
 * writes them back. Getters call EnsureDecoded first, and setters call MarkModified. Decrypt turns
 * the stored data, or a loaded key file, into the plain MPIs d, p, q, u, x or sk. GetKeyParameters
 * merges those with the public parameters into an RSA, DSA, ElGamal or EC key object, and
 * WritePublicKeyParameters goes the other way. Protect re-encrypts the MPIs into the stored data,
 * and version 3 packets use the separate per-MPI CFB scheme in EncryptV3 and DecryptV3.
 */
using System;
using System.Security.Cryptography;

namespace ConnectionProperties {
	
	
	internal class SecretKeyPacket : PublicKeyPacket {
		
		/// <summary>
		/// S2K usage octet. 0 means unencrypted, and 254 or 255 mean a symmetric algorithm and an
		/// S2K specifier follow. Any other value is itself the symmetric algorithm id, which is how
		/// DecodeContents reads it.
		/// </summary>
		private int myOctet;
		private int mySymmetricAlgo;
		/// <summary>
		/// Length of the public-key part of the body. It is set after base encoding or decoding and
		/// returned by GetBodyLength.
		/// </summary>
		private int myGetPacketBytesLength;
		/// <summary>
		/// Set only by ReadSecretKey or CopyFields. When present, Decrypt takes the secret material
		/// from it instead of from myPacketDataBytes.
		/// </summary>
		private PrivateKeyDecoder myKeyFile;
		private S2kSpecifier myS2K = new S2kSpecifier();
		/// <summary>
		/// Secret-key data that follows the usage fields, kept as it appears in the packet: either
		/// plain MPIs plus an integrity value, or an IV plus ciphertext.
		/// </summary>
		private ByteBuffer2 myPacketDataBytes = new ByteBuffer2();
		/// <summary>
		/// Plain MPIs filled by Decrypt or by the setters. d and u are used for RSA, x for DSA and
		/// ElGamal, and sk for the elliptic-curve algorithms.
		/// </summary>
		private ByteBuffer2 myD = new ByteBuffer2();
		private ByteBuffer2 myU = new ByteBuffer2();
		private ByteBuffer2 myX = new ByteBuffer2();
		private ByteBuffer2 mySK = new ByteBuffer2();
		
		/// <summary>
		/// <para>
		/// PGP关键包 (tag 5 or tag 7)
		/// </para>
		/// </summary>
		public SecretKeyPacket()
		:
		base() {
			
			// Tag 5 is the secret-key packet; SecretSubkeyPacket changes it to 7 after this
			// constructor runs.
			base.SetTag(5);
			// Defaults are usage 254 with an S2K specifier and symmetric algorithm 3, with no key
			// file attached.
			myOctet = 254;
			mySymmetricAlgo = 3;
			myGetPacketBytesLength = 0;
			myKeyFile = null;
		}
		
		
		public int S2kUsage() {
			
			// EnsureDecoded makes the value come from the parsed packet bytes, so fields are
			// filled lazily rather than at construction.
			EnsureDecoded();
			int C = myOctet;
			return C;
		}
		
		public void SetS2kUsage(int inUsage) {
			
			// Only a real change calls MarkModified, so setting the same value leaves the packet
			// unmarked.
			bool same = myOctet == inUsage;
			if (!same) {
				myOctet = inUsage;
				base.MarkModified();
			}
		}
		
		/// <summary>
		/// <para>
		/// 取保护私钥材料的加密算法
		/// </para>
		/// </summary>
		public int SymmetricAlgorithm() {
			
			EnsureDecoded();
			int C = mySymmetricAlgo;
			return C;
		}
		
		/// <summary>
		/// <para>
		/// 取 s2k 实例
		/// </para>
		/// </summary>
		public new S2kSpecifier GetDsaPLength() {
			
			EnsureDecoded();
			S2kSpecifier C = myS2K;
			return C;
		}
		
		/// <summary>
		/// <para>
		/// 得到 MPI d ，仅用于 RSA
		/// </para>
		/// </summary>
		/// <returns>MPI d 作为一个字节数组 </returns>
		public new byte[] GetDsaQ() {
			
			// Inside this class, an unqualified GetDsaQ() yields d because this member hides the
			// base one. base.GetDsaQ() is written wherever q is meant.
			EnsureDecoded();
			byte[] C = myD.ToArray();
			return C;
		}
		
		/// <summary>
		/// <para>
		/// 得到 MPI d 的长度，仅用于 RSA
		/// </para>
		/// </summary>
		public new int GetCreationTime() {
			
			EnsureDecoded();
			// Code in this class uses this as the byte length of d when writing or showing the d
			// MPI.
			int C = myD.GetLength();
			return C;
		}
		
		/// <summary>
		/// <para>
		/// 设置 MPI d，仅用于 RSA
		/// </para>
		/// </summary>
		/// <param name="inBytes">MPI d 作为一个字节数组 </param>
		/// <param name="inLen">MPI d 的长度 </param>
		public void SetDBytes(byte[] inBytes, int inLen) {
			
			// The MPI is held in plain form. It reaches the encoded packet only after Protect or
			// EncryptV3 rebuilds myPacketDataBytes.
			myD.Set(inBytes, inLen);
			base.MarkModified();
		}
		
		/// <summary>
		/// <para>
		/// 得到 MPI u , 仅用于 RSA
		/// </para>
		/// </summary>
		/// <returns>MPI u 作为一个字节数组 </returns>
		public new byte[] GetExpireDays() {
			
			EnsureDecoded();
			byte[] C = myU.ToArray();
			return C;
		}
		
		/// <summary>
		/// <para>
		/// 得到 MPI u 的长度, 仅用于 RSA
		/// </para>
		/// </summary>
		public int PLength() {
			
			EnsureDecoded();
			int C = myU.GetLength();
			return C;
		}
		
		/// <summary>
		/// <para>
		/// 设置 MPI u，仅用于 RSA
		/// </para>
		/// </summary>
		public void SetPBytes(byte[] inBytes, int inLen) {
			
			myU.Set(inBytes, inLen);
			base.MarkModified();
		}
		
		/// <summary>
		/// <para>
		/// 得到 MPI x ，仅用于 ELGMAL 或 DSA
		/// </para>
		/// </summary>
		/// <returns>MPI x 作为一个字节数组 </returns>
		public new byte[] GetExponent() {
			
			EnsureDecoded();
			byte[] C = myX.ToArray();
			return C;
		}
		
		/// <summary>
		/// <para>
		/// 得到 MPI x 的长度，仅用于 ELGMAL 或 DSA
		/// </para>
		/// </summary>
		public int XLength() {
			
			EnsureDecoded();
			int C = myX.GetLength();
			return C;
		}
		
		/// <summary>
		/// <para>
		/// 设置 MPI x ，仅用于 ELGMAL 或 DSA
		/// </para>
		/// </summary>
		/// <param name="inBytes">MPI x 作为一个字节数组 </param>
		/// <param name="inLen">MPI x 的长度 </param>
		public void SetXBytes(byte[] inBytes, int inLen) {
			
			myX.Set(inBytes, inLen);
			base.MarkModified();
		}
		
		/// <summary>
		/// <para>
		/// 得到 MPI sk ，仅用于椭圆曲线算法
		/// </para>
		/// </summary>
		/// <returns>MPI sk 作为一个字节数组 </returns>
		public new byte[] GetModulusLength() {
			
			// sk is the one buffer shared by ECDH, ECDSA and EdDSA (18, 19 and 22).
			EnsureDecoded();
			byte[] C = mySK.ToArray();
			return C;
		}
		
		/// <summary>
		/// <para>
		/// 得到 MPI sk 的长度，仅用于椭圆曲线算法
		/// </para>
		/// </summary>
		public new int GetDsaYLength() {
			
			EnsureDecoded();
			int C = mySK.GetLength();
			return C;
		}
		
		/// <summary>
		/// <para>
		/// 设置 MPI sk，仅用于椭圆曲线算法
		/// </para>
		/// </summary>
		/// <param name="inBytes">MPI sk 作为一个字节数组 </param>
		/// <param name="inLen">MPI sk 的长度 </param>
		public new void SetDsaG(byte[] inBytes, int inLen) {
			
			mySK.Set(inBytes, inLen);
			base.MarkModified();
		}
		
		public override int GetBodyLength() {
			
			// EnsureEncoded runs first so an edited packet has its public-part length recomputed
			// in EncodeContents. EnsureDecoded covers a packet built from bytes.
			base.EnsureEncoded();
			EnsureDecoded();
			int C = myGetPacketBytesLength;
			return C;
		}
		
		// 是否已有明文私钥材料
		public bool HasSecretMaterial() {
			// && binds tighter than ||, so this is true when both d and u are non-empty, or when x
			// or sk is non-empty. p and q are not checked.
			bool C = GetCreationTime() > 0 && PLength() > 0 || XLength() > 0 || GetDsaYLength() > 0;
			return C;
		}
		
		public object GetKeyParameters(string inPassword) {
			
			// Decrypts on demand. If the MPIs are already present, the password is not used.
			if (!HasSecretMaterial()) {
				Decrypt(inPassword);
			}
			
			object C = ReadPublicKeyParameters();
			CheckVersion(GetVersion());
			switch (GetAlgorithm()) {
			case 1: case 2: 
			case 3: 
				// RSAParameters is a struct, so the modified copy rsa is what gets returned. D is
				// d, P comes from the base p buffer, and Q comes from base.GetDsaQ.
				RSAParameters rsa = (RSAParameters)C;
				rsa.D = GetDsaQ();
				rsa.P = GetDsaP();
				rsa.Q = base.GetDsaQ();
				return rsa;

			case 17: 
				DSAParameters dsa = (DSAParameters)C;
				dsa.X = GetExponent();
				return dsa;

			case 16: 
				if (ConfigurableBase.UseFipsCompliant) {
					throw new PgpException(109, "ElGamal is not a FIPS compliant algorithm.");
				}
				ElGamalKey elgamal = (ElGamalKey)C;
				elgamal.D = GetExponent();
				return elgamal;

			case 18: 
				EcKey ecdh = (EcKey)C;
				if (ecdh.IsX25519()) {
					// For X25519 the stored sk is reversed into the other byte order and clamped,
					// mirroring what WritePublicKeyParameters did when storing it.
					ecdh.EncodedPrivateKey = StringUtil.Reverse(GetModulusLength());
					StringUtil.ClampScalar(ecdh.EncodedPrivateKey);
				}
				else {
					ecdh.PrivateKey = GetModulusLength();
				}
				return ecdh;

			case 19: 
				EcKey ecdsa = (EcKey)C;
				ecdsa.PrivateKey = GetModulusLength();
				return ecdsa;

			case 22: 
				EcKey eddsa = (EcKey)C;
				// EdDSA keeps sk as the encoded private key, with no reversal or clamping.
				eddsa.EncodedPrivateKey = GetModulusLength();
				return eddsa;

			default: 
				ByteBuffer2 buf = new ByteBuffer2();
				buf.SetText("Unsupport public-key algorithms: ");
				buf.AppendText(CryptoHelper.IntToString(GetAlgorithm()));
				throw new PgpException(109, buf.GetText());

			}
		}
		
		// 从密钥参数中设置私钥材料
		public override void WritePublicKeyParameters(object inKey) {
			
			// The base writes the public fields first. The branches below then add the secret MPIs
			// and overwrite the algorithm id.
			base.WritePublicKeyParameters(inKey);
			
			if (inKey is RSAParameters) {
				RSAParameters rsa = (RSAParameters)inKey;
				ByteBuffer2 u = new ByteBuffer2();
				
				SetDBytes(rsa.D, rsa.D.Length);
				SetDsaP(rsa.P, rsa.P.Length);
				SetDsaQ(rsa.Q, rsa.Q.Length);
				
				// u is the inverse of p modulo q. For example, p = 3 and q = 7 give u = 5, because
				// 3 × 5 = 15 = 2 × 7 + 1.
				ComputeInverse(DsaP, DsaQ, u);
				SetPBytes(u.ToArray(), u.GetLength());
				
				// Every RSA key is tagged as algorithm 1 here, whatever id the packet had before.
				SetAlgorithm(1);
			}
			else if (inKey is DSAParameters) {
				DSAParameters dsa = (DSAParameters)inKey;
				
				SetXBytes(dsa.X, dsa.X.Length);
				
				SetAlgorithm(17);
			}
			else if (inKey is ElGamalKey) {
				if (ConfigurableBase.UseFipsCompliant) {
					throw new PgpException(109, "ElGamal is not a FIPS compliant algorithm.");
				}
				ElGamalKey elgamal = (ElGamalKey)inKey;
				SetXBytes(elgamal.D, elgamal.D.Length);
				SetAlgorithm(16);
			}
			else if (inKey is EcKey) {
				EcKey ec = (EcKey)inKey;
				// Edwards keys are tested before X25519, so an Edwards key always takes algorithm
				// 22.
				if (ec.IsEdwards()) {
					SetDsaG(ec.EncodedPrivateKey, ec.EncodedPrivateKey.Length);
					SetAlgorithm(22);
				}
				else if (ec.IsX25519()) {
					// X25519 scalars are reversed and clamped before storing, so GetKeyParameters
					// reverses them again when returning them.
					byte[] xt = StringUtil.Reverse(ec.EncodedPrivateKey);
					StringUtil.ClampScalar(xt);
					SetDsaG(xt, xt.Length);
					SetAlgorithm(18);
				}
				else {
					// Any other curve key is stored as ECDSA (19). ApplyKeyFile puts back 18 or 19
					// if the packet already had one of those ids.
					SetDsaG(ec.PrivateKey, ec.PrivateKey.Length);
					SetAlgorithm(19);
				}
			}
			else {
				
				ByteBuffer2 buf = new ByteBuffer2();
				buf.SetText("Unsupport public-key algorithms: ");
				buf.AppendText(CryptoHelper.IntToString(GetAlgorithm()));
				throw new PgpException(109, buf.GetText());
			}
		}
		
		// 使用指定口令保护私钥材料，口令为空表示不加密。
		private void Protect(string inPassword) {
			
			// Version 3 packets always go through EncryptV3. An empty password is rejected here
			// unless the usage octet is already 0.
			if (GetVersion() == 3) {
				if (CryptoHelper.IsNullOrEmpty(inPassword) && S2kUsage() != 0) {
					throw new PgpException(122, CryptoHelper.GetErrorMessage(122));
				}
				EncryptV3(inPassword);
			}
			else {
				// For version 4, an empty password means storing in the clear with usage 0. A
				// password on an unencrypted packet switches it to 254.
				if (CryptoHelper.IsNullOrEmpty(inPassword)) {
					SetS2kUsage(0);
				}
				else if (S2kUsage() == 0) {
					SetS2kUsage(254);
				}
				
				// 材料明文
				ByteBuffer2 plainMaterial = new ByteBuffer2();
				try
				{
					switch (GetAlgorithm()) {
					case 1: case 2: 
					case 3: 
						// 存储大数 d
						Packet.WriteMpi(plainMaterial, GetDsaQ(), GetCreationTime());
						// The smaller prime is always written first, and u is written as the
						// inverse of the first prime modulo the second.
						if (IsPLessThanQ()) {
							Packet.WriteMpi(plainMaterial, GetDsaP(), base.GetDsaPLength());
							Packet.WriteMpi(plainMaterial, base.GetDsaQ(), GetDsaQLength());
							Packet.WriteMpi(plainMaterial, GetExpireDays(), PLength());
						}
						else {
							// p 与 q 互换，重新计算 u
							ByteBuffer2 uu = new ByteBuffer2();
							Packet.WriteMpi(plainMaterial, base.GetDsaQ(), GetDsaQLength());
							Packet.WriteMpi(plainMaterial, GetDsaP(), base.GetDsaPLength());
							// For example, p = 11 and q = 7 are written as 7 then 11. u becomes
							// 7⁻¹ mod 11 = 8, since 7 × 8 = 56 = 5 × 11 + 1.
							ComputeInverse(DsaQ, DsaP, uu);
							Packet.WriteMpi(plainMaterial, uu.ToArray(), uu.GetLength());
						}
						break;

					case 16: 
					case 17: 
						// 大数是 x
						Packet.WriteMpi(plainMaterial, GetExponent(), XLength());
						break;

					case 18: 
					case 19: 
					case 22: 
						Packet.WriteMpi(plainMaterial, GetModulusLength(), GetDsaYLength());
						break;

					default: 
						ByteBuffer2 buffer = new ByteBuffer2();
						buffer.SetText("Unsupport public-key algorithms: ");
						buffer.AppendText(CryptoHelper.IntToString(GetAlgorithm()));
						throw new PgpException(109, buffer.GetText());

					}
					
					// 附加 SHA-1 或校验和
					if (S2kUsage() == 254) {
						// The integrity value is appended to the plain MPIs, so it is part of what
						// gets encrypted below.
						CipherEngine sha = CryptoHelper.CreateHash(2);
						CryptoHelper.HashUpdate(sha, plainMaterial.ToArray(), plainMaterial.GetLength());
						CryptoHelper.HashFinal(sha, plainMaterial);
					}
					else {
						CryptoHelper.AppendChecksum(plainMaterial.ToArray(), plainMaterial.GetLength(), plainMaterial);
					}
					
					// With usage 0 the MPIs and integrity value are stored unencrypted.
					if (S2kUsage() != 0) {
						BufferWriter sessionKey = new BufferWriter();
						if (S2kUsage() == 254 || S2kUsage() == 255) {
							// Usages 254 and 255 derive the key through the S2K specifier, sized
							// by GetKeyLength for the symmetric algorithm. Other non-zero usages
							// hash the password directly.
							GetDsaPLength().DeriveKey(sessionKey, inPassword, CryptoHelper.GetKeyLength(SymmetricAlgorithm()));
						}
						else {
							ByteBuffer2 password = new ByteBuffer2();
							CryptoHelper.AppendPassword(password, inPassword);
							CipherEngine hash = CryptoHelper.CreateHash(1);
							CryptoHelper.HashUpdate(hash, password.ToArray(), password.GetLength());
							CryptoHelper.HashFinal(hash, sessionKey);
						}
						
						ByteBuffer2 iv = new ByteBuffer2();
						// GetBlockSize is divided by 8 to give the IV length in bytes; a value of
						// 128 gives a 16-byte random IV.
						CryptoHelper.AppendRandom(iv, CryptoHelper.GetBlockSize(SymmetricAlgorithm()) / 8);
						CipherEngine cipher = CryptoHelper.CreateCipher(SymmetricAlgorithm(), sessionKey.GetBytes(), iv.ToArray(), false, CipherMode.CFB, PaddingMode.None);
						ByteBuffer2 encrypted = new ByteBuffer2();
						encrypted.SetBytes(cipher.Encrypt(plainMaterial.ToArray(), 0, plainMaterial.GetLength(), true));
						// The stored layout is the IV followed by the CFB ciphertext of the MPIs
						// plus integrity value.
						plainMaterial.Clear();
						plainMaterial.Append(iv.ToArray(), iv.GetLength());
						plainMaterial.Append(encrypted.ToArray(), encrypted.GetLength());
					}
					
					myPacketDataBytes.Set(plainMaterial.ToArray(), plainMaterial.GetLength());
					base.MarkModified();
				}
				catch (Exception e) {
					// Any failure in this block, including an unsupported algorithm, is rewrapped
					// as error 123 with the inner exception described.
					throw new PgpException(e, 123, CryptoHelper.FormatErrorMessage(123, PgpException.Describe(e)));
				}
			}
		}
		
		// 使用口令解密私钥材料
		public void Decrypt(string inPassword) {
			// Only versions 3 and 4 get past this check.
			CheckVersion(GetVersion());
			
			// With a key file loaded, the secret material comes from it and the packet's own data
			// is not read. ApplyKeyFile is called without re-protecting.
			if (HasKeyFile()) {
				ApplyKeyFile(inPassword, false);
				return;
			}
			
			int octet = S2kUsage();
			S2kSpecifier s2k = GetDsaPLength();
			// A dummy S2K specifier means the packet holds no usable secret data, so nothing is
			// decrypted and the MPIs stay as they were.
			if ((octet == 255 || octet == 254) && s2k.IsDummy()) {
				return;
			}
			
			// This is checked before the password, so an empty body reports missing data rather
			// than a password error.
			if (myPacketDataBytes.GetLength() <= 0) {
				throw new PgpException(508, "No secret key data.");
			}
			
			// An empty password is accepted only when the usage octet is 0.
			if (CryptoHelper.IsNullOrEmpty(inPassword) && octet != 0) {
				throw new PgpException(122, CryptoHelper.GetErrorMessage(122));
			}
			
			if (GetVersion() == 3) {
				DecryptV3(inPassword);
			}
			else {
				ByteBuffer2 plainMaterial = new ByteBuffer2();
				try
				{
					// DecryptSecretData removes the usage-specific protection and writes the plain
					// MPIs into plainMaterial, which is then parsed in algorithm order.
					PrivateKeyDecoder.DecryptSecretData(SymmetricAlgorithm(), octet, inPassword, s2k, myPacketDataBytes.ToArray(), myPacketDataBytes.GetLength(), plainMaterial);
					Packet reader = new Packet();
					reader.LoadData(plainMaterial.ToArray(), plainMaterial.GetLength());
					
					// 存储各个大数
					switch (GetAlgorithm()) {
					case 1: case 2: 
					case 3: 
						// Each buffer is cleared before ReadMpi. A failure part-way through leaves
						// the earlier MPIs set and the later ones empty.
						myD.Clear();
						DsaP.Clear();
						DsaQ.Clear();
						myU.Clear();
						
						// The order d, p, q, u matches what Protect writes.
						reader.ReadMpi(myD);
						reader.ReadMpi(DsaP);
						reader.ReadMpi(DsaQ);
						reader.ReadMpi(myU);
						break;

					case 16: 
					case 17: 
						myX.Clear();
						
						reader.ReadMpi(myX);
						break;

					case 18: 
					case 19: 
					case 22: 
						mySK.Clear();
						
						reader.ReadMpi(mySK);
						break;

					default: 
						ByteBuffer2 buffer = new ByteBuffer2();
						buffer.SetText("Unsupport public-key algorithms: ");
						buffer.AppendText(CryptoHelper.IntToString(GetAlgorithm()));
						throw new PgpException(109, buffer.GetText());

					}
				}
				catch (Exception e) {
					// Every failure here, including a wrong password or an unsupported algorithm,
					// surfaces as error 122.
					throw new PgpException(e, 122, CryptoHelper.GetErrorMessage(122));
				}
			}
		}
		
		public void ReadSecretKey(string inFile) {
			// The key file becomes the secret source for later Decrypt calls, and Refresh is then
			// called on the base.
			myKeyFile = new PrivateKeyDecoder();
			myKeyFile.LoadKeyFile(inFile);
			base.Refresh();
		}
		
		// 解密版本 3 的私钥材料
		private void DecryptV3(string inPassword) {
			
			// Only algorithm 1 is accepted for version 3.
			if (GetAlgorithm() != 1) {
				throw new PgpException(109, "Version 3 key packet only support RSA public-key algorithm.");
			}
			
			try
			{
				
				ByteBuffer2 iv = new ByteBuffer2();
				ByteBuffer2 encrypted = new ByteBuffer2();
				ByteBuffer2 checksum = new ByteBuffer2();
				
				// The layout is a one-block IV, then the four MPIs, then a 2-byte checksum. For
				// example, 300 bytes with an 8-byte IV give 290 bytes of MPIs, with the last 2
				// bytes as the checksum.
				iv.Set(myPacketDataBytes.ToArray(), CryptoHelper.GetBlockSize(SymmetricAlgorithm()) / 8);
				encrypted.Set(myPacketDataBytes.BytesFrom(iv.GetLength()), myPacketDataBytes.GetLength() - iv.GetLength() - 2);
				checksum.Set(myPacketDataBytes.BytesFrom(iv.GetLength() + encrypted.GetLength()), 2);
				
				Packet reader = new Packet();
				reader.LoadData(encrypted.ToArray(), encrypted.GetLength());
				
				ByteBuffer2 d = new ByteBuffer2();
				ByteBuffer2 p = new ByteBuffer2();
				ByteBuffer2 q = new ByteBuffer2();
				ByteBuffer2 u = new ByteBuffer2();
				ByteBuffer2 plain = new ByteBuffer2();
				// The MPIs are read with their length prefixes in clear and their bodies still
				// encrypted, as EncryptV3 writes them.
				reader.ReadMpi(d, false);
				reader.ReadMpi(p, false);
				reader.ReadMpi(q, false);
				reader.ReadMpi(u, false);
				
				// 获取会话密钥
				BufferWriter sessionKey = new BufferWriter();
				// The key is a hash of the password with no S2K specifier, the same way EncryptV3
				// builds it.
				ByteBuffer2 password = new ByteBuffer2();
				CryptoHelper.AppendPassword(password, inPassword);
				CipherEngine hash = CryptoHelper.CreateHash(1);
				CryptoHelper.HashUpdate(hash, password.ToArray(), password.GetLength());
				CryptoHelper.HashFinal(hash, sessionKey);
				
				// 解密 d
				CipherEngine cipher = CryptoHelper.CreateCipher(SymmetricAlgorithm(), sessionKey.GetBytes(), iv.ToArray(), true, CipherMode.CFB, PaddingMode.None);
				plain.Clear();
				plain.SetBytes(cipher.Decrypt(d.ToArray(), 0, d.GetLength(), true));
				// CFB restarts for each MPI, using the last block of the previous ciphertext as
				// the next IV. That IV must be taken from d before d is overwritten with
				// plaintext.
				iv.Set(d.BytesFrom(d.GetLength() - iv.GetLength()), iv.GetLength());
				d.CopyFrom(plain);
				
				// 解密 p
				cipher = CryptoHelper.CreateCipher(SymmetricAlgorithm(), sessionKey.GetBytes(), iv.ToArray(), true, CipherMode.CFB, PaddingMode.None);
				plain.Clear();
				plain.SetBytes(cipher.Decrypt(p.ToArray(), 0, p.GetLength(), true));
				iv.Set(p.BytesFrom(p.GetLength() - iv.GetLength()), iv.GetLength());
				p.CopyFrom(plain);
				
				// 解密 q
				cipher = CryptoHelper.CreateCipher(SymmetricAlgorithm(), sessionKey.GetBytes(), iv.ToArray(), true, CipherMode.CFB, PaddingMode.None);
				plain.Clear();
				plain.SetBytes(cipher.Decrypt(q.ToArray(), 0, q.GetLength(), true));
				iv.Set(q.BytesFrom(q.GetLength() - iv.GetLength()), iv.GetLength());
				q.CopyFrom(plain);
				
				// 解密 u
				cipher = CryptoHelper.CreateCipher(SymmetricAlgorithm(), sessionKey.GetBytes(), iv.ToArray(), true, CipherMode.CFB, PaddingMode.None);
				plain.Clear();
				plain.SetBytes(cipher.Decrypt(u.ToArray(), 0, u.GetLength(), true));
				// u is the last MPI, so no further IV is taken.
				u.CopyFrom(plain);
				
				encrypted.Clear();
				// The checksum is recomputed over the plain MPIs with their length prefixes
				// re-added.
				Packet.WriteMpi(encrypted, d.ToArray(), d.GetLength());
				Packet.WriteMpi(encrypted, p.ToArray(), p.GetLength());
				Packet.WriteMpi(encrypted, q.ToArray(), q.GetLength());
				Packet.WriteMpi(encrypted, u.ToArray(), u.GetLength());
				ByteBuffer2 buffer = new ByteBuffer2();
				CryptoHelper.AppendChecksum(encrypted.ToArray(), encrypted.GetLength(), buffer);
				
				if (!checksum.Matches(buffer.ToArray(), buffer.GetLength())) {
					
					// On a checksum mismatch, d alone is kept if its byte length is not a multiple
					// of 8 and it passes the RSA round-trip test; p, q and u are then dropped.
					// Otherwise the password is taken as wrong.
					if (d.GetLength() % 8 != 0 && IsValidPrivateExponent(d.ToArray())) {
						p.Clear();
						q.Clear();
						u.Clear();
					}
					else {
						throw new PgpException(122, CryptoHelper.GetErrorMessage(122));
					}
					
				}
				
				// Fields are written only after all checks pass, so a failed decrypt leaves the
				// previous MPIs unchanged.
				DsaP.CopyFrom(p);
				DsaQ.CopyFrom(q);
				myU.CopyFrom(u);
				myD.CopyFrom(d);
				
			}
			catch (Exception e) {
				throw new PgpException(e, 122, CryptoHelper.GetErrorMessage(122));
			}
			
		}
		
		// 从密钥文件中读取私钥
		private void ApplyKeyFile(string inPassword, bool inProtect) {
			
			// The key file's own protection is removed with the same password.
			myKeyFile.UnprotectKey(inPassword);
			int keyType = myKeyFile.GetKeyType();
			
			// Key types 1 to 4 map to RSA, DSA, EC and ElGamal, judging by the getters called. Any
			// other type writes nothing and raises no error.
			if (keyType == 1) {
				RSAParameters rsa = default(RSAParameters);
				myKeyFile.GetRsaParameters(ref rsa);
				BlobHelper.NormalizeRsaParameters(ref rsa);
				WritePublicKeyParameters((object)rsa);
			}
			else if (keyType == 2) {
				DSAParameters dsa = default(DSAParameters);
				myKeyFile.GetDsaParameters(ref dsa);
				BlobHelper.NormalizeDsaParameters(ref dsa);
				WritePublicKeyParameters((object)dsa);
			}
			else if (keyType == 3) {
				// The algorithm is read before WritePublicKeyParameters overwrites it. If it was
				// 18 or 19, it is put back afterwards.
				byte algorithm = GetAlgorithm();
				EcKey ecParams = new EcKey();
				myKeyFile.GetEccParameters(ref ecParams);
				WritePublicKeyParameters(ecParams);
				if (algorithm == 18 || algorithm == 19) {
					SetAlgorithm(algorithm);
				}
			}
			else if (keyType == 4) {
				if (ConfigurableBase.UseFipsCompliant) {
					throw new PgpException(109, "ElGamal is not a FIPS compliant algorithm.");
				}
				ElGamalKey elgamalParams = new ElGamalKey();
				myKeyFile.GetElGamalParameters(ref elgamalParams);
				WritePublicKeyParameters(elgamalParams);
			}
			
			// Decrypt passes false, so the loaded material stays as plain MPIs.
			if (inProtect) {
				Protect(inPassword);
			}
		}
		
		// 用公钥验证私钥指数 d 是否有效
		private bool IsValidPrivateExponent(byte[] inD) {
			
			try
			{
				CipherEngine csp = new CipherEngine();
				RSAParameters rsa;
				rsa = default(RSAParameters);
				
				// Only D, Exponent and Modulus are set. A fixed text is encrypted and then
				// decrypted, and a wrong d fails to round-trip.
				rsa.D = inD;
				rsa.Exponent = base.GetExponent();
				rsa.Modulus = GetModulus();
				
				csp.ImportParameters(rsa);
				
				ByteBuffer2 tmp = new ByteBuffer2();
				tmp.SetText("Hello Kitty");
				byte[] su = csp.Encrypt(tmp.ToArray());
				byte[] testRecover = csp.Decrypt(su);
				
				return tmp.Matches(testRecover);
			}
			catch (CryptographicException) {
				return false;
			}

		}
		
		// 以版本 3 的方式加密私钥材料
		private void EncryptV3(string inPassword) {
			
			if (GetAlgorithm() != 1) {
				throw new PgpException(109, "Version 3 key packet only support RSA public-key algorithm.");
			}
			// In version 3 the usage octet holds the symmetric algorithm id, matching how
			// DecodeContents reads any usage other than 0, 254 and 255.
			SetS2kUsage(SymmetricAlgorithm());
			
			try
			{
				BufferWriter sessionKey = new BufferWriter();
				ByteBuffer2 passPhrase = new ByteBuffer2();
				CryptoHelper.AppendPassword(passPhrase, inPassword);
				CipherEngine hash = CryptoHelper.CreateHash(1);
				CryptoHelper.HashUpdate(hash, passPhrase.ToArray(), passPhrase.GetLength());
				CryptoHelper.HashFinal(hash, sessionKey);
				
				ByteBuffer2 iv = new ByteBuffer2();
				ByteBuffer2 nextIv = new ByteBuffer2();
				// Only the first IV is random. Each later MPI uses the last block of the previous
				// ciphertext, as DecryptV3 expects.
				CryptoHelper.AppendRandom(iv, CryptoHelper.GetBlockSize(SymmetricAlgorithm()) / 8);
				
				CipherEngine cipher = CryptoHelper.CreateCipher(SymmetricAlgorithm(), sessionKey.GetBytes(), iv.ToArray(), false, CipherMode.CFB, PaddingMode.None);
				ByteBuffer2 encD = new ByteBuffer2();
				encD.SetBytes(cipher.Encrypt(GetDsaQ(), 0, GetCreationTime(), true));
				nextIv.Set(encD.BytesFrom(encD.GetLength() - iv.GetLength()), iv.GetLength());
				
				ByteBuffer2 encP = new ByteBuffer2();
				cipher = CryptoHelper.CreateCipher(SymmetricAlgorithm(), sessionKey.GetBytes(), nextIv.ToArray(), false, CipherMode.CFB, PaddingMode.None);
				encP.SetBytes(cipher.Encrypt(GetDsaP(), 0, base.GetDsaPLength(), true));
				nextIv.Set(encP.BytesFrom(encP.GetLength() - iv.GetLength()), iv.GetLength());
				
				ByteBuffer2 encQ = new ByteBuffer2();
				cipher = CryptoHelper.CreateCipher(SymmetricAlgorithm(), sessionKey.GetBytes(), nextIv.ToArray(), false, CipherMode.CFB, PaddingMode.None);
				encQ.SetBytes(cipher.Encrypt(base.GetDsaQ(), 0, GetDsaQLength(), true));
				nextIv.Set(encQ.BytesFrom(encQ.GetLength() - iv.GetLength()), iv.GetLength());
				
				ByteBuffer2 encU = new ByteBuffer2();
				cipher = CryptoHelper.CreateCipher(SymmetricAlgorithm(), sessionKey.GetBytes(), nextIv.ToArray(), false, CipherMode.CFB, PaddingMode.None);
				encU.SetBytes(cipher.Encrypt(GetExpireDays(), 0, PLength(), true));
				
				// The layout is the IV, then for each of d, p, q and u its length prefix in clear
				// followed by its ciphertext, then the checksum.
				myPacketDataBytes.Clear();
				myPacketDataBytes.Append(iv.ToArray(), iv.GetLength());
				Packet.WriteMpiLength(myPacketDataBytes, GetDsaQ(), GetCreationTime());
				myPacketDataBytes.Append(encD.ToArray(), encD.GetLength());
				Packet.WriteMpiLength(myPacketDataBytes, GetDsaP(), base.GetDsaPLength());
				myPacketDataBytes.Append(encP.ToArray(), encP.GetLength());
				Packet.WriteMpiLength(myPacketDataBytes, base.GetDsaQ(), GetDsaQLength());
				myPacketDataBytes.Append(encQ.ToArray(), encQ.GetLength());
				Packet.WriteMpiLength(myPacketDataBytes, GetExpireDays(), PLength());
				myPacketDataBytes.Append(encU.ToArray(), encU.GetLength());
				
				// 计算明文校验和
				ByteBuffer2 plainMaterial = new ByteBuffer2();
				// The 2-byte checksum covers the plain MPIs, so DecryptV3 can verify it only after
				// decrypting.
				Packet.WriteMpi(plainMaterial, GetDsaQ(), GetCreationTime());
				Packet.WriteMpi(plainMaterial, GetDsaP(), base.GetDsaPLength());
				Packet.WriteMpi(plainMaterial, base.GetDsaQ(), GetDsaQLength());
				Packet.WriteMpi(plainMaterial, GetExpireDays(), PLength());
				CryptoHelper.AppendChecksum(plainMaterial.ToArray(), plainMaterial.GetLength(), myPacketDataBytes);
				base.MarkModified();
				
			}
			catch (Exception e) {
				// Any failure is reported as error 123.
				throw new PgpException(e, 123, CryptoHelper.GetErrorMessage(123));
			}
			
		}
		
		private void CheckVersion(int inVer) {
			
			// Versions other than 3 and 4 raise error 108, with the version number in the message.
			if (inVer != 3 && inVer != 4) {
				
				ByteBuffer2 wrongVersion = new ByteBuffer2();
				wrongVersion.SetText("Do not support version ");
				wrongVersion.AppendInt(inVer);
				wrongVersion.AppendText(" secret key or secret-subkey packet");
				throw new PgpException(108, wrongVersion.GetText());
			}
			
		}
		
		// 比较 p 是否小于 q
		private bool IsPLessThanQ() {
			// Both primes are read with sign 1, so they compare as positive numbers.
			BigNumber p = new BigNumber(1, DsaP.ToArray());
			BigNumber q = new BigNumber(1, DsaQ.ToArray());
			
			bool C = p.CompareTo(q) < 0;
			return C;
		}
		
		// 计算 b 模 c 的逆元
		private void ComputeInverse(ByteBuffer2 b, ByteBuffer2 c, ByteBuffer2 result) {
			// The result is b⁻¹ mod c written as bytes; the caller decides which prime is b.
			result.SetBytes(CryptoHelper.ToBytes(new BigNumber(1, b.ToArray()).ModInverse(new BigNumber(1, c.ToArray()))));
		}
		
		
		/// <summary>
		/// <para>
		/// 覆盖父类的设置字节数组
		/// </para>
		/// </summary>
		/// <param name="inBytes"></param>
		protected internal override void EncodeContents(ByteBuffer2 inBytes) {
			
			// The base writes the public part first, and its length is recorded before the secret
			// fields are appended.
			base.EncodeContents(inBytes);
			myGetPacketBytesLength = inBytes.GetLength();
			
			// Usage 0 writes just the octet. Usages 254 and 255 write the octet, the algorithm and
			// the S2K specifier. Any other value writes only the algorithm id, which
			// DecodeContents reads back as both usage and algorithm.
			if (myOctet == 0) {
				Packet.WriteInt(inBytes, myOctet, 1);
			}
			else if (myOctet == 254 || myOctet == 255) {
				Packet.WriteInt(inBytes, myOctet, 1);
				Packet.WriteInt(inBytes, mySymmetricAlgo, 1);
				Packet.WriteS2k(inBytes, myS2K);
			}
			else {
				Packet.WriteInt(inBytes, mySymmetricAlgo, 1);
			}
			
			// Encoding fails with error 113 when there is neither secret data nor a key file.
			if (!(myPacketDataBytes.GetLength() > 0 || HasKeyFile())) {
				throw new PgpException(113, CryptoHelper.GetErrorMessage(113));
			}
			
			inBytes.Append(myPacketDataBytes.ToArray(), myPacketDataBytes.GetLength());
		}

		/// <summary>
		/// <para>
		/// 覆盖父类的从字节数组构建对象
		/// </para>
		/// </summary>
		protected internal override void DecodeContents() {
			
			base.DecodeContents();
			// The read position after the public part gives the same length that EncodeContents
			// records.
			myGetPacketBytesLength = GetReadPosition();
			
			myOctet = ReadInt(1);
			if (myOctet == 0) {
				// An unencrypted packet gets symmetric algorithm 0.
				mySymmetricAlgo = 0;
			}
			else {
				if (myOctet == 254 || myOctet == 255) {
					mySymmetricAlgo = ReadInt(1);
					base.ReadS2k(myS2K);
				}
				else {
					mySymmetricAlgo = myOctet;
				}
			}
			
			myPacketDataBytes.Clear();
			// All remaining bytes are kept unparsed as secret data. The MPIs are filled only by
			// Decrypt.
			ReadBytes(myPacketDataBytes, -1);
		}
		
		private bool HasKeyFile() {
			bool C = myKeyFile != null;
			return C;
		}
		
		public override string ToString() {
			
			base.ToString();
			// The lines below append to TextBuilder, and its full text is what gets returned.
			TextBuilder.AppendText("\r\n\tS2K Usage: ");
			TextBuilder.AppendInt(S2kUsage());
			TextBuilder.AppendText("\r\n\tSecret-Key Encryption: ");
			
			if (S2kUsage() == 0) {
				TextBuilder.AppendText("Unencrypted");
			}
			else if (S2kUsage() == 254 || S2kUsage() == 255) {
				TextBuilder.AppendText("\r\n\t\tSymmetric Alg: ");
				TextBuilder.AppendText(CryptoHelper.SymmetricAlgorithmName(SymmetricAlgorithm()));
				TextBuilder.AppendText("\r\n\t\tS2K: ");
				TextBuilder.AppendText(myS2K.ToString());
			}
			else {
				TextBuilder.AppendText("\r\n\t\tSymmetric Alg: ");
				TextBuilder.AppendText(CryptoHelper.SymmetricAlgorithmName(SymmetricAlgorithm()));
			}
			
			// Plain MPIs are shown in hex when present. Otherwise only the length of the stored,
			// possibly encrypted, data is shown.
			if (GetCreationTime() > 0 || XLength() > 0 || GetDsaYLength() > 0) {
				switch (GetAlgorithm()) {
				case 1: case 2: 
				case 3: 
					TextBuilder.AppendText("\r\n\td: ");
					CryptoHelper.AppendHex(GetDsaQ(), GetCreationTime(), TextBuilder);
					TextBuilder.AppendText("\r\n\tp: ");
					CryptoHelper.AppendHex(GetDsaP(), base.GetDsaPLength(), TextBuilder);
					TextBuilder.AppendText("\r\n\tq: ");
					CryptoHelper.AppendHex(base.GetDsaQ(), GetDsaQLength(), TextBuilder);
					TextBuilder.AppendText("\r\n\tu: ");
					CryptoHelper.AppendHex(GetExpireDays(), PLength(), TextBuilder);
					break;

				case 16: 
				case 17: 
					TextBuilder.AppendText("\r\n\tx: ");
					CryptoHelper.AppendHex(GetExponent(), XLength(), TextBuilder);
					break;

				case 18: 
				case 19: 
				case 22: 
					TextBuilder.AppendText("\r\n\tsk: ");
					CryptoHelper.AppendHex(GetModulusLength(), GetDsaYLength(), TextBuilder);
					break;

				default: 
					TextBuilder.AppendText("\r\n\tUnsupported public-key algorithm");
					break;

				}
			}
			else {
				TextBuilder.AppendText("\r\n\t[Encrypted Data] len: ");
				TextBuilder.AppendInt(myPacketDataBytes.GetLength());
			}
			
			string C = TextBuilder.GetText();
			return C;
		}
		
		public override void CopyFields(PublicKeyPacket inPacket) {
			
			base.CopyFields(inPacket);
			
			// Secret fields are copied only from tag 5 or 7 packets; other tags get just the base
			// copy.
			if (inPacket.GetTag() == 7 || inPacket.GetTag() == 5) {
				SecretKeyPacket other = (SecretKeyPacket)(object)inPacket;
				myOctet = other.myOctet;
				mySymmetricAlgo = other.mySymmetricAlgo;
				myS2K.CopyFrom(other.myS2K);
				myPacketDataBytes.CopyFrom(other.myPacketDataBytes);
				myD.CopyFrom(other.myD);
				myU.CopyFrom(other.myU);
				myX.CopyFrom(other.myX);
				mySK.CopyFrom(other.mySK);
				myGetPacketBytesLength = other.myGetPacketBytesLength;
				
				// A new PrivateKeyDecoder receives the other packet's contents, so the two packets
				// do not share one key file object.
				if (other.myKeyFile != null) {
					myKeyFile = new PrivateKeyDecoder();
					myKeyFile.CopyFrom(other.myKeyFile);
				}
				else {
					myKeyFile = null;
				}
			}
		}


	}
}

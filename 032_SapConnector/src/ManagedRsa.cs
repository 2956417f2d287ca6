/*
 * Implements RSA in managed code on top of BigIntegerBytes: it holds a key's modulus, exponents
 * and prime-related parts, generates a key pair when one is needed for export, and offers PKCS#1
 * v1.5 and OAEP encryption and decryption, PKCS#1 v1.5 signing, and PKCS#1 v1.5 and PSS
 * verification. Every operation funnels into two primitives: encPKCS for the public-key direction
 * and privpkcs for the private-key direction. Callers build a padded block before one of these, or
 * parse one after it, and the block is (modulus.R() + 7) / 8 bytes long. Keys arrive through
 * ImportParameters or genKeyPair, and every operation throws while no modulus is set. Hashes can
 * be named or passed as HashAlgorithm instances, and are mapped to the ASN.1 prefixes below for
 * signatures.
 */
using System;
using System.Security.Cryptography;

namespace SapConnector
{
    internal sealed class ManagedRsa : RSA
    {
        /// <summary>
        /// Key components. They stay null until ImportParameters or genKeyPair sets them, and each
        /// operation checks the ones it needs before use.
        /// </summary>
        private BigIntegerBytes modulus;
        private BigIntegerBytes exponent;
        private BigIntegerBytes privateExponent;
        private BigIntegerBytes p;
        private BigIntegerBytes q;
        private BigIntegerBytes inverseQ;
        private BigIntegerBytes dp;
        private BigIntegerBytes dq;
        /// <summary>
        /// When true, ImportParameters hands a modulus that CryptoUtilities.n rejects against
        /// LegalKeySizesValue on to CryptoUtilities.c.
        /// </summary>
        private bool checkKeySize;

        // OID values for the ASN.1 encoded hash values.
        private static Byte[] SHA1HashOID = new Byte[] { 48, 33, 48, 9, 6, 5, 43, 14, 3, 2, 26, 5, 0, 4, 20 };
        private static Byte[] SHA256HashOID = new Byte[] { 48, 49, 48, 13, 6, 9, 96, 134, 72, 1, 101, 3, 4, 2, 1, 5, 0, 4, 32 };
        private static Byte[] SHA384HashOID = new Byte[] { 48, 65, 48, 13, 6, 9, 96, 134, 72, 1, 101, 3, 4, 2, 2, 5, 0, 4, 48 };
        private static Byte[] SHA512HashOID = new Byte[] { 48, 81, 48, 13, 6, 9, 96, 134, 72, 1, 101, 3, 4, 2, 3, 5, 0, 4, 64 };
        private static Byte[] SHA224HashOID = new Byte[] { 48, 45, 48, 13, 6, 9, 96, 134, 72, 1, 101, 3, 4, 2, 4, 5, 0, 4, 28 };
        private static Byte[] RIPEMD160HashOID = new Byte[] { 48, 33, 48, 9, 6, 5, 43, 36, 3, 2, 1, 5, 0, 4, 20 };
        private static Byte[] MD2HashOID = new Byte[] { 48, 32, 48, 12, 6, 8, 42, 134, 72, 134, 247, 13, 2, 2, 5, 0, 4, 16 };
        private static Byte[] MD5HashOID = new Byte[] { 48, 32, 48, 12, 6, 8, 42, 134, 72, 134, 247, 13, 2, 5, 5, 0, 4, 16 };
        /// <summary>
        /// Single-entry array. The hash-length checks read its last byte. pkcsSign and
        /// VerifyPKCS1Signature recognise it by reference and then write or match no prefix.
        /// </summary>
        private static Byte[] MD5SHA1HashOID = new Byte[] { 36 };

        // Hash values of an empty OAEP label.
        private static Byte[] SHA1EmptyHash = new Byte[] { 218, 57, 163, 238, 94, 107, 75, 13, 50, 85, 191, 239, 149, 96, 24, 144, 175, 216, 7, 9 };
        private static Byte[] SHA224EmptyHash = new Byte[] { 209, 74, 2, 140, 42, 58, 43, 201, 71, 97, 2, 187, 40, 130, 52, 196, 21, 162, 176, 31, 130, 142, 166, 42, 197, 179, 228, 47 };
        private static Byte[] SHA256EmptyHash = new Byte[] { 227, 176, 196, 66, 152, 252, 28, 20, 154, 251, 244, 200, 153, 111, 185, 36, 39, 174, 65, 228, 100, 155, 147, 76, 164, 149, 153, 27, 120, 82, 184, 85 };
        private static Byte[] SHA384EmptyHash = new Byte[] { 56, 176, 96, 167, 81, 172, 150, 56, 76, 217, 50, 126, 177, 177, 227, 106, 33, 253, 183, 17, 20, 190, 7, 67, 76, 12, 199, 191, 99, 246, 225, 218, 39, 78, 222, 191, 231, 111, 101, 251, 213, 26, 210, 241, 72, 152, 185, 91 };
        private static Byte[] SHA512EmptyHash = new Byte[] { 207, 131, 225, 53, 126, 239, 184, 189, 241, 84, 40, 80, 214, 109, 128, 7, 214, 32, 228, 5, 11, 87, 21, 220, 131, 244, 169, 33, 211, 108, 233, 206, 71, 208, 209, 60, 93, 133, 242, 176, 255, 131, 24, 210, 135, 126, 236, 47, 99, 185, 49, 189, 71, 65, 122, 129, 165, 56, 50, 122, 249, 39, 218, 62 };

        /// <summary>
        /// Chooses the prefix by testing the instance's runtime type in the order shown; any type
        /// not listed throws CryptographicException.
        /// </summary>
        private static byte[] GetHashOID(HashAlgorithm halg)
        {
			if (halg is Md5Digest)
			{
				return MD5HashOID;
			}

			if (halg is Md2Digest)
			{
				return MD2HashOID;
			}

			if (halg is Sha1Digest)
			{
				return SHA1HashOID;
			}

			if (halg is Sha224Digest)
			{
				return SHA224HashOID;
			}

			if (halg is Sha256Digest)
			{
				return SHA256HashOID;
			}

			if (halg is Sha384Digest)
			{
				return SHA384HashOID;
			}

			if (halg is Sha512Digest)
			{
				return SHA512HashOID;
			}

			if (halg is Md5Sha1Digest)
			{
				return MD5SHA1HashOID;
			}

			if (halg is Ripemd160Hash)
			{
				return RIPEMD160HashOID;
			}

			throw new CryptographicException("Unsupported hash.");
		}
        
        /// <summary>
        /// Matching is case-insensitive because the name is upper-cased first. A null name selects
        /// SHA1, and RIPEMD160 is accepted with or without the hyphen; anything else throws.
        /// </summary>
        private static Byte[] GetOIDFromHashName(String name)
        {
			if (name != null)
			{
				name = name.ToUpper();
			}

			if (name == null || name.Equals("SHA1"))
			{
				return SHA1HashOID;
			}

			if (name.Equals("MD5"))
			{
				return MD5HashOID;
			}

			if (name.Equals("MD2"))
			{
				return MD2HashOID;
			}

			if (name.Equals("SHA256"))
			{
				return SHA256HashOID;
			}

			if (name.Equals("SHA384"))
			{
				return SHA384HashOID;
			}

			if (name.Equals("SHA512"))
			{
				return SHA512HashOID;
			}

			if (name.Equals("SHA224"))
			{
				return SHA224HashOID;
			}

			if (name.Equals("RIPEMD160") || name.Equals("RIPEMD-160"))
			{
				return RIPEMD160HashOID;
			}

			if (name.Equals("MD5SHA1"))
			{
				return MD5SHA1HashOID;
			}

			throw new CryptographicException("Unsupported hash.");

		}

        
        /// <summary>
        /// A string is resolved through CryptoUtilities.P, and a HashAlgorithm is used as given.
        /// Null throws ArgumentNullException and any other type throws ArgumentException.
        /// </summary>
        private static HashAlgorithm GetHashFromArg(Object halg)
        {
			if (halg == null)
			{
				throw new ArgumentNullException("halg");
			}

			HashAlgorithm ha;
			if (halg is String)
			{
				ha = CryptoUtilities.P((String)halg);
			}
			else if (halg is HashAlgorithm)
			{
				ha = (HashAlgorithm)halg;
			}
			else
			{
				throw new ArgumentException("RSA requires a hash.");
			}

			return ha;
		}

        public ManagedRsa()
            : this(false)
        {
        }
        
        /// <summary>
        /// check decides whether ImportParameters validates key sizes. The legal range is 384 to
        /// 4096 in steps of 8, and the default of 1024 is the size genKeyPair aims for when
        /// ExportParameters finds no key.
        /// </summary>
        public ManagedRsa(bool check)
        {
            checkKeySize = check;
            LegalKeySizesValue = new[] { new KeySizes(384, 4096, 8) };
            KeySizeValue = 1024;
        }

		/// <summary>
		/// Public-key primitive: data is read as a positive integer and passed through D with
		/// exponent and modulus. A result shorter than KeySizeValue/8 bytes is replaced by a buffer
		/// of that length, filled through BufferCopier.i at offset temp.Length - ki.Length. For
		/// example, with KeySizeValue 1024 a 127-byte result lands at offset 1 of 128.
		/// </summary>
		private byte[] encPKCS(byte[] data)
		{
			if ((modulus == null) || (exponent == null)) 
			{
			    throw new CryptographicException("RSA parameters not set (public key data missing).");
			}

			BigIntegerBytes wsOut = new BigIntegerBytes(1, data);
			byte []ki = CryptoUtilities.M(wsOut.D(exponent, modulus));
			if (ki.Length < KeySizeValue/ 8) 
			{
				byte[] temp = new byte[KeySizeValue / 8];
				BufferCopier.i(ki, 0, temp, temp.Length - ki.Length, ki.Length);
				ki = temp;
			}
			return ki;
		}

		/// <summary>
		/// Private-key primitive; callers re-pad its output to the block length because the result
		/// can be one byte shorter.
		/// </summary>
		byte[] privpkcs(byte[] data)
		{
			// Passes when either privateExponent with modulus is present, or p, q and inverseQ are
			// present. The second set is used below only if dp and dq are also set; otherwise the
			// final else throws.
			if( (privateExponent == null || modulus == null) 
				&& 
				(p == null || q == null || inverseQ == null)
			  )

			{
			    throw new CryptographicException("RSA parameters not set (private key data missing).");
			}

			BigIntegerBytes wsOut = new BigIntegerBytes(1, data);

			byte[] rgb = null;
			// With dp, dq, p, q and inverseQ all set, the result is combined from wsOut taken over
			// p and over q. Otherwise privateExponent and modulus are used.
			if ((this.dp != null) && (this.dq != null) && (this.p != null) && (this.q != null) && (this.inverseQ != null))
			{
				BigIntegerBytes i = wsOut.D(this.dp, this.p);
				BigIntegerBytes j = wsOut.D(this.dq, this.q);

				BigIntegerBytes k = i.P(j);
				BigIntegerBytes l = k.B(this.inverseQ).M(this.p);
				BigIntegerBytes m = this.q.B(l);
				BigIntegerBytes n = j.H(m);

				rgb = n.d();
			}
			else if (privateExponent != null && modulus != null)
			{
				rgb = wsOut.D(privateExponent, modulus).d();
			}
			else
			{
			    throw new CryptographicException("RSA parameters not set (private key data missing).");
			}

			// Strips a single leading zero byte, so a 129-byte value starting with 0 becomes 128
			// bytes. Only one byte is ever removed.
			if (rgb[0] == 0)
			{
				byte[] buffer = new byte[rgb.Length - 1];
				Array.Copy(rgb, 1, buffer, 0, buffer.Length);
				rgb = buffer;
			}

			return rgb;
		}

		/// <summary>
		/// Reverses OaepEncrypt. It runs privpkcs, aligns the output to the right of a block of the
		/// full length, and unmasks seed and data block with impl.E. It then checks the leading
		/// byte, the label hash and the 0x01 separator together, and returns the bytes after the
		/// separator.
		/// </summary>
		internal byte[] OaepDecrypt(byte[] rgb, byte[] rgbOAEPParam, object halg, String mgf)
		{
			if (rgb == null)
			{
				throw new ArgumentNullException("rgb");
			}

            if (modulus == null)
			{
				throw new CryptographicException("RSA parameters not set.");
			}

            // num is the length of both the seed and the label-hash section. It is 20 without a
            // hash argument, and otherwise w of the algorithm divided by 8.
            int num = 20;
            HashAlgorithm algorithm = null;
            if (halg != null)
            {
                algorithm = GetHashFromArg(halg);
                num = CryptoUtilities.w(algorithm) / 8;
            }

            
            // num2 rounds modulus.R() up to whole bytes, so 1024 gives 128. OAEP needs at least
            // 2*num+2 bytes, which is 42 with num 20.
            int num2 = (this.modulus.R() + 7) / 8;
            if (num2 < ((2 * num) + 2))
            {
                throw new CryptographicException("RSA key too short.");
            }

            byte[] decrypted = privpkcs(rgb);
            // A result longer than num2 cannot fit dest and is rejected. A shorter one is
            // right-aligned, with zeros filling the front, so dest[0] holds the leading byte.
            if (decrypted.Length > num2)
            {
                throw new CryptographicException("Invalid cipher text length.");
            }

            byte[] dest = new byte[num2];
            Array.Copy(decrypted, 0, dest, num2 - decrypted.Length, decrypted.Length);

            
            Mgf1Generator impl = new Mgf1Generator();

            // mgf is applied to impl only when vO rejects it. Any exception from g is swallowed,
            // and impl then keeps its constructed state.
            if (!CertificateEncoder.vO(mgf))
            {
                try
                {
                    impl.g(mgf);
                }
                catch (Exception)
                {
                }
            }

            // dest splits into dest[0], the masked seed at indices 1..num, and block, which holds
            // the remaining num2-num-1 bytes. With num2 128 and num 20, block is 107 bytes.
            byte[] block = new byte[num2 - (num + 1)];
            Array.Copy(dest, num + 1, block, 0, num2 - (num + 1));
            byte[] a = impl.E(block, num);
            // The seed is recovered by XORing its masked bytes with E applied to the still-masked
            // block. This order matters because the block mask itself depends on the seed.
            byte[] buffer3 = new byte[num];
            for (int i = 0; i < num; i++)
            {
                buffer3[i] = (byte) (dest[i + 1] ^ a[i]);
            }
            


            // The recovered seed yields the mask for block. After unmasking, block's first num
            // bytes must equal the label hash.
            byte[] buffer5 = impl.E(buffer3, block.Length);
            for (int j = 0; j < block.Length; j++)
            {
                block[j] = (byte) (block[j] ^ buffer5[j]);
            }


            // Failures are OR-ed into num5 rather than returned early. A nonzero leading byte, any
            // label-hash byte mismatch and a missing 0x01 all reach the same exception.
            int num5 = (int)dest[0];
            byte[] buffer6 = null;
            // With no label, the stored empty-label hash whose length matches num is used. Lengths
            // not listed fall back to SHA1EmptyHash.
            if ((rgbOAEPParam == null) || (rgbOAEPParam.Length == 0))
            {
                if (num == 20)
                {
                    buffer6 = SHA1EmptyHash;
                }
                else if (num == 28)
                {
                    buffer6 = SHA224EmptyHash;
                }
                else if (num == 32)
                {
                    buffer6 = SHA256EmptyHash;
                }
                else if (num == 48)
                {
                    buffer6 = SHA384EmptyHash;
                }
                else if (num == 64)
                {
                    buffer6 = SHA512EmptyHash;
                }
                else
                {
                    buffer6 = SHA1EmptyHash;
                }
            }
            else if (algorithm != null)
            {
                buffer6 = algorithm.ComputeHash(rgbOAEPParam);
            }
            else
            {
                buffer6 = SHA1EmptyHash;
            }


            for (int k = 0; k < num; k++)
            {
                num5 |= block[k] ^ buffer6[k];
            }



            // Skips zero padding after the label hash. The bound num2-num-2 is block's last index,
            // so index never leaves block.
            int index = num;
            while (index < ((num2 - num) - 2))
            {
                if (block[index] != 0)
                {
                    break;
                }
                index++;
            }



            // The first nonzero byte must be 0x01. If the padding runs to the end, the byte tested
            // is block's last one.
            num5 |= block[index] ^ 1;
            if (num5 != 0)
            {
                throw new CryptographicException("Invalid cipher text length.");
            }



            // Returns everything after the separator. The result is an empty array when the
            // separator is the final byte.
            index++;
            byte[] buffer7 = new byte[block.Length - index];
            Array.Copy(block, index, buffer7, 0, block.Length - index);
            return buffer7;
		}

		/// <summary>
		/// PKCS#1 v1.5 decryption. The block must read 00 02, then at least eight nonzero padding
		/// bytes, a zero separator, and the message.
		/// </summary>
		internal byte[] Pkcs1Decrypt(byte[] rgb)
		{
			if (rgb == null)
			{
				throw new ArgumentNullException("rgb");
			}

			if (modulus == null)
			{
				throw new CryptographicException("RSA parameters not set.");
			}


			// Needs at least 11 bytes of modulus for the 00 02 header, eight padding bytes and the
			// separator.
			int  num2 = (modulus.R() + 7) / 8;
			if (num2 < 11)
			{
				throw new CryptographicException("RSA key too short to decrypt message.");
			}


			byte[] temp = privpkcs(rgb);

			if (temp.Length > num2)
			{
				throw new CryptographicException("Invalid cipher text length.");
			}


			byte[] em = new byte[num2];
			Array.Copy(temp, 0, em, num2 - temp.Length, temp.Length);

			// Inspect the whole block without data-dependent branches and
			// report every malformed block in the same way.
			int invalid = em[0] | (em[1] ^ 2);
			int separator = 0;
			int found = 0;
			for (int i = 2; i < num2; i++)
			{
				// isZero is 1 exactly when em[i] is 0, since only then is em[i]-1 negative. first
				// is 1 only for the first zero found. -first is then all ones, so separator takes
				// that index once and keeps it.
				int isZero = ((em[i] - 1) >> 31) & 1;
				int first = isZero & (found ^ 1);
				separator |= i & -first;
				found |= isZero;
			}

			// The block is invalid when no zero was found or when the separator index is below 10.
			// For example, a separator at 10 leaves eight padding bytes at indices 2..9 and
			// passes, while 9 gives -1, whose sign bit marks it invalid.
			invalid |= found ^ 1;
			invalid |= ((separator - 10) >> 31) & 1;

			if (invalid != 0)
			{
				String errString = "Invalid cipher text. The data may not have been encrypted with the public key corresponding to the specified private key data.";
				throw new CryptographicException(errString);
			}

			// The message runs from separator+1 to the end, so num2 128 with the separator at 10
			// yields 117 bytes.
			byte[] buffer3 = new byte[num2 - separator - 1];
			Array.Copy(em, separator + 1, buffer3, 0, buffer3.Length);

			return buffer3;
		}


		/// <summary>
		/// Uses PKCS#1 v1.5 unless fOAEP is set. OAEP then runs with no label, no hash argument (so
		/// num is 20) and no mgf.
		/// </summary>
		public byte[] DecryptBlock(byte[] rgb, bool fOAEP)
		{
			return DecryptBlockWithOptions(rgb, fOAEP, null, null, null);
		}

		public byte[] DecryptBlockWithOptions(byte[] rgb, bool fOAEP, byte[] rgbOAEPParam, object halg, String mgf)
		{
			byte[] buffer;
			if (fOAEP)
			{
				buffer = OaepDecrypt(rgb, rgbOAEPParam, halg, mgf);
			}
			else
			{
				buffer = Pkcs1Decrypt(rgb);
			}

			return buffer;
		}

        /// <summary>
        /// Always removes PKCS#1 v1.5 padding instead of returning the raw private-key result.
        /// </summary>
        public override byte[] DecryptValue(byte[] rgb)
        {
            byte[] buffer = Pkcs1Decrypt(rgb);
            return buffer;
        }
        

        	
		/// <summary>
		/// Builds the data block in buffer as label hash, padding, 0x01, then message. It masks
		/// that block using a num-byte seed from CryptoUtilities.D with rng, masks the seed using
		/// the masked block, and sends 00, seed, block through encPKCS.
		/// </summary>
		internal byte[] OaepEncrypt(byte[] rgb, byte[] paddingBytes, RandomNumberGenerator rng, byte[] rgbOAEPParam, object halg, String mgf)
		{
			if (rgb == null) 
			{
				throw new ArgumentNullException("rgb");
			}

			if (modulus == null)
			{
				throw new CryptographicException("RSA parameters not set.");
			}

			int num = 20;
			HashAlgorithm algorithm = null;
			if (halg != null) 
			{
				algorithm = GetHashFromArg(halg);
				num = CryptoUtilities.w(algorithm) / 8;
			}

			int num2 = (modulus.R() + 7) / 8;
			// The longest message is num2-2*num-2 bytes, which is 86 for num2 128 and num 20.
			if (rgb.Length > (num2 - (2 * num) - 2)) 
			{
				throw new CryptographicException("Message too long.");
			}

			byte[] buffer = new byte[num2 - num - 1];
			byte[] dest = null;
			if ((rgbOAEPParam == null) || (rgbOAEPParam.Length == 0)) 
			{
				if (num == 20)
				{
					dest = SHA1EmptyHash;
				}
				else if (num == 28)
				{
					dest = SHA224EmptyHash;
				}
				else if (num == 32)
				{
					dest = SHA256EmptyHash;
				}
				else if (num == 48)
				{
					dest = SHA384EmptyHash;
				}
				else if (num == 64)
				{
					dest = SHA512EmptyHash;
				}
				else
				{
					dest = SHA1EmptyHash;
				}
			}
			else if (algorithm != null) 
			{
				dest = algorithm.ComputeHash(rgbOAEPParam);
			}
			else
			{
				dest = SHA1EmptyHash;
			}

			int index = 0;
			Array.Copy(dest, 0, buffer, index, dest.Length);
			index += num;

			// length counts the bytes between the label hash and the 0x01 separator. Without
			// paddingBytes they stay zero from allocation.
			int length = ((num2 - rgb.Length) - 2) - (2 * num);
			if ((length > 0) && (paddingBytes != null)) 
			{
				if (paddingBytes.Length > length) 
				{
					Array.Copy(paddingBytes, 0, buffer, index, paddingBytes.Length);
				}
				else 
				{
					Array.Copy(paddingBytes, 0, buffer, index, length);
				}
			}

			index += length;
			// After the separator the message fills buffer exactly to its end, because length was
			// derived from rgb.Length.
			buffer[index++] = 1;
			Array.Copy(rgb, 0, buffer, index, rgb.Length);


			Mgf1Generator impl = new Mgf1Generator();
			if (!CertificateEncoder.vO(mgf))
			{
				try
				{
					impl.g(mgf);
				}
				catch (Exception)
				{
				}
			}

			// The order mirrors OaepDecrypt: the block is masked from the seed first, and the seed
			// is then masked from the masked block.
			byte[] buffer4 = CryptoUtilities.D(rng, num);
			byte[] buffer5 = impl.E(buffer4, buffer.Length);
			for (int i = 0; i < buffer.Length; i++)
			{
				buffer[i] = (byte) (buffer[i] ^ buffer5[i]);
			}


			byte[] buffer6 = impl.E(buffer, num);
			for (int j = 0; j < num; j++) 
			{
				buffer4[j] = (byte) (buffer4[j] ^ buffer6[j]);
			}

			// Final layout: byte 0 stays zero, the masked seed sits at indices 1..num, and the
			// masked block follows. This is the split OaepDecrypt expects.
			byte[] buffer7 = new byte[num2];
			Array.Copy(buffer4, 0, buffer7, 1, num);
			Array.Copy(buffer, 0, buffer7, num + 1, buffer.Length);
			byte[] buffer8 = encPKCS(buffer7);

            return buffer8;
		}

		internal byte[] Pkcs1Encrypt(byte[] rgb, RandomNumberGenerator rng)
		{
			if (rgb == null)
			{
				throw new ArgumentNullException("rgb");
			}

			if (modulus == null)
			{
				throw new CryptographicException("RSA parameters not set.");
			}

			// Encryption should be in range for 11 bytes of padding
			// 0 < message plain text < n .
			int num2 = (modulus.R() + 7) / 8;
			// With num2 128 the message may be at most 117 bytes.
			if (rgb.Length > (num2 - 11))
			{
				throw new CryptographicException("Message too long.");
			}

			byte[] buffer = new byte[num2];
			// Layout is 00 02, then padding from index 2, a zero separator at num2-rgb.Length-1,
			// and the message at the end. buffer[0] stays zero from allocation.
			buffer[1] = 2;
			CryptoUtilities.o(buffer, 2, num2 - rgb.Length - 3);

			// Any zero in the padding range 2..num2-rgb.Length-2 becomes 1. As a result, the first
			// zero after index 1 is the separator that Pkcs1Decrypt scans for.
			for (int i = 2; i < (num2 - rgb.Length - 1); i++)
			{
				if (buffer[i] == 0) 
				{
					buffer[i] = 1;
				}
			}

			Array.Copy(rgb, 0, buffer, num2 - rgb.Length, rgb.Length);

			byte[] rant = encPKCS(buffer);

			return rant;
		}

		
		public byte[] EncryptBlock(byte[] rgb, bool fOAEP)
		{
			return EncryptBlockWithOptions(rgb, fOAEP, null, null, null);
		}

		/// <summary>
		/// Each call creates its own RNGCryptoServiceProvider, and the OAEP path passes no
		/// paddingBytes.
		/// </summary>
		public byte[] EncryptBlockWithOptions(byte[] rgb, bool fOAEP, byte[] rgbOAEPParam, object halg, String mgf)
		{
			byte[] temp;
			if (fOAEP)
			{
				temp = OaepEncrypt(rgb, null, new RNGCryptoServiceProvider(), rgbOAEPParam, halg, mgf);
			}
			else
			{
				temp = Pkcs1Encrypt(rgb, new RNGCryptoServiceProvider());
			}

			return temp;
		}


        /// <summary>
        /// Applies PKCS#1 v1.5 padding, which is the counterpart of DecryptValue.
        /// </summary>
        public override byte[] EncryptValue(byte[] rgb)
        {
            byte[] temp = Pkcs1Encrypt(rgb, new RNGCryptoServiceProvider());
            return temp;
        }
        
        /// <summary>
        /// When no modulus is set, a key pair of KeySizeValue is generated first. Private
        /// components are read only when includePrivate is true.
        /// </summary>
        public override RSAParameters ExportParameters(bool includePrivate)
        {
			if (modulus == null)
			{
				genKeyPair();
			}

			RSAParameters paras = new RSAParameters();
			paras.Modulus = modulus.d();
			
			paras.Exponent  = CryptoUtilities.M(exponent);
			if (includePrivate)
			{
				paras.P = CryptoUtilities.M(p);
				paras.Q = CryptoUtilities.M(q);
				paras.DP = CryptoUtilities.M(dp);
				paras.DQ = CryptoUtilities.M(dq);
				paras.InverseQ = CryptoUtilities.M(inverseQ);
				paras.D = CryptoUtilities.M(privateExponent);
			}
            return paras;
        }

		/// <summary>
		/// Modulus and exponents are parsed and checked in locals before any field is assigned. All
		/// optional components are then cleared and reloaded, so none survive from a previous key.
		/// </summary>
		public override void ImportParameters(RSAParameters parameters)
		{
			BigIntegerBytes modulus = null;
			BigIntegerBytes publicExponent = null;
			BigIntegerBytes privateExponent = null;

			if (parameters.Modulus == null)
			{
				throw new CryptographicException("Missing RSA parameter: Modulus.");
			}

			modulus = new BigIntegerBytes(1, parameters.Modulus);
			if (modulus.Equals(BigIntegerBytes.aae))
			{
				throw new CryptographicException("Invalid RSA parameter: Modulus cannot be zero.");
			}

			if (parameters.Exponent == null && parameters.D == null)
			{
				throw new CryptographicException("Missing RSA parameters: Public or Private exponent must be present.");
			}

			if (parameters.Exponent != null) 
			{
				publicExponent = new BigIntegerBytes(1, parameters.Exponent);
				if (publicExponent.Equals(BigIntegerBytes.aae)) 
				{
					throw new CryptographicException("Invalid RSA parameter: Exponent cannot be zero.");
				}
			}

			if (parameters.D != null) 
			{
				privateExponent = new BigIntegerBytes(1, parameters.D);
				if (privateExponent.Equals(BigIntegerBytes.aae)) 
				{
					throw new CryptographicException("Invalid RSA paramete: D cannot be zero.");
				}
			}

			if (checkKeySize && (!CryptoUtilities.n(LegalKeySizesValue, modulus.R()))) 
			{
				CryptoUtilities.c(LegalKeySizesValue);
			}

			// KeySizeValue follows the imported modulus.R(), replacing the constructor default.
			KeySizeValue = modulus.R();
			this.modulus = modulus;
			this.exponent = publicExponent;
			this.privateExponent = privateExponent;
			this.p = null;
			this.q = null;
			this.dp = null;
			this.dq = null;
			this.inverseQ = null;

			// Empty arrays count as absent for the optional components.
			if ((parameters.P != null) && (parameters.P.Length > 0)) 
			{
				this.p = new BigIntegerBytes(1, parameters.P);
			}

			if ((parameters.Q != null) && (parameters.Q.Length > 0))
			{
				this.q = new BigIntegerBytes(1, parameters.Q);
			}

			if ((parameters.DP != null) && (parameters.DP.Length > 0))
			{
				this.dp = new BigIntegerBytes(1, parameters.DP);
			}
			else if ((this.privateExponent != null) && (this.p != null)) 
			{
				this.dp = this.privateExponent.M(this.p.P(BigIntegerBytes.A));
			}

			if ((parameters.DQ != null) && (parameters.DQ.Length > 0))
			{
				this.dq = new BigIntegerBytes(1, parameters.DQ);
			}
			else if ((this.privateExponent != null) && (this.q != null))
			{
				this.dq = this.privateExponent.M(this.q.P(BigIntegerBytes.A));
			}

			if ((parameters.InverseQ != null) && (parameters.InverseQ.Length > 0))
			{
				this.inverseQ = new BigIntegerBytes(1, parameters.InverseQ);
			}
			else if ((this.p != null) && (this.q != null))
			{
				this.inverseQ = this.q.a(this.p);
			}
		}


		/// <summary>
		/// Builds the PKCS#1 v1.5 signature block, runs privpkcs on it, and re-pads the result to
		/// size bytes. The digest length must equal the last byte of rgbOID.
		/// </summary>
		byte[] pkcsSign(byte[] rgbHash, byte[] rgbOID)
		{
			if (rgbHash == null)
			{
				throw new ArgumentNullException("rgbHash");
			}

			if (rgbHash.Length != rgbOID[rgbOID.Length - 1])
			{
				throw new CryptographicException("Hash size invalid.");
			}

			if (modulus == null)
			{
				throw new CryptographicException("RSA parameters not set.");
			}

			int size = (modulus.R() + 7) / 8;
			if (size  < (rgbOID.Length + rgbHash.Length + 11))
			{
				throw new CryptographicException("RSA key too short to sign message.");
			}

			byte[] trackedKeys = new byte[size] ;
			trackedKeys[1] = 1;

			// With a normal prefix, FF fills indices 2..num3-2, leaving a zero at num3-1 before
			// the prefix at num3. For example, size 128, a 15-byte prefix and a 20-byte hash give
			// num3 93, FF at 2..91, a zero at 92 and the hash from 108.
			if (rgbOID != MD5SHA1HashOID)
			{
				int num3 = (size - rgbOID.Length) - rgbHash.Length;
				for (int i = 2; i < num3 - 1; i++)
				{
					trackedKeys[i] = 0xff;
				}

				Array.Copy(rgbOID, 0, trackedKeys, num3, rgbOID.Length);
				Array.Copy(rgbHash, 0, trackedKeys, num3 + rgbOID.Length, rgbHash.Length);
			}
			else
			{
				// The marker branch writes no prefix. For a hash of h bytes, FF fills indices
				// 2..size-h-2, size-h-1 stays zero, and the hash occupies the last h bytes.
				int num5 = (size - rgbHash.Length) - 3;
				for (int j = 2; j < (num5 + 2); j++)
				{	
				    trackedKeys[j] = 0xff;
				}

				Array.Copy(rgbHash, 0, trackedKeys, num5 + 3, rgbHash.Length);
			}

			byte[] temp = privpkcs(trackedKeys);
			byte[] buffer7 = pubpkcv(temp, size);
            return buffer7;
		}

		/// <summary>
		/// Right-aligns a shorter value into keySize bytes, with zeros filling the front. A value
		/// already keySize or longer is returned unchanged.
		/// </summary>
		private byte[] pubpkcv(byte[] sig, int keySize)
		{
			if (sig.Length >= keySize)
			{
				return sig;
			}

			byte[] buffer =  new byte[keySize];
			Array.Copy(sig, 0, buffer, keySize - sig.Length, sig.Length);
			sig = buffer;
			return sig;
		}

		/// <summary>
		/// Hashes the input with the given algorithm before signing. SignDigest, by contrast, takes
		/// a finished digest and a hash name.
		/// </summary>
		public byte[] SignMessage(byte[] rgbHash, object  haa)
		{
			HashAlgorithm temp = GetHashFromArg(haa);
            byte[] hash = temp.ComputeHash(rgbHash);

            byte[] oid = GetHashOID(temp);
            byte[] buffer = pkcsSign(hash, oid);
			return buffer;
		}

		public byte[] SignDigest(byte[] rgbHash, String str)
		{
			byte[] oid =  GetOIDFromHashName(str);
			byte[]  buffer = pkcsSign(rgbHash, oid);
			return buffer;
		}






		/// <summary>
		/// Requires a non-empty mgf and a signature exactly keySize bytes long. The output of
		/// encPKCS is re-padded and then evaluated with emBits set to modulus.R() - 1.
		/// </summary>
		private bool PSSSignatureVerification(byte[] rgbHash, Object haa, string mgf, byte[] rgbSignature,  int ppSaltSize)
		{
			if (rgbHash == null)
			{
				throw new ArgumentNullException("rgbHash");
			}

			if (rgbSignature == null)
			{
				throw new ArgumentNullException("rgbSignature");
			}

			if ((mgf == null || mgf.Length == 0))
			{
				throw new ArgumentNullException("mgf1HashAlg");
			}

			if (modulus == null)
			{
				throw new CryptographicException("RSA parameters not set.");
			}

			int  keySize =  (modulus.R() + 7) / 8;
			if (rgbSignature.Length != keySize)
			{
				throw new CryptographicException("Invalid signature.");
			}

			byte[] temp = encPKCS(rgbSignature);
			byte[] temp1 = pubpkcv(temp, keySize);
			bool temp2 = PSSSignatureEvaluation(rgbHash, temp1, haa, mgf, modulus.R() - 1, ppSaltSize);
			return temp2;
		}

		/// <summary>
		/// Checks a PSS encoding. The trailer must be 0xbc and the unused top bits of em[0] must be
		/// clear. The data block is unmasked from H, must hold zeros then 0x01, and gives up the
		/// salt. H is finally compared with the hash of eight zero bytes, rgbHash and the salt.
		/// </summary>
		private bool PSSSignatureEvaluation(byte[] rgbHash, byte[] em, object hash, string mgf, int emBits, int ppSaltSize)
		{
			HashAlgorithm algorithm = GetHashFromArg(hash);
			int length = rgbHash.Length;
			int num2 = (emBits + 7) / 8;
			// A negative salt size means the salt is as long as the hash, taken as w of the
			// algorithm divided by 8.
			if (ppSaltSize < 0)
			{
				ppSaltSize = CryptoUtilities.w(algorithm) / 8;
			}

			if (num2 < (rgbHash.Length + ppSaltSize + 2))
			{
				return false;
			}

			if (em[em.Length - 1]  != 0xbc)
			{
				return false;
			}

			
			// num3 is (modulus.R() - 1) & 7, which is 7 for 1024. The test 0xff << 7 then requires
			// em[0]'s top bit to be clear.
			int num3 = ((modulus.R() - 1) & 7);
			if ((em[0] & (0xff << num3)) != 0)
			{
				return false;
			}



			// The data block takes the first num2-length-1 bytes, H takes the next length bytes,
			// and the trailer byte follows.
			int num5 = num2 - length - 1;
			byte [] block = new byte[num5];
			byte []  buffer4 = new byte[length];
			Array.Copy(em, 0, block, 0, block.Length);
			Array.Copy(em, block.Length, buffer4, 0, length);





			Mgf1Generator impl = new Mgf1Generator();
			try
			{
				impl.g(mgf);
			}
			catch (Exception)
			{
			}

			byte[] buffer5 = impl.E(buffer4, num5);


			for (int i = 0; i < num5; i++)
			{
				block[i] = (byte) (block[i] ^ buffer5[i]);
			}

			// Clears the same top bits in the unmasked block, for example with mask 0x7f when num3
			// is 7.
			if (num3 > 0)
			{
				block[0] = (byte) (block[0] & ((byte) (0xff >> (8 - num3))));
			}



			// Skips zeros, stopping before the last byte. The byte reached must be 0x01, and the
			// post-increment leaves index at the salt.
			int index = 0;
			while ((index < (num5 - 1)) && (block[index] == 0))
			{
				index++;
			}


			if (block[index++] != 1)
			{
				return false;
			}



			// With a positive salt size, the bytes left must be exactly the salt. With zero there
			// is no length check and the salt is empty.
			if ((ppSaltSize > 0) && ((num5 - index) != ppSaltSize))
			{
				return false;
			}



			byte[] rgbData = new byte[ppSaltSize];
			Array.Copy(block, num5 - ppSaltSize , rgbData, 0, ppSaltSize);



			// The TransformBlock output buffers serve only as scratch. The digest of the three
			// inputs is read from algorithm.Hash after TransformFinalBlock.
			byte[]  tbl = new byte[8];

			byte[]  expectedHash = new byte[length];
			algorithm.Initialize();

			algorithm.TransformBlock(tbl, 0, tbl.Length, expectedHash, 0);
			algorithm.TransformBlock(rgbHash, 0, rgbHash.Length, expectedHash, 0);
			algorithm.TransformFinalBlock(rgbData, 0, rgbData.Length);

			expectedHash = algorithm.Hash;


			for (int i = 0; i < buffer4.Length; i++)
			{
				if (buffer4[i] != expectedHash[i])
				{
					return false;
				}
			}

			return true;
		}



		/// <summary>
		/// Recovers the block with encPKCS and re-pads it to keySize. It checks 00 01, the FF run,
		/// the zero and prefix unless the marker is used, and finally the hash.
		/// </summary>
		private bool VerifyPKCS1Signature(byte[] rgbHash, byte[] rgbOID, byte[] rgbSignature)
		{
			if (rgbHash == null)
			{
				throw new ArgumentNullException("rgbHash");
			}

			if (rgbSignature == null)
			{
				throw new ArgumentNullException("rgbSignature");
			}

			if (rgbHash.Length != rgbOID[rgbOID.Length - 1])
			{
				throw new CryptographicException("Invalid hash size.");
			}

			if (modulus == null)
			{
				throw new CryptographicException("RSA parameters not set.");
			}

			int keySize = (modulus.R() + 7) /8;
			if (keySize < (rgbOID.Length + rgbHash.Length + 11)) 
			{
				throw new CryptographicException("RSA key too short to decrypt message.");
			}

			byte[] temp = encPKCS(rgbSignature);
			temp = pubpkcv(temp, keySize);
			if (temp[0] != 0 || temp[1] != 1)
			{
				return false;
			}


			// length marks the end of the FF run. For keySize 128, a 15-byte prefix and a 20-byte
			// hash it is 92, so indices 2..91 must be FF, 92 zero, and the prefix starts at 93,
			// matching pkcsSign.
			int length = keySize - rgbOID.Length - rgbHash.Length - 1;
			int index = 2;
			while (index < length)
			{
				if (temp[index] != 0xff)
				{
					return false;
				}

				index++;
			}

			if (rgbOID != MD5SHA1HashOID)
			{
				if (temp[length++] != 0)
				{
					return false;
				}

				for (int i = 0; i < rgbOID.Length; i++)
				{
					if (temp[length + i] != rgbOID[i])
					{
						return false;
					}
				}
			}
			else
			{
				// For the marker, neither a zero nor a prefix is compared. length only advances,
				// so the hash is read from keySize-h, where pkcsSign writes it.
				length++;
			}


			length += rgbOID.Length;
			for (index = 0; index < rgbHash.Length; index++)
			{
				if (temp[length] != rgbHash[index])
				{
					return false;
				}

				length++;
			}


			return true;
		}


		/// <summary>
		/// Hashes rgbHash with the given algorithm, then verifies against that algorithm's prefix.
		/// </summary>
		public bool VerifyMessage(byte[] rgbHash, Object haa, byte[] rgbSignature)
		{
			HashAlgorithm temp = GetHashFromArg(haa);
            byte[] rgbOID = GetHashOID(temp);

            bool r = VerifyPKCS1Signature(temp.ComputeHash(rgbHash), rgbOID, rgbSignature);
            return r;
		}

		/// <summary>
		/// Selects PKCS#1 v1.5. busy is passed both as hash name and as mgf, and only the PSS path
		/// reads the mgf.
		/// </summary>
		public bool VerifyDigest(byte[] rgbHash, string busy, byte[] rgbSignature)
		{
			bool r = VerifyDigestWithOptions(rgbHash, busy, rgbSignature, false, busy, 0);
			return r;
		}

		public bool VerifyDigestWithOptions(byte[] rgbHash, String busy, byte[] rgbSignature, bool fOAEP, String mgf, int pcSaltSize)
		{
			// fOAEP selects PSS here, with busy resolved through GetHashFromArg. Otherwise busy
			// picks the PKCS#1 prefix.
			if (fOAEP) 
			{
				return PSSSignatureVerification(rgbHash, busy, mgf, rgbSignature, pcSaltSize);
			}

			byte[] temp = GetOIDFromHashName(busy);
			bool re = (VerifyPKCS1Signature(rgbHash, temp, rgbSignature));
            return re;
		}

		/// <summary>
		/// Loops until modulus.R() equals KeySizeValue and privateExponent fills KeySizeValue/8
		/// bytes. Each pass draws p and q at half the size from CryptoRandom, swaps them when
		/// p.JP(q) is negative, then derives modulus, privateExponent, dp, dq and inverseQ.
		/// </summary>
		private void genKeyPair()
		{
			this.exponent = new BigIntegerBytes("65537");
			Random ld = new CryptoRandom();
			while (true)
			{
				this.p = new BigIntegerBytes(this.KeySizeValue / 2, 100, ld);
				this.q = new BigIntegerBytes(this.KeySizeValue / 2, 100, ld);
				if (this.p.JP(this.q) < 0)
				{
					BigIntegerBytes newnode = this.p;
					this.p = this.q;
					this.q = newnode;
				}
				this.modulus = this.p.B(this.q);

				// A modulus whose R() misses KeySizeValue, such as 1023 for 1024, is discarded and
				// both values are redrawn.
				if (this.modulus.R() != this.KeySizeValue)
				{
					continue;
				}

				BigIntegerBytes pMinusOne = this.p.P(BigIntegerBytes.A);
				BigIntegerBytes qMinusOne = this.q.P(BigIntegerBytes.A);
				BigIntegerBytes phi = pMinusOne.B(qMinusOne);
				this.privateExponent = this.exponent.a(phi);

				this.dp = this.exponent.a(pMinusOne);
				this.dq = this.exponent.a(qMinusOne);
				this.inverseQ = this.q.a(this.p);


				// Also redraws when privateExponent.R() rounds up to a byte count other than
				// KeySizeValue/8, which is 128 for 1024.
				if (((this.privateExponent.R() + 7) / 8) != (this.KeySizeValue / 8))
				{
					continue;
				}
				break;
			}
		}

		public override String SignatureAlgorithm
		{
			get
			{
				String  internalName = "RSA-PKCS1-KeyEx";
				return internalName;
			}
		}

		public override String KeyExchangeAlgorithm
		{
			get
			{
				String  internalName = "http://www.w3.org/2000/09/xmldsig#rsa-sha1";
				return internalName;
			}
		}

		/// <summary>
		/// The finalizer calls Dispose(false), and that override releases nothing.
		/// </summary>
		~ManagedRsa()
		{
			Dispose(false);
		}

		protected override void Dispose(bool disposing)
		{
			// Nothing.
		}

		// Random source backed by a cryptographic generator, used for prime generation.
		private sealed class CryptoRandom : Random
		{
			/// <summary>
			/// Each instance owns its own generator.
			/// </summary>
			private readonly RandomNumberGenerator generator = new RNGCryptoServiceProvider();

			/// <summary>
			/// Keeps the top 53 bits of eight generator bytes and divides them by 2^53. The result
			/// lies in [0, 1) and is always a multiple of 2^-53.
			/// </summary>
			protected override double Sample()
			{
				byte[] buffer = new byte[8];
				generator.GetBytes(buffer);
				return (BitConverter.ToUInt64(buffer, 0) >> 11) / (double)(1UL << 53);
			}

			public override int Next()
			{
				// Because Sample stays below 1, the result lies in [0, int.MaxValue).
				return (int)(Sample() * int.MaxValue);
			}

			public override int Next(int minValue, int maxValue)
			{
				// The difference maxValue - minValue is taken as long before scaling.
				return minValue + (int)(Sample() * ((long)maxValue - minValue));
			}

			public override void NextBytes(byte[] buffer)
			{
				// Fills the whole buffer directly from the generator, bypassing Sample.
				generator.GetBytes(buffer);
			}
		}
	}
}

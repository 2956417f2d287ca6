/*
 * Loads keys and certificates from several encodings into an in-memory store, then answers
 * certificate and key lookups over it. LoadKeyData records the password and format code and calls
 * ParseStoreData. That method first tries record-based parsing through CryptoUtil.R's reader and
 * otherwise picks a branch by format code, filling the shared Entries list and the CurrentKey and
 * PublicKeyData fields. When a load adds no certificate but yields a key with parameters, a
 * self-signed record is generated so that lookups still find an entry. The search, export and
 * chain methods read only those fields. CurrentKey or PublicKeyData take priority over
 * certificates in several of them.
 */
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace QueryEngine
{
	/// <summary>
	/// The store keeps state across loads: each load appends to Entries and may replace CurrentKey,
	/// and nothing here clears either, so a second LoadKeyData call adds to what the first one
	/// left.
	/// </summary>
	internal class CertificateStore2:CryptoSettings, ICertificateStore
	{
		/// <summary>
		/// These kind codes are compared with KeyParserBase.GetKind(). GetKeyType also returns
		/// Unknown when certificates exist without a key, and None when the store is empty.
		/// </summary>
		private const int KeyTypeUnknown = -1;
		private const int KeyTypeNone = 0;
		private const int KeyTypeRsa = 1;
		private const int KeyTypeDsa = 2;
		private const int KeyTypeEc = 3;

        /// <summary>
        /// Holds the key from the latest parse. For record-based text, each non-certificate record
        /// overwrites it, so the last one wins. When set, it takes priority in GetKeyMaterial and
        /// FindPublicKeyInfo.
        /// </summary>
        protected internal KeyParserBase CurrentKey = null;
        /// <summary>
        /// Passed as the name to every key object built during parsing. It is not assigned in this
        /// class, so keys get the empty name unless it is set before loading.
        /// </summary>
        protected internal string KeyName = "";
		/// <summary>
		/// Read by ParseStoreData. A non-empty value also makes unlabelled records count as
		/// private.
		/// </summary>
		protected internal string Password = "";
		/// <summary>
		/// Certificate entries in load order. Each StoreEntry keeps the parsed record in U and its
		/// subject in A, and X marks an entry generated from a key rather than loaded.
		/// </summary>
		protected internal NodeList Entries = new NodeList();
		protected internal string SubjectName = "";
        protected internal int FormatCode = 0;
		/// <summary>
		/// Receives the output of details.p() from the latest SearchCertificate call.
		/// </summary>
		protected internal byte[] ResultData = CryptoSettings.X;
        protected internal byte[] DataBuffer = CryptoSettings.X;
		/// <summary>
		/// Set only when a public key is parsed. Once it is non-empty, SearchCertificate describes
		/// this key instead of any matching certificate.
		/// </summary>
		protected internal byte[] PublicKeyData = CryptoSettings.X;
		/// <summary>
		/// Holds the converted input text, kept only for format codes that go through
		/// CryptoUtil.RT. ClearSource drops it.
		/// </summary>
		protected internal string SourceText = null;
		
		protected internal CertificateStore2():base(new System.Object())
		{
		}
		
		/// <summary>
		/// Order matters: Password is stored before parsing because ParseStoreData reads it while
		/// classifying and opening keys. Failures surface as CryptoException, possibly after
		/// earlier records of the same input were already added.
		/// </summary>
		public virtual void  LoadKeyData(int format, byte[] data, string password)
		{
			Password = password;
			FormatCode = format;
			ParseStoreData(format, data);
		}
		
		public virtual void  ClearSource()
		{
		    this.SourceText = null;
        }


        private void  ParseStoreData(int format, byte[] data)
		{
			// Format codes 6, 8, 13, 14 and 16 parse the converted text as it is. Every other code
			// first keeps the text in SourceText and reworks it through CryptoUtil.RT and
			// ByteConverter.RE. This also replaces the data bytes that the format-specific
			// branches below use.
			string text = ByteConverter.RZ(data);
			if (format != 6 && format != 8 && format != 13 && format != 14 && format != 16)
			{
				this.SourceText = text;
				data = CryptoUtil.RT(text);
				text = ByteConverter.RE(data);
			}
			// If ByteConverter.lg returns true for the text, parsing stops with nothing added and
			// no self-signed entry.
			if (ByteConverter.lg(text))
			{
				return ;
			}
			// The count is taken before parsing so that the self-signed fallback at the end reacts
			// only to this load's additions.
			int initialCount = Entries.n();
			// This is the first choice for every format: if CryptoUtil.R's reader finds a record,
			// each record is handled in turn and the format-specific branches are skipped.
			RecordReader reader = CryptoUtil.R.r(text);
			if (reader.q())
			{
				do 
				{
					// Groups are read by position: group 3 is tested as the label, groups 5 and 7
					// as the type and class words, group 8 is parsed as headers and group 9 as the
					// content.
					string body = reader.e(0);
					string label = reader.e(3);
					string keyType = reader.e(5);
					string keyClass = reader.e(7);
					string headers = reader.e(8);
					string content = reader.e(9);
					// For an unlabelled record, codes 6 to 9 fail, and codes 13 and 10 build an
					// SSH2 type from the class group before that group is replaced. For example,
					// code 13 with a password gives keyType "SSH2 " plus the original class, and
					// keyClass PRIVATE.
					if (label == null || label.Length == 0)
					{
						switch (format)
						{
							
							case 6: 
							case 7: 
							case 8: 
							case 9: 
								throw new CryptoException(271, "Cannot open certificate store: public key encoding method is unknown.");
							
							case 13: 
							case 10: 
								keyType = "SSH2 " + keyClass;
								break;
							}
						if (Password != null && Password.Length > 0)
						{
							keyClass = "PRIVATE";
						}
						else
						{
							keyClass = "PUBLIC";
						}
					}
					// Certificate records join Entries and skip key handling. Inside a do-while,
					// continue still evaluates reader.o(), so iteration goes on to the next
					// record.
					if (label != null && TextUtil.e(label, "CERTIFICATE"))
					{
						StoreEntry entry = new StoreEntry();
						entry.U = ParseCertificate(CryptoUtil.RE(ByteConverter.lX(content)));
						entry.A = GetSubject(entry.U);
						Entries.Add(entry);
						continue;
					}
					// A public-class record keeps group 0, converted, in PublicKeyData, which
					// later switches SearchCertificate into key mode.
					if (ByteConverter.wn(keyClass, "PUBLIC"))
					{
						PublicKeyData = ByteConverter.lX(body);
					}
					// Each non-certificate record replaces CurrentKey, so with several key records
					// only the last one survives.
					CurrentKey = ParseKeyText(content, Password, headers, keyClass, keyType, KeyName);
				}
				while (reader.o());
			}
			else if (format == 8 || format == 9)
			{
				// When no records are found, codes 8 and 9 treat the bytes as one certificate and
				// rewrap any CryptoException as 271 "Invalid certificate".
				try
				{
					StoreEntry entry = new StoreEntry();
					entry.U = ParseCertificate(CryptoUtil.RE(data));
					entry.A = GetSubject(entry.U);
					Entries.Add(entry);
				}
				catch (CryptoException ex)
				{
					throw new CryptoException(ex, 271, "Invalid certificate.");
				}
			}
			else if (format == 13 || format == 10)
			{
				// Codes 13 and 10 try CryptoUtil.J's reader. On a match, group 6 replaces data;
				// otherwise the bytes are used unchanged as the public key.
				reader = CryptoUtil.J.r(text);
				if (reader.q())
				{
					text = reader.e(6);
					data = ByteConverter.lI(text);
				}
				PublicKeyData = data;
				CurrentKey = ParseKey(data, "", "", "PUBLIC", "SSH2 PUBLIC", KeyName);
			}
			else if (format == 14 || format == 15)
			{
				// Codes 14 and 15 need a match from CryptoUtil.g's reader, whose groups
				// ParsePuttyKey reads; no match is an error.
				reader = CryptoUtil.g.r(text);
				if (reader.q())
				{
					CurrentKey = ParsePuttyKey(reader, Password, KeyName);
				}
				else
				{
                    throw new CryptoException(271, "Cannot open certificate store: PPK encoding method is unknown.");
				}
			}
			else if (format == 16 || format == 17)
			{
				// Codes 16 and 17 need one of the three element names somewhere in the text before
				// an XML document is built. The walk fills Entries directly and collects keys
				// separately.
				if (text.IndexOf("DSAKeyValue") < 0 && text.IndexOf("RSAKeyValue") < 0 && text.IndexOf("X509Data") < 0)
				{
					throw new CryptoException(271, "Cannot open certificate store: XML encoding method is unknown.");
				}
				DocumentContext document = new DocumentContext(null, new System.Object());
				document.j(true);
				document.q(text);
				NodeList keys = new NodeList();
				ParseXmlKeys(document.dxy, KeyName, Entries, keys);
				// A document with a marker name but no usable element still fails here.
				// Entries.n() counts all entries, so entries from an earlier load also pass this
				// test.
				if (Entries.n() <= 0 && keys.n() <= 0)
				{
					throw new CryptoException(271, "Cannot open certificate store: XML encoding method is unknown.");
				}
				if (keys.n() > 0)
				{
                    // Only the first key found in document order becomes CurrentKey.
                    CurrentKey = (KeyParserBase)keys.U(0);
				}
			}
            else if (format == 7 || format == 6)
            {
                try
                {
                    // Codes 7 and 6 also take the bytes as one certificate, but they report any
                    // failure with the generic store message and drop the original exception.
                    StoreEntry entry = new StoreEntry();
                    entry.U = ParseCertificate(CryptoUtil.RE(data));
                    entry.A = GetSubject(entry.U);
                    Entries.Add(entry);
                }
                catch (CryptoException)
                {
                    String message = "Cannot open certificate store: could not read store data.";
                    throw new CryptoException(271, message);
                }
            }
            else
            {
                // Any other code that yielded no records is rejected.
                String message = "Cannot open certificate store: could not read store data.";
                throw new CryptoException(271, message);
            }
			// This is the fallback when this load added no certificate but the key exposes
			// parameters. A self-signed record is generated so that the search and chain methods
			// still have an entry, and X marks it as generated.
			if (Entries.n() == initialCount && CurrentKey != null && CurrentKey.GetParameters() != null)
			{
				StoreEntry entry = new StoreEntry();
				entry.U = CreateSelfSignedRecord(CurrentKey);
				String encoded = ByteConverter.RP(GetRawBytes(entry.U));
				entry.A = GetSubject(entry.U);
				entry.X = true;
				Entries.Add(entry);
			}
		}
		
		/// <summary>
		/// The constructor is chosen by kind: DSA and EC explicitly, and RSA for every other kind,
		/// including unknown ones. Parameters and context are cast to that algorithm's types, so a
		/// key of another kind fails with InvalidCastException. A CryptographicException from
		/// CryptoUtil.i is wrapped as CryptoException.
		/// </summary>
		private static CertificateRecord CreateSelfSignedRecord(KeyParserBase key)
		{
			CertificateRecord record = new CertificateRecord();

			Object keyObject = null;

			if (key.GetKind() == KeyTypeDsa)
			{
				keyObject = CryptoUtil.U((DsaPublicValue) key.GetParameters(), (DsaPrivateValue)key.GetContext());
			} 
			else if (key.GetKind() == KeyTypeEc)
			{
				keyObject = CryptoUtil.j((EcPublicPoint)key.GetParameters(), (EcPrivateValue) key.GetContext());
			}
			else
			{
				keyObject = CryptoUtil.B((RsaPublicPart)key.GetParameters(), (RsaPrivatePart) key.GetContext());
			}

			try
			{
				// The subject is "CN=pem_key_" followed by the value of ByteConverter.L(). The
				// remaining arguments, including "SHA1", are passed as given.
				record.p = CryptoUtil.i(keyObject, "CN=pem_key_" + ByteConverter.L(), 1, 0, 365, null, null, "SHA1");
			}
			catch (System.Security.Cryptography.CryptographicException ex)
			{
				throw new CryptoException(ex);
			}
			return record;
		}
		
		private static CertificateRecord ParseCertificate(byte[] data)
		{
			CertificateRecord record = new CertificateRecord();
			record.V(data);
			return record;
		}
		
		/// <summary>
		/// Performs a depth-first walk. X509Data, RSAKeyValue and DSAKeyValue nodes are consumed
		/// without looking deeper, and any other node recurses into each child in order. Keys and
		/// certificates are therefore collected in document order. A null node ends the branch.
		/// </summary>
		private static void  ParseXmlKeys(NavigatorNode node, string keyName, NodeList certificates, NodeList keys)
		{
			if (node == null)
			{
				return ;
			}
            if (node.MatchesName("X509Data"))
            {
                // An X509Data node without an X509Certificate child adds nothing.
                NavigatorNode certificateNode = node.FindChild("X509Certificate");
                if (certificateNode != null)
                {
                    StoreEntry entry = new StoreEntry();
                    entry.U = ParseCertificate(ByteConverter.RK(certificateNode.GetText()));
                    entry.A = GetSubject(entry.U);
                    certificates.Add(entry);
                }
            }
            else if (node.MatchesName("RSAKeyValue"))
            {
                // Children are matched by name and unknown ones are ignored. A missing child
                // leaves its field null, and a repeated child overwrites the earlier value. A key
                // is added even if no field was found.
                RSAParameters rsaParameters = new RSAParameters();
                int index;
                for (index = 0; index < node.GetChildCount(); index++)
                {
                    NavigatorNode child = node.GetChildAt(index);
                    if (child.MatchesName("Modulus"))
                    {
                        rsaParameters.Modulus = ByteConverter.RK(child.GetText());
                    }
                    else if (child.MatchesName("Exponent"))
                    {
                        rsaParameters.Exponent = ByteConverter.RK(child.GetText());
                    }
                    else if (child.MatchesName("D"))
                    {
                        rsaParameters.D = ByteConverter.RK(child.GetText());
                    }
                    else if (child.MatchesName("P"))
                    {
                        rsaParameters.P = ByteConverter.RK(child.GetText());
                    }
                    else if (child.MatchesName("Q"))
                    {
                        rsaParameters.Q = ByteConverter.RK(child.GetText());
                    }
                    else if (child.MatchesName("DP"))
                    {
                        rsaParameters.DP = ByteConverter.RK(child.GetText());
                    }
                    else if (child.MatchesName("DQ"))
                    {
                        rsaParameters.DQ = ByteConverter.RK(child.GetText());
                    }
                    else if (child.MatchesName("InverseQ"))
                    {
                        rsaParameters.InverseQ = ByteConverter.RK(child.GetText());
                    }
                }
                keys.Add(new RsaParametersKey(rsaParameters, keyName));
            }
            else if (node.MatchesName("DSAKeyValue"))
            {
                // DSA children follow the same rule for P, Q, G, Y and X.
                DSAParameters dsaParameters = new DSAParameters();
                int index;
                for (index = 0; index < node.GetChildCount(); index++)
                {
                    NavigatorNode child = node.GetChildAt(index);
                    if (child.MatchesName("P"))
                    {
                        dsaParameters.P = ByteConverter.RK(child.GetText());
                    }
                    else if (child.MatchesName("Q"))
                    {
                        dsaParameters.Q = ByteConverter.RK(child.GetText());
                    }
                    else if (child.MatchesName("G"))
                    {
                        dsaParameters.G = ByteConverter.RK(child.GetText());
                    }
                    else if (child.MatchesName("Y"))
                    {
                        dsaParameters.Y = ByteConverter.RK(child.GetText());
                    }
                    else if (child.MatchesName("X"))
                    {
                        dsaParameters.X = ByteConverter.RK(child.GetText());
                    }
                }
                keys.Add(new DsaParametersKey(dsaParameters, keyName));
            }
            else
            {
                int index;
                for (index = 0; index < node.GetChildCount(); index++)
                {
                    ParseXmlKeys(node.GetChildAt(index), keyName, certificates, keys);
                }
            }
		}
		
		/// <summary>
		/// Groups 3, 6 and 8 hold the encryption name and the public and private parts. The private
		/// part goes through CryptoUtil.r with the password and that name before the algorithm is
		/// known. The first value from the public reader then selects RSA or DSA, and anything else
		/// is rejected.
		/// </summary>
		private static KeyParserBase ParsePuttyKey(RecordReader reader, string password, string keyName)
		{
			string encryption = reader.e(3);
			string publicBlob = reader.e(6);
			string privateBlob = reader.e(8);
			DerSequenceReader privateReader = new DerSequenceReader(CryptoUtil.r(CryptoUtil.RE(ByteConverter.lX(privateBlob)), password, encryption));
			DerSequenceReader publicReader = new DerSequenceReader(CryptoUtil.RE(ByteConverter.lX(publicBlob)));
			string algorithm = "";
			try
			{
				// A failure on the first value is reported as badly encoded data.
				algorithm = publicReader.tW();
			}
			catch (CryptoException ex)
			{
				String message = "Cannot open certificate store: unknown key structure. Please verify that the PEM data is correctly encoded.";
				throw new CryptoException(ex, 271, message);
			}
			if (TextUtil.e(algorithm, "ssh-rsa"))
			{
				return new RsaCrtPrivateKeyFields(publicReader, privateReader, keyName);
			}
			if (TextUtil.e(algorithm, "ssh-dss"))
			{
				return new DsaCompositeKey(publicReader, privateReader, keyName);
			}
            throw new CryptoException(271, "Cannot open certificate store: unrecognized SSH public key algorithm.");
		}
		
		private static KeyParserBase ParseKeyText(string content, string password, string headers, string keyClass, string keyType, string keyName)
		{
			KeyParserBase key = ParseKey(ByteConverter.lX(content), password, headers, keyClass, keyType, keyName);
			return key;
		}
		
		/// <summary>
		/// Dispatches on the type text: SSH2 encrypted private, SSH2 public, then labelled private
		/// and public types. Headers are scanned first so that a DEK-Info line can supply the
		/// cipher and IV. Every branch that ends without a key reaches the throw at the end.
		/// </summary>
		private static KeyParserBase ParseKey(byte[] data, string password, string headers, string keyClass, string keyType, string keyName)
		{
			byte[] iv = null;
			string cipher = null;
			// A class matching PRIVATE selects the private branch for non-SSH2 types; a null class
			// counts as public.
			bool isPrivate = keyClass != null && TextUtil.e(keyClass, "PRIVATE");
			KeyParserBase key = null;
			if (headers != null && headers.Length > 0)
			{
				RecordReader headerReader = CryptoUtil.ebo.r(headers);
				if (headerReader.q())
				{
					do 
					{
						string headerName = headerReader.e(1);
						string headerValue = headerReader.e(2);
						if (headerValue != null && headerValue.Length > 0)
						{
							headerValue = headerValue.Trim();
							if (TextUtil.e(headerName, "DEK-Info"))
							{
								// The DEK-Info value is split on commas: part 0 becomes the cipher
								// name, and part 1 is converted into the IV.
								String[] parts = ByteConverter.p(headerValue, ",", true);
								cipher = parts[0];
								iv = ByteConverter.U(8, ByteConverter.lX(parts[1]));
							}
						}
					}
					while (headerReader.o());
				}
			}
			// Content goes through CryptoUtil.RE before any branch, so every format below works on
			// its result.
			data = CryptoUtil.RE(data);
			if (TextUtil.e(keyType, "SSH2 ENCRYPTED PRIVATE"))
			{
				DerSequenceReader reader = new DerSequenceReader(data);
				// The first value must equal a fixed constant, or the data is rejected. The next
				// values are taken, in order, as a block length, the algorithm text, the cipher
				// name and the payload.
				if (reader.tP() != 1064303083)
				{
					String message = "Cannot open certificate store: invalid header in \"" + keyType + "\" data.";
					throw new CryptoException(271, message);
				}
				int blockLength = reader.tP();
                String algorithm = reader.tW();
				cipher = reader.tW();
				data = reader.tg();
				// The payload goes to CryptoUtil.F with the password and the cipher name read from
				// the data, with no IV.
				data = CryptoUtil.F(data, password, cipher, null, true);
				// The algorithm text is lowercased and prefix-matched, so only its leading words
				// decide. No match leaves key null and reaches the final throw.
				algorithm = algorithm.ToLower();
				if (algorithm.StartsWith("if-modn{sign{rsa"))
				{
					key = new RsaPrivateKeyFields(data, keyName);
				}
				else if (algorithm.StartsWith("dl-modp{sign{dsa"))
				{
					key = new DsaPrivateKeyFields(data, keyName);
				}
				else if (algorithm.StartsWith("ec-modp"))
                {
                    key = new EcPrivateKeyNamedCurve(data, keyName);
                }
		    }
			else if (TextUtil.e(keyType, "SSH2 PUBLIC"))
			{
				// The first value names the algorithm. Any ecdsa-sha2- prefix is accepted, and the
				// curve is left to EcNamedCurveKey.
				DerSequenceReader reader = new DerSequenceReader(data);
				String algorithm = "";
				try
				{
					algorithm = reader.tW();
				}
				catch (CryptoException ex)
				{
					String message = "Cannot open certificate store: unknown key structure. Please verify that the PEM data is correctly encoded.";
					throw new CryptoException(ex, 271, message);
				}
				if (TextUtil.e(algorithm, "ssh-rsa"))
				{
					key = new RsaPublicKeyFields(reader, keyName);
				}
				else if (TextUtil.e(algorithm, "ssh-dss"))
				{
					key = new DsaPublicKeyFields(reader, keyName);
				}
                else if (algorithm.StartsWith("ecdsa-sha2-"))
                {
                    key = new EcNamedCurveKey(reader, keyName);
                }
                else
                {
                    string message = "Cannot open certificate store: unrecognized SSH public key algorithm.";
                    throw new CryptoException(271, message);
                }
			}
			else
			{
				if (isPrivate)
				{
					// Because && binds tighter than ||, this holds when there is no DEK cipher or
					// IV and the type is exactly PRIVATE or ENCRYPTED PRIVATE. For example, "RSA
					// PRIVATE" without headers fails the test. Since it is not OPENSSH PRIVATE, it
					// reaches CryptoUtil.F with a null cipher and IV.
					if (!((cipher != null) || (iv != null) || !TextUtil.e(keyType, "ENCRYPTED PRIVATE") && !TextUtil.e(keyType, "PRIVATE")))
					{
						key = ParsePkcs8Key(data, false, TextUtil.e(keyType, "ENCRYPTED PRIVATE"), password, keyName);
					}
					else if (TextUtil.e(keyType, "OPENSSH PRIVATE"))
					{
						// This branch is reachable only when no DEK-Info header gave a cipher or
						// IV.
						key = ParseOpenSshKey(data, password, keyName);
					}
					else
					{
						// Only the three labelled types below use the output; other labels leave
						// key null.
						data = CryptoUtil.F(data, password, cipher, iv, false);
						if (TextUtil.e(keyType, "RSA PRIVATE"))
						{
							key = new EncryptedRsaKey(data, keyName);
						}
						else if (TextUtil.e(keyType, "DSA PRIVATE"))
						{
							key = new DsaEncryptedKey(data, keyName);
						}
						else if (TextUtil.e(keyType, "EC PRIVATE"))
						{
							key = new EcPublicKeyDer(data, keyName);
						}
					}
				}
				else
				{
					// Public labels take no password. A plain PUBLIC label defers to
					// ParsePublicKeyInfo, which learns the algorithm from the OID.
					if (TextUtil.e(keyType, "RSA PUBLIC"))
					{
						key = new RsaPkcs8Key(data, keyName);
					}
					else if (TextUtil.e(keyType, "DSA PUBLIC"))
					{
						key = new DsaPkcs8Key(data, keyName);
					}
					else if (TextUtil.e(keyType, "EC PUBLIC"))
					{
						key = new EcSubjectPublicKeyInfo(data, keyName);
					}
					else if (TextUtil.e(keyType, "PUBLIC"))
					{
						key = ParsePublicKeyInfo(data, keyName);
					}
				}
			}
			// This also catches public keys with unmatched labels and OpenSSH keys that return
			// null, so the message names a private key format even for public input.
			if (key == null)
			{
				String message = "Cannot open certificate store: the private key format is unknown.";
				throw new CryptoException(271, message);
			}
			return key;
		}
		
		/// <summary>
		/// Fills key and iv only when kdfName matches bcrypt; otherwise both arrays keep what the
		/// caller put in them. The password is hashed once with SHA-512. For each counter, the salt
		/// plus a 4-byte big-endian counter is hashed, and HashMixer.t mixes it with the password
		/// hash into a 32-byte block. Then rounds-1 further hash-and-mix steps are XORed into that
		/// block.
		/// </summary>
		internal static void  DeriveBcryptKey(string password, string kdfName, byte[] salt, int rounds, byte[] key, byte[] iv)
		{
			if (ByteConverter.wn(kdfName, "bcrypt"))
			{
				byte[] output = new byte[48];
				byte[] block = new byte[32];
				byte[] temp = new byte[32];
				// Trace for 48 bytes: stride = (48+31)/32 = 2 and blockCount = (48+1)/2 = 24.
				// Counter 1 writes block bytes 0 to 23 to the even positions 0 to 46, and
				// remaining drops to 24. Counter 2 writes them to the odd positions 1 to 47,
				// remaining reaches 0, and the loop ends.
				int remaining = 48;
				int stride = (remaining + 32 - 1) / 32;
				int blockCount = (remaining + stride - 1) / stride;
				int totalLength = remaining;
				System.Security.Cryptography.HashAlgorithm hash =  ByteFormat.L("sha512");
				hash.Initialize();
				byte[] passwordBytes = ByteConverter.lX(password);
				hash.TransformFinalBlock(passwordBytes, (int) (0), passwordBytes.Length);
				byte[] passwordHash = ByteFormat.F(hash);
				byte[] saltBlock = new byte[salt.Length + 4];
				ArrayUtil.d(salt, 0, saltBlock, 0, salt.Length);
				for (int counter = 1; remaining > 0; counter++)
				{
					saltBlock[salt.Length] =  (byte) ((counter & 0xFF000000) >> 24);
					saltBlock[salt.Length + 1] =  (byte) ((counter & 0x00FF0000) >> 16);
					saltBlock[salt.Length + 2] =  (byte) ((counter & 0x0000FF00) >> 8);
					saltBlock[salt.Length + 3] =  (byte) ((counter & 0x000000FF));
					hash.Initialize();
					hash.TransformFinalBlock(saltBlock, 0, saltBlock.Length);
					byte[] saltHash = ByteFormat.F(hash);
					HashMixer.t(passwordHash, saltHash, block);
					System.Array.Copy(block, 0, temp, 0, temp.Length);
					// A rounds value of 0 or 1 skips this loop, leaving the block as the single
					// first mix.
					for (int round = 1; round < rounds; round++)
					{
						hash.Initialize();
						hash.TransformFinalBlock(temp, 0, temp.Length);
						saltHash = ByteFormat.F(hash);
						HashMixer.t(passwordHash, saltHash, temp);
						for (int index = 0; index < 32; index++)
						{
							block[index] ^= temp[index];
						}
					}
					// used normally equals blockCount. It shrinks only when a position passes the
					// output length, which ends that pass early.
					int used = blockCount;
					blockCount = blockCount > remaining ? remaining : blockCount;
					for (int index = 0; index < blockCount; index++)
					{
						int position = index * stride + (counter - 1);
						if (position >= totalLength)
						{
							used = index;
							break;
						}
						output[position] = block[index];
					}
					remaining -= used;
				}
				// The first key.Length bytes go to key and the bytes from offset 32 go to iv.
				// key.Length must be at most 48 and iv.Length at most 16, or Array.Copy throws;
				// the caller here passes 32 and 16.
				System.Array.Copy(output, 0, key, 0, key.Length);
				System.Array.Copy(output, 32, iv, 0, iv.Length);
			}
		}
		
		/// <summary>
		/// Reads values in the order of the openssh-key-v1 layout: magic, cipher name, KDF name and
		/// options, two integers, the public fields, the private section length, and, after
		/// optional decryption, two integers, the private type and its fields. For ssh-ed25519 and
		/// unlisted types it returns null, which ParseKey then reports as an unknown format.
		/// </summary>
		private static KeyParserBase ParseOpenSshKey(byte[] data, string password, string keyName)
		{
			KeyParserBase key = null;
			try
			{
				byte[] salt = new byte[0];
				byte[] cipherKey = new byte[32];
				byte[] iv = new byte[16];
				int rounds = 0;
				DerSequenceReader reader = new DerSequenceReader(data);
				string magic = reader.C();
				if (!TextUtil.e(magic, "openssh-key-v1"))
				{
					throw new CryptoException("Error decoding MAGIC.");
				}
				// The cipher name is consumed and not used. Decryption below uses AES-CBC with a
				// 32-byte key and a 16-byte IV, chosen by the bcrypt test rather than by this
				// name.
				reader.tW();
				string kdfName = reader.tW();
				// With KDF "none", the options value is consumed; otherwise the options length,
				// the salt and the round count are taken in turn.
				if (TextUtil.e(kdfName, "none"))
				{
					reader.tW();
				}
				else
				{
					reader.tP();
					salt = reader.tg();
					rounds = reader.tP();
				}
				// Two integer values before the public key type are consumed.
				reader.tP();
				reader.tP();
				DeriveBcryptKey(password, kdfName, salt, rounds, cipherKey, iv);
				string publicType = reader.tW();
				// Public fields are skipped per type so that the reader reaches the private
				// section length. A type not listed here skips nothing.
				if (TextUtil.e(publicType, "ssh-rsa"))
				{
					reader.tg();
					reader.tg();
				}
				else if (TextUtil.e(publicType, "ssh-dss"))
				{
					reader.tg();
					reader.tg();
					reader.tg();
					reader.tg();
				}
				else if (TextUtil.e(publicType, "ecdsa-sha2-nistp256"))
				{
					reader.tW();
					reader.tg();
				}
				else if (TextUtil.e(publicType, "ssh-ed25519"))
				{
					reader.tg();
				}
				int privateLength = reader.tP();
				// Only bcrypt triggers decryption. With PaddingMode.None, privateLength must be a
				// multiple of the 16-byte AES block.
				if (ByteConverter.wn(kdfName, "bcrypt"))
				{
					System.Security.Cryptography.SymmetricAlgorithm cipher = null;
					try
					{
						cipher = ByteFormat.o("aes");
					}
					catch (System.Exception cipherError)
					{
						throw new CryptoException(271, CryptoException.e(cipherError));
					}
					ByteFormat.a(cipher, System.Security.Cryptography.CipherMode.CBC);
					ByteFormat.V(cipher, System.Security.Cryptography.PaddingMode.None);
					
					System.Security.Cryptography.ICryptoTransform decryptor = cipher.CreateDecryptor(cipherKey, iv);
					byte[] decrypted = decryptor.TransformFinalBlock(reader.Ei(privateLength), 0, privateLength);
					reader.S();
					reader.t(decrypted, 0, decrypted.Length);
				}
				// Two values ahead of the private key type are consumed.
				reader.tP();
				reader.tP();
				string privateType = reader.tW();
				if (TextUtil.e(privateType, "ssh-rsa"))
				{
					// RSA fields arrive as modulus, exponent, D, InverseQ, P and Q. DP and DQ are
					// not read and stay null.
					key = new RsaParametersKey(new RSAParameters()
					{
						Modulus = reader.tg(),
						Exponent = reader.tg(),
						D = reader.tg(),
						InverseQ = reader.tg(),
						P = reader.tg(),
						Q = reader.tg()
					}, keyName);
				}
				else if (TextUtil.e(privateType, "ssh-dss"))
				{
					key = new DsaParametersKey(new DSAParameters()
					{
						P = reader.tg(),
						Q = reader.tg(),
						G = reader.tg(),
						Y = reader.tg(),
						X = reader.tg()
					}, keyName);
				}
				else if (TextUtil.e(privateType, "ecdsa-sha2-nistp256"))
				{
					// The first value names the curve and is mapped to an OID, which is then used
					// to read the point. The last value becomes the private value.
					String curveOid = Css.CurveOid(reader.tW());
					EcPoint point = Css.DecodePoint(reader.tg(), curveOid);
					BigNumber privateValue = new BigNumber(1, reader.tg());
					key = new Csv(curveOid, point, privateValue, keyName);
				}
				else if (TextUtil.e(privateType, "ssh-ed25519"))
				{
					// The ed25519 fields are consumed but no key is built, so key stays null.
					reader.tg();
					reader.tg();
					reader.tg();
				}
                }
                catch (CryptoException ex)
                {
                    // A CryptoException, including the magic check failure, passes through.
                    // CryptographicException and any other exception become error 271 with the
                    // OpenSSH prefix.
                    throw ex;
				}
				catch (CryptographicException ex)
				{
					throw new CryptoException(271, "Failed to decode OpenSSH private key: " + CryptoException.e(ex));
				}
				catch (System.Exception ex)
				{
					throw new CryptoException(271, "Failed to decode OpenSSH private key: " + CryptoException.e(ex));
				}
				return key;
		}

        /// <summary>
        /// When encrypted, the input is read as a PKCS#8 EncryptedPrivateKeyInfo: the ciphertext
        /// after the algorithm element, the scheme OID, the KDF OID with salt and iteration count,
        /// and the cipher OID with its IV. Only PBES2 with PBKDF2 and DES-EDE3-CBC pass the checks.
        /// CryptoUtil.A then receives the password, salt, "hmacsha1", the iteration count and the
        /// IV. The result is read as a private key info whose second element carries the algorithm
        /// OID.
        /// </summary>
        private static KeyParserBase ParsePkcs8Key(byte[] data, bool decode, bool encrypted, string password, string keyName)
        {
            KeyParserBase key = null;
            DerCodec codec = null;
            try
            {
                // ParseKey passes false here because it already ran CryptoUtil.RE on the data.
                if (decode)
                {
                    data = CryptoUtil.RE(data);
                }
                if (encrypted)
                {
                    codec = new DerCodec(data);
                    data = codec.OpenContentAt(0).ReadBytesAfter(1);
                    string schemeOid = codec.OpenContentAt(0).OpenContentAt(0).ReadOidText();
                    string kdfOid = codec.OpenContentAt(0).OpenContentAt(0).OpenContentAt(1).OpenContentAt(0).ReadOidText();
                    DerCodec kdfParameters = codec.OpenContentAt(0).OpenContentAt(0).OpenContentAt(1).OpenContentAt(0).OpenContentAt(1);
                    byte[] salt = kdfParameters.ReadContentBytes();
                    int iterations = kdfParameters.ReadInteger();
                    DerCodec cipherParameters = codec.OpenContentAt(0).OpenContentAt(0).OpenContentAt(1).OpenContentAt(1);
                    string cipherName = cipherParameters.ReadOidText();
                    byte[] iv = cipherParameters.ReadContentBytes();
                    // The KDF and scheme are checked before the cipher, so an unsupported KDF is
                    // reported ahead of an unsupported cipher.
                    if (!kdfOid.Equals("1.2.840.113549.1.5.12") || !schemeOid.Equals("1.2.840.113549.1.5.13"))
                    {
                        throw new CryptoException(271, "Failed to decode PKCS8 private key: we only support pkcs5PBKDF2 & pkcs5PBES2.");
                    }
                    if (!cipherName.Equals("1.2.840.113549.3.7"))
                    {
                        throw new CryptoException(271, "Failed to decode PKCS8 private key: we only support DES-EDE3-CBC encryption schema.");
                    }
                    cipherName = "DES-EDE3-CBC";
                    data = CryptoUtil.A(data, password, cipherName, salt, false, "hmacsha1", iterations, iv);
                }
                codec = new DerCodec(data);
                codec.TrimToContent();
                string algorithmOid = codec.OpenContentAt(1).ReadOidText();
                // The RSA, DSA and EC public key OIDs select the key class, and the whole data is
                // handed to it.
                if (algorithmOid.Equals("1.2.840.113549.1.1.1"))
                {
                    key = new EncryptedRsaKey(data, keyName);
                }
                else if (algorithmOid.Equals("1.2.840.10040.4.1"))
                {
                    key = new DsaEncryptedKey(data, keyName);
                }
                else if (algorithmOid.Equals("1.2.840.10045.2.1"))
                {
                    key = new EcPrivateKeyInfo(data, keyName);
                }
                else
                {
                    String message = "Cannot open certificate store: unknown algorithm OID: " + algorithmOid;
                    throw new CryptoException(271, message);
                }
            }
            catch (CryptoException ex)
            {
                // This method's own errors pass unchanged; any other exception becomes 271 with
                // the PKCS8 prefix.
                throw ex;
            }
            catch (System.Exception ex)
            {
                throw new CryptoException(271, "Failed to decode PKCS8 private key: " + CryptoException.e(ex));
            }
            return key;
        }
		
		/// <summary>
		/// The algorithm OID is read from the first element after trimming to content, where
		/// ParsePkcs8Key reads the second. The OID-to-class mapping and the error wrapping match
		/// that method.
		/// </summary>
		private static KeyParserBase ParsePublicKeyInfo(byte[] data, string keyName)
		{
			KeyParserBase key = null;
			DerCodec codec = null;
			try
			{
				codec = new DerCodec(data);
				codec.TrimToContent();
				string algorithmOid = codec.OpenContentAt(0).ReadOidText();
				if (algorithmOid.Equals("1.2.840.113549.1.1.1"))
				{
					key = new RsaPkcs8Key(data, keyName);
				}
				else if (algorithmOid.Equals("1.2.840.10040.4.1"))
				{
					key = new DsaPkcs8Key(data, keyName);
				}
				else if (algorithmOid.Equals("1.2.840.10045.2.1"))
				{
					key = new EcSubjectPublicKeyInfo(data, keyName);
				}
				else
				{
					String message = "Cannot open certificate store: unknown algorithm OID: " + algorithmOid;
					throw new CryptoException(271, message);
				}
			}
			catch (CryptoException ex)
			{
				throw ex;
			}
			catch (System.Exception ex)
			{
				throw new CryptoException(271, "Failed to decode public key: " + CryptoException.e(ex));
			}
			return key;
		}
		
		/// <summary>
		/// Both strings must be non-empty for SearchCertificate to use them. Otherwise it falls
		/// back to subject matching with an empty subject.
		/// </summary>
		public virtual CertificateDetails FindCertificate(string issuer, string serialNumber)
		{
            CertificateDetails details = SearchCertificate(issuer, serialNumber, "", null);
			return details;
		}
		
		/// <summary>
		/// An empty subject is a substring of every subject, so the first entry becomes a match.
		/// Only a raw-bytes comparison on a later entry can displace it.
		/// </summary>
		public virtual CertificateDetails FindCertificateByHash(string subject, byte[] hash)
		{
            CertificateDetails details = SearchCertificate("", "", subject, hash);
			return details;
		}
		
		/// <summary>
		/// In issuer/serial mode, the serial is compared case-insensitively with GetThumbprint and
		/// the last match wins. In subject mode, "*" takes the first entry, and an exact or
		/// CryptoUtil.lN-based match ends the scan. A case-insensitive substring match is kept only
		/// if nothing was found earlier, and a ByteConverter.wk hit on the raw bytes replaces the
		/// current choice. ResultData and SubjectName are updated as side effects.
		/// </summary>
		protected internal virtual CertificateDetails SearchCertificate(string issuer, string serialNumber, string subject, byte[] hash)
		{
			StoreEntry found = null;
			for (int index = 0; index < Entries.n(); index++)
			{
				StoreEntry entry = (StoreEntry)Entries.U(index);
				if (issuer.Length > 0 && serialNumber.Length > 0)
				{
					string entryIssuer = GetIssuer(entry.U);
					string entrySerial = GetThumbprint(entry.U);
					if (entryIssuer.Equals(issuer) && entrySerial.ToUpper().Equals(serialNumber.ToUpper()))
					{
						found = entry;
					}
				}
				else
				{
					string entrySubject = GetSubject(entry.U);
					if (subject.Equals("*"))
					{
						found = entry;
						break;
					}
					if (ByteConverter.wn(entrySubject, subject) || ByteConverter.wn(CryptoUtil.lN(entrySubject), CryptoUtil.lN(subject)))
					{
						found = entry;
						break;
					}
					if (found == null && (entrySubject.ToLower().IndexOf(subject.ToLower()) > (- 1) || CryptoUtil.lN(entrySubject).ToLower().IndexOf(CryptoUtil.lN(subject.ToLower())) > (- 1)))
					{
						found = entry;
					}
					if (ByteConverter.wk(hash, GetRawBytes(entry.U)))
					{
						found = entry;
					}
				}
			}
			CertificateDetails details = new CertificateDetails();
			// Key mode has priority: once PublicKeyData is set, the details describe that key and
			// any matched certificate is ignored.
			if (PublicKeyData != null && PublicKeyData.Length > 0)
			{
				details.d(PublicKeyData);
				// Only RSA and DSA set an algorithm name; other kinds leave it unset.
				if (CurrentKey.GetKind() == KeyTypeRsa)
				{
					details.n("RSA_RSA");
				}
				else if (CurrentKey.GetKind() == KeyTypeDsa)
				{
					details.n("X957_DSA");
				}
				byte[] keyBytes = CryptoSettings.X;
				// If CryptoUtil.R's reader finds records in the stored bytes, they go through
				// CryptoUtil.RE; otherwise they go through CryptoUtil.RO. The MD5, SHA1 and SHA256
				// calls then use the result.
				RecordReader reader = CryptoUtil.R.r(ByteConverter.Rm(PublicKeyData));
				if (reader.q())
				{
					keyBytes = CryptoUtil.RE(PublicKeyData);
				}
				else
				{
					keyBytes = CryptoUtil.RO(PublicKeyData);
				}
				details.i(CryptoUtil.L("MD5", keyBytes));
				details.r(CryptoUtil.L("SHA1", keyBytes));
				details.z(CryptoUtil.L("SHA256", keyBytes));
				if (CurrentKey != null)
				{
					details.V(CurrentKey.KeySize());
				}
			}
			else if (found != null)
			{
				// Certificate mode fills every detail from the matched record and also records its
				// subject in SubjectName.
				SubjectName = GetSubject(found.U);
				byte[] raw = GetRawBytes(found.U);
				details.d(raw);
				details.B(this.GetValidFrom(found.U));
				details.U(GetValidTo(found.U));
				details.j(this.GetExtensions(found.U));
				details.L(GetIssuer(found.U));
				details.M(found.A);
				details.n(GetSignatureAlgorithm(found.U));
				details.V(this.GetKeyBitLength(found.U));
				details.e(GetThumbprint(found.U));
				details.o(this.GetKeyUsage(found.U));
				details.W(SubjectName);
				details.i(CryptoUtil.L("MD5", raw));
				details.r(CryptoUtil.L("SHA1", raw));
				details.z(CryptoUtil.L("SHA256", raw));
				details.dd(GetVersion(found.U));
				details.df(found.i);
				details.dc(found.X);
			}
			else
			{
				// Error 272 is raised only when no certificate matched and no key is loaded. With
				// a key but no match, a bare details object is returned.
				if (CurrentKey == null)
				{
					throw new CryptoException(272, "Cannot find specified certificate.");
				}
			}
			ResultData = details.p();
			return details;
		}
		
		public virtual void  ClearStore(string name)
		{
            throw new CryptoException(702, "Not implemented."); // not supported
        }
		
		protected internal byte[] GetRawBytes(CertificateRecord record)
		{
			byte[] raw = ByteConverter.Rc(record.n());
			return raw;
		}
		
		protected internal string GetValidFrom(CertificateRecord record)
		{
			System.DateTime date = CryptoUtil.d(record.p.U.ept.M.dyu, record.p.U.ept.M.j);
			string text = HttpDate.FormatDate(date, "dd-MMM-yyyy HH:mm:ss");
			return text;
		}
		
		protected internal string GetValidTo(CertificateRecord record)
		{
			System.DateTime date = CryptoUtil.d(record.p.U.ept.H.dyu, record.p.U.ept.H.j);
			string text = HttpDate.FormatDate(date, "dd-MMM-yyyy HH:mm:ss");
			return text;
		}
		
		/// <summary>
		/// When the tested flag is false, an empty list is returned rather than null, so callers
		/// can iterate without a null check.
		/// </summary>
		protected internal NodeList GetExtensions(CertificateRecord record)
		{
			NodeList extensions;
			if (record.p.U.epu.E)
			{
				DerBuffer buffer = new DerBuffer();
				buffer.V(record.p.U.epu.K);
				extensions = CryptoUtil.lh(buffer);
			}
			else
			{
				extensions = new NodeList();
			}
			return extensions;
		}
		
		protected internal string GetIssuer(CertificateRecord record)
		{
			string issuer = CryptoUtil.RP(record.p.U.U.K);
			return issuer;
		}
		
		protected internal static string GetPublicKeyAlgorithm(CertificateRecord record)
		{
			string algorithm = CryptoUtil.lA(record.p.U.y);
			return algorithm;
		}
		
		protected internal string GetSignatureAlgorithm(CertificateRecord record)
		{
			string algorithm = CryptoUtil.lP(record.p.U.y);
			return algorithm;
		}
		
		protected internal int GetKeyBitLength(CertificateRecord record)
		{
			int bits = CryptoUtil.lv(record.p.U.y);
			return bits;
		}
		
		/// <summary>
		/// Reads record.p.U.f.K, the value that SearchCertificate compares with a serial number.
		/// Returns its upper-case text left-padded with zeros to at least two characters per byte.
		/// For example, with 3 bytes, a 4-character result gains two leading zeros.
		/// </summary>
		protected internal string GetThumbprint(CertificateRecord record)
		{
			byte[] serial = record.p.U.f.K;
			string text = new BigNumber(1, serial).FN(16).ToUpper();
			for (int length = text.Length; length < serial.Length * 2; length++)
			{
				text = "0" + text;
			}
			return text;
		}
		
		protected internal string GetKeyUsage(CertificateRecord record)
		{
			string usage = record.p.x.eps.X;
			string text = CryptoUtil.ls(usage);
			return text;
		}
		
		protected internal static string GetSubject(CertificateRecord record)
		{
			string subject = CryptoUtil.RP(record.p.U.t.K);
			return subject;
		}
		
		/// <summary>
		/// The stored number is zero-based: 0 gives V1, 2 gives V3, and any other value gives an
		/// empty string.
		/// </summary>
		protected internal string GetVersion(CertificateRecord record)
		{
			string version;
			switch (((CertVersionHolder) record.p.U.r.K).r)
			{
				
				case 0: 
					version = "V1";
					break;
				
				case 1: 
					version = "V2";
					break;
				
				case 2: 
					version = "V3";
					break;
				
				default: 
					version = "";
					break;
				
			}
			return version;
		}
		
		/// <summary>
		/// Name and password are ignored. The result is the current key's parameters, or null when
		/// no key was loaded.
		/// </summary>
		public virtual KeyMaterial GetKeyMaterial(string name, string password)
		{
			KeyMaterial material;
			if (CurrentKey != null)
			{
				material = CurrentKey.GetParameters();
			}
			else
			{
				material = null;
			}
			return material;
		}
		
		/// <summary>
		/// A loaded key wins outright. Otherwise this search differs from SearchCertificate: "*"
		/// keeps overwriting, so the last entry is chosen, and exact matches do not stop the scan.
		/// A later hash hit still overrides, and no match gives null.
		/// </summary>
		public virtual KeyPairHandle FindPublicKeyInfo(string subject, byte[] hash)
		{
			StoreEntry found;
			if (CurrentKey != null)
			{
                return CurrentKey.GetContext();
			}
			found = null;
			for (int index = 0; index < Entries.n(); index++)
			{
				StoreEntry entry = (StoreEntry) Entries.U(index);
				if (subject.Equals("*"))
				{
					found = entry;
				}
				else if (GetSubject(entry.U).Equals(subject))
				{
					found = entry;
				}
				else if (found == null && GetSubject(entry.U).IndexOf(subject) > (- 1))
				{
					found = entry;
				}
				if (ByteConverter.wk(hash, GetRawBytes(entry.U)))
				{
					found = entry;
				}
			}
			return GetKeyInfo(found != null ? found.U : null);
		}
		
		protected internal KeyPairHandle GetKeyInfo(CertificateRecord record)
		{
			KeyPairHandle handle;
			if (record == null)
			{
				handle = null;
			}
			else
			{
				handle = CryptoUtil.lf(record.p.U.y);
			}
			return handle;
		}
		
		/// <summary>
		/// A matched certificate takes precedence over CurrentKey here, the reverse of
		/// FindPublicKeyInfo. The algorithm name decides the label passed to ByteConverter.z. For a
		/// certificate that name comes from GetSignatureAlgorithm, so a name outside the three
		/// listed leaves the bytes unlabelled. With neither a match nor a key, the initial
		/// CryptoSettings.X value is converted.
		/// </summary>
		public virtual string ExportPublicKeyPem(string subject, byte[] hash)
		{
			StoreEntry found = null;
			for (int index = 0; index < Entries.n(); index++)
			{
				StoreEntry entry = (StoreEntry) Entries.U(index);
				if (subject.Equals("*"))
				{
					found = entry;
				}
				else if (GetSubject(entry.U).Equals(subject))
				{
					found = entry;
				}
				else if (found == null && GetSubject(entry.U).IndexOf(subject) > (- 1))
				{
					found = entry;
				}
				if (ByteConverter.wk(hash, GetRawBytes(entry.U)))
				{
					found = entry;
				}
			}
			byte[] keyBytes = CryptoSettings.X;
			KeyPairHandle handle = null;
			string algorithm = "";
			if (found != null && found.U != null)
			{
				handle = GetKeyInfo(found.U);
				algorithm = GetSignatureAlgorithm(found.U);
			}
			else if (CurrentKey != null)
			{
				handle = CurrentKey.GetContext();
				if (CurrentKey.GetKind() == KeyTypeRsa)
				{
					algorithm = "RSA_RSA";
				}
				else if (CurrentKey.GetKind() == KeyTypeDsa)
				{
					algorithm = "X957_DSA";
				}
				else if (CurrentKey.GetKind() == KeyTypeEc)
				{
					algorithm = "IdEcPublicKey";
				}
			}
			if (handle != null)
			{
				keyBytes = handle.OQ();
			}
			if (algorithm.Equals("RSA_RSA"))
			{
				keyBytes = ByteConverter.z(keyBytes, "RSA PUBLIC KEY");
			}
			else if (algorithm.Equals("X957_DSA"))
			{
				keyBytes = ByteConverter.z(keyBytes, "DSA PUBLIC KEY");
			}
			else if (algorithm.Equals("IdEcPublicKey"))
			{
				keyBytes = ByteConverter.z(keyBytes, "EC PUBLIC KEY");
			}
			string pem = ByteConverter.RE(keyBytes);
			return pem;
		}
		
		/// <summary>
		/// Name and password are unused. Any exception yields null, the same result as a missing
		/// key. Kind codes 1 to 3 pick the label; other kinds convert the bytes without one.
		/// </summary>
		public virtual string ExportPrivateKeyPem(string name, string password)
		{
			try
			{
				if (CurrentKey == null)
				{
					return null;
				}
				KeyMaterial material = CurrentKey.GetParameters();
				byte[] keyBytes = CryptoSettings.X;
				if (material != null)
				{
					keyBytes = material.OQ();
				}
				int keyType = GetKeyType();
				switch (keyType)
				{
					
					case 1: 
						keyBytes = ByteConverter.z(keyBytes, "RSA PRIVATE KEY");
						break;
					
					case 2: 
						keyBytes = ByteConverter.z(keyBytes, "DSA PRIVATE KEY");
						break;
					
					case 3: 
						keyBytes = ByteConverter.z(keyBytes, "EC PRIVATE KEY");
						break;
					
				}
				return ByteConverter.RE(keyBytes);
			}
			catch (System.Exception)
			{
			}
			return null;
		}
		
		/// <summary>
		/// Returns true only when a key is loaded and its GetParameters result is non-null; any
		/// exception gives false.
		/// </summary>
		public virtual bool HasPrivateKey(string name)
		{
			try
			{
				if (CurrentKey == null)
				{
					return false;
				}
				return CurrentKey.GetParameters() != null;
			}
			catch (System.Exception)
			{
			}
			return false;
		}
		
		/// <summary>
		/// Returns the empty string for every name.
		/// </summary>
		public virtual string GetKeyLocation(string name)
		{
			string location = "";
			return location;
		}
		
		/// <summary>
		/// Returns -1 for certificates without a key and 0 for an empty store; otherwise the key's
		/// own kind code.
		/// </summary>
		public virtual int GetKeyType()
		{
			int keyType;
			if (CurrentKey == null)
			{
				if (Entries.n() > 0)
				{
                    keyType = KeyTypeUnknown;
				}
				else
				{
                    keyType = KeyTypeNone;
				}
			}
			else
			{
				keyType = CurrentKey.GetKind();
			}
			return keyType;
		}
		
		/// <summary>
		/// Picks the last entry whose stored subject equals name, falling back to the first entry;
		/// an empty store yields an empty array. The chosen certificate comes first, followed by
		/// the issuers that AddIssuerChain finds.
		/// </summary>
		public virtual EncodedCertificate[] GetCertificateChain(string name)
		{
			NodeList chain = new NodeList();
			CertificateRecord record = null;
			for (int index = 0; index < Entries.n(); index++)
			{
				StoreEntry entry = (StoreEntry) Entries.U(index);
				if (entry.A.Equals(name))
				{
					record = entry.U;
				}
			}
			if (record == null && Entries.n() > 0)
			{
                record = ((StoreEntry) Entries.U(0)).U;
			}
			if (record != null)
			{
				chain.Add(new EncodedCertificate(ByteConverter.z(GetRawBytes(record), "CERTIFICATE")));
				AddIssuerChain(record, chain);
			}
			return (EncodedCertificate[]) chain.ToArray(typeof(EncodedCertificate));
		}
		
		/// <summary>
		/// Walks upward one issuer per call and stops at a self-issued record. Otherwise it tries
		/// each entry whose subject equals the issuer, appends the first one that CryptoUtil.n
		/// accepts, and recurses from it. A CryptographicException from that check moves on to the
		/// next candidate. If none pass, the chain ends here.
		/// </summary>
		private void  AddIssuerChain(CertificateRecord record, NodeList chain)
		{
			string subject = GetSubject(record);
			string issuer = GetIssuer(record);
			if (subject.Equals(issuer))
			{
				return ;
			}
			for (int index = 0; index < Entries.n(); index++)
			{
				StoreEntry entry = (StoreEntry) Entries.U(index);
				string entrySubject = GetSubject(entry.U);
				if (issuer.Equals(entrySubject))
				{
					EncodedCertificate issuerCertificate = new EncodedCertificate(ByteConverter.z(GetRawBytes(entry.U), "CERTIFICATE"));
					try
					{
						if (CryptoUtil.n(record.p, issuerCertificate))
						{
							chain.Add(issuerCertificate);
							AddIssuerChain(entry.U, chain);
							return ;
						}
					}
					catch (CryptographicException)
					{
					}
				}
			}
		}
		
		/// <summary>
		/// Every entry, including generated self-signed ones, is sent with its subject, its issuer
		/// and the GetThumbprint text, with false as the last argument.
		/// </summary>
		public virtual void  ExportCertificates(CertificateSink sink)
		{
			for (int index = 0; index < Entries.n(); index++)
			{
				CertificateRecord record = ((StoreEntry) Entries.U(index)).U;
				sink.F(ByteConverter.z(GetRawBytes(record), "CERTIFICATE"), GetSubject(record), GetIssuer(record), GetThumbprint(record), false);
			}
		}
		
		public virtual void  SaveCertificate(string a, int g, int m, int s, EncodedCertificate u, CertificateDetails w, NodeList aa, string ab, int ad, string ae)
		{
            throw new CryptoException(702, "Functionality not available"); // not supported
        }
		
		public virtual byte[] GetPrivateKeyBytes(string name)
		{
            throw new CryptoException(702, "Functionality not available"); // not supported
        }
		
		public virtual void  ImportKeyPair(string a, string g, string m, int s)
		{
            throw new CryptoException(702, "Functionality not available"); // not supported
        }
		
		public virtual void  ImportKeyData(byte[] a, string g, string m, int s)
		{
            throw new CryptoException(702, "Functionality not available"); // not supported
        }
		
		public virtual void  ImportCertificate(string a, int g, int m, int s, EncodedCertificate u, CertificateDetails w, NodeList aa, string ab, int ad, string ae)
		{
            throw new CryptoException(702, "Functionality not available"); // not supported
        }
		
		public virtual string SignData(byte[] data, long offset, int length, int flags, string algorithm)
		{
            throw new CryptoException(702, "Functionality not available"); // not supported
        }
		
		public virtual System.IntPtr GetNativeHandle()
        {
            throw new CryptoException(702, "Functionality not available"); // not supported
        }
		
		public virtual void  SetNativeHandle(System.IntPtr handle)
		{
            throw new CryptoException(702, "Functionality not available"); // not supported
        }
	}
}

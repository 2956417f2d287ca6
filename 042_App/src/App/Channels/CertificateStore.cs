/*
 * Parses key and certificate material, given as bytes in one of several numbered formats, into a
 * single stored key and a list of X.509 certificate entries, then answers lookups and exports from
 * that state. The formats include PEM blocks, raw Base64 certificates, SSH2 public keys, PuTTY
 * private key files and XML key values. LoadFromData stores the password and format, then hands
 * off to ParseData, which dispatches to the key decoders and the certificate parser. When a
 * private key arrives without a certificate, ParseData also adds a generated self-signed
 * certificate. SelectEntry, GetPublicKeyInfo, GetChain and the export methods then read
 * primaryKey, entries and publicKeyBytes. Nothing resets these fields between loads, so a second
 * load appends certificates and replaces the key only when it decodes a new one.
 */
using System;
using System.Data;
using System.Text;
using System.Security.Cryptography;

namespace App.Channels
{
	/// <summary>
	/// Holds one decoded key plus a list of certificate entries; everything it reports is derived
	/// from what LoadFromData parsed into the fields below.
	/// </summary>
	internal class CertificateStore:ErrorReporter, IKeyStore
	{
		/// <summary>
		/// The key decoded from the data; each successful key decode overwrites it, so with several
		/// key blocks the last one wins. Null means the data held only certificates or nothing
		/// usable.
		/// </summary>
		protected internal IStoredKey primaryKey = null;
		/// <summary>
		/// Passed unchanged as the comment to every key constructed during parsing.
		/// </summary>
		protected internal string keyComment = "";
		/// <summary>
		/// Set by LoadFromData before parsing; a non-empty value also makes label-less PEM blocks
		/// count as private keys.
		/// </summary>
		protected internal string passphrase = "";
		/// <summary>
		/// CertEntry items in load order; SelectEntry, GetChain and the export methods scan it
		/// linearly from the start.
		/// </summary>
		protected internal EntryList entries = new EntryList();
		/// <summary>
		/// Written by SelectEntry with the selected certificate's issuer string.
		/// </summary>
		protected internal string subjectName = "";
		protected internal int formatId = 0;
		/// <summary>
		/// Holds the fingerprint of the last CertificateInfo built by SelectEntry.
		/// </summary>
		protected internal byte[] fingerprintBytes = ErrorReporter.EmptyBytes;
		protected internal byte[] rawKeyBytes = ErrorReporter.EmptyBytes;
		/// <summary>
		/// When non-empty, SelectEntry describes this public key instead of any certificate; it
		/// holds either a whole PEM block or the raw SSH2 key bytes.
		/// </summary>
		protected internal byte[] publicKeyBytes = ErrorReporter.EmptyBytes;
		/// <summary>
		/// The text as read before KeyCodec.DecodeText was applied, kept only for the encoded
		/// formats; ClearDecodedText drops it.
		/// </summary>
		protected internal string decodedText = null;
		
		protected internal CertificateStore():base(new System.Object())
		{
		}
		
		/// <summary>
		/// Order matters: the password and format are stored first because the PEM loop in
		/// ParseData reads the passphrase field rather than a parameter.
		/// </summary>
		public virtual void  LoadFromData(int format, byte[] data, string password)
		{
			passphrase = password;
			formatId = format;
			this.ParseData(format, data);
		}
		
		public virtual void  ClearDecodedText()
		{
			decodedText = null;
		}
		
		/// <summary>
		/// Fills entries and primaryKey. PEM blocks found anywhere in the text are tried first.
		/// Only when none match does the format number pick a raw certificate, SSH2, PPK or XML
		/// reader, and an unknown format with no PEM throws 271.
		/// </summary>
		private void  ParseData(int format, byte[] data)
		{
			string text = PemEncoder.GetString(data);
			
			bool isEncoded;
			// Formats 6, 8, 13, 14 and 16 carry an extra text encoding that KeyCodec.DecodeText
			// removes before any pattern matching; all other formats are matched as read.
			switch (format)
			{
				case 6:  case 8:  case 13:  case 14:  case 16: 
					isEncoded = true;
					break;
				
				default: 
					isEncoded = false;
					break;
				
			}
			if (isEncoded)
			{
				decodedText = text;
				data = KeyCodec.DecodeText(text);
				text = PemEncoder.GetString(data);
			}
			
			// Empty text after decoding ends the load silently, leaving earlier state untouched
			// and adding no generated certificate.
			if (PemEncoder.IsEmpty(text))
			{
				return ;
			}
			
			// The entry count is remembered so the end of the method can tell whether this load
			// added a certificate, even when earlier loads already filled the list.
			int entryCount = entries.Size();
			FieldReader match = KeyCodec.PemPattern.Match(text);
			if (!match.IsEmpty())
			{
				do 
				{
					// Group 0 is the whole matched block. The other groups split out the label,
					// key type, kind word, header lines and Base64 body used below.
					string block = match.Group(0);
					string label = match.Group(3);
					string keyType = match.Group(5);
					string kind = match.Group(7);
					string headers = match.Group(8);
					string body = match.Group(9);
					
					// A block without a label takes its meaning from the format. Formats 6 to 9
					// reject it, and formats 10 and 13 build an SSH2 key type from the original
					// kind word. The kind is then forced to PRIVATE or PUBLIC depending on whether
					// a passphrase was given.
					if (label == null || label.Length == 0)
					{
						switch (format)
						{
							
							case 6:  case 7:  case 8:  case 9: 
								throw new SecureChannelException(271, "Cannot open certificate store: public key encoding method is unknown.");
							
							
							case 10:  case 13: 
								keyType = "SSH2 " + kind;
								break;
							
						}
						if ((passphrase != null) && (passphrase.Length > 0))
						{
							kind = "PRIVATE";
						}
						else
						{
							kind = "PUBLIC";
						}
					}
					
					// Certificate blocks are Base64-decoded and parsed into an X.509 record. The
					// entry's Name is the issuer string, which later name lookups compare against.
					if (label != null && PemEncoder.EqualsIgnoreCase(label, "CERTIFICATE"))
					{
						CertEntry entry = new CertEntry();
						entry.Record = ParseRecord(KeyCodec.FromBase64(PemEncoder.GetBytes(body)));
						entry.Name = GetIssuerName(entry.Record);
						entries.Add(entry);
					}
					else
					{
						// Only public blocks keep their full PEM text in publicKeyBytes, which
						// later switches SelectEntry into public-key mode.
						if (PemEncoder.EqualsIgnoreCase(kind, "PUBLIC"))
						{
							publicKeyBytes = PemEncoder.GetBytes(block);
						}
						// Each non-certificate block replaces primaryKey, so only the last key
						// block is kept.
						primaryKey = DecodeKey(body, passphrase, headers, kind, keyType, keyComment);
					}
					
				}
				while (match.Next());
			}
			else if (format == 8 || format == 9)
			{
				// With no PEM block, formats 8 and 9 take the whole data as a Base64 certificate,
				// and a SecureChannelException from parsing is rewrapped with code 271.
				try
				{
					CertEntry entry = new CertEntry();
					entry.Record = ParseRecord(KeyCodec.FromBase64(data));
					entry.Name = GetIssuerName(entry.Record);
					entries.Add(entry);
				}
				catch (SecureChannelException ex)
				{
					throw new SecureChannelException(ex, 271, "Invalid certificate.");
				}
			}
			else if (format == 13 || format == 10)
			{
				// SSH2 public keys may come wrapped. When the pattern matches, group 2 replaces
				// the data; otherwise the whole data is used as is. Either form goes to DecodeKey
				// as an SSH2 PUBLIC key with no password.
				match = KeyCodec.Ssh2Pattern.Match(text);
				if (!match.IsEmpty())
				{
					text = match.Group(2);
					data = PemEncoder.GetBytes(text);
				}
				publicKeyBytes = data;
				primaryKey = DecodeKey(data, "", "", "PUBLIC", "SSH2 PUBLIC", keyComment);
			}
			else if (format == 14 || format == 15)
			{
				// PPK text must match the pattern; the match itself is passed on so ReadPuttyKey
				// can read its groups.
				match = KeyCodec.PpkPattern.Match(text);
				if (!match.IsEmpty())
				{
					primaryKey = ReadPuttyKey(match, passphrase, keyComment);
				}
				else
				{
					throw new SecureChannelException(271, "Cannot open certificate store: PPK encoding method is unknown.");
				}
			}
			
			else if (format == 16 || format == 17)
			{
				
				// XML is accepted only when one of these element names appears somewhere in the
				// text; the test is a plain case-sensitive substring check.
				if (text.IndexOf("DSAKeyValue") >= 0 || text.IndexOf("RSAKeyValue") >= 0 || text.IndexOf("X509Data") >= 0)
				{
					XmlKeyReader reader = new XmlKeyReader(null, new System.Object());
					reader.SetOption(true);
					reader.Load(text);
					EntryList keys = new EntryList();
					// Certificates go straight into entries, while keys are collected separately
					// and only the first becomes primaryKey. The load fails only when neither kind
					// was found.
					ReadXmlKeys(reader.Root, keyComment, entries, keys);
					if (entries.Size() <= 0 && keys.Size() <= 0)
					{
						throw new SecureChannelException(271, "Cannot open certificate store: XML encoding method is unknown.");
					}
					if (keys.Size() > 0)
					{
						primaryKey = (IStoredKey) keys.ItemAt(0);
					}
				}
				else
				{
					throw new SecureChannelException(271, "Cannot open certificate store: XML encoding method is unknown.");
				}
			}
			else
			{
				string message = "Cannot open certificate store: could not read store data.";
				throw new SecureChannelException(271, message);
			}
			
			// When this load added no certificate but produced a key with a private part, a
			// self-signed certificate is generated from it and flagged IsGenerated. Certificate
			// lookups and GetChain then still have an entry to return; a public key alone gets no
			// entry.
			if (entries.Size() == entryCount && primaryKey != null && primaryKey.GetPrivateKey() != null)
			{
				CertEntry entry = new CertEntry();
				entry.Record = CreateSelfSignedRecord(primaryKey);
				string hex = PemEncoder.ToHex(GetRawData(entry.Record));
				entry.Name = GetIssuerName(entry.Record);
				entry.IsGenerated = true;
				entries.Add(entry);
			}
		}
		
		/// <summary>
		/// Builds a key pair from the stored key's private and public parts and wraps a new
		/// self-signed certificate around it. Key type 2 is treated as DSA and every other type is
		/// cast to RSA data. The subject is CN=pem_key_ followed by an id from PemEncoder.NewId,
		/// and a CryptographicException from creation is rewrapped.
		/// </summary>
		private static X509Record CreateSelfSignedRecord(IStoredKey key)
		{
			X509Record record = new X509Record();
			object keyPair = null;
			if (key.GetKeyType() == 2)
			{
				keyPair = KeyCodec.CreateDsaKeyPair((DsaPrivateKeyData) key.GetPrivateKey(), (DsaPublicKeyData) key.GetPublicKey());
			}
			else
			{
				keyPair = KeyCodec.CreateRsaKeyPair((RsaPrivateKeyData) key.GetPrivateKey(), (RsaPublicKeyData) key.GetPublicKey());
			}
			try
			{
				record.Certificate = KeyCodec.CreateSelfSignedCertificate(keyPair, "CN=pem_key_" + PemEncoder.NewId(), 1, 365, null, null, "SHA1");
			}
			catch (System.Security.Cryptography.CryptographicException ex)
			{
				throw new SecureChannelException(ex);
			}
			X509Record result = record;
			return result;
		}
		
		/// <summary>
		/// Decodes DER bytes into a new X509Record; whatever Decode throws on bad input propagates
		/// to the caller.
		/// </summary>
		private static X509Record ParseRecord(byte[] data)
		{
			X509Record record = new X509Record();
			record.Decode(data);
			X509Record result = record;
			return result;
		}
		
		/// <summary>
		/// Walks the tree depth first. A recognised element is consumed and its children are not
		/// searched further, while any other element has each child visited in order. Certificates
		/// and keys are appended to the two lists passed in, so the caller sees them in document
		/// order.
		/// </summary>
		private static void  ReadXmlKeys(XmlNode node, string comment, EntryList certificates, EntryList keys)
		{
			// Check whether the argument is null.
			if (node == null)
			{
				return ;
			}
			
			// Check whether the element is a <ds:X509Data> element.
			if (node.IsNamed("X509Data"))
			{
				// Only the child FindChild returns is read; an X509Data element without it adds
				// nothing.
				XmlNode certNode = node.FindChild("X509Certificate");
				
				// Check whether the element is a <ds:X509Certificate> element.
				if (certNode != null)
				{
					CertEntry entry = new CertEntry();
					entry.Record = ParseRecord(PemEncoder.FromBase64(certNode.GetText()));
					entry.Name = GetIssuerName(entry.Record);
					certificates.Add(entry);
				}
			}
				
				// Check whether the element is a <ds:RSAKeyValue> element.
			else if (node.IsNamed("RSAKeyValue"))
			{
				// Children with other names are ignored, and absent ones leave their field null in
				// the RSAParameters handed to RsaKeyEntry.
				System.Security.Cryptography.RSAParameters rsaParameters = new System.Security.Cryptography.RSAParameters();
				
				for (int i = 0; i < node.ChildCount(); i++)
				{
					// Get the node of the element.
					XmlNode child = node.GetChild(i);
					
					// Check whether the element is a <ds:Modulus> element.
					if (child.IsNamed("Modulus"))
					{
						rsaParameters.Modulus = PemEncoder.FromBase64(child.GetText());
					}
						
						// Check whether the element is a <ds:Exponent> element.
					else if (child.IsNamed("Exponent"))
					{
						rsaParameters.Exponent = PemEncoder.FromBase64(child.GetText());
					}
						
						// Check whether the element is a <ds:D> element.
					else if (child.IsNamed("D"))
					{
						rsaParameters.D = PemEncoder.FromBase64(child.GetText());
					}
						
						// Check whether the element is a <ds:P> element.
					else if (child.IsNamed("P"))
					{
						rsaParameters.P = PemEncoder.FromBase64(child.GetText());
					}
						
						// Check whether the element is a <ds:Q> element.
					else if (child.IsNamed("Q"))
					{
						rsaParameters.Q = PemEncoder.FromBase64(child.GetText());
					}
						
						// Check whether the element is a <ds:DP> element.
					else if (child.IsNamed("DP"))
					{
						rsaParameters.DP = PemEncoder.FromBase64(child.GetText());
					}
						
						// Check whether the element is a <ds:DQ> element.
					else if (child.IsNamed("DQ"))
					{
						rsaParameters.DQ = PemEncoder.FromBase64(child.GetText());
					}
						
						// Check whether the element is a <ds:InverseQ> element.
					else if (child.IsNamed("InverseQ"))
					{
						rsaParameters.InverseQ = PemEncoder.FromBase64(child.GetText());
					}
				}
				// The caller's comment string is attached to every key built from XML.
				keys.Add(new RsaKeyEntry(rsaParameters, comment));
			}
				
				// Check whether the element is a <ds:DSAKeyValue> element.
			else if (node.IsNamed("DSAKeyValue"))
			{
				// Follows the same pattern as the RSA branch, with the five DSA fields.
				System.Security.Cryptography.DSAParameters dsaParameters = new System.Security.Cryptography.DSAParameters();
				
				for (int i = 0; i < node.ChildCount(); i++)
				{
					// Get the node of the element.
					XmlNode child = node.GetChild(i);
					
					// Check whether the element is a <ds:P> element.
					if (child.IsNamed("P"))
					{
						dsaParameters.P = PemEncoder.FromBase64(child.GetText());
					}
						
						// Check whether the element is a <ds:Q> element.
					else if (child.IsNamed("Q"))
					{
						dsaParameters.Q = PemEncoder.FromBase64(child.GetText());
					}
						
						// Check whether the element is a <ds:G> element.
					else if (child.IsNamed("G"))
					{
						dsaParameters.G = PemEncoder.FromBase64(child.GetText());
					}
						
						// Check whether the element is a <ds:Y> element.
					else if (child.IsNamed("Y"))
					{
						dsaParameters.Y = PemEncoder.FromBase64(child.GetText());
					}
						
						// Check whether the element is a <ds:X> element.
					else if (child.IsNamed("X"))
					{
						dsaParameters.X = PemEncoder.FromBase64(child.GetText());
					}
				}
				keys.Add(new DsaKeyEntry(dsaParameters, comment));
			}
			else
			{
				// Loop for all child nodes recursively.
				for (int i = 0; i < node.ChildCount(); i++)
				{
					ReadXmlKeys(node.GetChild(i), comment, certificates, keys);
				}
			}
		}
		
		/// <summary>
		/// Groups 3, 6 and 8 of the PPK match hold the encryption name, the public blob and the
		/// private blob. The private blob is decrypted with the password before any reading. The
		/// public blob's first string names the algorithm, and both readers, the public one now
		/// past that string, go to the key constructor.
		/// </summary>
		private static IStoredKey ReadPuttyKey(FieldReader match, string password, string comment)
		{
			string encryption = match.Group(3);
			string publicText = match.Group(6);
			string privateText = match.Group(8);
			
			SshBlobReader privateReader = new SshBlobReader(KeyCodec.DecryptPpk(KeyCodec.FromBase64(PemEncoder.GetBytes(privateText)), password, encryption));
			SshBlobReader publicReader = new SshBlobReader(KeyCodec.FromBase64(PemEncoder.GetBytes(publicText)));
			string algorithm = "";
			
			try
			{
				// A blob that ReadString cannot read surfaces as SecureChannelException and is
				// rewrapped with code 271 and a hint about the encoding.
				algorithm = publicReader.ReadString();
			}
			catch (SecureChannelException ex)
			{
				string message = "Cannot open certificate store: unknown key structure. Please verify that the PEM data is correctly encoded.";
				throw new SecureChannelException(ex, 271, message);
			}
			
			// Algorithm names compare case-insensitively; anything other than ssh-rsa or ssh-dss
			// is refused.
			if (PemEncoder.EqualsIgnoreCase(algorithm, "ssh-rsa"))
			{
				return new SshRsaKey(publicReader, privateReader, comment);
			}
			else if (PemEncoder.EqualsIgnoreCase(algorithm, "ssh-dss"))
			{
				return new SshDssKey(publicReader, privateReader, comment);
			}
			else
			{
				throw new SecureChannelException(271, "Cannot open certificate store: unrecognized SSH public key algorithm.");
			}
		}
		
		/// <summary>
		/// Converts the PEM body text to bytes and defers to the byte overload, which does the
		/// Base64 decoding.
		/// </summary>
		private static IStoredKey DecodeKey(string body, string password, string headers, string kind, string keyType, string comment)
		{
			IStoredKey key = DecodeKey(PemEncoder.GetBytes(body), password, headers, kind, keyType, comment);
			return key;
		}
		
		/// <summary>
		/// Chooses a decoder from keyType and kind after reading any DEK-Info header. Branch order
		/// matters: the SSH2 key types are tested first, then any private kind, then the public
		/// labels. A combination none of them accepts ends in the 271 error at the bottom.
		/// </summary>
		private static IStoredKey DecodeKey(byte[] data, string password, string headers, string kind, string keyType, string comment)
		{
			byte[] iv = null;
			string cipher = null;
			
			bool isPrivate = kind != null && PemEncoder.EqualsIgnoreCase(kind, "PRIVATE");
			IStoredKey key = null;
			
			if ((headers != null) && (headers.Length > 0))
			{
				// Every header line is scanned but only DEK-Info is used; a later DEK-Info line
				// overwrites an earlier one.
				FieldReader header = KeyCodec.HeaderPattern.Match(headers);
				if (!header.IsEmpty())
				{
					do 
					{
						string headerName = header.Group(1);
						string headerValue = header.Group(2);
						
						if ((headerValue != null) && (headerValue.Length > 0))
						{
							headerValue = headerValue.Trim();
							if (PemEncoder.EqualsIgnoreCase(headerName, "DEK-Info"))
							{
								// DEK-Info holds NAME,HEX: the first part becomes the cipher name
								// and the second is decoded from hex into the IV.
								string[] parts = PemEncoder.Split(headerValue, ",", true);
								cipher = parts[0];
								iv = PemEncoder.DecodeHex(8, PemEncoder.GetBytes(parts[1]));
							}
						}
					}
					while (header.Next());
				}
			}
			
			// The body is Base64 text until here; every branch below works on the decoded bytes.
			data = KeyCodec.FromBase64(data);
			if (PemEncoder.EqualsIgnoreCase(keyType, "SSH2 ENCRYPTED PRIVATE"))
			{
				SshBlobReader reader = new SshBlobReader(data);
				// The blob must start with this fixed integer. Anything else is rejected before
				// the length, algorithm name, cipher name and encrypted payload are read in that
				// order.
				if (reader.ReadInt() != 1064303083)
				{
					string message = "Cannot open certificate store: invalid header in \"" + keyType + "\" data.";
					throw new SecureChannelException(271, message);
				}
				
				int length = reader.ReadInt();
				string algorithm = reader.ReadString();
				cipher = reader.ReadString();
				data = reader.ReadBytes();
				// Decrypted with the password, the cipher named in the blob and no IV. The
				// algorithm string is lowercased and matched by prefix, so longer names with the
				// same start still select RSA or DSA. When neither prefix matches, key stays null
				// and the error below is thrown.
				data = KeyCodec.Decrypt(data, password, cipher, null, true);
				
				algorithm = algorithm.ToLower();
				if (algorithm.StartsWith("if-modn{sign{rsa"))
				{
					key = new EncryptedRsaKey(data, comment);
				}
				else if (algorithm.StartsWith("dl-modp{sign{dsa"))
				{
					key = new EncryptedDsaKey(data, comment);
				}
			}
			else if (PemEncoder.EqualsIgnoreCase(keyType, "SSH2 PUBLIC"))
			{
				// The public blob's first string names the algorithm; the key constructor then
				// continues reading from where this reader stopped.
				SshBlobReader publicReader = new SshBlobReader(data);
				string algorithm = "";
				
				try
				{
					algorithm = publicReader.ReadString();
				}
				catch (SecureChannelException ex)
				{
					string message = "Cannot open certificate store: unknown key structure. Please verify that the PEM data is correctly encoded.";
					throw new SecureChannelException(ex, 271, message);
				}
				
				if (PemEncoder.EqualsIgnoreCase(algorithm, "ssh-rsa"))
				{
					key = new SshRsaPublicKey(publicReader, comment);
				}
				else if (PemEncoder.EqualsIgnoreCase(algorithm, "ssh-dss"))
				{
					key = new SshDssPublicKey(publicReader, comment);
				}
				else
				{
					string message = "Cannot open certificate store: unrecognized SSH public key algorithm.";
					throw new SecureChannelException(271, message);
				}
			}
			else if (isPrivate)
			{
				
				// Without a DEK-Info header, the generic PRIVATE and ENCRYPTED PRIVATE labels go
				// through the PKCS#8 decoder, which handles its own decryption. Every other
				// private kind passes through KeyCodec.Decrypt with whatever cipher and IV were
				// found, both null without a header. Only RSA PRIVATE and DSA PRIVATE then yield a
				// key.
				if (cipher == null && iv == null && (PemEncoder.EqualsIgnoreCase(keyType, "ENCRYPTED PRIVATE") || PemEncoder.EqualsIgnoreCase(keyType, "PRIVATE")))
				{
					key = DecodePkcs8PrivateKey(data, false, PemEncoder.EqualsIgnoreCase(keyType, "ENCRYPTED PRIVATE"), password, comment);
				}
				else
				{
					data = KeyCodec.Decrypt(data, password, cipher, iv, false);
					if (PemEncoder.EqualsIgnoreCase(keyType, "RSA PRIVATE"))
					{
						key = new RsaPrivateKey(data, comment);
					}
					else if (PemEncoder.EqualsIgnoreCase(keyType, "DSA PRIVATE"))
					{
						key = new DsaPrivateKey(data, comment);
					}
				}
			}
			else if (PemEncoder.EqualsIgnoreCase(keyType, "RSA PUBLIC"))
			{
				key = new RsaPublicKey(data, comment);
			}
			else if (PemEncoder.EqualsIgnoreCase(keyType, "DSA PUBLIC"))
			{
				key = new DsaPublicKey(data, comment);
			}
			else if (PemEncoder.EqualsIgnoreCase(keyType, "PUBLIC"))
			{
				// A generic PUBLIC label leaves the algorithm unnamed, so DecodePublicKey reads it
				// from the ASN.1 structure.
				key = DecodePublicKey(data, comment);
			}
			
			// Reached with a null key whenever no branch produced one, whether the input was
			// private or public.
			if (key == null)
			{
				string message = "Cannot open certificate store: the private key format is unknown.";
				throw new SecureChannelException(271, message);
			}
			
			return key;
		}
		
		/// <summary>
		/// Encrypted input is unwrapped first. The outer structure yields the ciphertext and the
		/// PBES2 parameters, and only the scheme, KDF and cipher OIDs checked below are accepted.
		/// Decryption then uses HMAC-SHA1 with the salt, iteration count and IV read here. The
		/// algorithm OID at child 1 of the plain key picks the RSA or DSA constructor, which
		/// receives the whole PKCS#8 bytes.
		/// </summary>
		private static IStoredKey DecodePkcs8PrivateKey(byte[] data, bool isBase64, bool isEncrypted, string password, string comment)
		{
			IStoredKey key = null;
			Asn1Reader reader = null;
			
			try
			{
				if (isBase64)
				{
					// Callers may pass undecoded text through isBase64; DecodeKey has already
					// decoded the data, so it passes false.
					data = KeyCodec.FromBase64(data);
				}
				if (isEncrypted)
				{
					reader = new Asn1Reader(data);
					data = reader.GetChild(0).GetChildContent(1);
					string schemeOid = reader.GetChild(0).GetChild(0).GetOid();
					string kdfOid = reader.GetChild(0).GetChild(0).GetChild(1).GetChild(0).GetOid();
					Asn1Reader kdfParameters = reader.GetChild(0).GetChild(0).GetChild(1).GetChild(0).GetChild(1);
					byte[] salt = kdfParameters.GetBytes();
					int iterations = kdfParameters.GetInt();
					Asn1Reader cipherParameters = reader.GetChild(0).GetChild(0).GetChild(1).GetChild(1);
					string cipher = cipherParameters.GetOid();
					byte[] iv = cipherParameters.GetBytes();
					
					if (!kdfOid.Equals("1.2.840.113549.1.5.12") || !schemeOid.Equals("1.2.840.113549.1.5.13"))
					{
						throw new SecureChannelException(271, "Failed to decode PKCS8 private key: we only support pkcs5PBKDF2 & pkcs5PBES2.");
					}
					
					if (!cipher.Equals("1.2.840.113549.3.7"))
					{
						throw new SecureChannelException(271, "Failed to decode PKCS8 private key: we only support DES-EDE3-CBC encryption schema.");
					}
					
					cipher = "DES-EDE3-CBC";
					data = KeyCodec.DecryptPbes2(data, password, cipher, salt, false, "hmacsha1", iterations, iv);
				}
				
				reader = new Asn1Reader(data);
				reader.Parse();
				
				string algorithmOid = reader.GetChild(1).GetOid();
				if (algorithmOid.Equals("1.2.840.113549.1.1.1"))
				{
					key = new RsaPrivateKey(data, comment);
				}
				else if (algorithmOid.Equals("1.2.840.10040.4.1"))
				{
					key = new DsaPrivateKey(data, comment);
				}
				else
				{
					string message = "Cannot open certificate store: unknown algorithm OID: " + algorithmOid;
					throw new SecureChannelException(271, message);
				}
			}
			catch (SecureChannelException)
			{
				// Channel errors pass through unchanged so their codes survive; any other
				// exception is wrapped with code 271 and its description.
				throw;
			}
			catch (System.Exception ex)
			{
				throw new SecureChannelException(271, "Failed to decode PKCS8 private key: " + SecureChannelException.Describe(ex));
			}
			
			return key;
		}
		
		/// <summary>
		/// Reads the algorithm OID from child 0 of the parsed structure and hands the full bytes to
		/// the RSA or DSA public key constructor. Other OIDs and unexpected exceptions both end as
		/// code 271.
		/// </summary>
		private static IStoredKey DecodePublicKey(byte[] data, string comment)
		{
			IStoredKey key = null;
			Asn1Reader reader = null;
			
			try
			{
				reader = new Asn1Reader(data);
				reader.Parse();
				
				string algorithmOid = reader.GetChild(0).GetOid();
				if (algorithmOid.Equals("1.2.840.113549.1.1.1"))
				{
					key = new RsaPublicKey(data, comment);
				}
				else if (algorithmOid.Equals("1.2.840.10040.4.1"))
				{
					key = new DsaPublicKey(data, comment);
				}
				else
				{
					string message = "Cannot open certificate store: unknown algorithm OID: " + algorithmOid;
					throw new SecureChannelException(271, message);
				}
			}
			catch (SecureChannelException)
			{
				throw;
			}
			catch (System.Exception ex)
			{
				throw new SecureChannelException(271, "Failed to decode public key: " + SecureChannelException.Describe(ex));
			}
			
			return key;
		}
		
		/// <summary>
		/// Looks up by subject and serial number. If either is empty, SelectEntry falls back on its
		/// name branch with an empty name.
		/// </summary>
		public virtual CertificateInfo FindEntry(string subject, string serialNumber)
		{
			CertificateInfo info = this.SelectEntry(subject, serialNumber, "", null);
			return info;
		}
		
		/// <summary>
		/// Subject and serial are passed empty so SelectEntry uses the name and hash branch.
		/// </summary>
		public virtual CertificateInfo FindEntryByHash(string name, byte[] hash)
		{
			CertificateInfo info = this.SelectEntry("", "", name, hash);
			return info;
		}
		
		/// <summary>Load a certificate with the specified criteria
		/// </summary>
		/// <param name="subject">certificate subject </param>
		/// <param name="serialNumber">certificate serial number </param>
		/// <param name="name">certificate name </param>
		/// <param name="hash">hash code of certificate </param>
		/// <returns> certificate if found </returns>
		protected internal virtual CertificateInfo SelectEntry(string subject, string serialNumber, string name, byte[] hash)
		{
			CertEntry selected = null;
			for (int i = 0; i < entries.Size(); i++)
			{
				CertEntry entry = (CertEntry) entries.ItemAt(i);
				// With both subject and serial given, the subject must match exactly and the
				// serial case-insensitively. The loop does not stop, so the last match wins.
				if ((subject.Length > 0) && (serialNumber.Length > 0))
				{
					string entrySubject = this.GetSubjectName(entry.Record);
					string entrySerial = GetSerialNumber(entry.Record);
					if (entrySubject.Equals(subject) && (entrySerial.ToUpper().Equals(serialNumber.ToUpper())))
					{
						selected = entry;
					}
				}
				else
				{
					string entryName = GetIssuerName(entry.Record);
					// Name rules in priority: "*" takes the first entry and stops, and a
					// case-insensitive full match takes that entry and stops. Otherwise the first
					// entry whose issuer contains the name is kept. An empty name is contained in
					// every issuer string, so it selects the first entry.
					if (name.Equals("*"))
					{
						selected = entry;
						break;
					}
					else if (PemEncoder.EqualsIgnoreCase(entryName, name))
					{
						selected = entry;
						break;
					}
					else if (selected == null && entryName.ToLower().IndexOf(name.ToLower()) > - 1)
					{
						selected = entry;
					}
					// A raw-data match with the hash overrides earlier name-based choices; entries
					// after a break are never checked.
					if (PemEncoder.BytesEqual(hash, GetRawData(entry.Record)))
					{
						selected = entry;
					}
				}
			}
			
			CertificateInfo info = new CertificateInfo();
			// A stored public key takes precedence over any selected certificate. The info then
			// describes the key only, with no subject, validity or serial.
			if ((publicKeyBytes != null) && (publicKeyBytes.Length > 0))
			{
				info.SetEncoded(publicKeyBytes);
				if (primaryKey.GetKeyType() == 1)
				{
					info.SetKeyAlgorithm("RSA_RSA");
				}
				else if (primaryKey.GetKeyType() == 2)
				{
					info.SetKeyAlgorithm("X957_DSA");
				}
				byte[] keyData = ErrorReporter.EmptyBytes;
				// PEM-wrapped public keys are Base64-decoded and other data goes through
				// DecodeRaw, so the three digests are taken over key bytes rather than text.
				FieldReader match = KeyCodec.PemPattern.Match(PemEncoder.BytesToText(publicKeyBytes));
				if (!match.IsEmpty())
				{
					keyData = KeyCodec.FromBase64(publicKeyBytes);
				}
				else
				{
					keyData = KeyCodec.DecodeRaw(publicKeyBytes);
				}
				info.SetMd5(KeyCodec.Hash("MD5", keyData));
				info.SetSha1(KeyCodec.Hash("SHA1", keyData));
				info.SetSha256(KeyCodec.Hash("SHA256", keyData));
				
				if (primaryKey != null)
				{
					info.SetKeySize(primaryKey.GetKeySize());
				}
			}
			else if (selected != null)
			{
				// Otherwise every detail comes from the selected certificate, and the digests are
				// over its DER encoding.
				subjectName = GetIssuerName(selected.Record);
				byte[] raw = GetRawData(selected.Record);
				info.SetEncoded(raw);
				info.SetNotBefore(GetNotBefore(selected.Record));
				info.SetNotAfter(GetNotAfter(selected.Record));
				info.SetExtensions(this.GetExtensions(selected.Record));
				info.SetSubject(this.GetSubjectName(selected.Record));
				info.SetName(selected.Name);
				info.SetKeyAlgorithm(this.GetKeyAlgorithm(selected.Record));
				info.SetKeySize(this.GetKeySize(selected.Record));
				info.SetSerialNumber(GetSerialNumber(selected.Record));
				info.SetSignatureAlgorithm(GetSignatureAlgorithm(selected.Record));
				info.SetIssuer(subjectName);
				info.SetMd5(KeyCodec.Hash("MD5", raw));
				info.SetSha1(KeyCodec.Hash("SHA1", raw));
				info.SetSha256(KeyCodec.Hash("SHA256", raw));
				info.SetVersion(GetVersion(selected.Record));
				info.SetTag(selected.Tag);
				info.SetGenerated(selected.IsGenerated);
			}
			else
			{
				// With no public key bytes and no certificate match, the call fails only if there
				// is no key at all; a key without stored public bytes yields a bare info.
				if (primaryKey == null)
				{
					throw new SecureChannelException(272, "Cannot find specified certificate.");
				}
			}
			
			// The fingerprint of every returned info is remembered in fingerprintBytes.
			fingerprintBytes = info.GetFingerprint();
			return info;
		}
		
		public virtual void  LoadStore(string location)
		{
			throw new SecureChannelException(702, "Not implemented.");
		}
		
		
		protected internal byte[] GetRawData(X509Record record)
		{
			byte[] data = PemEncoder.CopyBytes(record.GetEncoded());
			return data;
		}
		
		/// <summary>
		/// Parses the certificate's not-before text and reformats it as day, abbreviated month,
		/// four-digit year and 24-hour time.
		/// </summary>
		protected internal string GetNotBefore(X509Record record)
		{
			System.DateTime date = DateUtil.Parse(record.Certificate.Tbs.Validity.NotBefore.Text);
			string text = DateUtil.Format(date, "dd-MMM-yyyy HH:mm:ss");
			return text;
		}
		
		/// <summary>
		/// A 13-character value carries a two-digit year. When those digits are below 50, "20" is
		/// prepended, so year digits 49 become 2049, while 50 and above reach DateUtil.Parse
		/// unchanged.
		/// </summary>
		protected internal string GetNotAfter(X509Record record)
		{
			string value = record.Certificate.Tbs.Validity.NotAfter.Text;
			if (value.Length == 13)
			{
				int year = PemEncoder.ParseInt(PemEncoder.Substring(value, 0, 2));
				if (year < 50)
				{
					value = "20" + value;
				}
			}
			System.DateTime date = DateUtil.Parse(value);
			string text = DateUtil.Format(date, "dd-MMM-yyyy HH:mm:ss");
			return text;
		}
		
		/// <summary>
		/// Returns an empty list when the certificate has no extensions field. Otherwise each
		/// decoded extension becomes an entry with its OID, raw value and a critical flag that is
		/// true only when the field has a value whose first byte is non-zero.
		/// </summary>
		protected internal EntryList GetExtensions(X509Record record)
		{
			EntryList list = new EntryList();
			if (record.Certificate.Tbs.Extensions.Present)
			{
				ExtensionList extensions = new ExtensionList();
				extensions.Decode(record.Certificate.Tbs.Extensions.Bytes);
				for (int i = 0; i < extensions.Size(); i++)
				{
					Extension extension = (Extension) extensions.Get(i);
					ExtensionEntry entry = new ExtensionEntry(extension.Id.Value, extension.Value.Bytes, extension.Critical.HasValue() && extension.Critical.Bytes[0] != 0);
					list.Add(entry);
				}
			}
			EntryList result = list;
			return result;
		}
		
		/// <summary>
		/// Builds a readable subject string: each attribute of each RDN becomes type=value, joined
		/// by a comma and space. Values with tag 30 (BMPString) are decoded as UTF-16BE, values
		/// containing a comma are quoted, and OIDs with a known name are replaced by it. For
		/// example, values a and b,c give T1=a, T2="b,c".
		/// </summary>
		protected internal string GetSubjectName(X509Record record)
		{
			EntryList rdns = record.Certificate.Tbs.Subject.Rdns.Items;
			string name = "";
			for (int i = 0; i < rdns.Size(); i++)
			{
				RdnSet rdn = (RdnSet) rdns.ItemAt(i);
				EntryList attributes = rdn.Items;
				for (int k = 0; k < attributes.Size(); k++)
				{
					NameAttribute attribute = (NameAttribute) attributes.ItemAt(k);
					string type = attribute.Type.Value;
					string value = "";
					if (attribute.Value.Tag == 30)
					{
						value = PemEncoder.Decode(attribute.Value.Bytes, "UTF-16BE");
					}
					else
					{
						value = PemEncoder.GetString(attribute.Value.Bytes);
					}
					if (value.IndexOf(",") >= 0)
					{
						value = "\"" + value + "\"";
					}
					if (KeyCodec.GetOidName(type) != null)
					{
						type = KeyCodec.GetOidName(type);
					}
					name = name + ((name.Length > 0)?", ":"") + type + "=" + value;
				}
			}
			string result = name;
			return result;
		}
		
		/// <summary>
		/// Encodes the certificate's public key info and wraps it in a PEM block labelled by
		/// whether the algorithm OID is the RSA or DSA one. Any other OID returns the unwrapped
		/// bytes as a string.
		/// </summary>
		protected internal static string GetPublicKeyPem(X509Record record)
		{
			byte[] data = record.Certificate.Tbs.PublicKeyInfo.GetEncoded();
			string oid = record.Certificate.Tbs.PublicKeyInfo.Algorithm.Oid.Value;
			if (oid.Equals("1.2.840.113549.1.1.1"))
			{
				data = PemEncoder.WrapPem(data, "RSA PUBLIC KEY");
			}
			else if (oid.Equals("1.2.840.10040.4.1"))
			{
				data = PemEncoder.WrapPem(data, "DSA PUBLIC KEY");
			}
			string text = PemEncoder.GetString(data);
			return text;
		}
		
		/// <summary>
		/// Maps the public key algorithm OID to the same names this class uses for key types 1 and
		/// 2; unknown OIDs give an empty result.
		/// </summary>
		protected internal string GetKeyAlgorithm(X509Record record)
		{
			string oid = record.Certificate.Tbs.PublicKeyInfo.Algorithm.Oid.Value;
			string algorithm;
			if (oid.Equals("1.2.840.113549.1.1.1"))
			{
				algorithm = "RSA_RSA";
			}
			else if (oid.Equals("1.2.840.10040.4.1"))
			{
				algorithm = "X957_DSA";
			}
			else
			{
				algorithm = "";
			}
			return algorithm;
		}
		
		/// <summary>
		/// Key size in bits, taken from the modulus for RSA or the public value for DSA and rounded
		/// up to a whole byte. Any other key data gives 0.
		/// </summary>
		protected internal int GetKeySize(X509Record record)
		{
			KeyData keyData = record.Certificate.Tbs.PublicKeyInfo.KeyData;
			int size;
			if (keyData is RsaKeyValue)
			{
				size = this.RoundBitLength(((RsaKeyValue) keyData).Modulus.Bytes);
			}
			else if (keyData is DsaKeyValue)
			{
				size = this.RoundBitLength(((DsaKeyValue) keyData).Bytes);
			}
			else
			{
				size = 0;
			}
			return size;
		}
		
		/// <summary>
		/// Rounds the bit length up to a multiple of 8: 1023 bits gives (1023 + 7) / 8 * 8 = 1024,
		/// while 2048 stays 2048.
		/// </summary>
		private int RoundBitLength(byte[] data)
		{
			int bits = new BigNumber(data).BitLength();
			int rounded = (bits + 7) / 8 * 8;
			return rounded;
		}
		
		/// <summary>
		/// Produces the hex of the serial bytes, uppercased and left-padded with zeros to two
		/// characters per input byte, so bytes 00 1F give 001F instead of 1F.
		/// </summary>
		protected internal string GetSerialNumber(X509Record record)
		{
			byte[] data = record.Certificate.Tbs.SerialNumber.Bytes;
			string serial = new BigNumber(1, data).ToRadixString(16).ToUpper();
			for (int i = serial.Length; i < (data.Length * 2); i++)
			{
				serial = "0" + serial;
			}
			string result = serial;
			return result;
		}
		
		/// <summary>
		/// Translates four specific signature OIDs to fixed names and asks
		/// KeyCodec.GetAlgorithmName for all others.
		/// </summary>
		protected internal string GetSignatureAlgorithm(X509Record record)
		{
			string oid = record.Certificate.SignatureAlgorithm.Oid.Value;
			string algorithm;
			if (oid.Equals("1.3.14.3.2.29"))
			{
				algorithm = "sha1RSA";
			}
			else if (oid.Equals("1.2.840.113549.1.1.5"))
			{
				algorithm = "RSA_SHA1RSA";
			}
			else if (oid.Equals("1.2.840.10040.4.3"))
			{
				algorithm = "DATA_STRUCTURE";
			}
			else if (oid.Equals("1.2.840.113549.1.1.4"))
			{
				algorithm = "RSA_MD5";
			}
			else
			{
				algorithm = KeyCodec.GetAlgorithmName(oid);
			}
			return algorithm;
		}
		
		/// <summary>
		/// Formats like GetSubjectName but over the issuer. This string also serves as the
		/// CertEntry name and as the key for name lookups.
		/// </summary>
		protected internal static string GetIssuerName(X509Record record)
		{
			EntryList rdns = record.Certificate.Tbs.Issuer.Rdns.Items;
			string name = "";
			for (int i = 0; i < rdns.Size(); i++)
			{
				RdnSet rdn = (RdnSet) rdns.ItemAt(i);
				EntryList attributes = rdn.Items;
				for (int k = 0; k < attributes.Size(); k++)
				{
					NameAttribute attribute = (NameAttribute) attributes.ItemAt(k);
					string type = attribute.Type.Value;
					string value = "";
					if (attribute.Value.Tag == 30)
					{
						value = PemEncoder.Decode(attribute.Value.Bytes, "UTF-16BE");
					}
					else
					{
						value = PemEncoder.GetString(attribute.Value.Bytes);
					}
					if (value.IndexOf(",") >= 0)
					{
						value = "\"" + value + "\"";
					}
					if (KeyCodec.GetOidName(type) != null)
					{
						type = KeyCodec.GetOidName(type);
					}
					name = name + ((name.Length > 0)?", ":"") + type + "=" + value;
				}
			}
			string result = name;
			return result;
		}
		
		/// <summary>
		/// The stored version field counts from zero, so 0, 1 and 2 become V1, V2 and V3; other
		/// values yield an empty result.
		/// </summary>
		protected internal string GetVersion(X509Record record)
		{
			string version;
			switch (((VersionNumber) record.Certificate.Tbs.Version.Value).Number)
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
		/// Both arguments are ignored; the result is the private part of the single stored key, or
		/// null.
		/// </summary>
		public virtual PrivateKey GetPrivateKey(string name, string password)
		{
			PrivateKey key;
			if (primaryKey != null)
			{
				key = primaryKey.GetPrivateKey();
			}
			else
			{
				key = null;
			}
			return key;
		}
		
		
		/// <summary>
		/// A stored key wins outright; certificates are searched only without one. Unlike
		/// SelectEntry, "*" keeps going and ends on the last entry, and the issuer comparison is
		/// case-sensitive. A hash match overrides choices made before it.
		/// </summary>
		public virtual PublicKey GetPublicKeyInfo(string name, byte[] hash)
		{
			CertEntry selected = null;
			
			if (primaryKey != null)
			{
				return primaryKey.GetPublicKey();
			}
			
			for (int i = 0; i < entries.Size(); i++)
			{
				CertEntry entry = (CertEntry) entries.ItemAt(i);
				if (name.Equals("*"))
				{
					selected = entry;
				}
				else if (GetIssuerName(entry.Record).Equals(name))
				{
					selected = entry;
				}
				else if (selected == null && GetIssuerName(entry.Record).IndexOf(name) > - 1)
				{
					selected = entry;
				}
				if (PemEncoder.BytesEqual(hash, GetRawData(entry.Record)))
				{
					selected = entry;
				}
			}
			
			if (selected == null)
			{
				return null;
			}
			return GetKeyObject(selected.Record);
		}
		
		
		/// <summary>
		/// Rebuilds a platform public key from the certificate's key data; DSA needs the domain
		/// parameters from the algorithm parameters as well as the public value. Any failure while
		/// building becomes code 280, and other key data types are refused with 280.
		/// </summary>
		protected internal PublicKey GetKeyObject(X509Record record)
		{
			if (record == null)
			{
				return null;
			}
			
			PublicKey key = null;
			KeyData keyData = record.Certificate.Tbs.PublicKeyInfo.KeyData;
			if (keyData is RsaKeyValue)
			{
				try
				{
					KeyFactory factory = KeyFactory.GetInstance("RSA");
					BigNumber modulus = new BigNumber(1, ((RsaKeyValue) keyData).Modulus.Bytes);
					BigNumber exponent = new BigNumber(1, ((RsaKeyValue) keyData).Exponent.Bytes);
					key = factory.CreatePublic(new RsaKeySpec(modulus, exponent));
				}
				catch (System.Exception)
				{
					string message = "Could not validate key data.";
					throw new SecureChannelException(280, message);
				}
			}
			else if (keyData is DsaKeyValue)
			{
				try
				{
					DsaParameterSet parameters = new DsaParameterSet();
					parameters.Decode(record.Certificate.Tbs.PublicKeyInfo.Algorithm.Parameters.GetEncoded());
					BigNumber y = new BigNumber(1, ((DsaKeyValue) keyData).Bytes);
					BigNumber p = new BigNumber(1, parameters.P.Bytes);
					BigNumber q = new BigNumber(1, parameters.Q.Bytes);
					BigNumber g = new BigNumber(1, parameters.G.Bytes);
					KeySpec spec = new DsaKeySpec(y, p, q, g);
					KeyFactory factory = KeyFactory.GetInstance("DSA");
					key = factory.CreatePublic(spec);
				}
				catch (System.Exception)
				{
					string message = "Could not validate key data.";
					throw new SecureChannelException(280, message);
				}
			}
			else
			{
				throw new SecureChannelException(280, "Unrecognized public key format.");
			}
			
			return key;
		}
		
		/// <summary>
		/// Selects a certificate by the same rules as GetPublicKeyInfo, but here a matching
		/// certificate takes precedence over the stored key. The PEM label follows the algorithm
		/// name found, and other algorithms are left unwrapped.
		/// </summary>
		public virtual string ExportPublicKeyPem(string name, byte[] hash)
		{
			CertEntry selected = null;
			for (int i = 0; i < entries.Size(); i++)
			{
				CertEntry entry = (CertEntry) entries.ItemAt(i);
				if (name.Equals("*"))
				{
					selected = entry;
				}
				else if (GetIssuerName(entry.Record).Equals(name))
				{
					selected = entry;
				}
				else if (selected == null && GetIssuerName(entry.Record).IndexOf(name) > - 1)
				{
					selected = entry;
				}
				if (PemEncoder.BytesEqual(hash, GetRawData(entry.Record)))
				{
					selected = entry;
				}
			}
			
			byte[] data = ErrorReporter.EmptyBytes;
			PublicKey key = null;
			string algorithm = "";
			if (selected != null && selected.Record != null)
			{
				key = GetKeyObject(selected.Record);
				algorithm = this.GetKeyAlgorithm(selected.Record);
			}
			else if (primaryKey != null)
			{
				key = primaryKey.GetPublicKey();
				if (primaryKey.GetKeyType() == 1)
				{
					algorithm = "RSA_RSA";
				}
				else if (primaryKey.GetKeyType() == 2)
				{
					algorithm = "X957_DSA";
				}
			}
			
			if (key != null)
			{
				data = key.GetEncoded();
			}
			if (algorithm.Equals("RSA_RSA"))
			{
				data = PemEncoder.WrapPem(data, "RSA PUBLIC KEY");
			}
			else if (algorithm.Equals("X957_DSA"))
			{
				data = PemEncoder.WrapPem(data, "DSA PUBLIC KEY");
			}
			string text = PemEncoder.GetString(data);
			return text;
		}
		
		/// <summary>
		/// Wraps the stored private key's encoding in a PEM block chosen by GetKeyType, and other
		/// types are returned unwrapped. Any exception, including one from the key itself, turns
		/// into null, and name and password are not used.
		/// </summary>
		public virtual string ExportPrivateKeyPem(string name, string password)
		{
			int keyType;
			try
			{
				if (primaryKey == null)
				{
					return null;
				}
				
				PrivateKey key = primaryKey.GetPrivateKey();
				byte[] data = ErrorReporter.EmptyBytes;
				if (key != null)
				{
					data = key.GetEncoded();
				}
				keyType = GetKeyType();
				switch (keyType)
				{
					
					case 1: 
						data = PemEncoder.WrapPem(data, "RSA PRIVATE KEY");
						break;
					
					case 2: 
						data = PemEncoder.WrapPem(data, "DSA PRIVATE KEY");
						break;
					}
				return PemEncoder.GetString(data);
			}
			catch (System.Exception)
			{
				return null;
			}
		}
		
		/// <summary>
		/// True only when a key is stored and it has a private part; exceptions from the key count
		/// as false.
		/// </summary>
		public virtual bool HasPrivateKey(string name)
		{
			try
			{
				if (primaryKey == null)
				{
					return false;
				}
				else if (primaryKey.GetPrivateKey() == null)
				{
					return false;
				}
				else
				{
					return true;
				}
			}
			catch (System.Exception)
			{
				return false;
			}
		}
		
		public virtual string GetKeyComment(string name)
		{
			string comment = "";
			return comment;
		}
		
		/// <summary>
		/// 0 means nothing is loaded and -1 means certificates but no key. Otherwise the key's own
		/// type is returned, where this class maps 1 to RSA and 2 to DSA.
		/// </summary>
		public virtual int GetKeyType()
		{
			int keyType;
			if (primaryKey == null)
			{
				if (entries.Size() > 0)
				{
					keyType = - 1;
				}
				else
				{
					keyType = 0;
				}
				
			}
			else
			{
				keyType = primaryKey.GetKeyType();
			}
			return keyType;
		}
		
		/// <summary>
		/// Starts from the last entry whose Name, the issuer string, equals the argument, or from
		/// the first entry when none does. The result begins with that certificate in PEM form,
		/// followed by the issuers AppendChain can verify.
		/// </summary>
		public virtual CertBlob[] GetChain(string name)
		{
			EntryList chain = new EntryList();
			X509Record start = null;
			for (int i = 0; i < entries.Size(); i++)
			{
				CertEntry entry = (CertEntry) entries.ItemAt(i);
				if (entry.Name.Equals(name))
				{
					start = entry.Record;
				}
			}
			if ((start == null) && (entries.Size() > 0))
			{
				start = ((CertEntry) entries.ItemAt(0)).Record;
			}
			if (start != null)
			{
				chain.Add(new CertBlob(PemEncoder.WrapPem(GetRawData(start), "CERTIFICATE")));
				this.AppendChain(start, chain);
			}
			CertBlob[] result = (CertBlob[]) chain.ToArray(typeof(CertBlob));
			return result;
		}
		
		/// <summary>
		/// Follows issuers upward by matching each certificate's issuer against the candidates'
		/// subject names. It stops at a self-issued certificate or when no candidate's signature
		/// check succeeds.
		/// </summary>
		private void  AppendChain(X509Record record, EntryList chain)
		{
			// A certificate whose issuer equals its own subject counts as the top and ends the
			// walk.
			string issuer = GetIssuerName(record);
			string subject = this.GetSubjectName(record);
			if (issuer.Equals(subject))
			{
				return ;
			}
			for (int i = 0; i < entries.Size(); i++)
			{
				X509Record candidate = ((CertEntry) entries.ItemAt(i)).Record;
				string candidateName = this.GetSubjectName(candidate);
				if (issuer.Equals(candidateName))
				{
					CertBlob blob = new CertBlob(PemEncoder.WrapPem(GetRawData(candidate), "CERTIFICATE"));
					// A CryptographicException from verification is swallowed so the next
					// candidate with the same subject can be tried. The first one that verifies is
					// added and the walk continues from it.
					try
					{
						if (KeyCodec.VerifySignature(record.Certificate, blob))
						{
							chain.Add(blob);
							this.AppendChain(candidate, chain);
							return ;
						}
					}
					catch (System.Security.Cryptography.CryptographicException)
					{
					}
				}
			}
		}
		
		/// <summary>
		/// Passes every entry, generated ones included, to the sink in list order as PEM with its
		/// issuer, subject and serial strings.
		/// </summary>
		public virtual void  ExportChain(ICertificateSink sink)
		{
			for (int i = 0; i < entries.Size(); i++)
			{
				X509Record record = ((CertEntry) entries.ItemAt(i)).Record;
				sink.Add(PemEncoder.WrapPem(GetRawData(record), "CERTIFICATE"), GetIssuerName(record), this.GetSubjectName(record), GetSerialNumber(record), false);
			}
		}
		
		public virtual void  AddEntry(string name, int flags, int type, CertBlob certificate, CertificateInfo info, EntryList extensions, string password, int options, string label)
		{
			throw new SecureChannelException(702, "Functionality not available");
		}
		
		public virtual void  RemoveEntry(string name, string password)
		{
			throw new SecureChannelException(702, "Functionality not available");
		}
		
		public virtual void  ImportPkcs12(string path, string password, string name, int options)
		{
			throw new SecureChannelException(702, "Functionality not available");
		}
		
		public virtual void  ImportBytes(byte[] data, string password, string name, int options)
		{
			throw new SecureChannelException(702, "Functionality not available");
		}
		
		public virtual void  AddStoredKey(string name, int flags, int type, CertBlob certificate, CertificateInfo info, EntryList extensions, string password, int options, string label)
		{
			throw new SecureChannelException(702, "Functionality not available");
		}
		
		public virtual string ReadBlob(byte[] data, long offset, int length)
		{
			throw new SecureChannelException(702, "Functionality not available");
		}
		
		public virtual System.IntPtr GetHandle()
		{
			throw new SecureChannelException(702, "Functionality not available");
		}
		
		public virtual void  SetHandle(System.IntPtr handle)
		{
			throw new SecureChannelException(702, "Functionality not available");
		}
	}
}

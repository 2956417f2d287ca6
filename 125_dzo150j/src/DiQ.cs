/*
 * Loads a certificate or key store from bytes plus a numeric store type, then answers lookups
 * against what it parsed. Cw records the password and type and runs LoadStore, which splits the
 * text into labelled blocks. Certificate blocks are appended to certificates. A key block replaces
 * key and may set publicKeyBlob. The lookup methods read only these fields, so they see nothing
 * until Cw has run. id also writes certificateInfo and subjectName. Certificates are picked by
 * subject text or by exact encoding, and the results come back as a DKG, as labelled text or as an
 * issuer chain.
 */
using System;
namespace dzo150j
{
	internal class Diq : GfS, DiE
	{
		/// <summary>
		/// The single loaded key; LoadStore overwrites it for every key block, so only the last one
		/// survives.
		/// </summary>
		protected internal DpX key = null;

		/// <summary>
		/// Passed as the name argument to every key constructor in ParseKeyData.
		/// </summary>
		protected internal string keyName = "";

		protected internal string password = "";

		/// <summary>
		/// Dlh entries in load order; lookups scan it front to back, so a later entry can override
		/// an earlier match.
		/// </summary>
		protected internal Gau certificates = new Gau();

		protected internal string subjectName = "";

		protected internal int storeType = 0;

		/// <summary>
		/// Written by id from the DKG it builds on each call.
		/// </summary>
		protected internal byte[] certificateInfo = Gfm.s;

		protected internal byte[] extraData = Gfm.s;

		/// <summary>
		/// Stays empty unless a public key section was loaded; id checks it to choose between
		/// describing the key and describing a certificate.
		/// </summary>
		protected internal byte[] publicKeyBlob = Gfm.s;

		protected internal Diq()  : base(new object())
		{
		}

		/// <summary>
		/// password must be set before LoadStore runs, because LoadStore reads the field to decide
		/// whether an unlabelled block is PRIVATE or PUBLIC.
		/// </summary>
		public virtual void Cw(int type, byte[] data, string storePassword)
		{
			password = storePassword;
			storeType = type;
			this.LoadStore(type, data);
		}

		public virtual void TO()
		{
		}

		private void LoadStore(int type, byte[] data)
		{
		
			// Type 10 may replace data when Gul.Wq accepts the text, and text is then rebuilt from
			// the new bytes, so later matching works on the converted form.
			string text = Gui.KF(data);
		
			switch (type)
			{
				case 6:
				case 8:
				{
						break;
				}
				
				case 10:
				{
					if (Gul.Wq(text))
					{
						data = Dpu.KG(text);
						text = Gui.KF(data);
					}
					break;
				}
				
				default:
				{
						break;
				}
				
			}
			// Each match yields a whole block: group 0 is the full section, group 3 the label, 5
			// the key format, 7 the key kind, 8 the headers and 9 the base64-style body.
			GuV match = Dpu.cyi.s(text);
		
			if (match.k())
			{
				do
				{
					string section = match.m(0);
					string label = match.m(3);
					string keyFormat = match.m(5);
					string keyKind = match.m(7);
					string headers = match.m(8);
					string body = match.m(9);
					// Unlabelled blocks are rejected for types 6 to 9. For type 10 the format is
					// built from the original group 7, so a group 7 of ENCRYPTED PRIVATE gives
					// "SSH2 ENCRYPTED PRIVATE". keyKind is then overwritten from the password
					// alone, so it no longer follows group 7.
					if (label == null || label.Length == 0)
					{
						switch (type)
						{
							case 6:
							case 7:
							case 8:
							case 9:
							{
								throw new Gup(271, "Cannot open certificate store: public key encoding method is unknown.");
							}
							
							case 10:
							{
								keyFormat = "SSH2 " + keyKind;
								break;
							}
							
						}
					
						if (password != null && password.Length > 0)
						{
							keyKind = "PRIVATE";
						}
						else
						{
							keyKind = "PUBLIC";
						}
					}
					// Certificate blocks are added to the list; any other label is treated as a
					// key.
					if (label != null && Gja.r(label, "CERTIFICATE"))
					{
						Dlh entry = new Dlh();
					
						entry.f = ParseCertificate(Dpu.KE(Gui.Ks(body)));
					
						certificates.Add(entry);
					}
					else
					{
						// Only a public key stores the whole matched section, including its label
						// lines, as publicKeyBlob.
						if (Gui.NS(keyKind, "PUBLIC"))
						{
							publicKeyBlob = Gui.Ks(section);
						}
					
						key = ParseKey(body, password, headers, keyKind, keyFormat, keyName);
					}
				}
				while (match.W());
			}
			else
			{
				// When no block matches, types 8 and 9 treat the entire input as one certificate,
				// and any Gup from parsing is rethrown as error 271.
				if (type == 8 || type == 9)
				{
					try
					{
						Dlh entry = new Dlh();
					
						entry.f = ParseCertificate(Dpu.KE(data));
					
						certificates.Add(entry);
					}
					catch (Gup error)
					{
						throw new Gup(error, 271, "Invalid certificate.");
					}
				}
				else
				{
					// Type 10 without block markers tries a second pattern whose group 2 holds the
					// key text. If that fails, the raw bytes are used unchanged as both the blob
					// and the SSH2 public key data.
					if (type == 10)
					{
						match = Dpu.x.s(text);
					
						if (match.k())
						{
							text = match.m(2);
						
							data = Gui.Ks(text);
						}
						publicKeyBlob = data;
					
						key = ParseKeyData(data, "", "", "PUBLIC", "SSH2 PUBLIC", keyName);
					}
					else
					{
						// Any other type with no recognisable block fails with error 271.
						string message = "Cannot open certificate store: could not read store data.";
					
						throw new Gup(271, message);
					}
				}
			}
		}

		private DVN ParseCertificate(byte[] data)
		{
			DVN certificate = new DVN();
		
			certificate.X(data);
			DVN result = certificate;
		
			return result;
		}

		/// <summary>
		/// Turns the body text into bytes with Gui.Ks, then hands off to ParseKeyData.
		/// </summary>
		private static DpX ParseKey(string body, string keyPassword, string headers, string kind, string format, string name)
		{
			DpX result = ParseKeyData(Gui.Ks(body), keyPassword, headers, kind, format, name);
		
			return result;
		}

		/// <summary>
		/// Dispatches on format: the SSH2 encrypted private and SSH2 public forms are read field by
		/// field with DpZ, and the RSA and DSA private and public forms go straight to their
		/// constructors. A null result at the end becomes error 271.
		/// </summary>
		private static DpX ParseKeyData(byte[] data, string keyPassword, string headers, string kind, string format, string name)
		{
			byte[] iv = null;
			string cipher = null;
			bool isPrivate = kind != null && Gja.r(kind, "PRIVATE");
			DpX result = null;

		
			// Only a DEK-Info header matters here: the part before the first comma becomes the
			// cipher name, and the part after it is converted and passed through Gui.c with 8 to
			// form iv. Without that header both stay null.
			if (headers != null && headers.Length > 0)
			{
				GuV header = Dpu.b.s(headers);
			
				if (header.k())
				{
					do
					{
						string headerName = header.m(1);
						string headerValue = header.m(2);
						if (headerValue != null && headerValue.Length > 0)
						{
							headerValue = headerValue.Trim();
						
							if (Gja.r(headerName, "DEK-Info"))
							{
								string[] parts = Gui.s(headerValue, ",", true);
							
								cipher = parts[0];
								iv = Gui.c(8, Gui.Ks(parts[1]));
							}
						}
					}
					while (header.W());
				}
			}
			data = Dpu.KE(data);
			
			// The first value read must equal the fixed constant, or loading fails with 271. The
			// following value is read only to advance the reader. Then come the algorithm name,
			// the cipher name and the key bytes, which are decrypted with the password and no iv.
			if (Gja.r(format, "SSH2 ENCRYPTED PRIVATE"))
			{
				DpZ reader = new DpZ(data);
				
				if (reader.fT() != 1064303083)
				{
					string message = "Cannot open certificate store: invalid header in \"" + format + "\" data.";
				
					throw new Gup(271, message);
				}
				int length = reader.fT();
				string algorithm = reader.ff();
				string keyCipher = reader.ff();
				data = reader.fJ();
			
				data = Dpu.m(data, keyPassword, keyCipher, null, true);
				// The lowercased algorithm is matched by prefix; any other prefix leaves result
				// null, which triggers the error at the end.
				algorithm = algorithm.ToLower();
				
				if (algorithm.StartsWith("if-modn{sign{rsa"))
				{
					result = new Dpy(data, name);
				}
				else if (algorithm.StartsWith("dl-modp{sign{dsa"))
				{
					result = new DpC(data, name);
				}
			}
			else
			{
				// The reader is passed on after the algorithm string has been consumed, so the Dpt
				// and Dph constructors continue reading from that position.
				if (Gja.r(format, "SSH2 PUBLIC"))
				{
					DpZ reader = new DpZ(data);
					string algorithm = "";
					
					try
					{
						// A failure to read even the algorithm name is rethrown as error 271, with
						// the original Gup kept as its cause.
						algorithm = reader.ff();
					}
					catch (Gup error)
					{
						string message = "Cannot open certificate store: unknown key structure. Please verify that the PEM data is correctly encoded.";
					
						throw new Gup(error, 271, message);
					}
					if (Gja.r(algorithm, "ssh-rsa"))
					{
						result = new Dpt(reader, name);
					}
					else if (Gja.r(algorithm, "ssh-dss"))
					{
						result = new Dph(reader, name);
					}
					else
					{
						string message = "Cannot open certificate store: unrecognized SSH public key algorithm.";
					
						throw new Gup(271, message);
					}
				}
				else
				{
					// isPrivate comes from kind, not format, so a PRIVATE kind is decrypted with
					// the DEK-Info cipher and iv (both null without the header) before format
					// picks the constructor.
					if (isPrivate)
					{
						data = Dpu.m(data, keyPassword, cipher, iv, false);
					
						if (Gja.r(format, "RSA PRIVATE"))
						{
							result = new Dpm(data, name);
						}
						else if (Gja.r(format, "DSA PRIVATE"))
						{
							result = new DpE(data, name);
						}
					}
					else
					{
						if (Gja.r(format, "RSA PUBLIC"))
						{
							result = new DpS(data, name);
						}
						else if (Gja.r(format, "DSA PUBLIC"))
						{
							result = new Dpq(data, name);
						}
					}
				}
			}
			
			if (result == null)
			{
				string message = "Cannot open certificate store: the private key format is unknown.";
				
				throw new Gup(271, message);
			}
			
			return result;
		}

		/// <summary>
		/// Picks a certificate by scanning every entry. "*" keeps the last entry. A Gui.NS match
		/// replaces the choice. A case-insensitive substring match counts only while nothing is
		/// chosen. An encoding match wins over all of these. Example: subject "test" against
		/// "CN=Alpha" and "CN=Test Root" selects the second entry.
		/// </summary>
		public virtual DKG id(string subject, byte[] encoded)
		{
			Dlh found = null;
			
			for (int index = 0; index < certificates.B(); index++)
			{
				Dlh entry = (Dlh)certificates.m(index);
				string entrySubject = this.GetSubject(entry.f);
				
				if (subject.Equals("*"))
				{
					found = entry;
				}
				else if (Gui.NS(entrySubject, subject))
				{
					found = entry;
				}
				else if (found == null && entrySubject.ToLower().IndexOf(subject.ToLower()) > -1)
				{
					found = entry;
				}
				
				if (Gui.m(encoded, this.GetEncoded(entry.f)))
				{
					found = entry;
				}
			}
			DKG info = new DKG();
			
			// A loaded public key blob takes priority over any certificate: the info then holds
			// the blob, an algorithm name from key.h() (1 gives RSA_RSA, 2 gives X957_DSA) and MD5
			// and SHA1 digests.
			if (publicKeyBlob != null && publicKeyBlob.Length > 0)
			{
				info.U(publicKeyBlob);
				
				if (key.h() == 1)
				{
					info.W("RSA_RSA");
				}
				else if (key.h() == 2)
				{
					info.W("X957_DSA");
				}
				byte[] keyData = Gfm.s;
				// The bytes that are hashed depend on whether the blob text still matches the
				// block pattern: if it matches, Dpu.KN is applied; otherwise Dpu.KE is.
				GuV match = Dpu.cyi.s(Gui.Ko(publicKeyBlob));
				
				if (!match.k())
				{
					keyData = Dpu.KE(publicKeyBlob);
				}
				else
				{
					keyData = Dpu.KN(publicKeyBlob);
				}
				
				info.G(Dpu.A("MD5", keyData));
				info.A(Dpu.A("SHA1", keyData));
			}
			else
			{
				if (found != null)
				{
					// Selecting a certificate also updates the subjectName field as a side effect.
					subjectName = this.GetSubject(found.f);
					byte[] certificateData = this.GetEncoded(found.f);
					info.U(certificateData);
					
					info.D(GetValidFrom(found.f));

					info.h(GetValidTo(found.f));

					info.m(this.GetExtensions(found.f));

					info.X(this.GetIssuer(found.f));

					info.E(found.p);

					info.W(GetKeyAlgorithm(found.f));

					info.y(this.GetKeyLength(found.f));

					info.s(GetSerialNumber(found.f));

					info.V(GetSignatureAlgorithm(found.f));

					info.I(subjectName);
					info.G(Dpu.A("MD5", certificateData));
					info.A(Dpu.A("SHA1", certificateData));
					
					info.Z(GetVersion(found.f));
				}
				else
				{
					// With neither a blob nor a matching certificate, the call fails only when no
					// key is loaded; a loaded key yields an empty info.
					if (key == null)
					{
						throw new Gup(272, "Cannot find specified certificate.");
					}
				}
			}
			
			certificateInfo = info.B();
		
			DKG result = info;
		
			return result;
		}

		public virtual void TK(string b)
		{
			throw new Gup(702, "Not implemented.");
		}

		protected internal byte[] GetEncoded(DVN certificate)
		{
			byte[] data = Gui.A(certificate.G());
		
			return data;
		}

		/// <summary>
		/// Reads the certificate's start time and formats it as day-month-year with a 24-hour
		/// clock; GetValidTo does the same for the end time.
		/// </summary>
		protected internal string GetValidFrom(DVN certificate)
		{
			DateTime date = Dpa.A(certificate.a.W.a.x.q);
		
			string text = Dpa.E(date, "dd-MMM-yyyy HH:mm:ss");
		
			return text;
		}

		protected internal string GetValidTo(DVN certificate)
		{
			DateTime date = Dpa.A(certificate.a.W.a.J.q);
		
			string text = Dpa.E(date, "dd-MMM-yyyy HH:mm:ss");
		
			return text;
		}

		/// <summary>
		/// Returns an empty list when the certificate has no extensions; otherwise one Dpj per
		/// extension in parsed order, built from its OID and value.
		/// </summary>
		protected internal Gau GetExtensions(DVN certificate)
		{
			Gau list = new Gau();
		
			if (certificate.a.W.Q.g)
			{
				DaO extensions = new DaO();
				
				extensions.X(certificate.a.W.Q.T);
				
				for (int index = 0; index < extensions.o.B(); index++)
				{
					DaX extension = (DaX)extensions.o.m(index);
					
					list.Add(new Dpj(extension.k.g, extension.Y.v));
				}
			}
			Gau result = list;
		
			return result;
		}

		/// <summary>
		/// Builds the issuer name in the same way as GetSubject. Values of string tag 30 are
		/// decoded as UTF-16BE, values containing a comma are quoted, and known OIDs are replaced
		/// by Dpu.c. Example: CN=Test, O="X, Y".
		/// </summary>
		protected internal string GetIssuer(DVN certificate)
		{
			Gau rdns = certificate.a.W.L.N.f;
			string name = "";
			
			for (int index = 0; index < rdns.B(); index++)
			{
				DKh rdn = (DKh)rdns.m(index);
				Gau attributes = rdn.G;
				for (int position = 0; position < attributes.B(); position++)
				{
					DKE attribute = (DKE)attributes.m(position);
					string oid = attribute.m.g;
					string value = "";
					
					if (attribute.f.n == 30)
					{
						value = Gui.NK(attribute.f.T, "UTF-16BE");
					}
					else
					{
						value = Gui.KF(attribute.f.T);
					}
					if (value.IndexOf(',') >= 0)
					{
						value = "\"" + value + "\"";
					}
					if (Dpu.c(oid) != null)
					{
						oid = Dpu.c(oid);
					}
				
					name = name + ((name.Length > 0) ? ", " : "") + oid + "=" + value;
				}
			}
			string result = name;
		
			return result;
		}

		/// <summary>
		/// The label is chosen from the algorithm OID (RSA or DSA); for any other OID the bytes go
		/// to Gui.KF without a label.
		/// </summary>
		protected internal static string GetPublicKeyPem(DVN certificate)
		{
			byte[] data = certificate.a.W.c.G();
		
			string oid = certificate.a.W.c.E.h.g;
		
			if (oid.Equals("1.2.840.113549.1.1.1"))
			{
				data = Gui.o(data, "RSA PUBLIC KEY");
			}
			else if (oid.Equals("1.2.840.10040.4.1"))
			{
				data = Gui.o(data, "DSA PUBLIC KEY");
			}
		
			string text = Gui.KF(data);
		
			return text;
		}

		protected internal string GetKeyAlgorithm(DVN certificate)
		{
			string oid = certificate.a.W.c.E.h.g;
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
		/// Returns 0 for key types other than DVS and Dpi. For RSA the modulus bytes are measured;
		/// for DSA the key value bytes are.
		/// </summary>
		protected internal int GetKeyLength(DVN certificate)
		{
			DRZ keyData = certificate.a.W.c.R;
			int length;
			
			if (keyData is DVS)
			{
				length = this.RoundBitLength(((DVS)keyData).x.c);
			}
			else if (keyData is Dpi)
			{
				length = this.RoundBitLength(((Dpi)keyData).c);
			}
			else
			{
				length = 0;
			}
		
			return length;
		}

		/// <summary>
		/// Rounds up to a whole number of bytes: 1023 gives (1030 / 8) * 8 = 1024, and 1024 stays
		/// 1024.
		/// </summary>
		private int RoundBitLength(byte[] value)
		{
			int bits = new DiS(value).F();
			int rounded = ((bits + 7) / 8) * 8;
		
			return rounded;
		}

		protected internal string GetSerialNumber(DVN certificate)
		{
			byte[] serial = certificate.a.W.r.c;
			string hex = new DiS(1, serial).LR(16).ToUpper();
		
			// Left-pads with '0' to twice the byte count, so leading zero bytes survive. Example:
			// a 2-byte serial that renders as "A" becomes "000A".
			for (int length = hex.Length; length < serial.Length * 2; length++)
			{
				hex = "0" + hex;
			}
			string result = hex;
		
			return result;
		}

		protected internal string GetSignatureAlgorithm(DVN certificate)
		{
			string oid = certificate.a.T.h.g;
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
			else
			{
				// Unrecognised signature OIDs are returned as the dotted OID text.
				algorithm = oid;
			}
		
			return algorithm;
		}

		protected internal string GetSubject(DVN certificate)
		{
			Gau rdns = certificate.a.W.K.N.f;
			string name = "";

		
			for (int index = 0; index < rdns.B(); index++)
			{
				DKh rdn = (DKh)rdns.m(index);
				Gau attributes = rdn.G;
				for (int position = 0; position < attributes.B(); position++)
				{
					DKE attribute = (DKE)attributes.m(position);
					string oid = attribute.m.g;
					string value = "";
					
					if (attribute.f.n == 30)
					{
						value = Gui.NK(attribute.f.T, "UTF-16BE");
					}
					else
					{
						value = Gui.KF(attribute.f.T);
					}
					
					if (value.IndexOf(',') >= 0)
					{
						value = "\"" + value + "\"";
					}
					
					if (Dpu.c(oid) != null)
					{
						oid = Dpu.c(oid);
					}
					name = name + ((name.Length > 0) ? ", " : "") + oid + "=" + value;
				}
			}
			string result = name;
		
			return result;
		}

		protected internal string GetVersion(DVN certificate)
		{
			string version;
			
			// The stored version is zero-based, so 0 to 2 map to V1 to V3, and anything else gives
			// an empty string.
			switch (((DVl)certificate.a.W.W.L).A)
			{
				case 0:
				{
					version = "V1";
							break;
				}
				
				case 1:
				{
					version = "V2";
							break;
				}
				
				case 2:
				{
					version = "V3";
							break;
				}
				
				default:
				{
							version = "";
							break;
				}
				
			}
		
			return version;
		}

		public virtual DRD iT(string b, string d)
		{
			DRD privateKey;
			
			if (key != null)
			{
				privateKey = key.k();
			}
			else
			{
				privateKey = null;
			}
		
			return privateKey;
		}

		/// <summary>
		/// A loaded key always wins over certificates. Otherwise selection follows the same rules
		/// as id, except that the substring test here is case-sensitive. The result is null when
		/// nothing matches.
		/// </summary>
		public virtual DRG iJ(string subject, byte[] encoded)
		{
			if (key != null)
			{
				return key.c();
			}
			
			Dlh found = null;
			
			for (int index = 0; index < certificates.B(); index++)
			{
				Dlh entry = (Dlh)certificates.m(index);
				
				if (subject.Equals("*"))
				{
					found = entry;
				}
				else if (this.GetSubject(entry.f).Equals(subject))
				{
					found = entry;
				}
				else if (found == null && this.GetSubject(entry.f).IndexOf(subject) > -1)
				{
					found = entry;
				}
				
				if (Gui.m(encoded, this.GetEncoded(entry.f)))
				{
					found = entry;
				}
			}
			DRG result = found != null ? this.GetPublicKey(found.f) : null;
		
			return result;
		}

		/// <summary>
		/// Rebuilds a platform key object from the certificate. RSA uses the unsigned modulus and
		/// exponent. DSA uses y plus p, q and g parsed from the algorithm parameters. Any exception
		/// becomes Gup 280, and other key types return null.
		/// </summary>
		protected internal DRG GetPublicKey(DVN certificate)
		{
			DRG publicKey = null;
			
			if (certificate == null)
			{
				return null;
			}

			DRZ keyData = certificate.a.W.c.R;
			
			try
			{
				
				if (keyData is DVS)
				{
					DRR factory = DRR.N("RSA");
					
					DiS modulus = new DiS(1, ((DVS)keyData).x.c);
				
					DiS exponent = new DiS(1, ((DVS)keyData).n.c);
				
					publicKey = factory.Tn(new DRa(modulus, exponent));
				}
				else
				{
					if (keyData is Dpi)
					{
						Dah parameters = new Dah();
					
						parameters.X(certificate.a.W.c.E.x.G());
						
						DiS y = new DiS(1, ((Dpi)keyData).c);
					
						DiS p = new DiS(1, parameters.x.c);
					
						DiS q = new DiS(1, parameters.u.c);
					
						DiS g = new DiS(1, parameters.r.c);
					
						DRy spec = new DRy(y, p, q, g);
					
						DRR factory = DRR.N("DSA");
					
						publicKey = factory.Tn(spec);
					}
				}
			}
			catch (Exception)
			{
				string message = "Could not validate key data.";
			
				throw new Gup(280, message);
			}
		
			DRG result = publicKey;
		
			return result;
		}

		/// <summary>
		/// Unlike iJ, a matching certificate takes priority here over the loaded key. The label
		/// follows the algorithm name. If neither a certificate nor a key is found, the text is
		/// built from empty bytes.
		/// </summary>
		public virtual string @if(string subject, byte[] encoded)
		{
			Dlh found = null;
			
			for (int index = 0; index < certificates.B(); index++)
			{
				Dlh entry = (Dlh)certificates.m(index);
				
				if (subject.Equals("*"))
				{
					found = entry;
				}
				else if (this.GetSubject(entry.f).Equals(subject))
				{
					found = entry;
				}
				else if (found == null && this.GetSubject(entry.f).IndexOf(subject) > -1)
				{
					found = entry;
				}
				
				if (Gui.m(encoded, this.GetEncoded(entry.f)))
				{
					found = entry;
				}
			}
			byte[] keyData = Gfm.s;
			DRG publicKey = null;
			string algorithm = "";
			
			if (found != null && found.f != null)
			{
				publicKey = this.GetPublicKey(found.f);
				
				algorithm = GetKeyAlgorithm(found.f);
			}
			else
			{
				if (key != null)
				{
					publicKey = key.c();
					
					if (key.h() == 1)
					{
						algorithm = "RSA_RSA";
					}
					else if (key.h() == 2)
					{
						algorithm = "X957_DSA";
					}
				}
			}
			
			if (publicKey != null)
			{
				keyData = publicKey.TT();
			}
			
			if (algorithm.Equals("RSA_RSA"))
			{
				keyData = Gui.o(keyData, "RSA PUBLIC KEY");
			}
			else if (algorithm.Equals("X957_DSA"))
			{
				keyData = Gui.o(keyData, "DSA PUBLIC KEY");
			}
			string text = Gui.KF(keyData);
		
			return text;
		}

		/// <summary>
		/// The label is chosen from TK(), which returns key.h() whenever a key is loaded. Any
		/// exception, or a missing key, yields null.
		/// </summary>
		public virtual string iM(string b, string d)
		{
			try
			{
				if (key != null)
				{
					DRD privateKey = key.k();
					byte[] keyData = Gfm.s;
					
					if (privateKey != null)
					{
						keyData = privateKey.TT();
					}
				
					int keyType = TK();
				
					switch (keyType)
					{
						case 1:
						{
							keyData = Gui.o(keyData, "RSA PRIVATE KEY");
									break;
						}
						
						case 2:
						{
							keyData = Gui.o(keyData, "DSA PRIVATE KEY");
									break;
						}
						
					}
					string text = Gui.KF(keyData);
				
					return text;
				}
			}
			catch (Exception)
			{
				return null;
			}
		
			return null;
		}

		/// <summary>
		/// True only when a key is loaded and its k() result is non-null; exceptions give false.
		/// </summary>
		public virtual bool Td(string b)
		{
			try
			{
				if (key == null)
				{
					return false;
				}
			
				return key.k() != null;
			}
			catch (Exception)
			{
				return false;
			}
		}

		public virtual string TH(string b)
		{
			string result = "";
		
			return result;
		}

		/// <summary>
		/// Returns key.h() when a key is loaded, -1 when the store holds only certificates, and 0
		/// when it holds nothing.
		/// </summary>
		public virtual int TK()
		{
			int keyType;
			
			if (key != null)
			{
				return key.h();
			}
			
			if (certificates.B() > 0)
			{
				return -1;
			}
			keyType = 0;
		
			return keyType;
		}

		/// <summary>
		/// Uses the last entry whose p equals alias, or the first certificate if none does. The
		/// chain starts with that certificate, followed by its issuers found through
		/// AddIssuerChain.
		/// </summary>
		public virtual Dpf[] TO(string alias)
		{
			Gau chain = new Gau();
			DVN certificate = null;
			
			for (int index = 0; index < certificates.B(); index++)
			{
				Dlh entry = (Dlh)certificates.m(index);
				if (entry.p.Equals(alias))
				{
					certificate = entry.f;
				}
			}
			
			if (certificate == null && certificates.B() > 0)
			{
				certificate = ((Dlh)certificates.m(0)).f;
			}
			
			if (certificate != null)
			{
				chain.Add(new Dpf(Gui.o(this.GetEncoded(certificate), "CERTIFICATE")));
				
				AddIssuerChain(this.GetSubject(certificate), this.GetIssuer(certificate), chain);
			}
			Dpf[] result = (Dpf[])chain.ToArray(typeof(Dpf));
		
			return result;
		}

		/// <summary>
		/// Stops at a self-issued certificate, or once the chain is as long as the store. For each
		/// step the first entry whose subject equals the issuer is appended, and the search
		/// recurses from it.
		/// </summary>
		private void AddIssuerChain(string subject, string issuer, Gau chain)
		{
			if (subject.Equals(issuer) || chain.B() >= certificates.B())
			{
				return;
			}
			
			for (int index = 0; index < certificates.B(); index++)
			{
				Dlh entry = (Dlh)certificates.m(index);
				string entrySubject = this.GetSubject(entry.f);
				
				// Two certificates that name each other as issuer without being self-signed are
				// stopped by the chain length limit above.
				if (issuer.Equals(entrySubject))
				{
					chain.Add(new Dpf(Gui.o(this.GetEncoded(entry.f), "CERTIFICATE")));
					
					AddIssuerChain(this.GetSubject(entry.f), this.GetIssuer(entry.f), chain);
					return;
				}
			}
		}

		/// <summary>
		/// Reports every certificate in load order with its labelled encoding, subject, issuer and
		/// serial, always passing false as the last argument.
		/// </summary>
		public virtual void Ti(Dit listener)
		{
			for (int index = 0; index < certificates.B(); index++)
			{
				DVN certificate = ((Dlh)certificates.m(index)).f;
				listener.m(Gui.o(this.GetEncoded(certificate), "CERTIFICATE"), this.GetSubject(certificate), this.GetIssuer(certificate), GetSerialNumber(certificate), false);
			}
		}

		public virtual void C(string b, int d, int e, Dpf f, DKG i, Gau k, string n, int q, string w)
		{
			throw new Gup(702, "Functionality not available");
		}

		public virtual void iH(string b, string d)
		{
			throw new Gup(702, "Functionality not available");
		}

		public virtual void v(string b, string d, string e, int f)
		{
			throw new Gup(702, "Functionality not available");
		}

		public virtual void z(byte[] b, string d, string e, int f)
		{
			throw new Gup(702, "Functionality not available");
		}

		public virtual void p(string b, int d, int e, Dpf f, DKG i, Gau k, string n, int q, string w)
		{
			throw new Gup(702, "Functionality not available");
		}

		public virtual string Ce(byte[] b, long d, int e)
		{
			throw new Gup(702, "Functionality not available");
		}

		public virtual IntPtr Ti()
		{
			throw new Gup(702, "Functionality not available");
		}

		public virtual void TM(IntPtr b)
		{
			throw new Gup(702, "Functionality not available");
		}
	}
}

#pragma warning disable 1591

using System;
using System.Collections;
using System.Globalization;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using CDS = CSHelper.CSUtils;
using fi7C0D = System.Reflection.Assembly;
namespace fi230D
{
	/// <summary> The certificate store class.
	/// </summary>
	internal class sXE : CiM, sXo, System.IDisposable
	{
		/// <summary>The certificate.</summary>
		protected internal CyX T = null;
		/// <summary>Login password used with authenticated cert stores.</summary>
		protected internal string gsv = "";
		/// <summary>Object array containing certificate objects that have been registered.</summary>
		protected internal CDH gsw = new CDH();
		/// <summary>Unique name for specified certificate.</summary>
		protected internal string V = "";
		/// <summary>Type of certificate store.</summary>
		protected internal int w = 0;
		/// <summary>Binary certicate data.</summary>
		protected internal byte[] S = CiM.c;
		/// <summary>Original certificate store string.</summary>
		protected internal string gsx = "";
		/// <summary>Public key data.</summary>
		protected internal byte[] gsy = CiM.c;
		/// <summary>Cached results from GetCert method.</summary>
		protected internal byte[] h = CiM.c;
		/// <summary>Storage for name-value pairs.</summary>
		protected internal Hashtable gsz = new Hashtable();
		private CDy certParser = null; // certificate parser, created by InitStore

		/// <summary>Constructor.</summary>
		protected internal sXE() : base(new object())
		{
			// do nothing
		}

		/// <summary>Initialize certificate object.</summary>
		public virtual void gP(int storeType, byte[] storeData, string storeValue)
		{
			// The raw store value is kept before InitStore runs, because the parser receives gsx
			// as its password or alias.
			gsx = storeValue;
			w = storeType;
			// S holds the data as passed in; InitStore may replace its local copy with decoded
			// bytes, and S does not see that.
			S = HEB.k(storeData);
			InitStore(storeType, storeData);
		}

		/// <summary>Free certificate object resources.</summary>
		public virtual void vWe()
		{
			// do nothing
		}

		// initialize private certificate store functionality
		private void InitStore(int storeType, byte[] data)
		{
			// convert certificate data to string
			string text = HEB.wb(data);

			// check certificate passed in
			if (storeType == 6 || storeType == 8 || storeType == 13 || storeType == 14 || storeType == 16 || storeType == 18 || storeType == 21)
			{
				// For these store types the data is text that FENNEVEL.k turns into bytes. If that
				// gives null or nothing, the store stays empty and no exception is raised.
				data = FENNEVEL.k(text);
			}
			if (data == null || data.Length == 0) return; // nothing to do
			if (HEB.wP(data))
			{
				text = HEB.dz(data);
				// PEM text that has its BEGIN and END labels but no newlines goes through FENNEVEL.Qw
				// before it is parsed.
				if (text.Contains("----BEGIN ") && text.Contains("----END ") && !text.Contains("\n"))
				{
					text = FENNEVEL.Qw(text);
					data = System.Text.Encoding.UTF8.GetBytes(text);
				}
			}

			// add certificate to collection
			string parserError = "";
			try
			{
				// init parser with cert string
				certParser = new CDy();
				// gsx goes to the parser here as well as being saved. The parser is kept in
				// certParser so vP can later switch aliases with certParser.I.
				certParser.G(data, gsx);

				// check to make sure we got a cert
				if (certParser.kq() == null)
				{
					// The parser's error text is saved before throwing, so the catch block can map
					// known failures to specific error codes.
					parserError = certParser.kt();
					throw new sEu("Invalid certificate data");
				}

				// check for chain certs
				CDH chainCerts = certParser.kE();
				// Every certificate the parser reports as a chain member becomes a roster entry,
				// keyed by its subject.
				for (int i = 0; i < chainCerts.Count; i++)
				{
					CDz chainCert = (CDz)chainCerts[i];
					sXw entry = new sXw();
					entry.m = chainCert.W;
					entry.L = J(chainCert.W);
					gsw.Add(entry);
				}

				// save low level cert
				if (certParser.kq() != null)
				{
					// T is built with gsv, which is the empty login password unless it was set
					// before gP was called.
					T = FENNEVEL.Ho(certParser.kq(), gsv);
					gsz = certParser.kq().flg;

					// save key if applicable
					if (!certParser.kq().b() && certParser.w())
					{
						// The public key is kept only when the parsed object says no (b() is
						// false) and the parser reports w(). If tS() gives nothing, the key is
						// taken from the PEM form instead.
						gsy = certParser.kq().tS();
						if (gsy.Length == 0)
						{
							string publicKey = FENNEVEL.Qn(certParser.kq());
							// The PEM labels are removed here. These Replace calls only match
							// labels that end in CRLF.
							publicKey = publicKey.Replace("-----BEGIN PUBLIC KEY-----\r\n", "").Replace("-----END PUBLIC KEY-----\r\n", "");
							gsy = HEB.ww(publicKey);
						}
					}
				}
			}
			catch (sEu ex)
			{
				// Known parser errors are mapped to their own codes, and an existing 4001 is
				// passed on unchanged. Any other failure becomes the generic 271 "could not be
				// opened".
				if (parserError.Contains(FENNEVEL.fkl)) throw new sEu(280, FENNEVEL.fkl);
				if (parserError.Contains(FENNEVEL.fkm)) throw new sEu(4001, FENNEVEL.fkm);
				if (ex.E() == 4001) throw ex;
				string message = "The certificate store could not be opened.";
				throw new sEu(271, message);
			}

			// handle key-only scenario (no certificate in store, private key present)
			if (gsw.Count == 0 && T != null && T.k() != null)
			{
				sXw keyEntry = new sXw();
				keyEntry.m = CreateCertificate(T);
				string hex = HEB.T(N(keyEntry.m));
				keyEntry.L = J(keyEntry.m);
				keyEntry.k = true;
				gsw.Add(keyEntry);
			}
		}

		/// <summary>Generate a certificate from the low level key.</summary>
		private static sHf CreateCertificate(CyX key)
		{
			sHf cert = new sHf();

			// generate signing private key
			Cyj signingKey = new Cyj();
			// The low-level key is copied into a signing key before signing. The certificate
			// subject has a per-call suffix from HEB.E.
			FENNEVEL.Hp(signingKey, key);

			// self-sign the certificate
			try
			{
				// The arguments include 365, so the generated certificate is valid for one year,
				// and it is signed with SHA1. A CryptographicException is wrapped in sEu so
				// callers see a single exception type.
				cert.S = FENNEVEL.a(signingKey, "CN=pem_key_" + HEB.E(), 1, 0, 365, null, null, "SHA1");
			}
			catch (CryptographicException ex)
			{
				throw new sEu(ex);
			}

			// return generated certificate
			return cert;
		}

		/// <summary>Get name-value pairs associated with key.</summary>
		public Hashtable vWi()
		{
			return gsz;
		}

		/// <override></override>
		public virtual sVy vsq(string thumbprint)
		{
			return vP("", "", "", null, thumbprint);
		}

		/// <override></override>
		public virtual sVy mi(string issuer, string serialNumber)
		{
			return vP(issuer, serialNumber, "", null, null);
		}

		/// <override></override>
		public virtual sVy mi(string subject, byte[] token)
		{
			return vP("", "", subject, token, null);
		}

		// Returns information about a certificate.
		// If the method fails due to certificate store error, an exception is thrown.
		// Return type: sVy
		protected internal virtual sVy vP(string issuer, string serialNumber, string subject, byte[] token, string thumbprint)
		{
			// locate cert
			sXw found = null;
			// The thumbprint is lowercased so it can be compared with the stored hex hashes. This
			// assumes FENNEVEL.HH returns lowercase hex.
			if (thumbprint != null)
				thumbprint = thumbprint.ToLower(CultureInfo.InvariantCulture);
			for (int i = 0; i < gsw.Count; i++)
			{
				sXw entry = (sXw)gsw[i];
				if (thumbprint != null && thumbprint.Length > 0)
				{
					string hash = "";
					// The hash is chosen by hex length: 32 chars means MD5 (16 bytes), 40 means
					// SHA1 (20 bytes), and 64 means SHA256 (32 bytes). Any other length throws an
					// exception, even when the roster is empty.
					if (thumbprint.Length == 32)
						hash = entry.U(); // md5
					else if (thumbprint.Length == 40)
						hash = entry.H(); // sha1
					else if (thumbprint.Length == 64)
						hash = entry.O(); // sha256
					else
						throw new sEu(272, "Unsupported thumbprint hash algorithm.");
					if (hash.Equals(thumbprint))
					{
						found = entry;
						break;
					}
				}
				else if (issuer.Length > 0 && serialNumber.Length > 0)
				{
					string certIssuer = k(entry.m), certSerial = Y(entry.m);
					// Serials are compared without regard to case, but issuer names must match
					// exactly. The loop does not break here, so the last matching entry wins.
					if (certIssuer.Equals(issuer) && certSerial.ToUpper(CultureInfo.InvariantCulture).Equals(serialNumber.ToUpper(CultureInfo.InvariantCulture))) found = entry;
				}
				else
				{
					string certSubject = J(entry.m);
					// "*" or an entry made from a key alone ends the search at once.
					if (subject.Equals("*") || entry.k)
					{
						found = entry;
						break;
					}
					// Exact matches end the search. A substring match or token match is only kept
					// as a fallback, and a later exact match can still replace it.
					if (HEB.om(certSubject, subject) || HEB.om(FENNEVEL.LG(certSubject), FENNEVEL.LG(subject)))
					{
						found = entry;
						break;
					}
					if (found == null && (certSubject.ToLower(CultureInfo.InvariantCulture).IndexOf(subject.ToLower(CultureInfo.InvariantCulture), StringComparison.Ordinal) > -1 || FENNEVEL.LG(certSubject).ToLower(CultureInfo.InvariantCulture).IndexOf(FENNEVEL.LG(subject.ToLower(CultureInfo.InvariantCulture)), StringComparison.Ordinal) > -1)) found = entry; // partial match
					if (found == null && HEB.oS(FENNEVEL.b(token), N(entry.m))) found = entry; // compare with token bytes
				}
			}

			// get cert info
			sVy info = new sVy();
			// A loaded public key takes precedence over any found certificate. In that case the
			// hashes describe the decoded key bytes and not a certificate.
			if (gsy != null && gsy.Length > 0)
			{
				info.O(gsy);
				if (T.S() == 1) ag_a(info, "RSA_RSA");
				else if (T.S() == 2) ag_a(info, "X957_DSA");
				else if (T.S() == 3) ag_a(info, "IdEcPublicKey");
				else if (T.S() == 4) ag_a(info, "EdDSA");
				byte[] keyBytes = FENNEVEL.Y(gsy);
				info.I(FENNEVEL.HH("MD5", keyBytes));
				info.D(FENNEVEL.HH("SHA1", keyBytes));
				info.T(FENNEVEL.HH("SHA256", keyBytes));

				// set low level cert
				if (T != null) info.M(T.vvy());
			}
			else if (found != null)
			{
				V = J(found.m);

				// change file cert store alias name for each new cert, get new lowlevel cert
				if (certParser != null)
				{
					// Each lookup switches the file store alias to the subject that was found,
					// then rebuilds T and gsz for that certificate.
					certParser.I(V);
					T = FENNEVEL.Ho(certParser.kq(), gsv);
					gsz = certParser.kq().flg;
				}
				byte[] certBytes = N(found.m);
				info.O(certBytes);
				info.C(p(found.m));
				info.b(X(found.m));
				info.N(l(found.m));
				info.k(k(found.m));
				info.H(f(found.m));
				info.S(found.L);
				info.a(Q(found.m));
				info.M(H(found.m));
				info.f(Y(found.m));
				info.l(U(found.m));
				info.p(V);
				info.U(G(found.m));
				info.I(FENNEVEL.HH("MD5", certBytes));
				info.D(FENNEVEL.HH("SHA1", certBytes));
				info.T(FENNEVEL.HH("SHA256", certBytes));
				info.z(z(found.m));
				info.E(found.Y);
				info.Uj(found.k);
			}
			else
			{
				// Nothing matched and no public key was loaded, so the lookup fails with code 272.
				throw new sEu(272, "Cannot find specified certificate.");
			}

			// return cert
			h = info.p();
			return info;
		}

		private static void ag_a(sVy info, string algorithm)
		{
			info.a(algorithm);
		}

		/// <override></override>
		public virtual void vsy(string name)
		{
			throw new sEu(702, "Not implemented.");
		}

		// get the certificate bytes
		// Return type: byte[]
		protected internal byte[] N(sHf cert)
		{
			return HEB.k(cert.f());
		}

		// get the Not Valid Before value
		// Return type: String
		protected internal string p(sHf cert)
		{
			DateTime date = FENNEVEL.U(cert.S.D.H.a.m, cert.S.D.H.a.fje);
			return CDw.I(date, "dd-MMM-yyyy HH:mm:ss");
		}

		// get the Not Valid After value
		// Return type: String
		protected internal string X(sHf cert)
		{
			DateTime date = FENNEVEL.U(cert.S.D.H.L.m, cert.S.D.H.L.fje);
			return CDw.I(date, "dd-MMM-yyyy HH:mm:ss");
		}

		// get the Subject Alternative Names value
		// Return type: ArrayList
		protected internal CDH l(sHf cert)
		{
			if (cert.S.D.X.W)
			{
				soB names = new soB();
				names.C(cert.S.D.X.fiz);
				return FENNEVEL.Qt(names);
			}
			return new CDH();
		}

		// get the Issuer value
		// Return type: String
		protected internal string k(sHf cert)
		{
			return FENNEVEL.S(cert.S.D.i.X);
		}

		// get the full Issuer value
		// Return type: String
		protected internal string f(sHf cert)
		{
			return FENNEVEL.M(cert.S.D.i.X, true);
		}

		// get the public key algorithm
		// Return type: String
		protected internal static string M(sHf cert)
		{
			return FENNEVEL.QS(cert.S.D.haz);
		}

		// get the public key algorithm OID
		// Return type: String
		protected internal string Q(sHf cert)
		{
			return FENNEVEL.Qa(cert.S.D.haz);
		}

		// get the public key length
		// Return type: int
		protected internal int H(sHf cert)
		{
			return FENNEVEL.Lw(cert.S.D.haz);
		}

		// get the cert serial number
		// Return type: String
		protected internal string Y(sHf cert)
		{
			byte[] serialBytes = cert.S.D.o.fiz;
			// The hex form of the serial is left-padded to two characters per byte, so leading
			// zero bytes are kept. For example, bytes {00, 1A} become "1A" after conversion and
			// "001A" after padding.
			string serial = new CjD(1, serialBytes).fD(16).ToUpper(CultureInfo.InvariantCulture);
			for (int i = serial.Length; i < serialBytes.Length * 2; i++)
			{
				serial = "0" + serial;
			}
			return serial;
		}

		// get the cert signature algorithm
		// Return type: String
		protected internal string U(sHf cert)
		{
			string oid = cert.S.e.j.fjd;
			string algorithm = FENNEVEL.LE(oid);
			return algorithm;
		}

		// get the Subject value
		// Return type: String
		protected internal static string J(sHf cert)
		{
			return FENNEVEL.S(cert.S.D.B.X);
		}

		// get the full Subject value
		// Return type: String
		protected internal static string G(sHf cert)
		{
			return FENNEVEL.M(cert.S.D.B.X, true);
		}

		// get the certificate version
		// Return type: String
		protected internal string z(sHf cert)
		{
			string version;
			// The stored version value is zero-based, so 0 maps to V1 and 2 maps to V3. Unknown
			// values give an empty string.
			switch (((ssz)cert.S.D.g.x).k)
			{
				case 0: version = "V1"; break;
				case 1: version = "V2"; break;
				case 2: version = "V3"; break;
				default: version = ""; break;
			}
			return version;
		}

		/// <override></override>
		public virtual CBL vWW(string name)
		{
			CBL privateKey;
			if (T != null)
				privateKey = T.k();
			else
				privateKey = null;
			return privateKey;
		}

		/// <override></override>
		public virtual Cjz mq(string name, byte[] token)
		{
			// A low-level key, if present, takes precedence over any name or token match.
			if (T != null)
				return T.O();

			// find cert by name
			sXw found = null;
			for (int i = 0; i < gsw.Count; i++)
			{
				sXw entry = (sXw)gsw[i];
				// In this loop a later "*" or exact match replaces an earlier one. A token match
				// takes precedence over both.
				if (name.Equals("*"))
					found = entry;
				else if (J(entry.m).Equals(name))
					found = entry;
				else if (found == null && J(entry.m).IndexOf(name, StringComparison.Ordinal) > -1)
					found = entry;
				// partial match
				if (HEB.oS(FENNEVEL.b(token), N(entry.m)))
					found = entry;
				// compare with token bytes
			}

			// get cert info
			return NE(found != null ? found.m : null);
		}

		// Return type: PublicKey
		protected internal Cjz NE(sHf cert)
		{
			if (cert == null)
				return null;
			return FENNEVEL.QQ(cert.S.D.haz);
		}

		/// <override></override>
		public virtual string my(string name, byte[] token)
		{
			// find cert by name
			sXw found = null;
			for (int i = 0; i < gsw.Count; i++)
			{
				sXw entry = (sXw)gsw[i];
				if (name.Equals("*"))
					found = entry;
				else if (J(entry.m).Equals(name))
					found = entry;
				else if (found == null && J(entry.m).IndexOf(name, StringComparison.Ordinal) > -1)
					found = entry;
				// partial match
				if (HEB.oS(FENNEVEL.b(token), N(entry.m)))
					found = entry;
				// compare with token bytes
			}

			// get cert info
			byte[] keyData = CiM.c;
			Cjz publicKey = null;
			string algorithm = "";
			if (found != null && found.m != null)
			{
				publicKey = NE(found.m);
				algorithm = Q(found.m);
			}
			else
			{
				if (T != null)
				{
					publicKey = T.O();
					if (T.S() == 1) algorithm = "RSA_RSA";
					else if (T.S() == 2) algorithm = "X957_DSA";
					else if (T.S() == 3) algorithm = "IdEcPublicKey";
					else if (T.S() == 4) algorithm = "EdDSA";
				}
			}
			if (publicKey != null)
				keyData = publicKey.voi();

			// return cert
			string pem = HEB.dJ(HEB.D(keyData, "PUBLIC KEY"));
			return pem;
		}

		/// <override></override>
		public virtual string vWo(string name)
		{
			// Store types 20 and 23 keep the key on a PKCS#11 device, so it cannot be exported.
			if (w == 20 || w == 23) // PKCS#11 private key, key store
			{
				throw new sEu(288, "PKCS#11 private key cannot be exported");
			}
			try
			{
				if (T == null) return null;
				CBL privateKey = T.k();
				byte[] keyData = CiM.c;
				if (privateKey != null) keyData = privateKey.voi();
				return HEB.dJ(HEB.D(keyData, "PRIVATE KEY"));
			}
			catch (Exception)
			{
				// do nothing
			}
			return null;
		}

		/// <override></override>
		public virtual bool vWv(string name)
		{
			try
			{
				if (w == 20 || w == 23) // PKCS#11 private key, key store
				{
					// For PKCS#11 stores, a private key counts as present when a non-zero handle
					// exists.
					return HEt.V(gsz, "PKCS11_PRIVATE_KEY_HANDLE") != 0;
				}
				if (T == null) return false;
				return T.k() != null;
			}
			catch (Exception)
			{
				// do nothing
			}
			return false;
		}

		/// <override></override>
		public virtual string vWs(string name)
		{
			// return private key algorithm
			string algorithm = "";
			return algorithm;
		}

		/// <override></override>
		public virtual int vWx()
		{
			// return algorithm value
			if (T == null)
			{
				// The return value is -1 when there are certificates but no key object, and 0 when
				// the store is empty.
				if (gsw.Count > 0)
					return -1;
				return 0;
			}
			return (T.S());
		}

		/// <override></override>
		public virtual CDM[] vsZ(string name)
		{
			CDH chain = new CDH();
			sHf cert = null;
			for (int i = 0; i < gsw.Count; i++)
			{
				sXw entry = (sXw)gsw[i];
				if (entry.L.Equals(name)) cert = entry.m;
			}
			// If no entry matches the name, the chain starts from the first roster entry.
			if (cert == null && gsw.Count > 0) cert = ((sXw)gsw[0]).m;
			if (cert != null)
			{
				chain.Add(new CDM(HEB.D(N(cert), "CERTIFICATE")));
				BuildChain(cert, chain);
			}
			return (CDM[])chain.ToArray(typeof(CDM));
		}

		// builds a cert chain
		private void BuildChain(sHf cert, CDH chain)
		{
			string subject = J(cert), issuer = k(cert);
			// A self-signed certificate ends the chain.
			if (subject.Equals(issuer)) return;
			for (int i = 0; i < gsw.Count; i++)
			{
				sXw entry = (sXw)gsw[i];
				string entrySubject = J(entry.m);
				if (issuer.Equals(entrySubject))
				{
					CDM issuerCert = new CDM(HEB.D(N(entry.m), "CERTIFICATE"));
					try
					{
						// A matching subject is not enough. The issuer must also verify the
						// signature. If verification fails, the next candidate with the same
						// subject is tried.
						if (FENNEVEL.Hj(cert.S, issuerCert))
						{
							chain.Add(issuerCert);
							// The recursion stops at a self-signed certificate or when no issuer
							// can be found. A cycle of certificates that are not self-signed but
							// issue each other would recurse without end.
							BuildChain(entry.m, chain);
							break;
						}
					}
					catch (CryptographicException)
					{
						// do nothing
					}
				}
			}
		}

		/// <override></override>
		public virtual void vsi(sEn target)
		{
			for (int i = 0; i < gsw.Count; i++)
			{
				sHf cert = ((sXw)gsw[i]).m;
				target.J(HEB.D(N(cert), "CERTIFICATE"), J(cert), k(cert), Y(cert), false);
			}
		}

		/// <override></override>
		public virtual void W(string name, int keyType, int keyLength, int validity, CDM issuerCert, sVy info, CDH extensions, string algorithm, int flags,
			string password, string options) { throw new sEu(702, "Functionality not available"); }
		/// <override></override>
		public virtual byte[] vsP(string name) { throw new sEu(702, "Functionality not available"); }
		/// <override></override>
		public virtual void Wt(byte[] data, string name, string password, int flags)
		{ throw new sEu(702, "Functionality not available"); }
		/// <override></override>
		public virtual void g(string name, int keyType, int keyLength, int validity, CDM issuerCert, sVy info, CDH extensions, string algorithm, int flags, string password)
		{ throw new sEu(702, "Functionality not available"); }
		/// <override></override>
		public virtual string vq(byte[] data, int keyType, int keyLength, int flags, string name)
		{ throw new sEu(702, "Functionality not available"); }

		// PKCS#11
		/// <override></override>
		public virtual IntPtr vWt() { throw new sEu(702, "Functionality not available"); }

		// PKCS#11
		/// <override></override>
		public virtual void vWc(IntPtr handle) { throw new sEu(702, "Functionality not available"); }
	}
}

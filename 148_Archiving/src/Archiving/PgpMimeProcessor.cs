/*
 * Wraps a byte buffer and its MIME content headers in PGP/MIME form. It signs, encrypts, decrypts
 * and verifies the buffer held in data, and rewrites data and contentHeaders in place after each
 * step. The mode field picks the backend for every operation: 0 routes through a provider object
 * called by reflection, and any other value (the default is 1) uses ZipEngine instances configured
 * from the key, passphrase and algorithm fields. Callers set keys and PGP parameters first, then
 * load data and contentHeaders, call one operation and read both back. Callbacks raised by the
 * engine come back through the ArchiveBase methods at the end and are forwarded to an optional
 * event sink.
 */
namespace Archiving
{
	#region Direct PGP implementations.

	/// <summary>
	/// The PGP class encapsulates the functionality commonly used to use PGP.
	/// </summary>
	internal sealed class PgpMimeProcessor : AuthenticatorBase, ArchiveBase
	{
		#region Interfaces.

		/// <summary>
		/// Created once in the constructor and reused by InternalDecrypt, InternalVerify,
		/// SetTimeout and the SetUserId callback.
		/// </summary>
		ZipEngine engine;
		/// <summary>
		/// Points at the engine of the operation now running, so SetRecipientUserId reaches the
		/// per-call engine built by InternalEncrypt or InternalSign; it stays null until the first
		/// internal operation.
		/// </summary>
		ZipEngine activeEngine = null;

		#endregion
		#region Property fields.

		/// <summary>
		/// 0 selects the reflection provider; any other value selects the internal engine.
		/// </summary>
		private int mode = 1;
		private string statusMessage = "";
		private string providerName = "IPWorksGISBPGPProvider";
		private bool validateParams = true;

		#endregion

		#region Dynamic provider private fields.

		/// <summary>
		/// Every Provider* method invokes members on providerInstance through providerType, but
		/// EnsureProvider checks only providerType.
		/// </summary>
		private System.Type providerType = null;
		private object providerInstance = null;

		#endregion
		#region Transient fields.

		/// <summary>
		/// Holds the input before an operation and the result after it; contentHeaders holds the
		/// MIME headers that go with it.
		/// </summary>
		private byte[] data = new byte[0];
		private string contentHeaders = "";

		#endregion
		#region Internal fields.

		/// <summary>
		/// Also decides the boundary quoting in generated Content-Type headers: the boundary is
		/// wrapped in double quotes only when this is false.
		/// </summary>
		private bool asciiArmor = false;
		private bool keepContentHeaders = true;
		private bool useTempFile = false;
		private bool prependEncryptedHeaders = true;
		/// <summary>
		/// prependSignedHeaders on the signing side and hashHeaders on the verifying side must
		/// agree. SignMessage and VerifyMessage each put headers and AuthenticatorBase.C before
		/// data only when their own flag is set, so a mismatch changes the signed bytes.
		/// </summary>
		private bool prependSignedHeaders = false;
		private bool hashHeaders = false;

		/// <summary>
		/// When keyRingData is non-empty, ConfigureEngine builds keys from these arrays; otherwise
		/// it loads them from homeDir.
		/// </summary>
		private byte[] keyRingData = null;
		private byte[] secretKeyData = null;
		private string homeDir = "";
		private string passphrase = "";
		private string userId = "";
		private string recipientUserId = "";
		/// <summary>
		/// Kept lowercase by SetSigningAlgorithm, written verbatim as micalg, and passed to the
		/// engine after NormalizeHashAlgorithm.
		/// </summary>
		private string signingAlgorithm = "sha256";
		private string encryptingAlgorithm = "";
		private string compressionMethod = "";
		/// <summary>
		/// Holds the last value given for either DSA hash parameter; ConfigureEngine appends it to
		/// an AutoSelectDSASignatureHashAlgorithm setting.
		/// </summary>
		private string dsaHashSetting = "";
		private bool autoSelectDsaHash = false;
		private bool ensureValidDsaHash = false;

		private ArchiveBase eventSink = null;

		private int timeout = 1;

		#endregion

		/// <summary>
		/// A sink that is not an ArchiveBase is ignored, which leaves eventSink null and turns
		/// every event passthrough into a no-op. The engine receives this instance, so its
		/// callbacks land in the passthrough methods below.
		/// </summary>
		public PgpMimeProcessor(object sink, object owner) : base(owner)
		{
			statusMessage = "";

			engine = new ZipEngine(this, owner);

			if (sink is ArchiveBase) this.eventSink = (ArchiveBase)sink;
		}

		#region Property access methods.

		public int GetTimeout()
		{
			int value = this.timeout;
			return value;
		}

		/// <summary>
		/// Applied to the shared engine at once; ConfigureEngine applies it again to each engine
		/// before every internal operation.
		/// </summary>
		public void SetTimeout(int value)
		{

			this.timeout = value;
			this.engine.nX(timeout);
		}

		public byte[] GetKeyRingData()
		{
			byte[] value = this.keyRingData;
			return value;
		}

		public void SetKeyRingData(byte[] value)
		{
			this.keyRingData = value;
		}

		public byte[] GetSecretKeyData()
		{
			byte[] value = this.secretKeyData;
			return value;
		}

		public void SetSecretKeyData(byte[] value)
		{
			this.secretKeyData = value;
		}


		public byte[] GetData()
		{
			byte[] value = this.data;
			return value;
		}

		public void SetData(byte[] value)
		{
			this.data = value;
		}

		public string GetContentHeaders()
		{
			string value = this.contentHeaders;
			return value;
		}

		public void SetContentHeaders(string value)
		{
			this.contentHeaders = value;
		}

		public void SetAsciiArmor(bool value)
		{
			this.asciiArmor = value;
		}

		public void SetUseTempFile(bool value)
		{
			this.useTempFile = value;
		}

		public bool GetKeepContentHeaders()
		{
			bool value = this.keepContentHeaders;
			return value;
		}

		public void SetKeepContentHeaders(bool value)
		{
			this.keepContentHeaders = value;
		}

		public bool GetPrependEncryptedHeaders()
		{
			bool value = this.prependEncryptedHeaders;
			return value;
		}

		public void SetPrependEncryptedHeaders(bool value)
		{
			this.prependEncryptedHeaders = value;
		}

		/// <summary>
		/// This method is called to retrieve the Mode property.
		/// </summary>
		public int GetMode()
		{
			int value = this.mode;
			return value;
		}

		/// <summary>
		/// This method is called to set the Mode property.
		/// </summary>
		public void SetMode(int value)
		{
			this.mode = value;
		}

		public bool GetValidateParams()
		{
			bool value = this.validateParams;
			return value;
		}

		public void SetValidateParams(bool value)
		{
			this.validateParams = value;
		}

		public bool GetPrependSignedHeaders()
		{
			bool value = this.prependSignedHeaders;
			return value;
		}

		public void SetPrependSignedHeaders(bool value)
		{
			this.prependSignedHeaders = value;
		}

		public bool GetHashHeaders()
		{
			bool value = this.hashHeaders;
			return value;
		}

		public void SetHashHeaders(bool value)
		{
			this.hashHeaders = value;
		}

		public bool GetAutoSelectDsaHash()
		{
			bool value = this.autoSelectDsaHash;
			return value;
		}

		public void SetAutoSelectDsaHash(bool value)
		{
			this.autoSelectDsaHash = value;
		}

		public bool GetEnsureValidDsaHash()
		{
			bool value = this.ensureValidDsaHash;
			return value;
		}

		public void SetEnsureValidDsaHash(bool value)
		{
			this.ensureValidDsaHash = value;
		}

		/// <summary>
		/// Throws error 665 for every value, so any parameter routed here is rejected.
		/// </summary>
		public void SetUnsupportedParam(string value)
		{
			throw new EdiException(665, "This functionality is unsupported.");
		}

		public string GetStatusMessage()
		{
			string value = this.statusMessage;
			return value;
		}

		#endregion

		/// <summary>
		/// After setting most properties, this method is called to set them for the PGP provider.
		/// </summary>
		public void SetPgpParam(string name, string value)
		{
			// Blank or whitespace-only names throw. Other names are trimmed and lowercased with
			// the invariant culture, so " HomeDir " and "homedir" are the same parameter.
			if (name == null || name.Trim().Length == 0)
			{
				throw new EdiException(665, "The PGP parameter name must not be empty.");
			}
			else name = name.ToLower(System.Globalization.CultureInfo.InvariantCulture).Trim();

			// With validation on, only the listed names pass. asciiarmor, signature, timeout,
			// usetempfile and gpg-path are accepted here but have no branch below, so they take
			// effect only through the provider in mode 0.
			if (validateParams)
			{
				if (!(name.Equals("asciiarmor") ||
				    name.Equals("homedir") ||
				    name.Equals("userid") ||
				    name.Equals("recipient-userid") ||
				    name.Equals("passphrase") ||
				    name.Equals("compressionmethod") ||
				    name.Equals("encryptingalgorithm") ||
				    name.Equals("signingalgorithm") ||
				    name.Equals("signature") ||
				    name.Equals("autoselectdsasignaturehashalgorithm") ||
				    name.Equals("ensurevaliddsasignaturehashalgorithm") ||
				    name.Equals("timeout") ||
				    name.Equals("usetempfile") ||
				    name.Equals("gpg-path")))
				{
					throw new EdiException(665, "The PGP parameter name is invalid (" + name + ").");
				}
			}

			// Only the branches below change local fields. Both DSA hash names write the same
			// dsaHashSetting, so whichever is set later wins.
			if (Ba(name, "homedir") == 0)
			{
				this.homeDir = value;
			}
			else if (Ba(name, "passphrase") == 0)
			{
				this.passphrase = value;
			}
			else if (Ba(name, "userid") == 0)
			{
				this.userId = value;
			}
			else if (Ba(name, "recipient-userid") == 0)
			{
				this.recipientUserId = value;
			}
			else if (Ba(name, "compressionmethod") == 0)
			{
				this.compressionMethod = value;
			}
			else if (Ba(name, "encryptingalgorithm") == 0)
			{
				this.encryptingAlgorithm = value;
			}
			else if (Ba(name, "signingalgorithm") == 0)
			{
				// Routed through SetSigningAlgorithm so the name is normalised; an unknown
				// algorithm throws before the provider sees it.
				this.SetSigningAlgorithm(value);
			}
			else if (Ba(name, "autoselectdsasignaturehashalgorithm") == 0)
			{
				this.dsaHashSetting = value;
			}
			else if (Ba(name, "ensurevaliddsasignaturehashalgorithm") == 0)
			{
				this.dsaHashSetting = value;
			}

			// In mode 0, every name that reached this point, including those handled above, is
			// also handed to the provider's SetParam.
			if (this.mode == 0) ProviderSetParam(name, value);
		}

		public void SetSigningAlgorithm(string value)
		{
			// A null value throws NullReferenceException here. Examples: "SHA1" lowers to "sha1"
			// and is stored as "pgp-sha1"; "MD5" stays "md5"; any name outside the five below
			// throws error 202.
			value = value.ToLower(System.Globalization.CultureInfo.InvariantCulture);

			if (value.Equals("pgp-sha1"))
			{
				this.signingAlgorithm = "pgp-sha1";
			}
			else if (value.Equals("sha1"))
			{
				this.signingAlgorithm = "pgp-sha1";
			}
			else if (value.Equals("pgp-md5"))
			{
				this.signingAlgorithm = "pgp-md5";
			}
			else if (value.Equals("md5"))
			{
				this.signingAlgorithm = "md5";
			}
			else if (value.Equals("sha256"))
			{
				this.signingAlgorithm = "sha256";
			}
			else
			{
				throw new EdiException(202, "Signing algorithm " + value + " not recognized.");
			}
		}

		/// <summary>
		/// Strips the pgp- prefix for the engine: "pgp-sha1" gives "sha1" and "pgp-md5" gives
		/// "md5". Any other input, such as "sha256", is returned as given, with its original casing
		/// kept.
		/// </summary>
		private static string NormalizeHashAlgorithm(string value)
		{
			string _value = value.ToLower(System.Globalization.CultureInfo.InvariantCulture);
			if (_value.Equals("pgp-sha1"))
			{
				return "sha1";
			}
			else if (_value.Equals("pgp-md5"))
			{
				return "md5";
			}
			else
			{
				return value;
			}
		}

		#region Dynamic provider encryption/decryption methods.

		/// <summary>
		/// This method is called to parse the transient and dynamic provider fields from the Data.
		/// </summary>
		protected internal void ParseContentHeaders()
		{
			// n is the split offset. If YM gives -1, n becomes 0, contentHeaders is empty and data
			// comes from Ye(0). If YM gives 10, n is 14, contentHeaders is built from f(0, 12) and
			// data from Ye(14). The n < 2 guard keeps n - 2 from going negative.
			ArrayComparer tempStream = new ArrayComparer();
			tempStream.r(this.data);

			int n = tempStream.YM(AuthenticatorBase.eee);
			n = n == -1 ? 0 : n + 4;

			contentHeaders = n < 2 ? "" : ByteConverter.sk(tempStream.f(0, n - 2));
			data = tempStream.Ye(n);
		}

		/// <summary>
		/// This method is called to unset the transient and dynamic provider fields.
		/// This is done in case PGP un-encryption has failed.  Whatever data was there
		/// will be maintained in the Data property.
		/// </summary>
		public void ClearData()
		{
			this.data = new byte[0];
			this.contentHeaders = "";
		}

		/// <summary>
		/// This method is called to encrypt the Data property, or for signing and encrypting.
		/// </summary>
		public void EncryptMessage(bool encrypt, bool sign)
		{
			// When encrypting with prependEncryptedHeaders set, contentHeaders and
			// AuthenticatorBase.C go ahead of data, so ParseContentHeaders in DecryptMessage can
			// split them off again.
			ArrayComparer plainText = new ArrayComparer();

			if (prependEncryptedHeaders && encrypt)
			{
				plainText.e(ByteConverter.sP(this.contentHeaders));
				plainText.e(AuthenticatorBase.C);
			}
			plainText.e(data);

			byte[] h_ = plainText.V();
			// The sign flag is passed on, so encrypting with sign selects SignAndEncrypt on the
			// provider or yl on the engine.
			byte[] result = (mode == 0) ? ProviderEncrypt(h_, sign) : InternalEncrypt(h_, sign);

			// When encrypt is false the result is not wrapped in MIME: data receives
			// ByteConverter.L of it and contentHeaders is left unchanged.
			if (encrypt)
			{
				MimeMessage2 tempPkg = new MimeMessage2(null, this);
				tempPkg.gZ(false);
				tempPkg.gL(asciiArmor);
				tempPkg.gs(this.useTempFile);

				// DecryptMessage relies on this part order: index 0 is the version part and index
				// 1 is the ciphertext it reads back.
				tempPkg.KK().Add(new MimePart("Content-Type: application/pgp-encrypted", 0, ByteConverter.sQ("Version: 1\r\n")));
				tempPkg.KK().Add(new MimePart("Content-Type: application/octet-stream", 0, result));
				tempPkg.gD();

				this.data = tempPkg.gH();
				// The boundary is quoted only when asciiArmor is false; with boundary b1 and no
				// armor, the header ends in boundary="b1".
				this.contentHeaders = "Content-Type: multipart/encrypted; protocol=\"application/pgp-encrypted\"; boundary=" + (asciiArmor ? "" : "\"") + tempPkg.gw() + (asciiArmor ? "" : "\"");
			}
			else
			{
				this.data = ByteConverter.L(result);
			}
		}

		/// <summary>
		/// This method is called to sign the Data property.
		/// </summary>
		public void SignMessage(bool g_)
		{
			// With g_ and prependSignedHeaders set, the signed bytes are contentHeaders,
			// AuthenticatorBase.C and data; VerifyMessage rebuilds the same bytes only when
			// hashHeaders is set.
			ArrayComparer plainText = new ArrayComparer();

			if (prependSignedHeaders && g_)
			{
				plainText.e(ByteConverter.sP(this.contentHeaders));
				plainText.e(AuthenticatorBase.C);
			}
			plainText.e(this.data);

			byte[] h_ = plainText.V();
			byte[] signature = (mode == 0) ? ProviderSign(h_) : InternalSign(h_);

			if (g_)
			{
				MimeMessage2 tempPkg = new MimeMessage2(null, this);
				tempPkg.gZ(false);
				tempPkg.gL(asciiArmor);
				tempPkg.gs(this.useTempFile);

				// The first part carries the original contentHeaders when keepContentHeaders is
				// true; otherwise it is built with -1 and an empty dhR value around the data
				// alone.
				if (keepContentHeaders)
				{
					tempPkg.KK().Add(new MimePart(this.contentHeaders, 0, this.data));
				}
				else
				{
					MimePart x = new MimePart("", -1, this.data);
					x.dhR("");
					tempPkg.KK().Add(x);
				}
				// The signature goes second because VerifyMessage takes the content from part 0
				// and the signature from part 1.
				tempPkg.KK().Add(new MimePart("Content-Type: application/pgp-signature", 0, signature));
				tempPkg.gD();

				this.data = tempPkg.gH();
				// micalg uses the stored name, for example "pgp-sha1". Unlike the header built by
				// EncryptMessage, this one ends with CRLF.
				this.contentHeaders = "Content-Type: multipart/signed; protocol=\"application/pgp-signature\"; micalg=" + signingAlgorithm + "; boundary=" + (asciiArmor ? "" : "\"") + tempPkg.gw() + (asciiArmor ? "" : "\"") + "\r\n";
			}
			else
			{
				// Without g_, the signature alone replaces data and contentHeaders keeps its
				// previous value.
				this.data = ByteConverter.L(signature);
			}
		}

		/// <summary>
		/// This method is called to set the transient and dynamic provider fields, possibly to 
		/// un-sign the Data if it is signed.
		/// </summary>
		public void DecryptMessage()
		{
			byte[] h_ = null;
			// Without a boundary in contentHeaders, the whole data buffer is treated as
			// ciphertext.
			if (contentHeaders.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("boundary", System.StringComparison.Ordinal) == -1)
			{
				h_ = data;
			}
			else
			{
				// There's a boundary so we need to dig inside.
				MimeMessage2 tempPkg = new MimeMessage2(null, this);
				tempPkg.gL(asciiArmor);
				tempPkg.gs(this.useTempFile);
				tempPkg.gb(contentHeaders);
				tempPkg.gq(data);
				tempPkg.O();

				// Part 1 holds the ciphertext that EncryptMessage places after the pgp-encrypted
				// version part.
				h_ = tempPkg.gn(1).X();
			}

			byte[] result = (mode == 0) ? ProviderDecrypt(h_) : InternalDecrypt(h_);
			data = result;

			// The decrypted bytes may begin with headers prepended by EncryptMessage; this call
			// moves them back into contentHeaders.
			ParseContentHeaders();
		}

		/// <summary>
		/// This method is called to verify that the Data is signed.
		/// </summary>
		public bool VerifyMessage()
		{
			byte[] detachedSignature = null;
			byte[] plainText = null;

			try
			{
				MimeMessage2 tempPkg = new MimeMessage2(null, this);
				tempPkg.gL(asciiArmor);
				tempPkg.gs(this.useTempFile);
				// Checked before parsing so unsigned input fails early; the throw is caught below
				// and rethrown as error 665.
				if (contentHeaders.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("application/pgp-signature", System.StringComparison.Ordinal) == -1)
					throw new EdiException(0, "Data is not PGP signed data.");

				tempPkg.gb(contentHeaders);
				tempPkg.gq(data);
				tempPkg.O();

				// data and contentHeaders are replaced by the first part before the signature is
				// checked, so they hold the signed content even if verification fails afterwards.
				this.data = tempPkg.gn(0).X();
				this.contentHeaders = tempPkg.gn(0).P();

				detachedSignature = tempPkg.gn(1).X();
				string sigContentType = tempPkg.gn(1).n();
				if (sigContentType.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("application/pgp-signature", System.StringComparison.Ordinal) == -1)
					throw new EdiException(0, "Unable to find PGP signature.");

				ArrayComparer TempStream = new ArrayComparer();
				if (hashHeaders)
				{
					TempStream.e(ByteConverter.sP(this.contentHeaders));
					TempStream.e(AuthenticatorBase.C);
				}
				TempStream.e(data);
				plainText = TempStream.V();
			}
			catch (System.Exception ex)
			{
				// Reflection wraps callee exceptions in TargetInvocationException, possibly
				// nested; unwrapping them reports the underlying cause.
				while (ex is System.Reflection.TargetInvocationException)
				{
					ex = ex.InnerException;
				}
				string errorDesc = "Unable to verify signature: " + EdiException.j(ex);
				throw new EdiException(ex, 665, errorDesc);
			}

			// This call sits outside the try, so backend failures keep the backend's own message.
			// InternalVerify returns true or throws, while the provider can also return false.
			return ((mode == 0) ? ProviderVerify(detachedSignature, plainText) : InternalVerify(detachedSignature, plainText));
		}

		#endregion

		#region Dynamic provider methods.

		/// <summary>
		/// The prefix names the operation, as in "Failure to sign and encrypt message: ", and is
		/// reused for the missing-provider and empty-result errors.
		/// </summary>
		private byte[] ProviderEncrypt(byte[] plainText, bool sign)
		{
			string ErrorMessage = "Failure to " + (sign ? "sign and encrypt " : "encrypt ") + "message: ";

			EnsureProvider(ErrorMessage + "No PGP provider has been specified");
			byte[] TempB = null;
			try
			{
				object[] args = new object[] { plainText };
				// Calls a public instance method taking one byte[] argument: SignAndEncrypt when
				// sign is set, Encrypt otherwise. The result is cast to byte[].
				TempB = (byte[])providerType.InvokeMember(sign ? "SignAndEncrypt" : "Encrypt", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.InvokeMethod, null, providerInstance, args);
				// Null or zero-length output is an error; the throw lands in the catch below and
				// is rethrown as error 665.
				if (TempB == null || TempB.Length == 0) throw new EdiException(665, ErrorMessage + "data returned from the provider was empty.");

				return TempB;
			}
			catch (System.Exception ex)
			{
				while (ex is System.Reflection.TargetInvocationException)
				{
					ex = ex.InnerException;
				}
				string sz_error = ErrorMessage + EdiException.j(ex);
				throw new EdiException(ex, 665, sz_error);
			}
		}

		private byte[] ProviderSign(byte[] plainText)
		{
			EnsureProvider("Unable to compute signature: No PGP provider has been specified");
			byte[] TempB = null;
			try
			{
				object[] args = new object[] { plainText };
				// Same contract as ProviderEncrypt: a public instance Sign(byte[]) returns the
				// signature bytes, and empty output is rejected.
				TempB = (byte[])providerType.InvokeMember("Sign", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.InvokeMethod, null, providerInstance, args);
				if (TempB == null || TempB.Length == 0) throw new EdiException(665, "Failure to sign message: data returned from the provider was empty.");

				return TempB;
			}
			catch (System.Exception ex)
			{
				while (ex is System.Reflection.TargetInvocationException)
				{
					ex = ex.InnerException;
				}
				string sz_error = "Unable to compute signature: " + EdiException.j(ex);
				throw new EdiException(ex, 665, sz_error);
			}
		}

		private byte[] ProviderDecrypt(byte[] cipherText)
		{
			EnsureProvider("Unable to decrypt: No PGP provider has been specified");
			byte[] TempB = null;
			try
			{
				object[] args = new object[1] { cipherText };
				// Unlike encrypt and sign, a null or empty result is returned as it is.
				TempB = (byte[])providerType.InvokeMember("Decrypt", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.InvokeMethod, null, providerInstance, args);
				return TempB;
			}
			catch (System.Exception ex)
			{
				while (ex is System.Reflection.TargetInvocationException)
				{
					ex = ex.InnerException;
				}
				throw new EdiException(ex, 665, "Unable to decrypt: " + EdiException.j(ex));
			}
		}

		private bool ProviderVerify(byte[] signature, byte[] plainText)
		{
			EnsureProvider("Unable to verify signature: No PGP provider has been specified");
			bool TempB = false;

			try
			{
				object[] args = new object[] { signature, plainText };
				// VerifySignature takes the signature first and the signed bytes second, and must
				// return a bool or the cast throws.
				TempB = (bool)providerType.InvokeMember("VerifySignature", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.InvokeMethod, null, providerInstance, args);
				return TempB;
			}
			catch (System.Exception ex)
			{
				while (ex is System.Reflection.TargetInvocationException)
				{
					ex = ex.InnerException;
				}
				string sz_error = "Unable to verify signature: " + EdiException.j(ex);
				throw new EdiException(ex, 665, sz_error);
			}
		}

		private void ProviderSetParam(string name, string value)
		{
			EnsureProvider("Could not invoke the method SetParam of the PGP provider: No PGP provider has been specified");

			try
			{
				object[] args = new object[] { name, value };
				// The return value of SetParam is ignored.
				providerType.InvokeMember("SetParam", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.InvokeMethod, null, providerInstance, args);
			}
			catch (System.Exception ex)
			{
				while (ex is System.Reflection.TargetInvocationException)
				{
					ex = ex.InnerException;
				}
				string sz_error = "Could not invoke the method SetParam of the PGP provider:" + EdiException.j(ex);
				throw new EdiException(ex, 665, sz_error);
			}
		}

		/// <summary>
		/// Does nothing outside mode 0; in mode 0 it throws error 665 with the caller's message
		/// when providerType is null.
		/// </summary>
		private void EnsureProvider(string msg)
		{
			if (this.mode != 0) return;
			if (providerType == null) throw new EdiException(665, msg);
		}

		#endregion

		#region Internal provider private methods.

		/// <summary>
		/// Runs before every internal operation. The first ddB call sets a default of true, and a
		/// non-empty dsaHashSetting is sent last so it overrides that default.
		/// </summary>
		private void ConfigureEngine(ZipEngine Process)
		{
			Process.yf();
			Process.ddB("AutoSelectDSASignatureHashAlgorithm=true");
			Process.nX(this.timeout);

			PgpKey KeyringUserID = null;
			PgpKey SecretKeyringUserID = null;

			// Builds two PgpKey objects from the same source. The first, with the passphrase and
			// userId, goes into yC; the second, selected by recipientUserId, goes into both yp and
			// yo.
			if (this.keyRingData != null && this.keyRingData.Length > 0)
			{
				KeyringUserID = new PgpKey(keyRingData, secretKeyData, "*");
				SecretKeyringUserID = new PgpKey(keyRingData, secretKeyData, "*");
			}
			else
			{
				KeyringUserID = new PgpKey(homeDir);
				SecretKeyringUserID = new PgpKey(homeDir);
			}

			KeyringUserID.SetUserId(this.passphrase);
			KeyringUserID.SelectUserId(this.userId);
			Process.yC().Add(KeyringUserID);

			SecretKeyringUserID.SelectUserId(recipientUserId);

			Process.yp().Add(SecretKeyringUserID);
			Process.yo().Add(SecretKeyringUserID);

			Process.V(true);
			Process.w(this.autoSelectDsaHash);
			Process.P(this.ensureValidDsaHash);

			// Each optional setting is forwarded only when ByteConverter.wM returns false for it.
			if (!ByteConverter.wM(this.compressionMethod))
			{
				Process.H(this.compressionMethod);
			}

			if (!ByteConverter.wM(this.encryptingAlgorithm))
			{
				Process.K(this.encryptingAlgorithm);
			}

			if (!ByteConverter.wM(this.signingAlgorithm))
			{
				// A stored "pgp-sha1" reaches the engine as "sha1".
				Process.nl(NormalizeHashAlgorithm(this.signingAlgorithm));
			}

			if (!ByteConverter.wM(this.dsaHashSetting))
			{
				Process.ddB("AutoSelectDSASignatureHashAlgorithm=" + this.dsaHashSetting);
			}
		}

		#endregion

		#region Internal provider wrapper methods.

		/// <summary>
		/// Builds a fresh engine for each call and registers it as activeEngine before configuring,
		/// so callbacks during the run reach its key lists. yl runs when sign is set and yB
		/// otherwise, and yk supplies the output.
		/// </summary>
		private byte[] InternalEncrypt(byte[] plainText, bool sign)
		{
			ZipEngine Process;

			try
			{
				Process = new ZipEngine(this, eeo);
				activeEngine = Process;
				ConfigureEngine(Process);

				Process.nV(plainText);
				if (sign)
				{
					Process.yl();
				}
				else
				{
					Process.yB();
				}
				return Process.yk();
			}
			catch (System.Exception ex)
			{
				// Any failure, including one during configuration, is rethrown as error 665 with
				// the original exception as inner.
				string sz_error = "Failure to " + (sign ? "sign and encrypt" : "encrypt") + " message: " + EdiException.j(ex);
				throw new EdiException(ex, 665, sz_error);
			}
		}

		/// <summary>
		/// Builds its engine the same way as InternalEncrypt, and sets X(true) before yI.
		/// </summary>
		private byte[] InternalSign(byte[] plainText)
		{
			ZipEngine Process;
			try
			{

				Process = new ZipEngine(this, eeo);
				activeEngine = Process;
				ConfigureEngine(Process);

				Process.nV(plainText);
				Process.X(true);
				Process.yI();
				return Process.yk();

			}
			catch (System.Exception ex)
			{
				string sz_error = "Unable to compute signature: " + EdiException.j(ex);
				throw new EdiException(ex, 665, sz_error);
			}
		}

		/// <summary>
		/// Reuses the shared engine from the constructor rather than building a new one, and points
		/// activeEngine at it.
		/// </summary>
		private byte[] InternalDecrypt(byte[] cipherText)
		{
			try
			{
				activeEngine = engine;
				ConfigureEngine(engine);
				engine.nV(cipherText);
				engine.yu();
				return engine.yk();
			}
			catch (System.Exception ex)
			{
				string sz_error = "Unable to decrypt: " + EdiException.j(ex);
				throw new EdiException(ex, 665, sz_error);
			}
		}

		/// <summary>
		/// The signature bytes travel as text through ddB, after ak(8, …) and sI. Success means yV
		/// returned without throwing, so the result is always true, and failures are rethrown as
		/// error 665.
		/// </summary>
		private bool InternalVerify(byte[] signature, byte[] plainText)
		{
			try
			{
				activeEngine = engine;
				ConfigureEngine(engine);

				string sigData = "DetachedSignatureData=" + ByteConverter.sI(ByteConverter.ak(8, signature));
				engine.ddB(sigData);
				engine.X(true);
				engine.nV(plainText);
				engine.yV();
				return true;
			}
			catch (System.Exception ex)
			{
				string sz_error = "Unable to decrypt: " + EdiException.j(ex);
				throw new EdiException(ex, 665, sz_error);
			}
		}

		#endregion

		// Event Passthrough.
		public void AddRecipients(string keyID, string userID, string[] signerList)
		{
			// Each passthrough forwards only when a sink was given to the constructor.
			if (this.eventSink != null) this.eventSink.AddRecipients(keyID, userID, signerList);
		}
		/// <summary>
		/// When no userId was configured and the shared engine holds keys in yC, the first key
		/// selects the keyID the engine reports, before the event is forwarded. This uses the
		/// shared engine even while activeEngine points elsewhere.
		/// </summary>
		public void SetUserId(string keyID, string expiration)
		{
			if (ByteConverter.wM(userId) && engine.yC().Count > 0)
			{
				((PgpKey)engine.yC()[0]).SelectUserId(keyID);
			}

			if (this.eventSink != null) this.eventSink.SetUserId(keyID, expiration);
		}
		public void SetRecipientUserId(string keyID, string userID, string name)
		{
			// Same fallback as SetUserId, here for the recipient key list of the engine in use.
			ZipEngine current = (activeEngine != null) ? activeEngine : engine;
			// activeEngine is null only before the first internal operation; until then the shared
			// engine's yo list is used.
			if (ByteConverter.wM(recipientUserId) && current.yo().Count > 0)
			{
				((PgpKey)current.yo()[0]).SelectUserId(keyID);
			}

			if (this.eventSink != null) this.eventSink.SetRecipientUserId(keyID, userID, name);
		}
		public void SetNumericParam(string keyID, int size)
		{
			if (this.eventSink != null) this.eventSink.SetNumericParam(keyID, size);
		}
		public void SetTextParam(string description)
		{
			if (this.eventSink != null) this.eventSink.SetTextParam(description);
		}
		/// <summary>
		/// cancel is an array, so an element the sink sets is seen by the caller after this
		/// returns.
		/// </summary>
		public void ReportProgress(long bytesProcessed, int percentProcessed, int timeLeft, bool[] cancel)
		{
			if (this.eventSink != null) this.eventSink.ReportProgress(bytesProcessed, percentProcessed, timeLeft, cancel);
		}

	}

	#endregion

}

/*
 * Signs, encrypts and verifies a message held as messageData plus messageHeaders. g and YI can
 * prepend the headers and then sign or encrypt the bytes. They then either wrap the result in a
 * multipart/encrypted or multipart/signed body, replacing both fields, or store only the processed
 * bytes; Pb splits such a body apart again and checks it. When providerMode is 0 the work runs
 * through a type loaded by reflection; otherwise it runs through a Wek engine set up by
 * ConfigurePgp. Engine callbacks come back through the Wjg methods and are passed on to the
 * listener given to the constructor.
 */
using System;
using System.Reflection;
using dds240O;
namespace dds240O
{
    	internal sealed class WHt : Ozk, Wjg
	{
		private Wek verifier = null;
		/// <summary>
		/// Holds the engine used by the latest internal operation; Kr targets it and falls back to
		/// verifier while it is null.
		/// </summary>
		private Wek activeEngine = null;
		private int providerMode = 1;
		private string providerPath = "";
		private string providerTypeName = "IPWorksGISBPGPProvider";
		private bool providerOption = true;
		private System.Type providerType = null;
		private Object providerInstance = null;
		private byte[] messageData = new byte[0];
		private string messageHeaders = "";
		private bool unquotedBoundary = false;
		private bool includeHeaders = true;
		private bool mimeOption = false;
		private bool encryptHeaders = true;
		private bool signHeaders = false;
		private bool verifyHeaders = false;
		private byte[] keyData = null;
		private byte[] keyExtraData = null;
		private string keyName = "";
		private string keyUser = "";
		private string keyPassphrase = "";
		private string signingKeyPassphrase = "";
		/// <summary>
		/// Used unchanged as the micalg parameter, and passed through MapHashAlgorithm before it
		/// reaches the engine.
		/// </summary>
		private string signingAlgorithm = "sha256";
		private string encryptionSetting = "";
		private string pgpSetting = "";
		private string autoSelectHashAlgorithm = "";
		private bool firstPgpFlag = false;
		private bool secondPgpFlag = false;
		private Wjg eventSink = null;
		private int keyOption = 1;
		public WHt(Object listener, Object context) : base(context)
		{
			providerPath = "";
			// The verifier is created once, with this object as its listener, and is reused for
			// every internal verification. A listener that does not implement Wjg is ignored, so
			// its events are dropped.
			this.verifier = new Wek(this, context);
			if (listener is Wjg)
			{
				eventSink = (Wjg)listener;
			}
		}
		public int P()
		{
			int retVal = keyOption;
			return retVal;		}
		public void P(int iValue)
		{
			keyOption = iValue;
			// The value reaches verifier immediately; engines created for encrypting or signing
			// get it later in ConfigurePgp.
			verifier.Ko(keyOption);
		}
		public void Y(byte[] Value)
		{
			keyData = Value;
		}
		public void m(byte[] Value)
		{
			keyExtraData = Value;
		}
		public byte[] Q()
		{
			byte[] retVal = this.messageData;
			return retVal;		}
		public void o(byte[] pValue)
		{
			this.messageData = pValue;
		}
		public string m()
		{
			string retVal = messageHeaders;
			return retVal;		}
		public void Q(string pValue)
		{
			messageHeaders = pValue;
		}
		public void g(bool pValue)
		{
			unquotedBoundary = pValue;
		}
		public void w(bool pValue)
		{
			mimeOption = pValue;
		}
		public bool x()
		{
			bool retVal = includeHeaders;
			return retVal;		}
		public void U(bool pValue)
		{
			includeHeaders = pValue;
		}
		public bool k()
		{
			bool retVal = encryptHeaders;
			return retVal;		}
		public void h(bool pValue)
		{
			encryptHeaders = pValue;
		}
		public int n()
		{
			int retVal = providerMode;
			return retVal;		}
		public void a(int iValue)
		{
			providerMode = iValue;
		}
		public bool s()
		{
			bool retVal = providerOption;
			return retVal;		}
		public void d(bool pValue)
		{
			providerOption = pValue;
		}
		public bool g()
		{
			bool retVal = signHeaders;
			return retVal;		}
		public void F(bool pValue)
		{
			signHeaders = pValue;
		}
		public bool R()
		{
			bool retVal = verifyHeaders;
			return retVal;		}
		public void k(bool pValue)
		{
			verifyHeaders = pValue;
		}
		public bool d()
		{
			bool retVal = firstPgpFlag;
			return retVal;		}
		public void v(bool pValue)
		{
			firstPgpFlag = pValue;
		}
		public bool w()
		{
			bool retVal = secondPgpFlag;
			return retVal;		}
		public void Z(bool pValue)
		{
			secondPgpFlag = pValue;
		}
		public void YP(String iValue)
		{			try
			{
				// providerPath is stored before loading, so it stays set even if loading fails. If
				// the type is not found, providerType is null and the InvokeMember call fails.
				// Like any other loading error, this ends as WIk 665 with
				// TargetInvocationException wrappers removed.
				providerPath = iValue;
				Assembly assembly = Assembly.LoadFrom(iValue);
				providerType = assembly.GetType(providerTypeName);
				providerInstance = providerType.InvokeMember("", 
					BindingFlags.Instance | BindingFlags.Public | BindingFlags.CreateInstance, 
					null, 
					null, 
					null);
			}
			catch (Exception exc)
			{
				while (exc is TargetInvocationException)
				{
					exc = exc.InnerException;
				}
				throw new WIk(exc, 665, "Unable to load the PGP Provider");
			}
		}
		public String Z()
		{
			string retVal = providerPath;
			return retVal;		}
		private static string MapHashAlgorithm(String alg)
		{
			// The comparison uses the lowercased name, so "PGP-SHA1" gives "sha1" and "pgp-md5"
			// gives "md5". Any other name is returned in its original case, so "SHA256" stays
			// "SHA256".
			string lAlg = alg.ToLower(System.Globalization.CultureInfo.InvariantCulture);
			if (lAlg.Equals("pgp-sha1"))
			{
				return "sha1";
			}
			else
			{
				if (lAlg.Equals("pgp-md5"))
				{
					return "md5";
				}
			}
			return alg;
		}
		public void g(bool bBuildMime, bool bSign)
		{
			IId objBuildr = new IId();
			// Prepending the headers to the message before it's signed/encrypted 
			if (encryptHeaders && bBuildMime)
			{
				objBuildr.i(IWz.Js(messageHeaders));
				objBuildr.i(Ozk.N);
			}
			objBuildr.i(messageData);
			byte[] uEncrData = objBuildr.i();
			// providerMode 0 uses the reflected provider; any other value uses the internal
			// engine.
			byte[] msg = (providerMode == 0) ? this.ProviderEncrypt(uEncrData, bSign) : InternalEncrypt(uEncrData, bSign);
			if (bBuildMime)
			{
				dsF objMime = new dsF(null, this);
				objMime.Bi(false);
				objMime.Q(unquotedBoundary);
				objMime.s(mimeOption);
				
				// The first part holds a fixed "Version: 1" body and the second holds the
				// encrypted bytes. The new headers then name the boundary dsF chose, quoted unless
				// unquotedBoundary is set.
				objMime.tB().Add(new dUy("Content-Type: application/pgp-encrypted", 0, IWz.Ji("Version: 1\r\n")));
				objMime.tB().Add(new dUy("Content-Type: application/octet-stream", 0, msg));
				
				objMime.g();
				messageData = objMime.tv();
				messageHeaders = "Content-Type: multipart/encrypted; protocol=\"application/pgp-encrypted\"; boundary=" +
					(unquotedBoundary ? "" : "\"") + objMime.Z() + (unquotedBoundary ? "" : "\"");
			}
			else
			{								
				// Without MIME the headers stay as they were, and only the data is replaced, by
				// IWz.Q applied to the result.
				messageData = IWz.Q(msg);
			}
		}
		public void YI(bool bBuildMime)
		{
			IId objBuildr = new IId();
			// Prepending the headers to the message before it's signed 
			if (signHeaders && bBuildMime)
			{
				objBuildr.i(IWz.Js(messageHeaders));
				objBuildr.i(Ozk.N);
			}
			objBuildr.i(messageData);
			byte[] uDataToSign = objBuildr.i();
			byte[] upkcs = (providerMode == 0) ? ProviderSign(uDataToSign) : InternalSign(uDataToSign);
			// Reset Headers with signature 
			if (bBuildMime)
			{
				dsF objMime = new dsF(null, this);
				objMime.Bi(false);
				objMime.Q(unquotedBoundary);
				objMime.s(mimeOption);
				
				// With includeHeaders, the original headers and data form the first part;
				// otherwise that part gets an empty header and F(""). The signed bytes include the
				// headers only when signHeaders is set, and Pb rebuilds them the same way only if
				// its verifyHeaders has the same value.
				if (includeHeaders)
				{						
					objMime.tB().Add(new dUy(messageHeaders, 0, messageData));
				}
				else
				{
					dUy mMsg = new dUy("", -1, messageData);
					mMsg.F("");					
					objMime.tB().Add(mMsg);
				}
				objMime.tB().Add(new dUy("Content-Type: application/pgp-signature", 0, upkcs));
				
				objMime.g();
				messageData = objMime.tv();
				// micalg is the unmapped signingAlgorithm, and unlike in g these headers end with
				// CRLF.
				messageHeaders = "Content-Type: multipart/signed; protocol=\"application/pgp-signature\"; micalg=" + signingAlgorithm + 
					"; boundary=" + (unquotedBoundary ? "" : "\"") + objMime.Z() + (unquotedBoundary ? "" : "\"") + "\r\n";
			}
			else
			{
				messageData = IWz.Q(upkcs);
			}
		}
		public bool Pb()
		{			byte[] signatureData = null;
			byte[] signedData = null;
						try
			{
				dsF mime = new dsF(null, this);
				mime.Q(unquotedBoundary);
				mime.s(mimeOption);
				// The headers must mention application/pgp-signature, in any case, before any
				// parsing starts.
				if (messageHeaders.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("application/pgp-signature".ToLower(System.Globalization.CultureInfo.InvariantCulture), StringComparison.Ordinal) == -1)
					throw new WIk(0, "Data is not PGP signed data.");
				mime.P(messageHeaders);
				mime.a(messageData);
				mime.a();
				// Part 0 overwrites messageData and messageHeaders right away, so they hold the
				// inner content even if verification fails later. Part 1 supplies the signature
				// and must itself be typed application/pgp-signature.
				messageData = mime.v(0).v();
				messageHeaders = mime.v(0).F();
				signatureData = mime.v(1).v();
				String typeStr = mime.v(1).Y();
				if (typeStr.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("application/pgp-signature".ToLower(System.Globalization.CultureInfo.InvariantCulture), StringComparison.Ordinal) == -1)
				{
					throw new WIk(0, "Unable to find PGP signature.");
				}
				// Add Headers to signed data.
				IId objBuildr = new IId();
				if (verifyHeaders)
				{
					objBuildr.i(IWz.Js(messageHeaders));
					objBuildr.i(Ozk.N);
				}
				objBuildr.i(messageData);
				signedData = objBuildr.i();
							}
			catch (Exception exc)
			{
				// Any failure while splitting the body, including the two checks above, is
				// rethrown as WIk 665.
				while (exc is TargetInvocationException)
				{
					exc = exc.InnerException;
				}
				String msg = "Unable to verify signature: " + WIk.C(exc);
				throw new WIk(exc, 665, msg);
			}
			// The provider returns its own bool, whereas InternalVerify returns true or throws.
			return (providerMode == 0) ?
				ProviderVerify(signatureData, signedData) : InternalVerify(signatureData, signedData);
		}
		private byte[] ProviderEncrypt(byte[] uData, bool bSign)
		{
			string prefix = "Failure to " + (bSign ? "sign and encrypt " : "encrypt ") + "message: ";
			CheckProvider(prefix + "No PGP provider has been specified");
			byte[] retBytes = null;
			try 
			{
				object[] oParams = {uData};
				// Calls SignAndEncrypt or Encrypt by name on the loaded instance, with the data as
				// the only argument.
				retBytes = (byte[])providerType.InvokeMember(bSign ? "SignAndEncrypt" : "Encrypt",
					BindingFlags.Instance | BindingFlags.Public | BindingFlags.InvokeMethod,
					null, 
					providerInstance, 
					oParams);
				if ((retBytes == null) || (retBytes.Length == 0))
					throw new WIk(665, prefix + "data returned from the provider was empty.");
				return retBytes;
			}
			catch (Exception exc)
			{
				while (exc is TargetInvocationException)
				{
					exc = exc.InnerException;
				}

				String msg = prefix + WIk.C(exc);
				throw new WIk(exc, 665, msg);
			}
		}
		private byte[] ProviderSign(byte[] dataToSign)
		{
			CheckProvider("Unable to compute signature: No PGP provider has been specified");
			byte[] retBytes = null;
			try 
			{
				object[] oParams = {dataToSign};
				retBytes = (byte[])providerType.InvokeMember("Sign",
					BindingFlags.Instance | BindingFlags.Public | BindingFlags.InvokeMethod, 
					null, 
					providerInstance, 
					oParams);
				if ((retBytes == null) || (retBytes.Length == 0))
					throw new WIk(665, "Failure to sign message: data returned from the provider was empty.");
				return retBytes;
			}
			catch (Exception exc)
			{
				while (exc is TargetInvocationException)
				{
					exc = exc.InnerException;
				}

				String msg = "Unable to compute signature: " + WIk.C(exc);
				throw new WIk(exc, 665, msg);
			}
		}
		private bool ProviderVerify(byte[] uDetSign, byte[] uDataInput)
		{
			CheckProvider("Unable to verify signature: No PGP provider has been specified");
			bool retVal = false;
			try 
			{
				object [] oParams = {uDetSign, uDataInput};
				retVal = (bool)providerType.InvokeMember("VerifySignature",
					BindingFlags.Instance | BindingFlags.Public | BindingFlags.InvokeMethod,
					null, 
					providerInstance, 
					oParams);
				return retVal;
			}
			catch (Exception exc)
			{
				while (exc is TargetInvocationException)
				{
					exc = exc.InnerException;
				}

				String msg = "Unable to verify signature: " + WIk.C(exc);
				throw new WIk(exc, 665, msg);
			}
		}
		private void CheckProvider(string ceDesc)
		{
			// Only mode 0 needs a provider, so other modes return without checking.
			if (providerMode != 0)
				return;
			if (providerType == null)
				throw new WIk(665, ceDesc);
		}
		private void ConfigurePgp(Wek objRSA)
		{
			// tB() is called first, then AutoSelectDSASignatureHashAlgorithm is set to true. That
			// setting is sent again further down when autoSelectHashAlgorithm is non-empty.
			objRSA.tB();
			objRSA.Gc("AutoSelectDSASignatureHashAlgorithm=true");
			objRSA.Ko(keyOption);			
			Wet objKey, objSigningKey;
			// With no keyData, both keys are looked up by keyName; otherwise both are built from
			// keyData and keyExtraData with "*". The recipient key gets keyUser and keyPassphrase,
			// while the signing key object gets signingKeyPassphrase and is added to both the Z
			// and tv lists.
			if ((keyData == null) || (keyData.Length <= 0))
			{
				objKey = new Wet(keyName);
				objSigningKey = new Wet(keyName);
			}
			else
			{
				objKey = new Wet(keyData, keyExtraData, "*");
				objSigningKey = new Wet(keyData, keyExtraData, "*");
			}
			objKey.l(keyUser);
			objKey.o(keyPassphrase);
			objRSA.R().Add(objKey);
			
			objSigningKey.o(signingKeyPassphrase);
			objRSA.Z().Add(objSigningKey);
			objRSA.tv().Add(objSigningKey);
			
			objRSA.F(true);
			objRSA.x(firstPgpFlag);

			objRSA.T(secondPgpFlag);

			// Each optional setting is applied only when IWz.Dg reports it as non-empty.
			if (!IWz.Dg(pgpSetting))
				objRSA.P(pgpSetting);
      
			if (!IWz.Dg(encryptionSetting))
				objRSA.g(encryptionSetting);

			if (!IWz.Dg(signingAlgorithm))
				objRSA.Kv(MapHashAlgorithm(signingAlgorithm));

			if (!IWz.Dg(autoSelectHashAlgorithm))
				objRSA.Gc("AutoSelectDSASignatureHashAlgorithm=" + autoSelectHashAlgorithm);
		}
		private byte[] InternalEncrypt(byte[] uData, bool bSigning)
		{
						Wek objRSA;
			try
			{
				// Encrypt the data
				objRSA = new Wek(this, this.dxd);
				// A new engine is made on every call, and activeEngine is set before configuration
				// so that a Kr callback during this operation reaches it.
				activeEngine = objRSA;
				ConfigurePgp(objRSA);
				objRSA.KF(uData);
				// Signing uses tJ and plain encryption uses td; either way the result is read from
				// tx().
				if (bSigning)
					objRSA.tJ();
				else
					objRSA.td();
				return objRSA.tx();
			}
			catch (Exception exc)
			{
				String msg = "Failure to " + (bSigning ? "sign and encrypt" : "encrypt") + " message: " + WIk.C(exc);
				throw new WIk(exc, 665, msg);
			}
		}
		private byte[] InternalSign(byte[] uInputData)
		{
						Wek objRSA;
			try
			{
				// Create the signature
				objRSA = new Wek(this, this.dxd);
				activeEngine = objRSA;
				ConfigurePgp(objRSA);
				objRSA.KF(uInputData);
				// The signature is produced by C(true) followed by tl() and read back through
				// tx().
				objRSA.C(true);
				objRSA.tl();
				return objRSA.tx();
			}
			catch (Exception exc)
			{
				String msg = "Unable to compute signature: " + WIk.C(exc);
				throw new WIk(exc, 665, msg);
			}
		}
		private bool InternalVerify(byte[] uDetSign, byte[] uDataInput)
		{
			try
			{
				// Unlike encrypt and sign, verification reuses the single verifier and
				// reconfigures it from the current fields each time.
				activeEngine = verifier;
				ConfigurePgp(verifier);
				// The detached signature is passed as a DetachedSignatureData setting built with
				// IWz.C(8, ...) and IWz.Jg. The signed bytes go in through KF and ta() checks
				// them; any failure becomes WIk 665.
				String signData = "DetachedSignatureData=" + 
					IWz.Jg(IWz.C(8, uDetSign));
				verifier.Gc(signData);
				verifier.C(true);
				verifier.KF(uDataInput);
				verifier.ta();
				return true;
			}
			catch (Exception exc)
			{
				String msg = "Unable to decrypt: " + WIk.C(exc);
				throw new WIk(exc, 665, msg);
			}
		}
		public void KK(string pCertStore, string pCertStorePassword, string[] pCertStoreTypes)
		{
			// KK, bj, pOX and Oy forward only when a listener was captured. Oy passes pbCancel on,
			// so the listener can set it.
			if (eventSink != null)
				eventSink.KK(pCertStore, pCertStorePassword, pCertStoreTypes);
		}
		public void br(string pubkey, string eReason)
		{
			// When keyPassphrase is empty, the callback string is stored through o, the setter
			// ConfigurePgp uses for keyPassphrase, on the first key in verifier.R(). This always
			// targets verifier, never activeEngine.
			if (IWz.Dg(keyPassphrase) && (verifier.R().Count > 0))
				((Wet)verifier.R()[0]).o(pubkey);
			if (eventSink != null)
				eventSink.br(pubkey, eReason);
		}
		/// <summary>
		/// The same rule applies to the signing key in the tv list of the engine currently in use.
		/// </summary>
		public void Kr(string pubkey, string tTransactionID, string pIssuer)
		{
			// Falls back to verifier when no internal encrypt or sign has run yet.
			Wek engine = (activeEngine != null) ? activeEngine : verifier;
			if (IWz.Dg(signingKeyPassphrase) && (engine.tv().Count > 0))
				((Wet)engine.tv()[0]).o(pubkey);
			if (eventSink != null)
				eventSink.Kr(pubkey, tTransactionID, pIssuer);
		}
		public void bj(string sMessage, int iType)
		{
			if (eventSink != null)
				eventSink.bj(sMessage, iType);
		}
		public void pOX(string sTraceString)
		{
			if (eventSink != null)
				eventSink.pOX(sTraceString);
		}
		public void Oy(long dldir, int iType, int iContentLeft, bool[] pbCancel)
		{
			if (eventSink != null)
				eventSink.Oy(dldir, iType, iContentLeft, pbCancel);
		}
	}
}

using System;
using System.Security.Cryptography;

namespace rys250J
{
	/// <summary>
	/// A class used to sign an XML document with a basic signature (without audit data).
	/// </summary>
	internal class hjL : hjn
	{
		//processing states
		private int processState;			//current processing state (0 means idle)

		//core data
		private int signatureRelationship;				//signature relationship(outbound)
		private eLA signerCert;				//optional signer cert. when not empty, it will override any existing keyInfo(Signing and verifying)
		private hUL keyInfo = new hUL();			//keyinfo handling (Signing and verifying)
		private XWr signatures = new XWr();			//signatures to verify. (verifying)
		private XWr signerAccounts = new XWr();			//signer accounts for each signature (verifying)
		private eLA signerCertBuffer;				//signer cert. buffer (verifying)
		private bool signatureInfoReturned;			//indicates whether signature information has been returned through SignatureInfo Event (verifying)

		private hXc signedPropertiesXPath = new hXc();			//XPath char buffer (Signing and verifying)
		private XYZ digestedSignedProperties = new XYZ();			//Digested SignedProperties value (Signing and verifying)
		private eLF extendedObjects = new eLF();			//Extended objects, only need signing

		//event handling
		private hcY host = null;	//not null means host supports progress info

		/// <summary>
		/// Constructor called with the host and the core device.
		/// </summary>
		public hjL(
			object hostObject,
			object core)
			: base(hostObject, core)
		{

			if (hostObject is hcY) {
				host = (hcY)hostObject;
			}

			try {
				nDn();
			}
			catch (htc) {
			}
			signatureInfoReturned = false;
		}

		/// <summary>
		/// Get reference array (verifying)
		/// </summary>		
		public eLF r()
		{
			eLF references;
			references = this.keyInfo.kks;
			return references;
		}
		/// <summary>
		/// Get signer cert. (signing and verifying)
		/// </summary>		

		public eLA i()
		{
			eLA cert;
			cert = signerCert;
			return cert;
		}
		/// <summary>
		/// Set signer cert. (signing)
		/// </summary>		

		public void l(eLA cert)
		{
			signerCert = cert;
		}

		/// <summary>
		/// Get Signer Cert. (verifying)
		/// </summary>		
		public eLA e()
		{
			eLA cert;
			cert = signerCertBuffer;
			return cert;
		}
		/// <summary>
		/// Set Signer Cert. (verifying)
		/// </summary>		
		public void G(eLA cert)
		{
			signerCertBuffer = cert;
		}
		/// <summary>
		/// Get Digested SignedProperties value
		/// </summary>		

		public byte[] h()
		{
			byte[] value;
			value = digestedSignedProperties.j();
			return value;
		}

		/// <summary>
		/// Return the value of a parameter. Passes the request to the proper objects.
		/// </summary>
		protected internal override string nfK(XYk parameter)
		{
			if (parameter.T("SignatureID")) {
				if (parameter.i()) {
					return this.d();
				}
				else {
					c(parameter.e());
				}
			}
			else if (parameter.T("SignatureXML")) {
				if (parameter.i()) {
					return this.V();
				}
				else {
					y(parameter.e());
				}
			}
			else if (parameter.T("KeyInfoXML")) {
				if (parameter.i()) {
					return this.keyInfo.kkt.c.V();
				}
				else {
					this.keyInfo.kkt.c.c(parameter.e());
				}
			}
			else if (parameter.T("KeyName")) {
				if (parameter.i()) {
					return this.keyInfo.kkt.e.V();
				}
				else {
					this.keyInfo.kkt.e.c(parameter.e());
				}
			}
			else if (parameter.T("SignatureRelationship")) {
				if (parameter.i()) {
					return "" + signatureRelationship;
				}
				else {
					signatureRelationship = parameter.c();
				}
			}
			else if (parameter.T("SignerCertCount") && parameter.i()) {
				return "" + this.keyInfo.kkt.D.l();
			}
			else if (parameter.T("SignerCertEncoded") && parameter.i()) {
				int index;
				index = parameter.G();
				if (index < 0 || index >= this.keyInfo.kkt.D.l()) {
					return "";
				}
				return this.keyInfo.kkt.D.P(index);
			}
			else if (parameter.T("WSTrustXMLSig")) {
				if (parameter.i()) {
					return "" + this.keyInfo.Y;
				}
				else {
					this.keyInfo.Y = parameter.W();
				}
			}
			else {
				return base.nfK(parameter);
			}

			return "";
		}

		/// <summary>
		/// Fire the progress event.
		/// </summary>
		public override void v(
			int progress,
			string message)
		{
			if (host != null) {
				host.LY(progress, message);
			}
		}

		/// <summary>
		/// Fire the SignatureInfo event.
		/// </summary>
		public virtual void mS(
			string signatureId,
			bool signerCertFound)
		{
			if (host != null) {
				host.LS(signatureId, signerCertFound);
			}
		}

		/// <summary>
		/// Fire the Error event.
		/// </summary>
		public override void nxo(
			string message)
		{
			if (host != null) {
				host.nva(message);
			}
		}

		/// <summary>
		/// Fire the PerformanceMeasured event.
		/// </summary>
		public override void Ew(
			long value,
			int first,
			int second,
			bool[] flags)
		{
			if (host != null) {
				host.KS(value, first, second, flags);
			}
		}
		/// <summary>
		/// Get the SignedInfo canonicalization setting.
		/// </summary>		

		public int X()
		{
			int result = ((hjW)this).T(this.keyInfo.D.V());
			return result;
		}
		/// <summary>
		/// get signature algo uri.
		/// </summary>		

		public string P()
		{
			string result = this.keyInfo.u.V();
			return result;
		}
		/// <summary>
		/// Get SignatureID
		/// </summary>		

		public string d()
		{
			string result = this.keyInfo.n.V();
			return result;
		}
		/// <summary>
		/// Get SignatureXML
		/// </summary>		

		public string V()
		{
			string result = this.keyInfo.E.V();
			return result;
		}
		/// <summary>
		/// Get SignedProperties xpath
		/// </summary>		

		public string F()
		{
			string result = signedPropertiesXPath.V();
			return result;
		}
		/// <summary>
		/// Set the SignedInfo canonicalization setting.
		/// </summary>		
		public void s(int value)
		{
			P(value, irz);
			this.keyInfo.D.c(irz.V());
		}
		/// <summary>
		/// Set signature algo url.
		/// </summary>		
		public void e(string value)
		{
			this.keyInfo.u.c(value);
		}
		/// <summary>
		/// Set SignatureID
		/// </summary>		
		public void c(string value)
		{
			this.keyInfo.n.c(value);
		}

		/// <summary>
		/// Set SignatureXML
		/// </summary>		
		public void y(string value)
		{
			this.keyInfo.E.c(value);
		}
		/// <summary>
		/// Set SignedProperties xpath
		/// </summary>		
		public void P(string value)
		{
			signedPropertiesXPath.c(value);
		}
		/// <summary>
		/// Set Digested SignedProperties value
		/// </summary>		
		public void i(byte[] value)
		{
			digestedSignedProperties.A(value);
		}
		/// <summary>
		/// Set properties to default values.
		/// </summary>
		public override void nDn()
		{
			base.nDn();

			//states
			processState = 1;		//idle, set process to 1 so that this won't cause re-initialization

			//core data
			signatureRelationship = 0;		//outbound
			if (this.keyInfo == null) {		//keyinfo
				this.keyInfo = new hUL();
			}
			if (signatures == null) {		//signatures to verify
				signatures = new XWr();
			}
			if (signerAccounts == null) {		//signer accounts
				signerAccounts = new XWr();
			}
			if (digestedSignedProperties == null) {		//Digested SignedProperties value
				digestedSignedProperties = new XYZ();
			}

			if (signedPropertiesXPath == null) {
				signedPropertiesXPath = new hXc();
			}
			//data
			signatures.G();		//signatures to verify
			signerAccounts.G();		//signer accounts
			digestedSignedProperties.s();			//Digested SignedProperties value

			//file Data
			base.i(2);						//default to 2 which is most secure. If host doesn't recognize this property or doesn't set this property, core will use it.
			this.keyInfo.nDD();		//keyinfo
			//reference and transform schema
			this.keyInfo.q(((hjW)this).W());		//set transform schema, and transforms
			signedPropertiesXPath.c("/");		//Default xpath
		}

		/// <summary>
		/// Sign the XML documents
		/// </summary>
		public void j()
		{
			processState = 2;					//states
			M("Starting to sign XML.");

			bool temporaryReference = false;
			hUc reference;
			hXc profile;

			try {
				temporaryReference = (this.keyInfo.kks.Count == 0);
				if (temporaryReference) {
					reference = new hUc();
					this.keyInfo.kks.Add(reference);
				}
				if (isi != null || isq) {
					//parse profile
					profile = new hXc();

					uX(profile);
					O(profile.V());
				}

				G(0, 100, 0, 0);
				ComputeSignature();

				//Sign
				this.GenerateKeyInfo();
				this.GenerateQualifyingProperties();
				
				G(0, 100, 100, 0);
			}
			finally {
				M("Finished signing XML.");
				processState = 0;				//release process

				if (temporaryReference) {	//remove the temporary reference created to support signing when no reference is added
					this.keyInfo.kks.Clear();
				}
				uG(base.h());
				O("");
			}
		}
		/// <summary>
		/// Verify signature(s)
		/// </summary>
		public void W()
		{
			processState = 1;					//states
			M("Starting to verify signature(s).");

			//core verifying data
			base.V();

			try {
				if (isi != null || isq) {
					//parse profile
					hXc profile = new hXc();

					uX(profile);
					O(profile.V());
				}
				G(0, 100, 0, 0);

				//Get signature list
				GetSignatureList();

				//For each signature
				G(50, 95, 0, 0);
				bool differentAccounts=!this.AreSignerAccountsSame(signerAccounts);
				for (int t = 0; t < signatures.l(); t++) {
					int startProgress=50+45*t/signatures.l();
					int endProgress=50+45*(t+1)/signatures.l();
					M(WK("Verifying signature {0}:",t));

					nxC(startProgress);
					nxm(endProgress);
					this.VerifySignature(signatures.P(t), differentAccounts?signerAccounts.P(t):null);
				}
				G(50, 95, 100, 0);
				G(0, 100, 100, 0);
			}
			finally {
				M("Finished verify signature(s).");
				processState = 0;				//release process
				uG(base.h());
				O("");
			}

		}
		/// <summary>
		/// Get signature list.
		/// </summary>
		private void GetSignatureList()
		{
			//get Signature array
			hUA finder = new hUA();
			uT(5);
			uN(45);
			finder.q(((hjW)this).W());
			//optional event handling
			finder.Qr(this);
			finder.r(signatures, signerAccounts);

			if (signatures.l() == 0) {
				throw new htc(606, "Cannot find a valid signature in the XML document.");
			}
		}
		/// <summary>
		/// Verify one signature
		/// </summary>
		private void VerifySignature(
			string signatureXml,
			string signerAccount)
		{
			int startProgress = q();
			int endProgress = base.U();

			eLA parsedCert;
			if (signerCert == null) {
				signerCert = new eLA();
			}
			parsedCert = new eLA();

			this.keyInfo.r(true);
			r("");		//no transforms at first
			this.keyInfo.E.c(signatureXml);
			this.keyInfo.K.c(signerAccount == null ? "" : signerAccount);

			this.WU(10, 0);
			this.keyInfo.T(this, parsedCert);
			((hjW)this).e("After parsing Signature. progress");
			this.WU(30, 0);

			((hjW)this).e("After parsing Signature. progress end");
			if (this.keyInfo.kkt.kka) {
				signerCert = parsedCert;
			}

			((hjW)this).e("Firing SignatureInfo event.");
			this.mS(this.d(), this.keyInfo.kkt.kka);
			((hjW)this).e("SignatureInfo event has returned. The current references are:");
			this.keyInfo.G();

			uT(startProgress + (endProgress - startProgress) * 35 / 100);
			uN(startProgress + (endProgress - startProgress) * 65 / 100);
			VerifyDigestValues();

			uT(startProgress);
			uN(endProgress);
			VerifySignatureValue();
		}
		/// <summary>
		/// Verify digest values of a signature
		/// </summary>
		private void VerifyDigestValues()
		{
			M("Verifying digest value for all references.");
			hUU digester = new hUU();
			digester.q(((hjW)this).W());
			//optional event handling
			digester.Qr(this);
			digester.h(this.keyInfo, base.d(), base.k());
			M("Finished verifying digest value for all references.");
		}
		/// <summary>
		/// Verify value of a signature
		/// </summary>
		private void VerifySignatureValue()
		{
			M("Starting to verify signature value.");
			//core data
			hSA rsa;
			hSQ dsa;
			hSi ecdsa;
			hSX hmac;

			hXc canonicalized;
			hUX canonicalizer;
			int algorithmType;	//0: RSA, 1: DSA, 2: HMAC-SHA1, 3: ECDSA, -1: Undetermined

			byte[] signedInfo, signatureValue;

			rsa = new hSA(null, new Object());
			dsa = new hSQ(null, new Object());
			ecdsa = new hSi(null, new Object());
			hmac = new hSX(null, new Object());

			canonicalized = new hXc();
			canonicalizer = new hUX();

			algorithmType = -1;

			this.WU(70, 0);

			canonicalizer.q(((hjW)this).W());
			canonicalizer.V(this.keyInfo.D.V(), "SignedInfo", base.d(), base.k(), this.keyInfo.x.V());
			canonicalizer.V(this.keyInfo.E.V(), true);
			canonicalized.c(canonicalizer.N());

			string algorithm;
			algorithm = this.keyInfo.u.V();
			if (hjW.b(algorithm, "RSA-SHA256")) {
				rsa.l(2);
				algorithmType = 0;
			}
			else if (hjW.b(algorithm, "RSA-SHA1")) {
				rsa.l(0);
				algorithmType = 0;
			}
			else if (hjW.b(algorithm, "RSA-SHA224")) {
				rsa.l(1);
				algorithmType = 0;
			}
			else if (hjW.b(algorithm, "RSA-SHA384")) {
				rsa.l(3);
				algorithmType = 0;
			}
			else if (hjW.b(algorithm, "RSA-SHA512")) {
				rsa.l(4);
				algorithmType = 0;
			}
			else if (hjW.b(algorithm, "RSA-MD5")) {
				rsa.l(7);
				algorithmType = 0;
			}
			else if (hjW.b(algorithm, "DSA-SHA1")) {
				dsa.k(0);
				algorithmType = 1;
			}
			else if (hjW.b(algorithm, "HMAC-SHA1")) {
				algorithmType = 2;

			}
			else if (hjW.b(algorithm, "ECDSA-SHA1")) {
				ecdsa.nvx(0);
				algorithmType = 3;

			}
			else if (hjW.b(algorithm, "ECDSA-SHA224")) {
				ecdsa.nvx(1);
				algorithmType = 3;

			}
			else if (hjW.b(algorithm, "ECDSA-SHA256")) {
				ecdsa.nvx(2);
				algorithmType = 3;

			}
			else if (hjW.b(algorithm, "ECDSA-SHA384")) {
				ecdsa.nvx(3);
				algorithmType = 3;

			}
			else if (hjW.b(algorithm, "ECDSA-SHA512")) {
				ecdsa.nvx(4);
				algorithmType = 3;

			}
			else {
				throw new htc(602, WD("Signature algorithm '{0}' is not supported.", algorithm));
			}

			signedInfo = XYn.nHC(canonicalized.V());
			signatureValue = XYn.nmt(this.keyInfo.w.V());


			if (algorithmType == 0 || algorithmType == 1) {
				//not useful if no keyinfo available to verify.
				if (!uW(signerCert)) {
					throw new htc(611, "Failed to parse certificate: KeyInfo does not contain X509Data or KeyValue.");
				}
			}

			if (algorithmType == 0) {
				rsa.N(signerCert);
				rsa.s(signatureValue);
				rsa.G(signedInfo);
				if (!rsa.eP()) {
					throw new htc(604, "Failed to verify signature using SignerCert.");
				}
			}
			else if (algorithmType == 1) {

				dsa.T(signerCert);
				dsa.e(signatureValue);
				dsa.j(signedInfo);
				if (!dsa.et()) {
					throw new htc(604, "Failed to verify signature using SignerCert.");
				}
			}
			else if (algorithmType == 3) {

				ecdsa.naL(signerCert);
				ecdsa.nvK(signatureValue);
				ecdsa.nvB(signedInfo);
				if (!ecdsa.VE()) {
					throw new htc(604, "Failed to verify signature using SignerCert.");
				}
			}
			else {
				//this is HMAC-SHA1

				hXc computed;

				computed = new hXc();

				hmac.c(false);
				hmac.s(11);
				hmac.l(signedInfo);
				if (digestedSignedProperties.A() <= 0) {
					throw new htc(604, "Failed to verify signature.");
				}
				hmac.e(digestedSignedProperties.j());
				hmac.W();
				computed.c(XYn.nHt(XYn.G(hmac.l(), false)));

				if (!computed.z(this.keyInfo.w.V())) {
					throw new htc(604, "Failed to verify signature.");
				}
			}

			M("Finished verifying signature value.");
			this.WU(90, 0);
		}

		/// <summary>
		/// Generate signature value.
		/// </summary>
		private void ComputeSignature()
		{
			hUU signer;

			//sign signature
			signer = new hUU();

			uT(5);
			uN(45);

			signer.q(((hjW)this).W());
			//optional event handling
			signer.Qr(this);

			//process message	
			signer.k(this.keyInfo, base.d(), base.k());
		}
		/// <summary>
		/// Generates KeyInfo to make the combined signature self-contained.
		/// </summary>
		private void GenerateKeyInfo()
		{
			G(50, 70, 0, 0);
			this.SetKeyInfoCert();
			this.keyInfo.l();		//optional component,No Args Construction can't make keyinfo proper for some scenario.
			G(50, 70, 100, 0);
		}
		/// <summary>
		///Sets the cert. value in KeyInfo.
		/// </summary>
		private void SetKeyInfoCert()
		{
			if (signerCertBuffer != null) {
				hXc certXml;
				certXml = new hXc();
				certXml.y(signerCertBuffer.b(false));
				certXml.ff("\r\n", "");
				if (certXml.Lr("<X509Data>")) {
					this.keyInfo.kkt.t.c(certXml.V());
				}
				else {
					this.keyInfo.kkt.V.c(certXml.V());
				}
			}
		}
		/// <summary>
		/// Generates Qualifying Properties.
		/// </summary>
		private void GenerateQualifyingProperties()
		{
			hUS generator;

			uT(75);
			uN(95);
			nxg(true);


			generator = new hUS();
			generator.q(((hjW)this).W());
			//optional event handling
			generator.Qr(this);

			generator.C(this, signedPropertiesXPath.V(), signatureRelationship, base.d(), base.k(),
				this.keyInfo, signerCertBuffer, digestedSignedProperties);
		}
		/// <summary>
		/// check if all signer accounts are same.
		/// </summary>
		private bool AreSignerAccountsSame(XWr accounts)
		{
			if (accounts.l() <= 1) {
				return true;
			}

			string first;
			first = accounts.P(0);

			for (int index = 1; index < accounts.l(); index++) {
				if (BD(first, accounts.P(index)) != 0) {
					return false;
				}
			}
			return true;
		}
	}
}

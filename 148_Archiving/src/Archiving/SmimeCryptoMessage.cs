namespace Archiving
{
	/// <summary>
	/// S/MIME message that delegates sign, encrypt, envelope, verify and decrypt to the engine.
	/// </summary>
	internal sealed class SmimeCryptoMessage : CryptoMessageBase
	{
		//
		//  Private class members.
		//
		internal CmsEncoder Engine = null;

		//
		//  Constructor.
		//
		public SmimeCryptoMessage(object owner, object context): base(owner, context)
		{
			//
			//  Create the engine instance.
			this.Engine = new CmsEncoder(owner, context);
		}

		//
		//      Sets the certificate.
		//
		//      Parameters:
		//      a - The certificate.
		public void SetCertificate(KeyMaterial a)
		{
			this.Engine.j(a);
		}

		//
		//      Returns the certificate.
		public KeyMaterial GetCertificate()
		{
			KeyMaterial rc = this.Engine.dTN();

			return rc;
		}

		//
		//      Sets the signing certificate.
		//
		//      Parameters:
		//      a - The signing certificate.
		public void SetSigner(KeyMaterial a)
		{
			this.Engine.M(a);
		}

		//
		//      Returns the signing certificate.
		public KeyMaterial GetSigner()
		{
			KeyMaterial rc = this.Engine.dTQ();

			return rc;
		}

		//
		//      Returns the certificate chain.
		public ObjectList GetCertificateChain()
		{
			ObjectList rc = this.Engine.dlk();
			return rc;
		}

		public void SetText(string a)
		{
			this.Engine.Ps(a);
		}

		public string GetText()
		{
			string rc = this.Engine.dlR();
			return rc;
		}

		//
		//      Verifies the signature.
		//
		//      Returns:
		//      TRUE if the signature is valid, FALSE on error.
		public bool VerifySignature()
		{
			try
			{
				// When no message text is present, dWC() is called once and the text read again
				// before it reaches the engine.
				string message = div();

				if (message.Length == 0)
				{
					dWC();

					message = div();
				}
				this.Engine.Pa(message);

				return this.Engine.dlW();
			}
			catch (EdiException h)
			{
				ddN(h);
				return false;
			}
		}

		//
		//      Decrypts the message.
		//
		//      Returns:
		//      TRUE on success, FALSE on error.
		//
		public bool Decrypt()
		{
			try
			{
				string message = div();

				if (message.Length == 0)
				{
					dWC();

					message = div();
				}
				this.Engine.Pa(message);
				return this.Engine.dld();
			}
			catch (EdiException h)
			{
				// Errors are passed to ddN and reported as false, as in VerifySignature.
				ddN(h);
				return false;
			}
		}
		public bool TryDecrypt()
		{
			return Decrypt();
		}
		public bool TryVerify()
		{
			return VerifySignature();
		}
		//
		//      Signs the message.
		//
		public void SignMessage()
		{
			this.Engine.PF(dhR());

			//
			//  Create the payload.
			this.Engine.PP(div());

			this.Engine.dTT();

			//
			//  Store the result.
			@if(this.Engine.dSC());

			//
			//  Publish the new list of certs.
			bp(this.Engine.dlm());
		}

		//
		//      Encrypts the message.
		//
		public void EncryptMessage()
		{
			this.Engine.PF(dhR());

			//
			//  Create the payload.
			this.Engine.PP(div());

			this.Engine.dTl();

			//
			//  Store the result.
			@if(this.Engine.dSC());

			//
			//  Publish the new list of certs.
			bp(this.Engine.dlm());
		}

		//
		//      Envelopes the message.
		//
		public void EnvelopeMessage()
		{
			this.Engine.PF(dhR());

			//
			//  Create the payload.
			this.Engine.PP(div());

			this.Engine.dTS();

			//
			//  Store the result.
			@if(this.Engine.dSC());

			//
			//  Publish the new list of certs.
			bp(this.Engine.dlm());
		}

		//
		//  Read Properties
		//
		protected internal override string ResolveOption(ConfigItem a)
		{
			string rc;
			// Setting either crypto API option goes to both engine and base; reads and the other
			// listed names go only to the engine.
			if (!a.dlz() && (a.dCh("UseCryptoAPI") || a.dCh("UseInternalSecurityAPI")))
			{
				//
				//  Pass the setting to the engine.
				this.Engine.P(a);

				rc = base.ResolveOption(a);
			}
			else
			{
				if(a.dCh("UseCryptoAPI") || a.dCh("UseInternalSecurityAPI") || a.dCh("UsePSS") || a.dCh("UseOAEP") || a.dCh("RequirePSS") || a.dCh("RequireOAEP") || a.dCh("OAEPRSAHashAlgorithm") || a.dCh("OAEPMGF1HashAlgorithm") || a.dCh("OAEPParams") || a.dCh("NormalizeMIC"))
				{
					rc = this.Engine.P(a);
				}
				else
				{
					rc = base.ResolveOption(a);
				}
			}
			return rc;
		}
	}
}

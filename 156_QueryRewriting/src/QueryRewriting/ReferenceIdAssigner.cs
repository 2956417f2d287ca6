/*
 * Specializes SignatureProcessor so that, when signature info is raised, each reference's target
 * is rewritten into an ID-attribute form. The signer certificate is then taken from an optional
 * SamlTokenRequest.
 */
namespace QueryRewriting
{
	internal sealed class ReferenceIdAssigner : SignatureProcessor
	{
		public ReferenceIdAssigner(object owner, object logger, int idMode) : base(owner, logger)
		{
			this.IdMode = idMode;
		}

		public void SetKeyInfoProvider(SamlTokenRequest listener)
		{
			this.keyInfoProvider = listener;
		}

		public override void RaiseSignatureInfo(string SignatureXMLStr, bool IsValidSignature)
		{
			for (int i = 0; i < this.GetReferences().Count; i++)
			{
				SignatureReference reference = (SignatureReference)this.GetReferences()[i];
				if (this.IdMode == 0)
				{
					reference.U("@AssertionID=" + StringHelper2.Gb(reference.W(), 1));
				}
				else if (this.IdMode == 1)
				{
					reference.U("@ID=" + StringHelper2.Gb(reference.W(), 1));
				}
			}
			// The signer certificate is replaced only when a provider is set and it returns a
			// token.
			if (this.keyInfoProvider != null && this.keyInfoProvider.GetSecurityToken() != null)
			{
				this.SetSignerCert(this.keyInfoProvider.GetSecurityToken());
			}
		}

		internal int IdMode;

		internal SamlTokenRequest keyInfoProvider;
	}
}

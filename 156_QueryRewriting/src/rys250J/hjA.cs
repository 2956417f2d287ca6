namespace rys250J
{
	/// <summary>
	/// A class used to verify signatures that do not have SignedProperties(audit data).
	/// </summary>
	internal sealed class hjA : hjL
	{
		internal int D;

		internal hjt h;					//highest level WSTrust(verifying)

		//constructor
		public hjA(
			object hostObject,
			object core,
			int tokenType)
			: base(hostObject, core)
		{
			D = tokenType;
		}

		/// <summary>
		/// Set host listener (for verifying assertion after signature is verified) 
		/// </summary>
		public void c(hjt listener)
		{
			h = listener;
		}

		/// <summary>
		/// Gets called after a signature has been parsed.
		/// Overridden to set the ID references of the signed assertions
		/// and to take the signer certificate from the host listener.
		/// </summary>
		public override void mS(
			string signatureId,
			bool signerCertFound)
		{
			hUc reference;
			for (int index = 0; index < this.r().Count; index++) {
				reference = (hUc)this.r()[index];
				if (D == 0) {	//reference by the AssertionID attribute (SAML 1.1)
					reference.c("@AssertionID=" + XYn.lv(reference.P(), 1));
				}
				else if (D == 1) {	//reference by the ID attribute (SAML 2.0)
					reference.c("@ID=" + XYn.lv(reference.P(), 1));
				}
			}

			//assertion verification
			if (h != null && h.OP() != null) {
				l(h.OP());
			}

		}
	}
}

/*
 * Wraps a SmimeProcessor2 and routes configuration requests between it and the base class, keeping
 * a local UseTempFile flag that HasResult reports.
 */
namespace ConnectionProperties {
	internal sealed class SmimeSignerContext : IBz{
		internal SmimeProcessor2 inner;
		private string displaySuffix="";
		private bool useTempFile=false;
		public SmimeSignerContext(object owner, object settings) : base(owner, settings) {
			this.inner=new SmimeProcessor2(owner, settings);
		}
		protected internal override bool HasResult() {
			bool result=this.useTempFile;
			return result;
		}
		public void SetFlag(bool value) {
			this.inner.X(value);
		}
		public void SetText(string value) {
			this.inner.setEncryptionAlgorithm(value);
		}
		public void SetKeyName(string value) {
			this.inner.setDigestAlgorithmName(value);
		}
		public void SetOption(bool value) {
			this.inner.N(value);
		}
		public override string GetDisplayName() {
			string result=((this.displaySuffix.Length > 0) ? (((RsaCryptoBase)this).X() + this.displaySuffix) : base.GetDisplayName());
			return result;
		}
		/// <summary>
		/// When request.l() is false and request.u is true for UseCryptoAPI or
		/// UseInternalSecurityAPI, the request goes to both inner and the base. Names outside the
		/// listed set go only to inner. UseTempFile is handled here: it is stored from request.G()
		/// when request.l() is false and otherwise returned as "True" or "False". The remaining
		/// listed names fall to the base.
		/// </summary>
		protected internal override string GetValue(ChannelRequest request) {
			string result;
			if ((!request.l() && (request.u("UseCryptoAPI") || request.u("UseInternalSecurityAPI")))) {
				this.inner.getCapabilityText(request);
				result=base.GetValue(request);
			} else {
				if ((!request.u("UseCryptoAPI") && (!request.u("UseInternalSecurityAPI") && (!request.u("UsePSS") && (!request.u("UseOAEP") && (!request.u("RequirePSS") && (!request.u("RequireOAEP") && (!request.u("SMIMECapabilities") && (!request.u("OAEPRSAHashAlgorithm") && (!request.u("OAEPMGF1HashAlgorithm") && !request.u("OAEPParams") && !request.u("UseTempFile"))))))))))) {
					result=this.inner.getCapabilityText(request);
				} else {
					if (request.u("UseTempFile")) {
						if (!request.l()) {
							this.useTempFile=request.G();
							result="";
						} else {
							result=string.Concat(this.useTempFile);
						}
					} else {
						result=base.GetValue(request);
					}
				}
			}
			return result;
		}
	}
}

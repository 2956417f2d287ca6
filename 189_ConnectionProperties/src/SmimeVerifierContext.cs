/*
 * Wraps a SmimeProcessor2 and splits configuration requests between it and the base class.
 */
namespace ConnectionProperties {
	internal sealed class SmimeVerifierContext : IHr{
		internal SmimeProcessor2 inner;
		public SmimeVerifierContext(object owner, object settings) : base(owner, settings) {
			this.inner=new SmimeProcessor2(owner, settings);
		}
		public void SetKeyName(string value) {
			this.inner.setDigestAlgorithmName(value);
		}
		/// <summary>
		/// Same routing as SmimeSignerContext but without UseTempFile. Listed names, NormalizeMIC
		/// included, go to the base and all others go to inner; with request.l() false, the two API
		/// names reach both.
		/// </summary>
		protected internal override string GetValue(ChannelRequest request) {
			string result;
			if ((!request.l() && (request.u("UseCryptoAPI") || request.u("UseInternalSecurityAPI")))) {
				this.inner.getCapabilityText(request);
				result=base.GetValue(request);
			} else {
				if ((!request.u("UseCryptoAPI") && (!request.u("UseInternalSecurityAPI") && (!request.u("UsePSS") && (!request.u("UseOAEP") && (!request.u("RequirePSS") && (!request.u("RequireOAEP") && (!request.u("OAEPRSAHashAlgorithm") && (!request.u("OAEPMGF1HashAlgorithm") && (!request.u("OAEPParams") && !request.u("NormalizeMIC"))))))))))) {
					result=this.inner.getCapabilityText(request);
				} else {
					result=base.GetValue(request);
				}
			}
			return result;
		}
	}
}

/*
 * Carries RSA padding settings for an RsaCryptoBase through a private SmimeProcessor2 built from
 * the same constructor arguments. The setters forward to it, and ResolveContentSettings routes
 * each named option to it or to the base class.
 */
using System;
using nsoftware.Sys.Internal.Public;

namespace ConnectionProperties {
	internal sealed class RsaPaddingSettings : RsaCryptoBase {
		internal SmimeProcessor2 options;
		// Class Constructor.
		public RsaPaddingSettings(Object dataq, Object tagq) : base(dataq, tagq) {
			options = new SmimeProcessor2(dataq, tagq);
		}

		public void SetUseOaep(bool nq) {
			// The flag is forwarded to options.X and the next setters forward similarly; each
			// targets the processor method it calls, whatever the setter's name says.
			options.X(nq);
		}

		public void SetOaepParams(string tq) {
			options.setEncryptionAlgorithm(tq);
		}

		public void SetKeyContainer(string kq) {
			options.setDigestAlgorithmName(kq);
		}

		public void SetUsePss(bool oq) {
			options.N(oq);
		}


		// Object methods.
		// Determines the valid property values for each of this class's properties
		protected internal override string ResolveContentSettings(ChannelRequest wq) {
			// When l() is false, the API-selection options are shown to the processor first, with
			// its result discarded, and the base class gives the answer.
			if (!wq.l() && (wq.u("UseCryptoAPI") || wq.u("UseInternalSecurityAPI"))) {
				options.getCapabilityText(wq);
				return base.ResolveContentSettings(wq);
			} else {
				if (wq.u("UseCryptoAPI") || wq.u("UseInternalSecurityAPI") ||
					wq.u("UsePSS") || wq.u("UseOAEP") || wq.u("RequirePSS") ||
					wq.u("RequireOAEP") || wq.u("OAEPRSAHashAlgorithm") ||
					wq.u("OAEPMGF1HashAlgorithm") || wq.u("OAEPParams")) {
					// PSS/OAEP options, and API options when l() is true, are answered only by the
					// processor; all other names go to the base class.
					return options.getCapabilityText(wq);
				} else {
					return base.ResolveContentSettings(wq);
				}
			}
		}
	}
}

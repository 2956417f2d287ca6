/*
 * Adds RSA padding and crypto-API option handling to a Pop3Client by delegating to an
 * SmimeProcessor2 created with the same constructor arguments. ReadOption routes each named option
 * either to that processor, to the base class, or to local handling.
 */
using System;
using nsoftware.Sys.Internal.Public;

namespace ConnectionProperties {
	internal sealed class RsaPaddingProvider : Pop3Client {
		internal SmimeProcessor2 options;
		// Class Constructor.
		public RsaPaddingProvider(Object dataq, object tagq) : base(dataq, tagq) {
			options = new SmimeProcessor2(dataq, tagq);
		}

		public void SetKeyPath(string questionq) {
			// Forwards the value unchanged to the processor's setDigestAlgorithmName.
			options.setDigestAlgorithmName(questionq);
		}


		// Class methods.
		// AvailablePropertyValues
		protected internal override string ReadOption(ChannelRequest propDescq) {
			// When l() is false, the two API-selection options are first handed to the processor,
			// whose result is discarded, and then answered by the base class. Both sides therefore
			// see the request.
			if (!propDescq.l() && (propDescq.u("UseCryptoAPI") || propDescq.u("UseInternalSecurityAPI"))) {
				options.getCapabilityText(propDescq);
				return base.ReadOption(propDescq);
			} else if (propDescq.u("UseCryptoAPI") || propDescq.u("UseInternalSecurityAPI") ||
				propDescq.u("UsePSS") || propDescq.u("UseOAEP") || propDescq.u("RequirePSS") ||
				propDescq.u("RequireOAEP") || propDescq.u("OAEPRSAHashAlgorithm") ||
				propDescq.u("OAEPMGF1HashAlgorithm") || propDescq.u("OAEPParams")) {
				// Every PSS/OAEP option, and the API options when l() is true, is answered only by
				// the processor.
				return options.getCapabilityText(propDescq);
			} else if (propDescq.u("LocalFile")) {

				if (propDescq.l()) {
					// LocalFile returns cv() when l() is true; otherwise nR receives i() and the
					// method ends with the empty string.
					return cv();
				}
				nR(propDescq.i());

			} else {
				return base.ReadOption(propDescq);
			}
			return "";
		}
	}
}

/*
 * Fills caller-supplied byte arrays with cryptographically strong random bytes from one provider
 * held per instance.
 */
using System;
using System.Security.Cryptography;

namespace ConnectionProperties {
	internal sealed class RandomSource {
		private RNGCryptoServiceProvider rngCsp;

		// Object Constructor
		public RandomSource() {
			rngCsp = new RNGCryptoServiceProvider();
        }

		public void FillRandom(byte[] memoryq) {
			rngCsp.GetBytes(memoryq);
		}
	}
}

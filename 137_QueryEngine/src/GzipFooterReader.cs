/*
 * Checks the 8-byte gzip trailer against the running CRC-32 and closes off checksum state exactly
 * once, throwing CertificateException when a checksum does not match.
 */
using EvdeFen.Raldebex.System.IO;
using EvdeFen.Raldebex.System.Data;
using EvdeFen.Raldebex.System.Data.Common;
using EvdeFen.Raldebex;
using EvdeFen.Raldebex.System;
using uip4;
using hpw0A;
using EvdeFen.Raldebex.System.Reflection;
namespace QueryEngine {
	internal sealed class GzipFooterReader : GzipFooterBase {
		internal static int FooterLength;

		// Methods
		protected internal override void ValidateTrailer() {
			// The first four trailer bytes hold the CRC-32 and the next four hold the size. Each
			// is masked with 4294967295 so it compares as an unsigned 32-bit value against
			// csq.yw().
			byte[] trailer = this.g(GzipFooterReader.FooterLength);
			long checksum = this.j(trailer, 0, 4) & 4294967295L;
			long size = this.j(trailer, 4, 4) & 4294967295L;
			bool valid = checksum == this.csq.yw();
			if (!valid) {
				throw new CertificateException(127, "The CRC-32 checksum is incorrect.");
			}
		}
		public override void FinishChecksum() {
			// Runs only once, because csp is set at the end and later calls then do nothing. A
			// zero o or a null csq skips the check. Otherwise o is widened as unsigned, so -1
			// becomes 4294967295 before the comparison.
			bool notFinished = !this.csp;
			if (notFinished) {
				bool flag = this.o == 0;
				if (!flag) {
					flag = this.csq == null;
					if (!flag) {
						flag = (long)(ulong)(uint)this.o == this.csq.yw();
						if (!flag) {
							throw new CertificateException(127, "The CRC checksum is incorrect.");
						}
					}
				}

				// When X is set, csw.lf() runs before csp is set, so an exception there leaves csp
				// false.
				flag = !this.X;
				if (!flag) {
					this.csw.lf();
				}
				this.csp = true;
			}
		}
		static GzipFooterReader() {
			FooterLength = 8;
		}
	}
}

/*
 * Wraps raw key bytes as a System.ComponentModel License. LicenseKey is produced from the bytes on
 * every read, and Dispose drops the bytes, so later reads return an empty string.
 */
using System.ComponentModel;

using QueryRewriting;

namespace QueryRewriting {
    internal sealed class EmbeddedLicense : License {
        public byte[] KeyBytes;
        public EmbeddedLicense(byte[] d) {
            this.KeyBytes = d;
        }

        public override string LicenseKey {
            get {
                return (((this.KeyBytes != null) ? LicenseCodec.d(this.KeyBytes, 0, this.KeyBytes.Length) : ""));
            }
        }

        public override void Dispose() {
            this.KeyBytes = null;
        }
    }
}

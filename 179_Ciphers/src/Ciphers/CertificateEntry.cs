/*
 * Keeps a stored value and a label, counts as equal to strings that match the stored value, and
 * formats both into a bracketed description. Two static helpers use the XOR of a selector and a
 * key to pick a certificate-chain lookup or to read a control's size. The static constructor
 * registers a resource resolver before the type is first used.
 */
using System.Security;

namespace Ciphers {
    internal sealed class CertificateEntry : EncodedRecord {
        private string label;

        /// <summary>
        /// Passes a fixed value and a fixed label to the two-argument constructor.
        /// </summary>
        public CertificateEntry() : this("CommandFile", "ConfigDir") { }

        /// <summary>
        /// The field initializer runs before any constructor body, so the holder already exists
        /// when the constructor assigns its Name.
        /// </summary>
        private FileTimeStream.NameHolder valueHolder = new FileTimeStream.NameHolder();

        public CertificateEntry(string value, string label) {
            CertificateEntry entry = this;
            entry.valueHolder.Name = value;
            this.label = label;
        }

        [SecuritySafeCritical]
        static CertificateEntry() {
            ResourceProvider.RegisterResourceResolver();
        }

        public string GetStoredValue() {
            string value;
            value = valueHolder.Name;
            return value;
        }

        public string GetLabel() {
            string value = label;
            return value;
        }

        /// <summary>
        /// A string with a colon after its first character is checked against label-prefixed forms.
        /// Any other string must match the stored value exactly. Non-strings fall back to the base
        /// comparison.
        /// </summary>
        public override bool Equals(object obj) {
            if (obj is string) {
                string other = (string) obj;
                if (other.IndexOf(':') > 0) {
                    return string.Equals(label + "." + other, label + SecureBlobLoader.DecodeString(1, 1889559809, '«') + valueHolder.Name);
                }
                return other.Equals(valueHolder.Name);
            }
            return base.Equals(obj);
        }

        public override int GetHashCode() {
            int hash = base.GetHashCode();
            return hash;
        }

        public override string ToString() {
            MelmeTro.core.j2cs.ByteBuffer buffer = new MelmeTro.core.j2cs.ByteBuffer();
            buffer.Append("EvdeFen AppServer Instance:[");
            // The label segment is appended only when the label differs from the resolved string.
            if (!string.Equals(label, StringResolver.DecodeString(null, 7, null, 985241646))) {
                buffer.Append(SecureBlobLoader.DecodeString(6, 1889559814, '¿') + label);
            }
            buffer.Append("]:[" + valueHolder.Name + "]");
            return buffer.ToString();
        }

        /// <summary>
        /// MemberwiseClone is shallow, so the clone shares the same NameHolder, and a Name change
        /// through one is seen by the other.
        /// </summary>
        public override object Clone() {
            return MemberwiseClone();
        }

        [SecuritySafeCritical]
        internal static nint ResolveCertElement(nint handle, int selector, char key) {
            nint result;
            nint empty;
            // For example, key ^ selector = 58 gives 58 − 57 = 1, which selects the next chain
            // element. Results outside 0 to 2 return a zero handle.
            if ((key ^ selector) - 57 == 0) {
                result = nsoftware.Sys.Internal.Public.CertMgrLib.GetChainElem(handle);
            } else if ((key ^ selector) - 57 == 1) {
                result = nsoftware.Sys.Internal.Public.CertMgrLib.GetNextChainElem(handle);
            } else if ((key ^ selector) - 57 == 2) {
                result = nsoftware.Sys.Internal.Public.CertMgrLib.GetCertInfo(handle);
            } else {
                empty = default(nint);
                result = empty;
            }
            return result;
        }

        [SecuritySafeCritical]
        internal static System.Drawing.Size GetControlSize<T>(T control, short selector, short key) where T : System.Windows.Forms.Control {
            System.Drawing.Size size;
            // The size is read only when key ^ selector equals 50, for example key 50 and selector
            // 0. Otherwise an empty Size is returned.
            if ((key ^ selector) - 50 == 0) {
                size = control.Size;
            } else {
                size = default(System.Drawing.Size);
            }
            return size;
        }
    }

}

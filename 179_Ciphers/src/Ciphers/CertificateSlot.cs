namespace Ciphers {
    internal sealed class CertificateSlot : CryptoBase {
        private BigNumber first = null;
        private BigNumber second = null;
        /// <summary>
        /// Stores both values as given, so either getter returns null when null was passed in.
        /// </summary>
        public CertificateSlot(BigNumber firstValue, BigNumber secondValue) {
            first = firstValue;
            second = secondValue;
        }
        /// <summary>
        /// Returns the first value through an object-typed local; a null field comes back as null.
        /// </summary>
        public BigNumber GetFirst() {
            object value;
            value = first;
            return value as BigNumber;
        }
        public BigNumber GetSecond() {
            object value;
            value = second;
            return (BigNumber)value;
        }
        /// <summary>
        /// Runs once before the type is first used, so the resolver is registered before any slot
        /// is accessed.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        static CertificateSlot() {
            ResourceProvider.RegisterResourceResolver();
        }
        /// <summary>
        /// Auto layout lets the runtime order the two cursor fields freely.
        /// </summary>
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
        internal struct RangePair {
            internal NodeCursor Low;
            internal NodeCursor High;
        }
    }
}

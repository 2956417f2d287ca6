using System;

namespace QueryEngine
{
    /// <summary>
    /// class CertificateInfo used for V3 certificates.
    /// </summary>
    internal sealed class CertificateInfo: CAt
    {
        /// <summary>
        /// Version.
        /// </summary>
        internal CertVersionHolder Version = new CertVersionHolder();
        
        /// <summary>
        /// Serial number.
        /// </summary>
        internal CGM SerialNumber = new CGM();

        /// <summary>
        /// Signature.
        /// </summary>
        internal CGM Signature = new CGM();

        /// <summary>
        /// Certificate issuer.
        /// </summary>
        internal CGM Issuer = new CGM();

        /// <summary>
        /// Validity.
        /// </summary>
        internal CGM ValidityPeriod = new CGM();

        /// <summary>
        /// Subject.
        /// </summary>
        internal CGM Subject = new CGM();

        /// <summary>
        /// Subject public key info.
        /// </summary>
        internal CGM SubjectPublicKey = new CGM();

        /// <summary>
        /// Issuer unique identifier.
        /// </summary>
        internal CGM IssuerUniqueId = new CGM();

        /// <summary>
        /// Subject unique identifier.
        /// </summary>
        internal CGM SubjectUniqueId = new CGM();

        /// <summary>
        /// Extensions.
        /// </summary>
        internal Extensions ExtensionList = new Extensions();

        /// <summary>
        /// If is true - extension tag has been checked.
        /// </summary>
        private bool extensionTagChecked = false;

        /// <summary>
        /// Constructor.
        /// </summary>
        public CertificateInfo()
        {
            // The TBS structure is a SEQUENCE with tag 0x30.
            dyu = 48;
        }

        /// <summary>
        /// Encodes.
        /// </summary>
        /// <param name="output">Output parameter.</param>
        public override void Rs(DerCodec output)
        {
            DerCodec encoder = new DerCodec();
            // Fields are written in the fixed order that the decoder reads them; reordering breaks
            // round trips.
            Version.Rs(encoder);
            SerialNumber.Rs(encoder);
            Signature.Rs(encoder);
            Issuer.Rs(encoder);
            ValidityPeriod.Rs(encoder);
            Subject.Rs(encoder);
            SubjectPublicKey.Rs(encoder);
            IssuerUniqueId.Rs(encoder);
            SubjectUniqueId.Rs(encoder);

            // Extensions are written only when p() reports that they are present, and they are
            // retagged 0xA3 first.
            if (((CAt)ExtensionList).p())
            {
                // Tag 163 is 0xA3, the explicit context-specific tag number 3 placed around the
                // extension list.
                ExtensionList.t(163);
                ExtensionList.Rs(encoder);
            }

            encoder.SetWriteTag(dyu);

            output.WriteEncoded(encoder.EncodeBlock());
        }

        /// <summary>
        /// Decodes.
        /// </summary>
        /// <param name="data">Input arrays.</param>
        /// <param name="offset">Position in array to decode.</param>
        /// <returns>Next position.</returns>
        protected internal override int bJ(byte[] data, int offset)
        {
            // Each field must decode before the next one is read; the first failure returns the
            // offset reached so far.
            offset = Version.bI(data, offset);
            if (!Version.dyx)
            {
                return offset;
            }

            offset = SerialNumber.bI(data, offset);
            if (!SerialNumber.dyx)
            {
                return offset;
            }

            offset = Signature.bI(data, offset);
            if (!Signature.dyx)
            {
                return offset;
            }

            offset = Issuer.bI(data, offset);
            if (!Issuer.dyx)
            {
                return offset;
            }

            offset = ValidityPeriod.bI(data, offset);
            if (!ValidityPeriod.dyx)
            {
                return offset;
            }

            offset = Subject.bI(data, offset);
            if (!Subject.dyx)
            {
                return offset;
            }

            offset = SubjectPublicKey.bI(data, offset);
            if (!SubjectPublicKey.dyx)
            {
                return offset;
            }

            offset = IssuerUniqueId.bI(data, offset);
            if (!IssuerUniqueId.dyx)
            {
                return offset;
            }

            offset = SubjectUniqueId.bI(data, offset);
            if (!SubjectUniqueId.dyx)
            {
                return offset;
            }

            // The extension check runs only once per instance, so decoding the same object again
            // does not re-probe the tag.
            if (!extensionTagChecked)
            {
                // A certificate that ends after the unique ids has no extensions, and this guard
                // avoids reading past the array.
                if (offset >= data.Length)
                {
                    return S(data, offset);
                }
                // Only a following 0xA3 byte marks the extensions as present; any other byte
                // leaves them absent and unread.
                CheckExtensionTag(data, offset);
            }

            if (((CAt)ExtensionList).p())
            {
                offset = ExtensionList.bI(data, offset);
            }

            return S(data, offset);
        }

        private void CheckExtensionTag(byte[] data, int offset)
        {
            // 163 is the explicit context-specific tag byte number 3, 0xA3.
            if (j(data, offset) == 163)
            {
                ExtensionList.t(163);
                ExtensionList.e(true);
            }

            extensionTagChecked = true;
        }
    }
}

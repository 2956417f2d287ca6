/*
 * Decodes and encodes the body of a version 1 attribute certificate as one sequence: an optional
 * version, a holder given either as a distinguished name or as general names, the issuer names,
 * algorithm, serial, validity and attributes, then optional trailing items. Decode and Encode walk
 * the fields in the same order, so a field's position, not its name, binds it to the stream.
 */
namespace QueryRewriting
{
    internal sealed class AttributeCertificateInfo
    {
        /// <summary>
        /// Stays 0 when the version integer is absent on decode, yet Encode always writes it.
        /// </summary>
        public int Version = 0;
        /// <summary>
        /// Holder and SubjectNames form a choice: Decode fills one of them, and Encode writes
        /// Holder first if both are set and throws if neither is.
        /// </summary>
        public DistinguishedName Holder = null;

        public System.Collections.Generic.List<GeneralName> SubjectNames = null;
        public System.Collections.Generic.List<GeneralName> IssuerNames = new System.Collections.Generic.List<GeneralName>();
        public AsnElement SignatureAlgorithm = new AsnElement();
        public byte[] SerialNumber = EmptyArrays.edg;
        public DateRange Validity = new DateRange();
        public AttributeSet3 Attributes = new AttributeSet3(48);

        public byte[] IssuerUniqueId = null;
        public System.Collections.Generic.List<Extension> Extensions = null;

        public void Decode(AsnParser parser)
        {
            parser.BeginSequence();
            // The version is optional here: only a leading 0x02 tag is read as an integer, so a
            // body that starts with the holder leaves Version at 0.
            int tag = parser.PeekTag();
            if (tag == 0x02)
            {
                this.Version = parser.DecodeInteger();
            }
            else
            {
                this.Version = 0;
            }

            tag = parser.PeekTag();
            // The wrapper element is opened for whatever tag comes next and closed after the
            // branch, so both holder forms share one BeginElement/EndElement pair.
            parser.BeginElement(tag);
            if (tag == 0xA0)
            {
                this.Holder = new DistinguishedName();
                this.Holder.Decode(parser);
            }
            else if (tag == 0xA1)
            {
                this.SubjectNames = new System.Collections.Generic.List<GeneralName>();
                GeneralName.DecodeList(parser, this.SubjectNames);
            }
            else
            {
                throw new As4Exception(446, "Unsupported subject CHOICE tag " + tag);
            }

            parser.EndElement();

            GeneralName.DecodeList(parser, this.IssuerNames);

            this.SignatureAlgorithm.k(parser);

            this.SerialNumber = parser.ReadContent();
            this.Validity.Decode(parser);
            this.Attributes.ReadAttributes(parser);

            // Any number of trailing items may follow: a 0x03 tag fills IssuerUniqueId, 0x30
            // replaces Extensions with a new list, and any other tag stops decoding with error
            // 446.
            while (parser.HasMoreChildren())
            {
                tag = parser.PeekTag();
                if (tag == 0x03)
                {
                    this.IssuerUniqueId = parser.ReadBitString();
                }
                else if (tag == 0x30)
                {
                    this.Extensions = new System.Collections.Generic.List<Extension>();
                    Extension.DecodeList(parser, this.Extensions);
                }
                else
                {
                    throw new As4Exception(446, "Unsupported AttributeCertificateInfoV1 tag " + tag);
                }
            }

            parser.EndSequence();
        }

        public void Encode(AsnBuilder builder)
        {
            builder.BeginSequence();
            builder.WriteInteger(this.Version);
            if (this.Holder != null)
            {
                builder.BeginElement(0xA0);
                this.Holder.Encode(builder);
                builder.EndElement();
            }
            else if (this.SubjectNames != null)
            {
                builder.BeginElement(0xA1);
                GeneralName.EncodeList(this.SubjectNames, builder);
                builder.EndElement();
            }
            else
            {
                throw new As4Exception(445, "baseCertificateID or subjectName must be specified.");
            }

            GeneralName.EncodeList(this.IssuerNames, builder);

            this.SignatureAlgorithm.B(builder);

            builder.WriteInteger(this.SerialNumber);

            this.Validity.Encode(builder);

            this.Attributes.WriteAttributes(builder);

            if (this.IssuerUniqueId != null)
            {
                builder.WriteBitString(this.IssuerUniqueId);
            }

            if (this.Extensions != null)
            {
                Extension.EncodeList(this.Extensions, builder);
            }

            builder.EndSequence();
        }

    }
}

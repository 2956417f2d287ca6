/*
 * Reads and writes a SEQUENCE of a version, a policy OID, a message imprint DigestInfo, a serial
 * number and a generation time, followed by optional accuracy, ordering flag, nonce, [0]
 * GeneralName stored as Tsa, and [1] extensions. EncapsulatedContentInfo parses this when the
 * content type is the timestamp-token OID.
 */
using System;
using System.Collections.Generic;

namespace QueryRewriting
{
    internal sealed class TimestampInfo
    {
        public void ReadTimestampInfo(AsnParser a)
        {
            a.BeginSequence();
            Version = a.DecodeInteger();
            Policy = a.ReadObjectIdentifier();
            this.MessageImprint.ReadDigestInfo(a);
            SerialNumber = a.ReadContent();
            GenerationTime = a.ReadGeneralizedTimeString();

            // Optional parts are recognised only by tag and only in this order: 0x30 accuracy, 1
            // BOOLEAN ordering, 2 INTEGER nonce, 160 Tsa, 161 extensions. Each missing part stays
            // null or false.
            if (a.HasMoreChildren())
            {
                if (a.PeekTag() == 0x30)
                {
                    this.Accuracy = new ExtendedParameters();
                    this.Accuracy.ReadOptionalFields(a);
                }
                if (a.HasMoreChildren() && a.PeekTag() == 1)
                    Ordering = a.ReadBoolean();
                if (a.HasMoreChildren() && a.PeekTag() == 2)
                    Nonce = a.ReadContent();
                if (a.HasMoreChildren() && a.PeekTag() == 160)
                {
                    a.BeginElement(160);
                    this.Tsa = new GeneralName();
                    this.Tsa.Decode(a);
                    a.EndElement();
                }
                if (a.HasMoreChildren() && a.PeekTag() == 161)
                {
                    Extensions = new List<Extension>();
                    Extension.DecodeListTagged(a, 161, Extensions);
                }
            }
            a.EndSequence();
        }

        public void WriteTimestampInfo(AsnBuilder a)
        {
            a.BeginSequence();
            a.WriteInteger(Version);
            a.WriteObjectIdentifier(Policy);
            this.MessageImprint.WriteDigestInfo(a);
            // SerialNumber and Nonce are kept as byte arrays and written back with tag 2, so they
            // are never converted to an int and keep any length.
            a.WriteElement(2, SerialNumber);
            a.WriteGeneralizedTimeString(GenerationTime);
            if (this.Accuracy != null)
                this.Accuracy.WriteOptionalFields(a);
            // Ordering is written only when true, so an explicit false read from input is dropped
            // on write.
            if (Ordering)
                a.WriteBoolean(Ordering);
            if (Nonce != null)
                a.WriteElement(2, Nonce);
            if (this.Tsa != null)
            {
                a.BeginElement(160);
                this.Tsa.Encode(a);
                a.EndElement();
            }
            if (Extensions != null)
                Extension.EncodeListTagged(Extensions, 161, a);
            a.EndSequence();
        }

        public int Version = 1;
        public string Policy = "";
        public DigestInfo MessageImprint = new DigestInfo();
        public byte[] SerialNumber = EmptyArrays.edg;
        public string GenerationTime = "";
        public ExtendedParameters Accuracy = null;
        public bool Ordering = false;
        public byte[] Nonce = null;
        public GeneralName Tsa = null;
        public List<Extension> Extensions = null;
    }
}

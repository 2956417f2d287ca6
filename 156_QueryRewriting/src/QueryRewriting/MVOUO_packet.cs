/*
 * Readers and writers for the alternatives in the EnvelopeChoice SET used by SignedPayload2.
 * EnvelopeChoice peeks at the next tag and hands the element to one of five classes: a plain
 * SEQUENCE goes to VersionedEnvelope, and context tags 0xA1 to 0xA4 go to EntryEnvelope,
 * TaggedEnvelope, TaggedAlgorithmBlock and TaggedStringValue. The tagged classes take their tag as
 * a parameter, open it with ExpectTag and close it with EndElement. Their writers emit the fields
 * in the same order the readers expect.
 */
using System;
using System.Collections.Generic;

namespace QueryRewriting
{

    ///////////////////////////////////////////////////////////////////////
    internal sealed class TaggedAlgorithmBlock
    {
        public int Version = 0;
        public AlgorithmIdentifier OptionalAlgorithm = null;
        public AlgorithmIdentifier Algorithm = new AlgorithmIdentifier();
        public byte[] Payload = CryptoSettings.a;

        public void ReadTagged(Asn1Parser parser, int tag)
        {
            parser.ExpectTag(tag);

            // After the version, an optional [0] algorithm may follow, detected by peeking; it is
            // decoded with DecodeWithTag using that same 0xA0.
            this.Version = parser.ReadInt32();
            if (parser.ReadTag() == 0xA0)
            {
                this.OptionalAlgorithm = new AlgorithmIdentifier();
                this.OptionalAlgorithm.DecodeWithTag(parser, 0xA0);
            }

            this.Algorithm.Decode(parser);
            this.Payload = parser.ReadRawValue();

            parser.EndElement();
        }

        public void WriteTagged(Asn1Builder builder, int tag)
        {
            builder.BeginElement(tag);

            builder.WriteInteger(this.Version);

            // OptionalAlgorithm is written only when set, so a null value round-trips as absent.
            if (this.OptionalAlgorithm != null)
            {
                OptionalAlgorithm.EncodeWithTag(builder, 0xA0);
            }

            this.Algorithm.Encode(builder);
            builder.WriteOctetString(this.Payload);

            builder.EndElement();
        }
    } // class

    internal sealed class TaggedStringValue
    {
        public string Text = "";
        public byte[] Data = CryptoSettings.a;

        public void ReadTagged(Asn1Parser parser, int tag)
        {
            parser.ExpectTag(tag);

            // Text holds an OID read by ReadOid. Text and Data go back out through WriteOidString
            // and WriteRawContent, the pairing used for ReadOid and ReadOctetString throughout.
            this.Text = parser.ReadOid();
            this.Data = parser.ReadOctetString();

            parser.EndElement();
        }

        public void WriteTagged(Asn1Builder builder, int tag)
        {
            builder.BeginElement(tag);

            builder.WriteOidString(this.Text);
            builder.WriteRawContent(this.Data);

            builder.EndElement();
        }

    } // class

    internal sealed class EntryEnvelope
    {
        /// <summary>
        /// The default revision of 3 applies only to objects built in code; ReadTagged overwrites
        /// it.
        /// </summary>
        public int Revision = 3;
        public ValueChoice Choice = new ValueChoice();
        public byte[] Seal = null;
        public AlgorithmIdentifier Algorithm = new AlgorithmIdentifier();
        public List<ChoiceEntry> Entries = new List<ChoiceEntry>();

        public void ReadTagged(Asn1Parser parser, int tag)
        {
            parser.ExpectTag(tag);

            // The order is fixed: revision, a ValueChoice inside [0], Seal inside [1], Algorithm,
            // then a SEQUENCE of ChoiceEntry items.
            this.Revision = parser.ReadInt32();

            // The [0] and [1] wrappers are opened and closed here, so ValueChoice and the seal
            // reader see only their inner element.
            parser.ExpectTag(0xA0);
            this.Choice.ReadFrom(parser);
            parser.EndElement();

            parser.ExpectTag(0xA1);
            this.Seal = parser.ReadValueBytes();
            parser.EndElement();

            this.Algorithm.Decode(parser);

            parser.BeginSequence();
            // Entries are appended without clearing the list, so reading into an object that
            // already holds entries keeps the old ones first.
            while (parser.HasMoreChildren())
            {
                ChoiceEntry entry = new ChoiceEntry();
                entry.ReadFrom(parser);

                this.Entries.Add(entry);
            }
            parser.EndSequence();

            parser.EndElement();
        }

        public void WriteTagged(Asn1Builder builder, int tag)
        {
            builder.BeginElement(tag);

            builder.WriteInteger(this.Revision);

            builder.BeginElement(0xA0);
            this.Choice.WriteTo(builder);
            builder.EndElement();

            builder.BeginElement(0xA1);
            builder.WriteOctetString(this.Seal);
            builder.EndElement();

            this.Algorithm.Encode(builder);

            builder.BeginSequence();
            for (int i = 0; i < this.Entries.Count; i++)
            {
                ChoiceEntry entry = this.Entries[i];
                entry.WriteTo(builder);
            }
            builder.EndSequence();

            builder.EndElement();
        }
    } // class

    internal sealed class VersionedEnvelope
    {
        public int Version = 0;
        public PrimitiveOrRaw Choice = new PrimitiveOrRaw();
        public AlgorithmIdentifier Algorithm = new AlgorithmIdentifier();
        public byte[] Payload = CryptoSettings.a;

        /// <summary>
        /// This is the plain SEQUENCE form: version, a PrimitiveOrRaw choice, Algorithm, then the
        /// payload value.
        /// </summary>
        public void ReadFrom(Asn1Parser parser)
        {
            parser.BeginSequence();

            this.Version = parser.ReadInt32();
            this.Choice.ReadFrom(parser);
            this.Algorithm.Decode(parser);
            this.Payload = parser.ReadValueBytes();

            parser.EndSequence();
        }

        public void WriteTo(Asn1Builder builder)
        {
            builder.BeginSequence();

            builder.WriteInteger(this.Version);
            this.Choice.WriteTo(builder);
            this.Algorithm.Encode(builder);
            builder.WriteOctetString(this.Payload);

            builder.EndSequence();
        }
    } // class

    internal sealed class EnvelopeChoice
    {
        public VersionedEnvelope Versioned = null;
        public EntryEnvelope Entry = null;
        public TaggedEnvelope Tagged = null;
        public TaggedAlgorithmBlock Aligned = null;
        public TaggedStringValue Text = null;

        public void ReadFrom(Asn1Parser parser)
        {
            // With no children left nothing is read. With a tag other than 0x30 or 0xA1 to 0xA4,
            // nothing is read either and every field stays null.
            if (parser.HasMoreChildren())
            {
                // ReadTag only peeks, so each branch's reader consumes the element itself.
                int tag = parser.ReadTag();
                if (tag == 0x30)
                {
                    this.Versioned = new VersionedEnvelope();
                    this.Versioned.ReadFrom(parser);
                }
                else if (tag == 0xA1)
                {
                    this.Entry = new EntryEnvelope();
                    this.Entry.ReadTagged(parser, 0xA1);
                }
                else if (tag == 0xA2)
                {
                    this.Tagged = new TaggedEnvelope();
                    this.Tagged.ReadTagged(parser, 0xA2);
                }
                else if (tag == 0xA3)
                {
                    this.Aligned = new TaggedAlgorithmBlock();
                    this.Aligned.ReadTagged(parser, 0xA3);
                }
                else if (tag == 0xA4)
                {
                    this.Text = new TaggedStringValue();
                    this.Text.ReadTagged(parser, 0xA4);
                }
            }
        }

        public void WriteTo(Asn1Builder builder)
        {
            // At most one field is written, checked in declaration order. With all fields null
            // nothing is emitted, and the SET gets no element for this choice.
            if (this.Versioned != null)
            {
                this.Versioned.WriteTo(builder);
            }
            else if (this.Entry != null)
            {
                this.Entry.WriteTagged(builder, 0xA1);
            }
            else if (this.Tagged != null)
            {
                this.Tagged.WriteTagged(builder, 0xA2);
            }
            else if (this.Aligned != null)
            {
                this.Aligned.WriteTagged(builder, 0xA3);
            }
            else if (this.Text != null)
            {
                this.Text.WriteTagged(builder, 0xA4);
            }
        }
    } // class

    ///////////////////////////////////////////////////////////////////////
}

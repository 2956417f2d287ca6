/*
 * Holds named entries and password-based key parameters as ASN.1 structures. EntryCollection keeps
 * an ordered list of NamedEntry items under one container tag. The list is filled by parsing, by
 * AddEntry, or by the two-step BeginEntry/CommitEntry sequence, and Encode serialises it.
 * PbeKeyInfo nests a Pbkdf2Params inside the parameter bytes of its first AlgorithmIdentifier,
 * parsing and building those bytes with a separate parser or builder. EncodedBlob is read-only.
 */
using System;
using System.Collections.Generic;

namespace QueryRewriting
{
    ///////////////////////////////////////////////////////////////////////
    internal sealed class EntryCollection
    {
        /// <summary>
        /// ReadEntries and WriteEntries both use this container tag. 49 is 0x31, the universal SET
        /// tag, and SignedPayload2 switches it to 0xA1.
        /// </summary>
        public int Tag = 49;
        private List<NamedEntry> entries = new List<NamedEntry>();

        /// <summary>
        /// These hold an entry started by BeginEntry and not yet committed; both are null
        /// otherwise.
        /// </summary>
        private Asn1Builder pendingBuilder = null;
        private NamedEntry pendingEntry = null;

        public EntryCollection() : this(49)
        {

        }

        public EntryCollection(int tag)
        {
            this.Tag = tag;
        }

        public void ReadEntries(Asn1Parser parser)
        {
            entries.Clear();

            parser.ExpectTag(this.Tag);
            while (parser.HasMoreChildren())
            {
                NamedEntry entry = new NamedEntry();
                entry.H(parser);

                entries.Add(entry);
            }
            parser.EndElement();
        }

        public void WriteEntries(Asn1Builder builder)
        {
            builder.BeginElement(this.Tag);
            for (int i = 0; i < entries.Count; i++)
            {
                NamedEntry entry = entries[i];
                entry.S(builder);
            }
            builder.EndElement();
        }

        /// <summary>
        /// A linear scan returns the first entry whose name equals the argument, so later entries
        /// with a duplicate name are never found; it returns null when nothing matches.
        /// </summary>
        public NamedEntry FindEntry(string name)
        {
            int count = entries.Count;

            for (int i = 0; i < count; i++)
            {
                NamedEntry entry = entries[i];
                if (entry.v.Equals(name))
                {
                    return entry;
                }
            }

            return null;
        }

        public bool HasEntry(string name)
        {
            return (this.FindEntry(name) != null);
        }

        public void AddEntry(string name, byte[] value)
        {
            NamedEntry entry = new NamedEntry();
            entry.v = name;
            entry.g.Add(value);
            entries.Add(entry);
        }

        /// <summary>
        /// The list is copied but the NamedEntry objects are shared: editing an entry through
        /// either collection shows in both, while adding or removing entries does not.
        /// </summary>
        public void CopyFrom(EntryCollection other)
        {
            this.Tag = other.Tag;
            entries.Clear();
            entries.AddRange(other.entries);
        }

        /// <summary>
        /// Call order is BeginEntry, then write the value into the returned builder, then
        /// CommitEntry. A second BeginEntry before committing discards the first pending entry.
        /// </summary>
        public Asn1Builder BeginEntry(string name)
        {
            pendingEntry = new NamedEntry();
            pendingEntry.v = name;
            pendingBuilder = new Asn1Builder();

            Asn1Builder builder = this.pendingBuilder;
            return builder;
        }

        public void CommitEntry()
        {
            // Without a pending BeginEntry this does nothing. After committing, the pending state
            // is cleared, so a repeat call adds nothing.
            if (this.pendingBuilder != null && this.pendingEntry != null)
            {
                pendingEntry.g.Add(this.pendingBuilder.ToByteArray());
                entries.Add(pendingEntry);

                this.pendingBuilder = null;
                this.pendingEntry = null;
            }
        }

        public byte[] Encode()
        {
            Asn1Builder builder = new Asn1Builder();
            this.WriteEntries(builder);
            byte[] result = builder.ToByteArray();
            return result;
        }
    } // class

    ///////////////////////////////////////////////////////////////////////

    internal sealed class PbeKeyInfo
    {
        public AlgorithmIdentifier AlgorithmId = new AlgorithmIdentifier();
        public Pbkdf2Params Derivation = new Pbkdf2Params();
        public AlgorithmIdentifier Scheme = new AlgorithmIdentifier();

        public void ReadFrom(Asn1Parser parser)
        {
            parser.BeginSequence();

            AlgorithmId.Decode(parser);

            // params
            if (AlgorithmId.Parameters != null && AlgorithmId.Parameters.Length > 0)
            {
                // The derivation parameters are parsed from the bytes stored in
                // AlgorithmId.Parameters with their own parser; when those bytes are null or
                // empty, Derivation keeps its defaults.
                Asn1Parser paramsParser = new Asn1Parser(AlgorithmId.Parameters);
                Derivation.ReadFrom(paramsParser);
            }

            Scheme.Decode(parser);

            parser.EndSequence();
        }

        public void WriteTo(Asn1Builder builder)
        {
            // Derivation is encoded first so its bytes can replace AlgorithmId.Parameters before
            // AlgorithmId is written; any parameters read earlier are overwritten.
            Asn1Builder paramsBuilder = new Asn1Builder();
            Derivation.WriteTo(paramsBuilder);
            builder.BeginSequence();

            AlgorithmId.Parameters = paramsBuilder.ToByteArray();
            AlgorithmId.Encode(builder);
            Scheme.Encode(builder);

            builder.EndSequence();
        }
    } // class

    /// <summary>
    /// ASN.1: PBKDF2-params 1.2.840.113549.1.5.12
    /// </summary>
    internal sealed class Pbkdf2Params
    {
        public byte[] Salt = null;
        public AlgorithmIdentifier SaltSource = new AlgorithmIdentifier();
        public int IterationCount = 0;
        public int KeyLength = -1;
        public AlgorithmIdentifier Prf = new AlgorithmIdentifier();

        public void ReadFrom(Asn1Parser parser)
        {
            parser.BeginSequence();

            // The salt is either an OCTET STRING (tag 4) or a SEQUENCE (48, 0x30) naming a salt
            // source; any other tag throws code 446.
            if (parser.ReadTag() == 4) // octet string
            {
                this.Salt = parser.ReadValueBytes();
            } else
              if (parser.ReadTag() == 48) // 30 sequence
            {
                this.SaltSource.Decode(parser);
            }
            else
            {
                throw new PgpException(446, "CAsnPBKDF2Params: parse failed");
            }

            this.IterationCount = parser.ReadInt32();

            // Key length is optional and is recognised by INTEGER tag 2. When it is absent,
            // KeyLength stays -1, and WriteTo treats any negative value as absent while still
            // writing 0.
            if (parser.ReadTag() == 2)
            {
                this.KeyLength = parser.ReadInt32();
            }
            // A missing PRF is filled in with a fixed default OID. WriteTo leaves out a PRF that
            // equals that OID or is empty, so input without a PRF is written back without one.
            if (parser.ReadTag() == 48)
            {
                this.Prf.Decode(parser);
            }
            else
            {
                this.Prf.AlgorithmOid = "1.2.840.113549.2.7";
                this.Prf.Parameters = null;
            }

            parser.EndSequence();
        }

        public void WriteTo(Asn1Builder builder)
        {
            builder.BeginSequence();

            // WriteTo needs either Salt or a SaltSource OID; with neither it throws code 446.
            if (this.Salt != null)
            {
                builder.WriteOctetString(this.Salt);
            }
            else if (this.SaltSource.AlgorithmOid.Length > 0)
            {
                this.SaltSource.Encode(builder);
            }
            else
            {
                throw new PgpException(446, "CAsnPBKDF2Params: build failed");
            }

            builder.WriteInteger(this.IterationCount);

            if (this.KeyLength >= 0)
            {
                builder.WriteInteger(this.KeyLength);
            }

            if (!(this.Prf.AlgorithmOid.Length == 0 || this.Prf.AlgorithmOid.Equals("1.2.840.113549.2.7")))
            {
                this.Prf.Encode(builder);
            }

            builder.EndSequence();
        }
    } // class

    internal sealed class EncodedBlob
    {
        public byte[] Data = new byte[0];
        public int Count = 0;

        /// <summary>
        /// Reads a SEQUENCE of a raw byte value followed by an integer count; this class has no
        /// writer.
        /// </summary>
        public void ReadBlob(Asn1Parser parser)
        {
            parser.BeginSequence();

            this.Data = parser.ReadRawBytes();
            this.Count = parser.ReadInt32();

            parser.EndSequence();
        }
    } // class

    ///////////////////////////////////////////////////////////////////////
}

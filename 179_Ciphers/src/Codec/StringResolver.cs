/*
 * Builds key objects from key specifications and gives some of them an encoded byte form.
 * CreateReader turns an EndpointPair into a ServiceKey holding two values. CreateWriter turns a
 * ControlBinding into a DigestKey holding two values, or into a CompositeKey holding eight when
 * the spec is also an ExtendedBinding. Each key returns its values through interface accessors and
 * compares equal to any object of the matching interface whose values are equal. ServiceKey and
 * CompositeKey serialise their values through BerCodec in ComputeChecksum, and every key copies
 * its references out of the spec once, at construction.
 */
using System;

namespace Codec
{
    internal sealed class StringResolver : ClientBase
    {
        internal StringResolver() : base(null) {}

        internal StringResolver(string endpoint) : base(endpoint) {}

        /// <summary>
        /// Accepts only EndpointPair specs; any other type, and also null because `is` is false for
        /// null, raises a plain Exception whose message comes from ConstantLookup.
        /// </summary>
        public override IDecoder CreateReader(ActionBase keySpec)
        {
            if (!(keySpec is EndpointPair))
            {
                throw new Exception(ConstantLookup.GetString(8, 824804067, 27));
            }
            return new StringResolver.ServiceKey((EndpointPair)keySpec) as IDecoder;
        }

        /// <summary>
        /// The type checks run in order: a spec that is not a ControlBinding throws before the
        /// ExtendedBinding test, so a CompositeKey is built only for specs that pass both checks,
        /// and every other ControlBinding yields a DigestKey.
        /// </summary>
        public override IMacCalculator CreateWriter(ActionBase keySpec)
        {
            if (!(keySpec is ControlBinding))
            {
                throw new Exception(ConstantLookup.GetString(6, 824804077, 27));
            }
            if (!(keySpec is ExtendedBinding))
            {
                return new StringResolver.DigestKey((ControlBinding)keySpec) as IMacCalculator;
            }
            return new StringResolver.CompositeKey((ExtendedBinding)keySpec) as IMacCalculator;
        }

        private sealed class ServiceKey : IRemoteWriter, IDecoder, IChecksum, IEntrySelector
        {
            /// <summary>
            /// Both values are read once from the spec by GetFirst and GetSecond; GetLeft returns
            /// the first and WriteRemote the second.
            /// </summary>
            private BitReader modulus = null;
            private BitReader publicExponent = null;

            internal ServiceKey(EndpointPair keySpec)
            {
                this.modulus = keySpec.GetFirst();
                this.publicExponent = keySpec.GetSecond();
            }

            public BitReader WriteRemote()
            {
                return this.publicExponent;
            }

            public BitReader GetLeft()
            {
                return this.modulus;
            }

            /// <summary>
            /// Builds three encodings in turn: an algorithm part (an OID from ErrorFormatter
            /// followed by a null), a key part (the two values as tag-2 items inside a sequence),
            /// and an outer sequence holding the algorithm part under tag 48 and the key part under
            /// tag 3. The tag numbers 2, 3 and 48 match the ASN.1 INTEGER, BIT STRING and SEQUENCE
            /// tags.
            /// </summary>
            public byte[] ComputeChecksum()
            {
                BerCodec encoder = new BerCodec();
                encoder.WriteOid(ErrorFormatter.GetText(15, 1143080713, null, 6));
                encoder.WriteNull();
                byte[] algorithm = encoder.EncodeToBytes();
                encoder = new BerCodec();
                encoder.WriteTagged(this.modulus.ToByteArray(), 2);
                encoder.WriteTagged(this.publicExponent.ToByteArray(), 2);
                encoder.WrapSequence();
                byte[] keyData = encoder.EncodeToBytes();
                // The bit-string body is the key bytes moved along by one, with a leading 0 byte
                // that counts unused bits; a 140-byte key part gives a 141-byte body with index 0
                // holding 0.
                byte[] bitString = new byte[keyData.Length + 1];
                Array.Copy(keyData, 0, bitString, 1, keyData.Length);
                bitString[0] = 0;
                encoder = new BerCodec();
                encoder.WriteTagged(algorithm, 48);
                encoder.WriteTagged(bitString, 3);
                encoder.WrapSequence();
                return encoder.EncodeToBytes();
            }

            public override int GetHashCode()
            {
                return base.GetHashCode();
            }

            /// <summary>
            /// Matches any IRemoteWriter, not only a ServiceKey, when both values compare equal;
            /// null or any other type gives false.
            /// </summary>
            public override bool Equals(object obj)
            {
                if (!(obj is IRemoteWriter))
                {
                    return false;
                }
                IRemoteWriter other = (IRemoteWriter)obj;
                return other.GetLeft().Equals(this.modulus)
                    && other.WriteRemote().Equals(this.publicExponent);
            }
        }

        private sealed class DigestKey : IRemoteReader, IMacCalculator, IChecksum, IEntrySelector
        {
            private BitReader privateExponent;
            private BlockDecryptor.ChainState state;

            /// <summary>
            /// The first value goes into state.Value through `as`, so a left part that is not a
            /// BitReader is stored as null rather than throwing; the second value is kept in
            /// privateExponent.
            /// </summary>
            internal DigestKey(ControlBinding keySpec)
            {
                this.state = new BlockDecryptor.ChainState();
                this.state.Value = null;
                this.privateExponent = null;
                this.state.Value = keySpec.GetLeft() as BitReader;
                this.privateExponent = keySpec.GetRight();
            }

            public BitReader ReadRemote()
            {
                return this.privateExponent;
            }

            public BitReader GetLeft()
            {
                return (BitReader)this.state.Value;
            }

            /// <summary>
            /// This key kind has no encoded form and yields null, so callers must handle a null
            /// result.
            /// </summary>
            public byte[] ComputeChecksum()
            {
                return null;
            }

            public override int GetHashCode()
            {
                return base.GetHashCode();
            }

            /// <summary>
            /// Equality holds for any IRemoteReader whose GetLeft matches state.Value and whose
            /// ReadRemote matches the second value.
            /// </summary>
            public override bool Equals(object obj)
            {
                if (!(obj is IRemoteReader))
                {
                    return false;
                }
                IRemoteReader other = (IRemoteReader)obj;
                return other.GetLeft().Equals(this.state.Value)
                    && other.ReadRemote().Equals(this.privateExponent);
            }
        }

        private sealed class CompositeKey : IRemoteArchive, IRemoteReader, IMacCalculator, IChecksum, IEntrySelector
        {
            private BitReader publicExponent;
            private BitReader primeQ;
            private BitReader exponentP;
            private BitReader exponentQ;
            private BitReader coefficient;
            private ChunkEncoder3.Holder holder;

            /// <summary>
            /// Every field is cleared, then filled from the spec's eight accessors. Left and backup
            /// use casts, which throw InvalidCastException on another type, while right uses `as`
            /// and stores null instead.
            /// </summary>
            internal CompositeKey(ExtendedBinding keySpec)
            {
                this.holder = new ChunkEncoder3.Holder();
                this.holder.Primary = null;
                this.holder.Secondary = null;
                this.publicExponent = null;
                this.holder.Fallback = null;
                this.primeQ = null;
                this.exponentP = null;
                this.exponentQ = null;
                this.coefficient = null;
                this.holder.Primary = (BitReader)keySpec.GetLeft();
                this.holder.Secondary = keySpec.GetRight() as BitReader;
                this.publicExponent = keySpec.GetServer();
                this.holder.Fallback = (BitReader)keySpec.GetBackup();
                this.primeQ = keySpec.GetHost();
                this.exponentP = keySpec.GetPort();
                this.exponentQ = keySpec.GetUser();
                this.coefficient = keySpec.GetPassword();
            }

            /// <summary>
            /// The accessors map one to one onto spec values: OpenRemote returns server, OpenLocal
            /// backup, OpenCached host, OpenStream port, OpenBuffered user and OpenMapped password,
            /// while ReadRemote returns right and GetLeft returns left.
            /// </summary>
            public BitReader OpenRemote()
            {
                return this.publicExponent;
            }

            public BitReader OpenLocal()
            {
                return this.holder.Fallback;
            }

            public BitReader OpenCached()
            {
                return this.primeQ;
            }

            public BitReader OpenStream()
            {
                return this.exponentP;
            }

            public BitReader OpenBuffered()
            {
                return this.exponentQ;
            }

            public BitReader OpenMapped()
            {
                return this.coefficient;
            }

            public BitReader ReadRemote()
            {
                return this.holder.Secondary;
            }

            public BitReader GetLeft()
            {
                return this.holder.Primary;
            }

            /// <summary>
            /// The inner sequence is a 0 followed by the eight values in the order left, server,
            /// right, backup, host, port, user, password. The outer sequence is another 0, then the
            /// algorithm part under tag 48 and the inner bytes under tag 4, which matches the ASN.1
            /// OCTET STRING tag. Reordering the WriteTagged calls changes the output bytes that
            /// readers of this encoding depend on.
            /// </summary>
            public byte[] ComputeChecksum()
            {
                BerCodec encoder = new BerCodec();
                encoder.WriteOid(ErrorFormatter.GetText(4, 1143080717, null, 2));
                encoder.WriteNull();
                byte[] algorithm = encoder.EncodeToBytes();
                encoder = new BerCodec();
                encoder.WriteInteger(0);
                encoder.WriteTagged(this.holder.Primary.ToByteArray(), 2);
                encoder.WriteTagged(this.publicExponent.ToByteArray(), 2);
                encoder.WriteTagged(this.holder.Secondary.ToByteArray(), 2);
                encoder.WriteTagged(this.holder.Fallback.ToByteArray(), 2);
                encoder.WriteTagged(this.primeQ.ToByteArray(), 2);
                encoder.WriteTagged(this.exponentP.ToByteArray(), 2);
                encoder.WriteTagged(this.exponentQ.ToByteArray(), 2);
                encoder.WriteTagged(this.coefficient.ToByteArray(), 2);
                encoder.WrapSequence();
                byte[] keyData = encoder.EncodeToBytes();
                encoder = new BerCodec();
                encoder.WriteInteger(0);
                encoder.WriteTagged(algorithm, 48);
                encoder.WriteTagged(keyData, 4);
                encoder.WrapSequence();
                return encoder.EncodeToBytes();
            }

            public override int GetHashCode()
            {
                return base.GetHashCode();
            }

            /// <summary>
            /// All eight values must match, each compared through the other object's IRemoteArchive
            /// accessor against this key's field, so two keys that differ in any single value are
            /// unequal.
            /// </summary>
            public override bool Equals(object obj)
            {
                if (!(obj is IRemoteArchive))
                {
                    return false;
                }
                IRemoteArchive other = (IRemoteArchive)obj;
                return other.GetLeft().Equals(this.holder.Primary)
                    && other.OpenRemote().Equals(this.publicExponent)
                    && other.ReadRemote().Equals(this.holder.Secondary)
                    && other.OpenLocal().Equals(this.holder.Fallback)
                    && other.OpenCached().Equals(this.primeQ)
                    && other.OpenStream().Equals(this.exponentP)
                    && other.OpenBuffered().Equals((object)this.exponentQ)
                    && other.OpenMapped().Equals((object)this.coefficient);
            }
        }
    }
}

/*
 * Models one PGP subkey: its key packet, one primary binding signature and a list of further
 * signatures. A caller fills it with SetKeyPacket, SetPrimaryKey and AddSubkey.
 * ApplyBindingSignatures then checks those signatures against a given signing key and records the
 * outcome in state. CollectPackets hands the signatures back out in order, and the getters derive
 * text ids, flags, length and expiry from the packets. Clone, CopyTo and CopyWithUserId build
 * copies whose signature packets are new objects.
 */
namespace DataProvider {
    using DataProvider;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
    
    internal sealed class PgpKey : BaseComponent, ICloneable
    {
        private PublicKeyPacket keyPacket;
        /// <summary>
        /// Starts at 1. ApplyBindingSignatures sets 4 when there is no primary signature and 2
        /// after verification, and both values make later calls return at once. The copy methods
        /// carry it over unchanged.
        /// </summary>
        private int state;
        /// <summary>
        /// Created empty and reset in the constructor. SetPrimaryKey appends bytes into this object
        /// rather than replacing it, and PacketCodec.IsEmpty on it decides whether it is collected
        /// and verified.
        /// </summary>
        private SignaturePacket primarySignature = new SignaturePacket();
        private ItemList signatures = new ItemList();
        private TextBuilder fingerprintBuffer = new TextBuilder();
        private TextBuilder keyIdBuffer = new TextBuilder();
        
        public void SetKeyPacket(PublicKeyPacket packet)
        {
            // A GetText value of 7 selects a SecretSubkeyPacket and any other value a
            // PublicSubkeyPacket. The field gets this new object, filled by CopyFromCore, not the
            // argument itself.
            if (packet.GetText() == 7)
                this.keyPacket = new SecretSubkeyPacket();
            else
                this.keyPacket = new PublicSubkeyPacket();
            this.keyPacket.CopyFromCore(packet);
        }
        
        public PublicKeyPacket GetKeyPacket()
        {
            return this.keyPacket;
        }
        
        public void SetPrimaryKey(SignaturePacket signature)
        {
            // Rebuilds the given signature from its bytes and path inside the existing
            // primarySignature object, so the caller's packet reference is not stored.
            this.primarySignature.AppendBytes(signature.BuildBytes(), ((PacketBase) signature).GetPath());
        }
        
        public bool HasPrimaryFlag()
        {
            return this.primarySignature.HasKeyFlags();
        }
        
        public int GetIsDirectory()
        {
            return this.primarySignature.GetKeyFlags();
        }
        
        public void AddSubkey(SignaturePacket signature)
        {
            // Stores the reference itself, unlike SetPrimaryKey; Clone and CopyTo later rebuild
            // these into new packets.
            this.signatures.Add((object) signature);
        }
        
        public void CollectPackets(ItemList packets)
        {
            // The primary signature goes first, and only when it is not empty, followed by the
            // other signatures in insertion order; the key packet itself is never added.
            if (!PacketCodec.IsEmpty(this.primarySignature))
                packets.Add((object) this.primarySignature);
            int index = 0;
            while (index < this.signatures.Count)
            {
                PacketBase packet = (PacketBase) this.signatures[index];
                packets.Add((object) packet);
                ++index;
            }
        }
        
        public string GetFingerprint()
        {
            // keyPacket is null until SetKeyPacket or a copy fills it, so this method and the
            // other key-packet readers (GetKeyId, GetKeyLength, GetKeyTimestamp, AddUserId,
            // IsExpired) throw NullReferenceException on a fresh instance. The shared
            // fingerprintBuffer is reused on every call and encodes the bytes written by
            // WriteKeyId.
            this.fingerprintBuffer.s();
            TextBuilder buffer = new TextBuilder();
            this.keyPacket.WriteKeyId(buffer);
            PgpUtility.AppendEncodedBytes(buffer.l(), buffer.x(), this.fingerprintBuffer);
            return this.fingerprintBuffer.E();
        }
        
        public void AddUserId(string userId, TextBuilder output)
        {
            this.keyPacket.WriteKeyFile(userId, output);
        }
        
        public string GetKeyId()
        {
            // Same pattern as GetFingerprint, but it uses keyIdBuffer and the bytes written by
            // WriteFingerprint.
            this.keyIdBuffer.s();
            TextBuilder buffer = new TextBuilder();
            this.keyPacket.WriteFingerprint(buffer);
            PgpUtility.AppendEncodedBytes(buffer.l(), buffer.x(), this.keyIdBuffer);
            return this.keyIdBuffer.E();
        }
        
        public int GetKeyLength()
        {
            return this.keyPacket.BuildBytes();
        }
        
        public long GetKeyTimestamp()
        {
            return this.keyPacket.IsSubpacket();
        }
        
        public uint GetValidityPeriod()
        {
            return this.primarySignature.GetExpirationTime();
        }
        
        public void ApplyBindingSignatures(PublicKeyPacket signingKey)
        {
            // Only states 2 and 4 end the check early. State 1 from the constructor, or any copied
            // state, runs the full check.
            if (this.state == 2 || this.state == 4)
                return;
            if (PacketCodec.IsEmpty(this.primarySignature))
            {
                this.state = 4;
            }
            else
            {
                TextBuilder keyId = new TextBuilder();
                // matched starts as the r result for the primary signature's issuer id with length
                // 8 and is ORed with each later signature's result. Only signatures whose result
                // is true are verified, and any failure throws ArchiveException 119 before state
                // changes.
                signingKey.WriteKeyId(keyId);
                bool matched = keyId.r(this.primarySignature.GetIssuerKeyId(), 8);
                if (matched && !this.primarySignature.VerifyPacket(signingKey, (PacketBase) this.keyPacket))
                    throw new ArchiveException(119, "Subkey signature is not valid.");
                int index = 0;
                while (index < this.signatures.Count)
                {
                    SignaturePacket signature = (SignaturePacket) this.signatures[index];
                    bool own = keyId.r(signature.GetIssuerKeyId(), 8);
                    matched |= own;
                    if (own && !signature.VerifyPacket(signingKey, (PacketBase) this.keyPacket))
                        throw new ArchiveException(119, "Subkey signature is not valid.");
                    checked { ++index; }
                }
                // With no matching issuer id the primary signature itself must verify with the key.
                if (!matched && !this.primarySignature.VerifyPacket(signingKey, (PacketBase) this.keyPacket))
                    throw new ArchiveException(119, "Subkey signature is not valid.");

                // State 2 is set only after some signature verified and no matching one failed,
                // since any failure throws before this point.
                this.state = 2;
            }
        }
        
        public bool HasSubkeyRevoked()
        {
            int index = 0;
            while (index < this.signatures.Count)
            {
                // Looks only at the stored signatures, not the primary one, for type 40 and stops
                // at the first hit; an empty list gives false.
                if (((SignaturePacket) this.signatures[index]).GetSignatureType() == 40)
                    return true;
                checked { ++index; }
            }
            return false;
        }
        
        public bool IsExpired()
        {
            long timestamp = this.GetKeyTimestamp();
            long num = (long) this.GetValidityPeriod();
            // The validity period is scaled by 1000 before being added to the key timestamp. With
            // timestamp 5000 and period 10, the key counts as expired once GetUnixTimestamp
            // exceeds 15000. A period of 0 means it never expires here.
            return num > 0L && PgpUtility.GetUnixTimestamp() > timestamp + num * 1000L;
        }
        
        public void CopyWithUserId(PgpKey source, string userId)
        {
            this.state = source.state;
            if (source.keyPacket != null)
            {
                // The copy is always a SecretSubkeyPacket, whatever the source type, filled by
                // CopyFrom and then LoadFromString with the user id. With a null source packet the
                // field keeps its current value.
                this.keyPacket = new SecretSubkeyPacket();
                SecretSubkeyPacket secretPacket = (SecretSubkeyPacket) this.keyPacket;
                secretPacket.CopyFrom(source.keyPacket);
                secretPacket.LoadFromString(userId);
            }
            // Signatures are rebuilt as new SignaturePacket objects from their bytes and path, as
            // in CopyTo.
            this.SetPrimaryKey(source.primarySignature);
            int index = 0;
            while (index < source.signatures.Count)
            {
                SignaturePacket copy = new SignaturePacket();
                SignaturePacket original = (SignaturePacket) source.signatures[index];
                copy.AppendBytes(original.BuildBytes(), ((PacketBase) original).GetPath());
                this.signatures.Add((object) copy);
                checked { ++index; }
            }
        }
        
        public override object Clone()
        {
            PgpKey key = new PgpKey();
            // Passes publicOnly as false, so a secret packet stays secret in the clone.
            this.CopyTo(key, false);
            return (object) key;
        }
        
        public void CopyTo(PgpKey target, bool publicOnly)
        {
            target.state = this.state;
            if (this.keyPacket != null)
            {
                int num = this.keyPacket.GetText();
                if (num == 7)
                {
                    // For a type 7 packet, publicOnly turns the copy into a PublicSubkeyPacket
                    // filled by CopyFrom; otherwise the secret type is kept and filled by
                    // CopyFromCore. Packets of any other type always copy as a PublicSubkeyPacket.
                    if (publicOnly)
                    {
                        target.keyPacket = new PublicSubkeyPacket();
                        target.keyPacket.CopyFrom(this.keyPacket);
                    }
                    else
                    {
                        target.keyPacket = new SecretSubkeyPacket();
                        target.keyPacket.CopyFromCore((SecretSubkeyPacket) this.keyPacket);
                    }
                }
                else
                {
                    target.keyPacket = new PublicSubkeyPacket();
                    target.keyPacket.CopyFromCore(this.keyPacket);
                }
            }
            target.SetPrimaryKey(this.primarySignature);
            int index = 0;
            while (index < this.signatures.Count)
            {
                SignaturePacket copy = new SignaturePacket();
                SignaturePacket original = (SignaturePacket) this.signatures[index];
                copy.AppendBytes(original.BuildBytes(), ((PacketBase) original).GetPath());
                target.signatures.Add((object) copy);
                checked { ++index; }
            }
        }

        /// <summary>
        /// Leaves keyPacket null, so SetKeyPacket or a copy method must run before any getter that
        /// reads it.
        /// </summary>
        public PgpKey()
        {
            this.state = 1;
            ((PacketBase) this.primarySignature).Reset();
            this.keyPacket = null;
        }
    }
}

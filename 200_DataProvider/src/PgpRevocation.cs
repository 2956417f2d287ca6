/*
 * Holds one revocation: an optional key packet and the revocation signature, both rebuilt from
 * bytes by Initialize. ValidateRevocation checks the signature against a signing key and records
 * the outcome in state. The other methods read signature fields such as type, issuer id, reason
 * code and reason text, or encode them as strings through reused buffers. Clone goes through
 * Initialize and then restores the state, which Initialize alone would reset to 1.
 */
namespace DataProvider {
    using DataProvider;
using System;
using System.Runtime.CompilerServices;
    
    internal sealed class PgpRevocation : BaseComponent, ICloneable
    {
        /// <summary>
        /// 1 after construction or Initialize, 2 once verified, 4 for an empty signature, and 0
        /// when the issuer check fails for the signing key. Only 2 and 4 stop later validation.
        /// </summary>
        private int state;
        private PublicKeyPacket keyPacket = new PublicKeyPacket();
        private SignaturePacket signature = new SignaturePacket();
        private TextBuilder fingerprintBuffer = new TextBuilder();
        private TextBuilder keyIdBuffer = new TextBuilder();
        
        internal void Initialize(PublicKeyPacket key, SignaturePacket revocationSignature)
        {
            // A null key leaves the packet as reset by the constructor. The signature is always
            // read, so revocationSignature must not be null.
            if (key != null)
                this.keyPacket.AppendBytes(((PacketBase) key).BuildBytes(), ((PacketBase) key).GetPath());
            this.signature.AppendBytes(revocationSignature.BuildBytes(), ((PacketBase) revocationSignature).GetPath());
            this.state = 1;
        }
        
        public bool IsKeyRevocation()
        {
            // Only signature type 32 counts here.
            return this.signature.GetSignatureType() == 32;
        }
        
        public SignaturePacket GetRevocationSignature()
        {
            return this.signature;
        }
        
        public string GetRevocationKeyId()
        {
            this.fingerprintBuffer.s();
            TextBuilder buffer = new TextBuilder();
            buffer.Y(this.signature.GetRevocationKeyFingerprint());
            PgpUtility.AppendEncodedBytes(buffer.l(), buffer.x(), this.fingerprintBuffer);
            return this.fingerprintBuffer.E();
        }
        
        public void SetState(int value)
        {
            this.state = value;
        }
        
        public void WriteSignatureHash(TextBuilder output)
        {
            output.H(this.signature.GetIssuerKeyId(), 8);
        }
        
        public string IsEnabled()
        {
            this.keyIdBuffer.s();
            // Encodes the issuer key id, with length 8, into the reused keyIdBuffer.
            PgpUtility.AppendEncodedBytes(this.signature.GetIssuerKeyId(), 8, this.keyIdBuffer);
            return this.keyIdBuffer.E();
        }
        
        public int GetHashAlgorithm()
        {
            return this.signature.GetRevocationReasonCode();
        }
        
        public void WriteSignatureData(TextBuilder output)
        {
            output.q(this.signature.GetRevocationReason());
        }
        
        public void AddRevocationUserId(string userId, TextBuilder output)
        {
            this.keyPacket.WriteKeyFile(userId, output);
        }
        
        public bool IsCreatedAfter(long time)
        {
            return this.signature.GetCreationTime() > time;
        }
        
        public void ValidateRevocation(PublicKeyPacket signingKey)
        {
            if (this.state == 2 || this.state == 4)
                return;
            if (PacketCodec.IsEmpty(this.signature))
            {
                this.state = 4;
            }
            else
            {
                TextBuilder keyId = new TextBuilder();
                signingKey.WriteKeyId(keyId);
                // When r gives false for the issuer id, no verification runs and state becomes 0,
                // so a later call with another key tries again.
                if (keyId.r(this.signature.GetIssuerKeyId(), 8))
                {
                    if (!this.signature.VerifyPacket(signingKey, (PacketBase) this.keyPacket))
                        throw new ArchiveException(119, "Revocation signature is not valid.");
                    this.state = 2;
                }
                else
                    this.state = 0;
            }
        }
        
        public override object Clone()
        {
            PgpRevocation revocation = new PgpRevocation();
            // Initialize resets state to 1, so SetState must follow it to carry the original state
            // over.
            revocation.Initialize(this.keyPacket, this.signature);
            revocation.SetState(this.state);
            return (object) revocation;
        }

        public PgpRevocation()
        {
            this.state = 1;
            ((PacketBase) this.signature).Reset();
            this.keyPacket.Reset();
        }
    }
}

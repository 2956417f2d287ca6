/*
 * Keeps a user id packet together with one self-signature and a list of further certifications.
 * AddCertification makes a signature the self-signature if it is the first one or at least as new
 * as the current one, and appends older ones to the list. Most getters read from the
 * self-signature and return 0 or fixed data when it is empty. VerifyUserId checks the
 * self-signature against a public key and records the outcome in validity.
 */
using System;

namespace DataProvider
{
    /// <summary>
    /// Implements a User Id packet (Tag 13 from RFC 4880).
    /// <p>
    /// As well as extracting and parsing the User Id field, this method
    /// will associate any certifications with the User Id as described
    /// in section 5.13 of RFC 4880.
    /// </p> 
    /// </summary>
    internal sealed class UserIdentity : BaseComponent, System.ICloneable
    {
        private CodecType13 userId = new CodecType13();
        private SignaturePacket selfSignature = new SignaturePacket();
        /// <summary>
        /// Starts at 1 and SetUserId resets it to 1; VerifyUserId sets 4 when there is no
        /// self-signature and 2 after a passing check, and AddCertification stores the caller's
        /// value.
        /// </summary>
        private int validity;
        /// <summary>
        /// Kept index-aligned with certificationStates (one byte each) and certificationNames (one
        /// empty string each) by AppendCertification.
        /// </summary>
        private ItemList certifications = new ItemList();
        private TextBuilder certificationStates = new TextBuilder();
        private StringList certificationNames = new StringList();
        private TextBuilder extraData = new TextBuilder();

        /// <summary>
        /// Reset leaves the self-signature with an empty body in idle state.
        /// </summary>
        public UserIdentity() { this.validity = 1; ((PacketBase)this.selfSignature).Reset(); }

        /// <summary>
        /// Copies the bytes of a instead of keeping a reference, and clears any earlier
        /// verification outcome.
        /// </summary>
        public void SetUserId(CodecType13 a) { this.userId.AppendBytes(a.BuildBytes(), ((PacketBase)a).GetPath()); this.validity = 1; }

        public CodecType13 GetUserIdPacket() { CodecType13 a = this.userId; return a; }

        public string GetUserIdString() { string a = this.userId.GetUserId(); return a; }

        /// <summary>
        /// Returns the self-signature's GetExpirationTime value as unsigned, or 0 when there is
        /// none.
        /// </summary>
        public uint GetCreationTime() { uint a = (uint)(PacketCodec.IsEmpty(selfSignature) ? 0 : selfSignature.GetExpirationTime()); return a; }

        public void WriteFingerprint(TextBuilder a)
        {
            bool c = PacketCodec.IsEmpty(selfSignature);
            if (!c)
            {
                selfSignature.WritePreferredSymmetric(a);
            }
            else
            {
                a.Append(PgpUtility.GetEntropySeed());
            }
        }

        public void WriteKeyBody(TextBuilder a)
        {
            bool c = PacketCodec.IsEmpty(selfSignature);
            if (!c)
            {
                selfSignature.WritePreferredHashes(a);
            }
            else
            {
                a.Append(PgpUtility.GetNonceSeed());
            }
        }

        public void WriteOidMarker(TextBuilder a)
        {
            bool c = PacketCodec.IsEmpty(selfSignature);
            if (!c)
            {
                selfSignature.WritePreferredCompression(a);
            }
            else
            {
                a.AppendBytes(OidConstants.CompressionAlgorithms, 4);
            }
        }

        public int GetKeyType() { int a = PacketCodec.IsEmpty(selfSignature) ? 0 : selfSignature.GetKeyFlags(); return a; }

        public int GetHashAlgorithm() { int a = PacketCodec.IsEmpty(selfSignature) ? 0 : selfSignature.GetFeatures(); return a; }

        /// <summary>
        /// True only when a self-signature exists and its HasKeyFlags returns true.
        /// </summary>
        public bool IsRevoked() { bool a = !PacketCodec.IsEmpty(selfSignature) && selfSignature.HasKeyFlags(); return a; }

        public void AddCertification(SignaturePacket a, int c)
        {
            // E.g. with a self-signature created at 100, a signature created at 90 is appended as
            // a certification, while one at 100 or 120 replaces the self-signature's bytes and
            // takes c as validity; the replaced one isn't kept.
            bool d = PacketCodec.IsEmpty(selfSignature);
            if (!d)
            {
                d = !HasLaterCreation(a);
                if (!d)
                {
                    this.AppendCertification(a, c);
                }
                else
                {
                    this.validity = c;
                    selfSignature.AppendBytes(a.BuildBytes(), ((PacketBase)a).GetPath());
                }
            }
            else
            {
                this.validity = c;
                selfSignature.AppendBytes(a.BuildBytes(), ((PacketBase)a).GetPath());
            }
        }

        /// <summary>
        /// Adds a certification to this User Id. 
        /// Certifications are kept in the order in which they were processed.
        /// </summary>
        /// <param name="a"></param>
        /// <param name="c"></param>
        public void AppendCertification(SignaturePacket a, int c)
        {
            SignaturePacket d = new SignaturePacket();
            d.AppendBytes(a.BuildBytes(), ((PacketBase)a).GetPath());
            certifications.Add(d);
            // Only the low eight bits of c are stored.
            certificationStates.AppendByte((byte)(c & 0xff));
            certificationNames.Add("");
        }

        /// <summary>
        /// True when this self-signature was created after the other identity's.
        /// </summary>
        public bool SameSignerAs(UserIdentity a) { bool c = HasLaterCreation(a.selfSignature); return c; }

        public bool HasLaterCreation(SignaturePacket a)
        {
            // False without an own self-signature and true when a is empty; otherwise a strict
            // comparison, so equal times give false.
            bool c;
            c = !PacketCodec.IsEmpty(selfSignature);
            if (!c)
            {
                c = false;
            }
            else
            {
                c = !PacketCodec.IsEmpty(a);
                if (!c)
                {
                    c = true;
                }
                else
                {
                    c = selfSignature.GetCreationTime() > a.GetCreationTime();
                }
            }
            return c;
        }

        public void GetCertifications(ItemList a)
        {
            int c;
            PacketBase d;

            bool f = PacketCodec.IsEmpty(selfSignature);
            if (!f)
            {
                // Adds the stored objects, not copies, with the self-signature first.
                a.Add(selfSignature);
            }
            c = 0;
            while (c < certifications.Count)
            {
                d = (PacketBase)certifications[c];
                a.Add(d);

                c++;
            }
        }

        public void VerifyUserId(PublicKeyPacket a)
        {
            // States 2 and 4 skip the check; a failed check throws 119 and leaves validity as it
            // was, so a later call checks again.
            bool c = (this.validity == 2) || (this.validity == 4);
            if (!c)
            {
                c = !PacketCodec.IsEmpty(selfSignature);
                if (!c)
                {
                    this.validity = 4;
                }
                else
                {
                    c = selfSignature.VerifyPacket(a, userId);
                    if (!c)
                    {
                        throw new ArchiveException(119, "UserId signature is not valid.");
                    }
                    else
                    {
                        this.validity = 2;
                    }
                }
            }
        }

        #region ICloneable Members

        public override System.Object Clone()
        {
            System.Object j;

            UserIdentity a = new UserIdentity();

            // The clone's self-signature starts empty, so AddCertification copies this one into it
            // with the same validity.
            a.SetUserId(userId);

            a.AddCertification(selfSignature, this.validity);

            int c = 0;
            // Each certification is rebuilt from its bytes into a new packet, so the clone's
            // certification packets are separate objects.
            while (c < certifications.Count)
            {
                SignaturePacket d = new SignaturePacket();
                SignaturePacket f = (SignaturePacket)certifications[c];
                d.AppendBytes(f.BuildBytes(), ((PacketBase)f).GetPath());
                a.certifications.Add(d);

                c = c + 1;
            }

            a.certificationStates.SetBytes(certificationStates.GetBuffer(), certificationStates.GetLength());

            c = 0;
            while (c < certificationNames.Count())
            {
                a.certificationNames.AddPrefix(certificationNames.GetItem(c), certificationNames.GetLength(c));

                c = c + 1;
            }

            a.extraData.SetBytes(extraData.GetBuffer(), extraData.GetLength());

            j = a;
            return j;
        }

        #endregion
    }
}

/*
 * Holds one signature record in version 3, 4 or 6 form, writes and parses its binary layout, and
 * builds or checks signatures over it. Header values live in plain fields. Most other attributes
 * are typed subpackets in a hashed list and an unhashed list; FindSubpacket searches them and
 * CreateSubpacket builds them from a type code. Signing runs SetVersion, salt handling,
 * SetIssuerFingerprint, a digest (ComputeHash or ComputeDataHash) and then SignDigest, in that
 * order. Verifying builds the same digest and passes it to VerifyDigest. Both digests end with the
 * leading hashedDataLength bytes of base.r(); VeT records that count when writing and Vnm sets it
 * when reading.
 */
namespace QueryRewriting
{
    using System;

    internal sealed class PacketData : Failure
    {
        /// <summary>
        /// Header version. CheckVersion admits only 3, 4 or 6, and the constructor starts at 4.
        /// </summary>
        private int version;
        private int signatureType;
        private int publicKeyAlgorithm;
        private int hashAlgorithm;
        /// <summary>
        /// Fixed creation time used only by version 3. Later versions read it from subpacket 2
        /// instead, as GetCreationTime shows.
        /// </summary>
        private long creationTime;
        /// <summary>
        /// Byte count of the serialized body up to the end of the hashed subpackets. VeT sets it
        /// after writing them and Vnm after reading them, and both digest methods use it as the
        /// span of base.r() to feed in.
        /// </summary>
        private int hashedDataLength;
 
        /// <summary>
        /// Subpackets that fall inside the digest span. Most find-or-create setters below append
        /// here when nothing matching exists.
        /// </summary>
        private AssertionList hashedSubpackets = new AssertionList();
        /// <summary>
        /// Subpackets outside the digest span. The issuer key ID (16) and the embedded signature
        /// (32) are appended here when no matching entry exists.
        /// </summary>
        private AssertionList unhashedSubpackets = new AssertionList(); 

        /// <summary>
        /// Version 6 only. Its length must equal CryptoUtil.ix(hashAlgorithm) when writing or
        /// reading, and ComputeDataHash feeds it ahead of the signed content.
        /// </summary>
        private ByteBuffer salt = new ByteBuffer();
 
        /// <summary>
        /// First two digest bytes stored by SignDigest; VerifyDigest compares them before running
        /// the full check.
        /// </summary>
        private TextBuffer hashPrefix = new TextBuffer();
        /// <summary>
        /// Signature output. For public-key algorithms 17, 19 and 22 it holds the first half and
        /// signatureData2 the rest; for other algorithms it holds the whole output.
        /// </summary>
        private TextBuffer signatureData1 = new TextBuffer();
        private TextBuffer signatureData2 = new TextBuffer();
        /// <summary>
        /// Fixed issuer key ID written and read only in the version 3 layout. SetIssuerKeyId
        /// mirrors into it for every version.
        /// </summary>
        private TextBuffer issuerKeyId = new TextBuffer();
 
        /// <summary>
        /// Defaults are version 4, signature type 0, public-key algorithm 1, hash algorithm 2 and
        /// no hashed data. creationTime comes from CryptoUtil.iD(), the same source
        /// InitializeSubpackets uses for subpacket 2.
        /// </summary>
        public PacketData()
        {
            k(2);
            version = 4;
            signatureType = 0;
            publicKeyAlgorithm = 1;
            hashAlgorithm = 2;
            hashedDataLength = 0;

            creationTime = CryptoUtil.iD();
        }
 
        public int GetVersion()
        {
            base.k();
            int b = version;
            return b;
        }

        /// <summary>
        /// Only a real change is processed. CheckVersion throws 108 for anything but 3, 4 or 6
        /// before the field is assigned, so a bad value leaves the old version in place. Because 3
        /// is the only accepted value at or below 3, base.B(false) runs exactly when switching to
        /// version 3.
        /// </summary>
        public void SetVersion(int b)
        {
            if (version != b)
            {
                CheckVersion(b);
                version = b;
                if (version <= 3)
                {
                    base.B(false);
                }

                base.Y();
            }
        }
 
        public int GetSignatureType()
        {
            base.k();
            int b = signatureType;
            return b;
        }

        /// <summary>
        /// Like the other plain setters, base.Y() runs only when the value actually differs;
        /// setting the same type again does nothing.
        /// </summary>
        public void SetSignatureType(int b)
        {
            if (signatureType != b)
            {
                signatureType = b;
                base.Y();
            }
        }
 
        public int GetPublicKeyAlgorithm()
        {
            base.k();
            int b = publicKeyAlgorithm;
            return b;
        }

        public void SetPublicKeyAlgorithm(int b)
        {
            if (publicKeyAlgorithm != b)
            {
                publicKeyAlgorithm = b;
                base.Y();
            }
        }
 
        public int GetHashAlgorithm()
        {
            base.k();
            int b = hashAlgorithm;
            return b;
        }

        /// <summary>
        /// The salt is not regenerated here. If a version 6 salt was made for a hash algorithm of a
        /// different salt size, VeT later throws 106.
        /// </summary>
        public void SetHashAlgorithm(int b)
        {
            if (hashAlgorithm != b)
            {
                hashAlgorithm = b;
                base.Y();
            }
        }
 
        /// <summary>
        /// Returns the field itself, not a copy, so adding to the result changes this packet;
        /// AddNotation and the setters rely on this.
        /// </summary>
        public AssertionList GetHashedSubpackets()
        {
            base.k();
            AssertionList b = hashedSubpackets;
            return b;
        }
 
        public AssertionList GetUnhashedSubpackets()
        {
            base.k();
            AssertionList b = unhashedSubpackets;
            return b;
        }
 
        public byte[] GetHashPrefix()
        {
            base.k();
            byte[] b = hashPrefix.M();
            return b;
        }

        public int GetHashPrefixLength()
        {
            base.k();
            int b = hashPrefix.q();
            return b;
        }

        /// <summary>
        /// SignDigest passes the full digest with a length of 2, so only its leading two bytes form
        /// the prefix.
        /// </summary>
        public void SetHashPrefix(byte[] b, int d)
        {
            hashPrefix.k(b, d);
            base.Y();
        }
 
        public byte[] GetSalt()
        {
            base.k();
            byte[] b = salt.u();
            return b;
        }

        /// <summary>
        /// A salt set here stops EnsureSalt from generating one. Its size must still match the hash
        /// algorithm when VeT writes it.
        /// </summary>
        public void SetSalt(byte[] b)
        {
            salt.i(b);
            base.Y();
        }
 
        public byte[] GetSignatureData1()
        {
            base.k();
            byte[] b = signatureData1.M();
            return b;
        }

        public int GetSignatureData1Length()
        {
            base.k();
            int b = signatureData1.q();
            return b;
        }
 
        public byte[] GetSignatureData2()
        {
            base.k();
            byte[] b = signatureData2.M();
            return b;
        }

        public int GetSignatureData2Length()
        {
            base.k();
            int b = signatureData2.q();
            return b;
        }
 
        public int GetHashedDataLength()
        {
            base.k();
            base.r();
            int b = hashedDataLength;
            return b;
        }

        /// <summary>
        /// Shorthand with the second flag off; the full overload still turns it on for version 6.
        /// </summary>
        public void InitializeSubpackets(int b)
        {
            InitializeSubpackets(b, false);
        }

        public void InitializeSubpackets(int b, bool d)
        {
            // Every call first appends a creation-time subpacket (type 2). Calling twice leaves
            // two, and FindSubpacket returns the first.
            TagTwoPacket n = (TagTwoPacket)CreateSubpacket(2, false);
            n.SetTime(CryptoUtil.iD());
            hashedSubpackets.Add(n);
            // Only b from 16 through 19 receives the preference subpackets below. For example, 19
            // continues, while 24 returns with just the time subpacket added.
            if (!(b <= 19 && b >= 16))
            {
                return;
            }

            // Version 6 forces the AEAD suite subpacket and feature byte 9, whatever the caller
            // passed in d.
            if (version == 6)
            {
                d = true;
            }

            OctetListPacket y = (OctetListPacket)CreateSubpacket(11, false);
            // With FIPS mode on, each entry of the default symmetric list must pass CryptoUtil.iQ
            // against CryptoUtil.Y(). Otherwise error 125 names the first failing entry, and only
            // the time subpacket has been added by then.
            if (EmptyArrays.isFipsEnabled == true)
            {
                byte[] ab = CryptoUtil.N();
                for (int ad = 0; ad < ab.Length; ad++)
                {
                    if (!CryptoUtil.iQ(CryptoUtil.Y(), ab[ad]))
                    {
                        throw new As4Exception(125, CryptoUtil.NK(ab[ad]) + " is not a FIPS compliant algorithm.");
                    }
                }
            }

            y.SetBytes(CryptoUtil.N(), CryptoUtil.t());
            hashedSubpackets.Add(y);
            if (d)
            {
                PreferredAeadSuitesPacket ah = (PreferredAeadSuitesPacket)CreateSubpacket(39, false);
                byte[] ak;
                ak = CryptoUtil.D();
                ah.SetBytes(ak, ak.Length);
                hashedSubpackets.Add(ah);
            }

            HashAlgorithmListPacket am = (HashAlgorithmListPacket)CreateSubpacket(21, false);
            // Same check for the default hash list, with error 126; by this point subpacket 11,
            // and 39 if d, are already in the hashed list.
            if (EmptyArrays.isFipsEnabled == true)
            {
                byte[] ao = CryptoUtil.G();
                for (int ad = 0; ad < ao.Length; ad++)
                {
                    if (!CryptoUtil.iQ(CryptoUtil.A(), ao[ad]))
                    {
                        throw new As4Exception(126, CryptoUtil.NV(ao[ad]) + " is not a FIPS compliant algorithm.");
                    }
                }
            }

            am.SetBytes(CryptoUtil.G(), CryptoUtil.x());
            hashedSubpackets.Add(am);
            AlgorithmListPacket aq = (AlgorithmListPacket)CreateSubpacket(22, false);
            aq.SetBytes(CryptoUtil.B(), CryptoUtil.ie());
            hashedSubpackets.Add(aq);
            FeaturesPacket ar = (FeaturesPacket)CreateSubpacket(30, false);
            // Feature byte is 9 when d holds, whether set by the caller or forced by version 6,
            // and 1 otherwise.
            byte[] at = new byte[1];
            if (d)
            {
                at[0] = 9;
            }
            else
            {
                at[0] = 1;
            }

            ar.SetBytes(at, 1);
            hashedSubpackets.Add(ar);
            // Subpacket 23 is given the single byte 128.
            TagTwentyThreePacket au = (TagTwentyThreePacket)CreateSubpacket(23, false);
            at[0] = 128;
            au.SetBytes(at, 1);
            hashedSubpackets.Add(au);
        }
 
        /// <summary>
        /// Appends without checking for an existing name, so repeated calls with one name give
        /// duplicate notations; SetNotations removes first to avoid that. Flags are set to
        /// int.MinValue, which has only the top bit set.
        /// </summary>
        public void AddNotation(string b, string d)
        {
            NotationDataPacket n = new NotationDataPacket();
            n.SetFlags(int.MinValue);
            n.SetName(b);
            n.SetValue(d);
            this.GetHashedSubpackets().Add(n);
            base.Y();
        }
 
        /// <summary>
        /// Each entry first removes every hashed notation with the same name and is then appended.
        /// A null list does nothing. If b repeats a name, the later entry removes the one just
        /// added, so the last value wins.
        /// </summary>
        public void SetNotations(AssertionList b)
        {
            for (int d = 0; b != null && d < b.Count; d++)
            {
                NotationEntry n = (NotationEntry)b[d];
                RemoveNotation(n.GetName());
                this.AddNotation(n.GetName(), n.GetValue());
            }
        }
 
        /// <summary>
        /// Copies hashed type-20 notations into b as NotationEntry objects, skipping names b
        /// already holds. Each copy is added before the next check, so of several same-named
        /// notations only the first is taken. Unhashed notations are ignored.
        /// </summary>
        public void CollectNotations(AssertionList b)
        {
            AssertionList d = this.GetHashedSubpackets();
            for (int n = 0; n < d.Count; n++)
            {
                Failure y = (Failure)d[n];
                if (y.G() == 20)
                {
                    NotationDataPacket ab = (NotationDataPacket)y;
                    if (!ContainsNotation(b, ab.GetName()))
                    {
                        NotationEntry ad = new NotationEntry();
                        ad.SetName(ab.GetName());
                        ad.SetValue(ab.GetValue());
                        b.Add(ad);
                    }
                }
            }
        }

        /// <summary>
        /// Uses string.Equals, an exact case-sensitive ordinal match; a null list counts as empty.
        /// </summary>
        private bool ContainsNotation(AssertionList b, string d)
        {
            for (int n = 0; b != null && n < b.Count; n++)
            {
                NotationEntry y = (NotationEntry)b[n];
                if (y.GetName().Equals(d))
                {
                    return true;
                }
            }

            return false;
        }

        private void RemoveNotation(string b)
        {
            AssertionList d = this.GetHashedSubpackets();
            // Walks backwards so RemoveAt does not shift entries still to be visited; base.Y()
            // runs once per removed entry.
            for (int n = d.Count - 1; n >= 0; n--)
            {
                Failure y = (Failure)d[n];
                if (y.G() == 20)
                {
                    NotationDataPacket ab = (NotationDataPacket)y;
                    if (ab.GetName().Equals(b))
                    {
                        d.RemoveAt(n);
                        base.Y();
                    }
                }
            }
        }
 
        /// <summary>
        /// d must already carry the signed data. ComputeHash adds only the trailing fields and
        /// finishes the digest, which VerifyDigest then checks against key b.
        /// </summary>
        public bool VerifyHash(PublicKeyPacket b, Platform d)
        {
            ByteBuffer n = new ByteBuffer();
            this.ComputeHash(d, n);
            bool y = this.VerifyDigest(b, n.u(), (int)n.D());
            return y;
        }
 
        /// <summary>
        /// Key b serves both as the key material hashed in front of d and as the verifying key.
        /// </summary>
        public bool Verify(PublicKeyPacket b, Failure d)
        {
            ByteBuffer n = new ByteBuffer();
            this.ComputeDataHash(b, d, n);
            bool y = this.VerifyDigest(b, n.u(), (int)n.D());
            return y;
        }
 
        /// <summary>
        /// Key d is hashed in front of n while b verifies, so the verifying key can differ from the
        /// key being covered.
        /// </summary>
        public bool Verify(PublicKeyPacket b, PublicKeyPacket d, Failure n)
        {
            ByteBuffer y = new ByteBuffer();
            this.ComputeDataHash(d, n, y);
            bool ab = this.VerifyDigest(b, y.u(), (int)y.D());
            return ab;
        }
 
        public void SignHash(SecretKeyPacket b, string d, bool n, Platform y)
        {
            ByteBuffer ab = new ByteBuffer();
            int ad = ((PublicKeyPacket)b).GetVersion();
            // n forces the version 3 layout whatever version the key reports.
            if (n)
            {
                ad = 3;
            }

            this.SetVersion(ad);
            SetIssuerFingerprint(b);
            // Unlike Sign, this path never generates a salt, so a version 6 key needs SetSalt
            // beforehand or error 111 is thrown.
            if (ad == 6 && salt.D() == 0)
            {
                throw new As4Exception(111, "Salt should be set.");
            }

            // y must already hold the data; only the trailing fields are added before SignDigest
            // signs the result.
            this.ComputeHash(y, ab);
            this.SignDigest(b, d, ab.u(), (int)ab.D());
        }
 
        /// <summary>
        /// Order matters. The version is taken from the key first, so EnsureSalt sees version 6 and
        /// SetIssuerFingerprint stores the right version in subpacket 33.
        /// </summary>
        public void Sign(SecretKeyPacket b, string d, Failure n)
        {
            ByteBuffer y = new ByteBuffer();
            this.SetVersion(((PublicKeyPacket)b).GetVersion());
            EnsureSalt();
            SetIssuerFingerprint(b);
            this.ComputeDataHash((PublicKeyPacket)b, n, y);
            this.SignDigest(b, d, y.u(), (int)y.D());
        }
 
        /// <summary>
        /// Same sequence as the overload above, but key d is hashed in front of y while secret key
        /// b signs.
        /// </summary>
        public void Sign(SecretKeyPacket b, PublicKeyPacket d, string n, Failure y)
        {
            ByteBuffer ab = new ByteBuffer();
            this.SetVersion(((PublicKeyPacket)b).GetVersion());
            EnsureSalt();
            SetIssuerFingerprint(b);
            this.ComputeDataHash(d, y, ab);
            this.SignDigest(b, n, ab.u(), (int)ab.D());
        }
 
        /// <summary>
        /// Only version 6 consults subpacket 33, and only in the hashed list; versions 3 and 4
        /// return PlatformInfo.j without searching.
        /// </summary>
        public byte[] GetIssuerFingerprint()
        {
            if (GetVersion() == 6)
            {
                IssuerFingerprintPacket b = (IssuerFingerprintPacket)FindSubpacket(33, false);
                if (b == null)
                {
                    return PlatformInfo.j;
                }
                else
                {
                    return b.GetFingerprint();
                }
            }
            else
            {
                return PlatformInfo.j;
            }
        }
 
        public byte[] GetIssuerKeyId()
        {
            // Version 3 reads the fixed field; later versions read subpacket 16, looking in the
            // hashed list first.
            if (GetVersion() == 3)
            {
                return issuerKeyId.M();
            }

            TagSixteenPacket b = (TagSixteenPacket)FindSubpacket(16, true);
            return b == null ? PlatformInfo.j : b.GetKeyId();
        }
 
        /// <summary>
        /// An existing subpacket 16 is updated wherever FindSubpacket finds it, hashed list first;
        /// otherwise a new one goes to the unhashed list. The fixed field is set as well, so
        /// GetIssuerKeyId returns these bytes under any version.
        /// </summary>
        public void SetIssuerKeyId(byte[] b, int d)
        {
            TagSixteenPacket n = (TagSixteenPacket)FindSubpacket(16, true);
            if (n == null)
            {
                TagSixteenPacket y = (TagSixteenPacket)CreateSubpacket(16, false);
                y.SetKeyId(b, d);
                GetUnhashedSubpackets().Add(y);
            }
            else
            {
                n.SetKeyId(b, d);
            }

            issuerKeyId.k(b, d);
            base.Y();
        }

        /// <summary>
        /// Same find-or-append pattern for subpacket 32: an existing entry in either list is
        /// updated, and a new one goes to the unhashed list.
        /// </summary>
        public void SetEmbeddedSignature(byte[] b, int d)
        {
            TagThirtyTwoPacket n = (TagThirtyTwoPacket)FindSubpacket(32, true);
            if (n == null)
            {
                TagThirtyTwoPacket y = (TagThirtyTwoPacket)CreateSubpacket(32, false);
                y.SetBytes(b, d);
                GetUnhashedSubpackets().Add(y);
            }
            else
            {
                n.SetBytes(b, d);
            }

            base.Y();
        }
 
        /// <summary>
        /// A fresh version 4 packet has creationTime set but returns 0 here until
        /// InitializeSubpackets adds subpacket 2.
        /// </summary>
        public long GetCreationTime()
        {
            if (GetVersion() == 3)
            {
                return creationTime;
            }

            TagTwoPacket b = (TagTwoPacket)FindSubpacket(2, true);
            return b == null ? (long)0 : b.GetTime();
        }
 
        /// <summary>
        /// Returns 0 both for version 3 and when neither list holds subpacket 9.
        /// </summary>
        public uint GetExpirationTime()
        {
            if (GetVersion() == 3)
            {
                return (uint)0;
            }

            TagNinePacket b = (TagNinePacket)FindSubpacket(9, true);
            return b == null ? (uint)0 : b.GetTimeSeconds();
        }

        /// <summary>
        /// Zero with no existing subpacket adds nothing, while zero with an existing one overwrites
        /// it rather than removing it. base.Y() runs in every case.
        /// </summary>
        public void SetExpirationTime(uint b)
        {
            TagNinePacket d = (TagNinePacket)FindSubpacket(9, true);
            if (d == null && b != 0)
            {
                TagNinePacket n = (TagNinePacket)CreateSubpacket(9, false);
                n.SetTimeSeconds(b);
                this.GetHashedSubpackets().Add(n);
            }
            else if (d != null)
            {
                d.SetTimeSeconds(b);
            }

            base.Y();
        }
 
        /// <summary>
        /// False for version 3 even if subpacket 27 is present, because the version 3 layout
        /// written by VeT carries no subpackets.
        /// </summary>
        public bool HasKeyFlags()
        {
            bool b = GetVersion() != 3 && FindSubpacket(27, true) != null;
            return b;
        }
 
        /// <summary>
        /// Unlike HasKeyFlags, there is no version check; both lists are searched for type b.
        /// </summary>
        public bool HasSubpacket(int b)
        {
            bool d = FindSubpacket(b, true) != null;
            return d;
        }
 
        /// <summary>
        /// Returns 15 for version 3 or when subpacket 27 is absent. Otherwise it returns the first
        /// payload byte masked to 0..255, so a stored byte 0x83 gives 131.
        /// </summary>
        public int GetKeyFlags()
        {
            if (GetVersion() == 3)
            {
                return 15;
            }

            TagTwentySevenPacket b = (TagTwentySevenPacket)FindSubpacket(27, true);
            return b == null ? 15 : b.GetBytes()[0] & 0xFF;
        }
 
        /// <summary>
        /// No version check; returns 0 when subpacket 30 is missing. InitializeSubpackets stores 1
        /// or 9 here.
        /// </summary>
        public int GetFeatures()
        {
            FeaturesPacket b = (FeaturesPacket)FindSubpacket(30, true);
            return b == null ? 0 : b.GetBytes()[0] & 0xFF;
        }

        /// <summary>
        /// Only the low 8 bits are kept, so 0x1FF becomes 0xFF; an existing subpacket 27 in either
        /// list is overwritten.
        /// </summary>
        public void SetKeyFlags(int b)
        {
            byte[] d = new byte[1];
            d[0] = (byte)(b & 0xFF);
            TagTwentySevenPacket n = (TagTwentySevenPacket)FindSubpacket(27, true);
            if (n == null)
            {
                TagTwentySevenPacket y = (TagTwentySevenPacket)CreateSubpacket(27, false);
                y.SetBytes(d, 1);
                GetHashedSubpackets().Add(y);
            }
            else
            {
                n.SetBytes(d, 1);
            }

            base.Y();
        }
 
        /// <summary>
        /// Version 3 and a missing subpacket 12 both return PlatformInfo.j.
        /// </summary>
        public byte[] GetRevocationKey()
        {
            if (GetVersion() == 3)
            {
                return PlatformInfo.j;
            }

            KeyFingerprintPacket b = (KeyFingerprintPacket)FindSubpacket(12, true);
            return b == null ? PlatformInfo.j : b.GetFingerprint();
        }

        /// <summary>
        /// Find-or-create for subpacket 12. SetRevocationKeyFlag works on the same entry, so
        /// calling both fills a single subpacket.
        /// </summary>
        public void SetRevocationKey(byte[] b, int d)
        {
            KeyFingerprintPacket n = (KeyFingerprintPacket)FindSubpacket(12, true);
            if (n == null)
            {
                KeyFingerprintPacket y = (KeyFingerprintPacket)CreateSubpacket(12, false);
                y.SetFingerprint(b, d);
                GetHashedSubpackets().Add(y);
            }
            else
            {
                n.SetFingerprint(b, d);
            }

            base.Y();
        }
 
        public void SetRevocationKeyFlag(bool b)
        {
            KeyFingerprintPacket d = (KeyFingerprintPacket)FindSubpacket(12, true);
            if (d == null)
            {
                KeyFingerprintPacket n = (KeyFingerprintPacket)CreateSubpacket(12, false);
                n.SetPrivateKeyFlag(b);
                GetHashedSubpackets().Add(n);
            }
            else
            {
                d.SetPrivateKeyFlag(b);
            }

            base.Y();
        }

        /// <summary>
        /// With no existing subpacket 7, only false creates one and true leaves the lists
        /// unchanged. An existing entry is overwritten either way.
        /// </summary>
        public void SetRevocable(bool b)
        {
            TagSevenPacket d = (TagSevenPacket)FindSubpacket(7, true);
            if (d == null)
            {
                if (b == false)
                {
                    TagSevenPacket n = (TagSevenPacket)CreateSubpacket(7, false);
                    n.SetBool(b);
                    GetHashedSubpackets().Add(n);
                }
            }
            else
            {
                d.SetBool(b);
            }

            base.Y();
        }
 
        public int GetRevocationCode()
        {
            if (GetVersion() == 3)
            {
                return 0;
            }

            RevocationReasonPacket b = (RevocationReasonPacket)FindSubpacket(29, true);
            return b == null ? 0 : b.GetCode();
        }

        /// <summary>
        /// Code and reason share subpacket 29. Whichever setter runs first creates it, and the
        /// other field keeps whatever a new RevocationReasonPacket starts with.
        /// </summary>
        public void SetRevocationCode(int b)
        {
            RevocationReasonPacket d = (RevocationReasonPacket)FindSubpacket(29, true);
            if (d == null)
            {
                RevocationReasonPacket n = (RevocationReasonPacket)CreateSubpacket(29, false);
                n.SetCode(b);
                GetHashedSubpackets().Add(n);
            }
            else
            {
                d.SetCode(b);
            }

            base.Y();
        }
 
        /// <summary>
        /// Returns an empty string for version 3 or when neither list holds subpacket 29.
        /// </summary>
        public string GetRevocationReason()
        {
            if (GetVersion() == 3)
            {
                return "";
            }

            RevocationReasonPacket b = (RevocationReasonPacket)FindSubpacket(29, true);
            return b == null ? "" : b.GetReason();
        }

        public void SetRevocationReason(string b)
        {
            RevocationReasonPacket d = (RevocationReasonPacket)FindSubpacket(29, true);
            if (d == null)
            {
                RevocationReasonPacket n = (RevocationReasonPacket)CreateSubpacket(29, false);
                n.SetReason(b);
                GetHashedSubpackets().Add(n);
            }
            else
            {
                d.SetReason(b);
            }

            base.Y();
        }
 
        public void WritePreferredSymmetricAlgorithms(TextBuffer b)
        {
            OctetListPacket d;
            // For version 3 only the default is written. The same pattern appears in the two
            // methods that follow.
            if (GetVersion() == 3)
            {
                b.A(CryptoUtil.Y());
                return;
            }

            // Both lists are searched, and the stored bytes are written as they are,
            // GetBytesLength of them.
            d = (OctetListPacket)FindSubpacket(11, true);
            if (d == null)
            {
                b.A(CryptoUtil.Y());
            }
            else
            {
                b.F(d.GetBytes(), d.GetBytesLength());
            }
        }

        /// <summary>
        /// For version 3 or a missing subpacket 21, the fallback is CryptoUtil.G(), the same list
        /// InitializeSubpackets stores in subpacket 21.
        /// </summary>
        public void WritePreferredHashAlgorithms(TextBuffer b)
        {
            int d = GetVersion();
            if (d == 3)
            {
                b.A(CryptoUtil.G());
                return;
            }

            HashAlgorithmListPacket n = (HashAlgorithmListPacket)FindSubpacket(21, true);
            if (n == null)
            {
                b.A(CryptoUtil.G());
            }
            else
            {
                b.F(n.GetBytes(), n.GetBytesLength());
            }
        }

        /// <summary>
        /// The fallback is the first 4 bytes of ProtocolConstants.w, used for version 3 or a
        /// missing subpacket 22.
        /// </summary>
        public void WritePreferredCompressionAlgorithms(TextBuffer b)
        {
            AlgorithmListPacket d;
            if (GetVersion() == 3)
            {
                b.F(ProtocolConstants.w, 4);
                return;
            }

            d = (AlgorithmListPacket)FindSubpacket(22, true);
            if (d == null)
            {
                b.F(ProtocolConstants.w, 4);
            }
            else
            {
                b.F(d.GetBytes(), d.GetBytesLength());
            }
        }

        /// <summary>
        /// No version branch here, and only the hashed list is searched; the fallback is all of
        /// ProtocolConstants.V.
        /// </summary>
        public void WritePreferredAeadSuites(TextBuffer b)
        {
            PreferredAeadSuitesPacket d = (PreferredAeadSuitesPacket)FindSubpacket(39, false);
            if (d == null)
            {
                b.F(ProtocolConstants.V, ProtocolConstants.V.Length);
            }
            else
            {
                b.F(d.GetBytes(), d.GetBytesLength());
            }
        }
 
        /// <summary>
        /// Accepts 3, 4 and 6 only; for example, 5 throws 108 with a message naming 5.
        /// </summary>
        private void CheckVersion(int b)
        {
            if (b != 3 && b != 4 && b != 6)
            {
                var d = new TextBuffer();
                d.k("Do not support version ");
                d.N(b);
                d.B("  signature packet");
                throw new As4Exception(108, d.L());
            }
        }

        /// <summary>
        /// Searches the hashed list only, so a subpacket 33 sitting in the unhashed list is ignored
        /// and a new one is added to the hashed list. The current version is copied in, so
        /// SetVersion must run first, as it does in SignHash and both Sign overloads.
        /// </summary>
        private void SetIssuerFingerprint(SecretKeyPacket b)
        {
            byte[] d = b.GetFingerprint();
            var n = (IssuerFingerprintPacket)FindSubpacket(33, false);
            if (n == null)
            {
                var y = new IssuerFingerprintPacket();
                y.SetVersion(GetVersion());
                y.SetFingerprint(d, d.Length);
                GetHashedSubpackets().Add(y);
            }
            else
            {
                n.SetVersion(GetVersion());
                n.SetFingerprint(d, d.Length);
            }

            base.Y();
        } 

        /// <summary>
        /// The hashed list is searched first; with d true the unhashed list is searched after it;
        /// otherwise only the hashed list is searched. Returns null if nothing matches.
        /// </summary>
        private Failure FindSubpacket(int b, bool d)
        {
            AssertionList n;
            n = GetHashedSubpackets();
            for (int y = 0; y < n.Count; y++)
            {
                Failure ab = (Failure)n[y];
                if (ab.G() != b)
                {
                    continue;
                }

                return ab;
            }

            if (d)
            {
                n = GetUnhashedSubpackets();
                for (int y = 0; y < n.Count; y++)
                {
                    Failure ab = (Failure)n[y];
                    if (ab.G() != b)
                    {
                        continue;
                    }

                    return ab;
                }
            }

            return null;
        }
 
        /// <summary>
        /// Fills an empty salt only for version 6, sized by CryptoUtil.ix for the current hash
        /// algorithm. An existing salt is kept even if its size no longer matches.
        /// </summary>
        private void EnsureSalt()
        {
            if (salt.D() == 0 && GetVersion() == 6)
            {
                int b = CryptoUtil.ix(hashAlgorithm);
                CryptoUtil.x(salt, b);
                base.Y();
            }
        }

        /// <summary>
        /// Cheap check first. It fails unless the digest has at least two bytes, the stored prefix
        /// has exactly two, and both pairs match. For example, a digest starting 0x3A 0x91 against
        /// a stored 0x3A 0x90 returns false without using the key.
        /// </summary>
        private bool VerifyDigest(PublicKeyPacket b, byte[] d, int n)
        {
            CheckVersion(GetVersion());
            if (n < 2 || GetHashPrefixLength() != 2)
            {
                return false;
            }
            if (d[0] != GetHashPrefix()[0] || d[1] != GetHashPrefix()[1])
            {
                return false;
            }

            object y = b.GetKeyParameters();
            bool ab = false;
            // The full check receives both signature parts, the digest and the hash algorithm name
            // from CryptoUtil.NV.
            ab = CryptoUtil.e(y, GetSignatureData1(), GetSignatureData1Length(), GetSignatureData2(), GetSignatureData2Length(), d, n, CryptoUtil.NV(GetHashAlgorithm()));
            return ab;
        }


        private void SignDigest(SecretKeyPacket b, string d, byte[] n, int y)
        {
            CheckVersion(GetVersion());
            // The prefix is taken from the digest before the secret key parameters are obtained
            // from b with d.
            SetHashPrefix(n, 2);
            object ab = b.DecryptParameters(d);
            int ad = GetPublicKeyAlgorithm();
            int ah = GetHashAlgorithm();
            // Hash algorithms 12 and 14 are refused unless the key parameters are EcKeyParameters;
            // error 120 names the public-key algorithm.
            if (ah == 12 || ah == 14)
            {

                if (!(ab is EcKeyParameters))
                {
                    throw new As4Exception(120, "SHA3-256/SHA3-512 cannot be used with " + CryptoUtil.NG(ad));
                }

            }

            try
            {
                var ak = new TextBuffer();
                CryptoUtil.i(ad, ab, n, y, CryptoUtil.NV(ah), ak);
                int am;
                // For public-key algorithms 17, 19 and 22 the output is split, with the first half
                // rounded down: 64 bytes give 32 and 32, and 65 give 32 and 33. Other algorithms
                // keep the whole output in signatureData1.
                switch (ad)
                {
                    case 17:
                    case 19:
                    case 22:
                        am = ak.q() / 2;
                        signatureData1.k(ak.M(), am);
                        signatureData2.k(ak.JW(am), ak.q() - am);
                        break;
                    default:
                        signatureData1.k(ak.M(), ak.q());
                        signatureData2.v();
                        break;
                }
            }
            catch (System.Security.Cryptography.CryptographicException e)
            {
                throw new As4Exception(e, 120, CryptoUtil.iK(120));
            }
            // Except for public-key algorithms 25 through 28, the signer's key ID from WriteKeyId
            // is stored through SetIssuerKeyId after signing.
            if (publicKeyAlgorithm != 27 && publicKeyAlgorithm != 28 && publicKeyAlgorithm != 25 && publicKeyAlgorithm != 26)
            {
                var aq = new TextBuffer();
                b.WriteKeyId(aq);
                this.SetIssuerKeyId(aq.M(), aq.q());
            }
        }

        private void ComputeHash(Platform b, ByteBuffer d)
        {
            // b must already hold the signed data; this method adds only the trailing fields and
            // reads the digest into d.
            if (b == null)
            {
                throw new As4Exception(508, "hash is null.");
            }

            int n = GetVersion();
            CheckVersion(n);
            var y = new byte[2];
             
            try
            {
                var ab = new TextBuffer();
                 
                // Versions 4 and 6 feed the hashed span of base.r(), then the version byte and
                // 0xFF, then stage the hashed length in ab with width 4; for example, version 4
                // feeds 0x04 0xFF and then those 4 bytes.
                if (n == 4 || n == 6)
                {
                    y[0] = (byte)n;
                    y[1] = byte.MaxValue;
                    CryptoUtil.i(b, base.r(), 0, GetHashedDataLength());
                    CryptoUtil.i(b, y, 2);
                    v(ab, GetHashedDataLength(), 4);
                }
                else if (n == 3)
                {
                    // Version 3 stages only the one-byte signature type and the creation time.
                    v(ab, GetSignatureType(), 1);
                    P(ab, GetCreationTime());
                }

                // The staged bytes go in last, then the digest is written to d; a
                // CryptographicException is rethrown as As4Exception.
                CryptoUtil.N(b, ab.M(), ab.q());
                CryptoUtil.G(b, d);
            }
            catch (System.Security.Cryptography.CryptographicException exc)
            {
                throw new As4Exception(exc);
            }
        }

        
        private void ComputeDataHash(PublicKeyPacket b, Failure d, ByteBuffer n)
        {
            CheckVersion(GetVersion());
            Failure y = d;
            var ab = new TextBuffer();
            
            try
            {
                int[] ad = new int[5];
                byte[] ah = new byte[2];
                // A fresh digest for the packet's hash algorithm, so unlike ComputeHash no
                // caller-fed state is involved.
                Platform ak = CryptoUtil.Y(GetHashAlgorithm());
                // For every target except literal data (11), key b goes in first with a header.
                // Version 6 stages the salt, byte 155 and a 4-byte length together. Other versions
                // feed byte 153 alone and then stage a 2-byte length.
                if (y.G() != 11)
                {
                    if (version == 6)
                    {
                        ab.k(salt.u(), (int)salt.D());
                        ab.M((byte)155);
                        v(ab, b.GetFingerprintLength(), 4);
                    }
                    else
                    {
                        ah[0] = 153;
                        CryptoUtil.i(ak, ah, 1);
                        ab.v();
                        v(ab, b.GetFingerprintLength(), 2);
                    }

                    CryptoUtil.i(ak, ab.M(), ab.q());
                    // Then the first GetFingerprintLength bytes of b's own buffer follow.
                    CryptoUtil.i(ak, ((Failure)b).r(), (int)b.GetFingerprintLength());
                }
                // Target type 13 allows signature types 16 to 19. Versions 4 and 6 put byte 180
                // and a 4-byte length of y.u() before its bytes, while version 3 feeds the bytes
                // without that header.
                if (y.G() == 13)
                {
                    ad[0] = 16;
                    ad[1] = 17;
                    ad[2] = 18;
                    ad[3] = 19;
                    ah[0] = 180;
                    this.CheckSignatureType(ad, 4);
                    if (version == 4 || version == 6)
                    {
                        CryptoUtil.i(ak, ah, 1);
                        ab.v();
                        v(ab, y.u(), 4);
                        CryptoUtil.i(ak, ab.M(), ab.q());
                    }

                    CryptoUtil.i(ak, y.r(), (int)y.u());
                }
                else if (y.G() == 6 || y.G() == 14 || y.G() == 5 || y.G() == 7)
                {
                    // Targets 5, 6, 7 and 14 allow signature types 24, 25, 40, 32 and 31. Only 24,
                    // 25 and 40 also feed the target as a second key after b, with the same prefix
                    // byte and length width used for b; 31 and 32 cover b alone.
                    ad[0] = 24;
                    ad[1] = 25;
                    ad[2] = 40;
                    ad[3] = 32;
                    ad[4] = 31;
                    this.CheckSignatureType(ad, 5);
                    if (GetSignatureType() == 24 || GetSignatureType() == 25 || GetSignatureType() == 40)
                    {
                        if (version == 6)
                        {
                            ah[0] = 155;
                        }
                        else
                        {
                            ah[0] = 153;
                        }

                        var am = (PublicKeyPacket)y;
                        CryptoUtil.i(ak, ah, 1);
                        ab.v();
                        v(ab, am.GetFingerprintLength(), version == 6 ? 4 : 2);
                        CryptoUtil.i(ak, ab.M(), ab.q());
                        CryptoUtil.i(ak, ((Failure)am).r(), (int)am.GetFingerprintLength());
                    }
                }
                else
                {
                    // Any other target type throws 112 here, after key b has already been fed.
                    if (y.G() != 11)
                    {
                        throw new As4Exception(112, "Unsupported signature type " + y.G());
                    }

                    // Literal data allows only signature types 0 and 1, and only its data bytes
                    // are hashed, after the salt for version 6.
                    ad[0] = 0;
                    ad[1] = 1;
                    LiteralDataPacket ao = (LiteralDataPacket)y;
                    this.CheckSignatureType(ad, 2);
                    if (version == 6)
                    {
                        CryptoUtil.i(ak, salt.u(), (int)salt.D());
                    }
                    CryptoUtil.i(ak, ao.GetData(), (int)ao.GetDataLength());
                }

                // The trailing fields match ComputeHash. ab.v() runs first because ab may still
                // hold the key header staged above.
                if (version == 4 || version == 6)
                {
                    ah[0] = (byte)version;
                    ah[1] = byte.MaxValue;
                    CryptoUtil.i(ak, base.r(), GetHashedDataLength());
                    CryptoUtil.i(ak, ah, 2);
                    ab.v();
                    v(ab, GetHashedDataLength(), 4);
                }
                else if (GetVersion() == 3)
                {
                    ab.v();
                    v(ab, GetSignatureType(), 1);
                    P(ab, GetCreationTime());
                }

                CryptoUtil.N(ak, ab.M(), ab.q());
                CryptoUtil.G(ak, n);
            }
            catch (System.Security.Cryptography.CryptographicException e)
            {
                throw new As4Exception(e);
            }
        }

        /// <summary>
        /// Only the first d entries of b count, and a null b throws with type 0 in the message. For
        /// example, type 19 against {16,17,18,19} with d 4 returns, while type 24 throws 111.
        /// </summary>
        private void CheckSignatureType(int[] b, int d)
        {
            int n = 0;
            if (b != null)
            {
                n = GetSignatureType();
                for (int y = 0; y < d; y++)
                {
                    if (n == b[y])
                    {
                        return;
                    }
                }
            }

            throw new As4Exception(111, "Unexpected signature type " + n);
        }

        /// <summary>
        /// Writes the body. Version 3 uses a fixed layout with the constant 5, creation time and
        /// key ID; versions 4 and 6 write the two subpacket areas instead.
        /// </summary>
        protected internal override void VeT(TextBuffer b)
        {
            CheckVersion(version);
            v(b, version, 1);

            if (version == 3)
            {
                v(b, 5, 1);
            }

            v(b, signatureType, 1);
            if (version == 3)
            {
                P(b, creationTime);
                N(b, issuerKeyId.M(), issuerKeyId.q());
            }

            v(b, publicKeyAlgorithm, 1);
            v(b, hashAlgorithm, 1);
            if (version == 4 || version == 6)
            {
                WriteSubpackets(b, hashedSubpackets, version);
                // Records the buffer length right after the hashed area; the digest methods feed
                // exactly that many leading bytes of base.r().
                hashedDataLength = b.q();
                WriteSubpackets(b, unhashedSubpackets, version);
            }

            b.F(hashPrefix.M(), hashPrefix.q());
            if (version == 6)
            {
                // The salt length must match CryptoUtil.ix(hashAlgorithm) or error 106 is thrown;
                // it is then written as a one-byte length followed by the salt.
                int d = CryptoUtil.ix(hashAlgorithm);

                if (d != salt.D())
                {
                    throw new As4Exception(106, "Invalid salt for v6 signature.");
                }

                v(b, d, 1);
                b.F(salt.u(), d);
            }
            // Public-key algorithms 27 and 28 write signatureData1 bytes directly and skip
            // signatureData2. Other algorithms pass each non-empty part through u.
            if (publicKeyAlgorithm == 27 || publicKeyAlgorithm == 28)
            {
                b.F(signatureData1.M(), signatureData1.q());
            }
            else
            {
                if (signatureData1.q() > 0)
                {
                    u(b, signatureData1.M(), signatureData1.q());
                }

                if (signatureData2.q() > 0)
                {
                    u(b, signatureData2.M(), signatureData2.q());
                }
            }
        }
 

        /// <summary>
        /// Reads in the order VeT writes; a version 3 body must carry 5 as its second byte or error
        /// 105 is thrown.
        /// </summary>
        protected internal override void Vnm()
        {
            version = F(1);
            CheckVersion(version);
            if (version == 3)
            {
                if (F(1) != 5)
                {
                    throw new As4Exception(105, "Unexpected data.");
                }
            }

            signatureType = F(1);
            if (version == 3)
            {
                creationTime = fG();
                issuerKeyId.v();
                j(issuerKeyId);
            }

            publicKeyAlgorithm = F(1);
            hashAlgorithm = F(1);
            if (version == 4 || version == 6)
            {
                // Both lists are cleared before reading, so parsing again replaces old subpackets
                // instead of piling them up.
                hashedSubpackets.Clear();
                ReadSubpackets(hashedSubpackets, version);
                hashedDataLength = (int)fr();
                unhashedSubpackets.Clear();
                ReadSubpackets(unhashedSubpackets, version);
            }

            hashPrefix.v();
            // Exactly two prefix bytes are read, which is what VerifyDigest requires.
            s(hashPrefix, 2);
            if (version == 6)
            {
                // The salt length byte must equal the size CryptoUtil.ix gives for the hash
                // algorithm just read.
                int b = F(1);
                if (b != CryptoUtil.ix(hashAlgorithm))
                {
                    throw new As4Exception(105, "Unexpected data. The salt size MUST match the value defined for the hash algorithm.");
                }

                salt.i(P(b));
            }
            // Algorithms 27 and 28 read into signatureData1 with a length of -1 and leave
            // signatureData2 empty. Other algorithms read up to two parts, each guarded by fC().
            if (publicKeyAlgorithm == 27 || publicKeyAlgorithm == 28)
            {
                signatureData1.v();
                signatureData2.v();
                s(signatureData1, -1);
            }
            else
            {
                signatureData1.v();
                if (fC())
                {
                    t(signatureData1);
                }

                signatureData2.v();
                if (fC())
                {
                    t(signatureData2);
                }
            }
        }
 
        private void ReadSubpackets(AssertionList b, int d)
        {
            // The area length is 4 bytes wide for version 6 and 2 otherwise, matching
            // WriteSubpackets.
            int n = d == 6 ? 4 : 2;
            o(n);
            int y = F(n);
            if (y > 0)
            {
                o(y);
                int ab = I + y;
                while (I < ab)
                {
                    int ad = base.r()[I++] & 0xFF;
                    // A first byte in 192..223 starts a two-byte length. For example, 0xC5 0x10
                    // gives ((197-192)<<8)+16+192 = 1488.
                    if (ad >= 192 && ad <= 223)
                    {
                        if (I >= ab)
                        {
                            throw new As4Exception(105, "Unexpected data.");
                        }

                        ad = ((ad - 192) << 8) + (base.r()[I++] & 0xFF) + 192;
                    }
                    else if (ad == 255)
                    {
                        // A first byte of 255 is followed by a 4-byte length read through
                        // CryptoUtil.ii; any other first byte is the length itself.
                        if (ab - I < 4)
                        {
                            throw new As4Exception(105, "Unexpected data.");
                        }

                        ad = CryptoUtil.ii(base.r(), I, 4);
                        I += 4;
                    }

                    // The length includes the type byte, so it must be at least 1 and fit within
                    // the rest of the area.
                    if (ad < 1 || ad > ab - I)
                    {
                        throw new As4Exception(105, "Unexpected data.");
                    }
                     
                    // The type byte's low 7 bits choose the class, and CryptoUtil.iS(ah, 7)
                    // supplies the flag. WriteSubpackets sets bit 7 again when ah.i() is true.
                    byte ah = base.r()[I++];
                    Failure ak = CreateSubpacket(ah & 0x7F, CryptoUtil.iS(ah, 7));
                    // After the type byte, the payload is one byte shorter than the stated length.
                    ad--;
                    ak.B(StringHelper.L(base.r(), I, ad), ad);
                    I += ad;
                    b.Add(ak);
                }
            }
        }

        private static void WriteSubpackets(TextBuffer b, AssertionList d, int n)
        {
            var y = new TextBuffer();
            var ab = new TextBuffer();

            for (int ad = 0; d != null && ad < d.Count; ad++)
            {
                Failure ah = (Failure)d[ad];
                // Every subpacket must pass ah.D() or error 106 is thrown, before anything reaches
                // b.
                if (!ah.D())
                {
                    throw new As4Exception(106, CryptoUtil.iK(106));
                }

                ab.k(ah.r(), (int)ah.u());
                // The stated length is the payload plus the type byte. Up to 191 it takes one
                // byte, 192..8383 two bytes, and anything larger 255 plus four bytes. For example,
                // 200 becomes 0xC0 0x08, which ReadSubpackets turns back into 8+192 = 200.
                int ak = ab.q() + 1;
                if (ak > 8383)
                {
                    y.M((byte)255);
                    CryptoUtil.ie(y, (long)ak, 4);
                }
                else if (ak >= 192)
                {
                    int am = ak - 192;
                    y.M((byte)((am >> 8) + 192));
                    y.M((byte)(am & 0xFF));
                }
                else
                {
                    y.M((byte)(ak & 0xFF));
                }
                byte ao = (byte)(ah.G() & 0xFF);
                if (ah.i())
                {
                    ao |= 0x80;
                }

                y.M(ao);
                y.F(ab.M(), ab.q());
            }

            // The area is prefixed by its total length, 4 bytes wide for version 6 and 2
            // otherwise; a null or empty list writes only that prefix.
            v(b, y.q(), n == 6 ? 4 : 2);
            b.F(y.M(), y.q());
        }

        /// <summary>
        /// Maps a type code to its subpacket class. The flag d reaches only type 35 and the generic
        /// Failure built for unlisted codes, which receives both values through h.
        /// </summary>
        private static Failure CreateSubpacket(int b, bool d)
        {
            Failure n = null;
            switch (b)
            {
                case 2:
                    n = new TagTwoPacket();
                    break;
                case 3:
                    n = new TagThreePacket();
                    break;
                case 4:
                    n = new TagFourPacket();
                    break;
                case 5:
                    n = new LevelAmountPacket();
                    break;
                case 6:
                    n = new TagSixPacket();
                    break;
                case 7:
                    n = new TagSevenPacket();
                    break;
                case 9:
                    n = new TagNinePacket();
                    break;
                case 10:
                    n = new TagTenPacket();
                    break;
                case 11:
                    n = new OctetListPacket();
                    break;
                case 12:
                    n = new KeyFingerprintPacket();
                    break;
                case 16:
                    n = new TagSixteenPacket();
                    break;
                case 20:
                    n = new NotationDataPacket();
                    break;
                case 21:
                    n = new HashAlgorithmListPacket();
                    break;
                case 22:
                    n = new AlgorithmListPacket();
                    break;
                case 23:
                    n = new TagTwentyThreePacket();
                    break;
                case 24:
                    n = new TagTwentyFourPacket();
                    break;
                case 25:
                    n = new TagTwentyFivePacket();
                    break;
                case 26:
                    n = new TagTwentySixPacket();
                    break;
                case 27:
                    n = new TagTwentySevenPacket();
                    break;
                case 28:
                    n = new TagTwentyEightPacket();
                    break;
                case 29:
                    n = new RevocationReasonPacket();
                    break;
                case 30:
                    n = new FeaturesPacket();
                    break;
                case 31:
                    n = new HashInfoPacket();
                    break;
                case 32:
                    n = new TagThirtyTwoPacket();
                    break;
                case 33:
                    n = new IssuerFingerprintPacket();
                    break;
                case 35:
                    n = new IntendedRecipientPacket(d);
                    break;
                case 39:
                    n = new PreferredAeadSuitesPacket();
                    break;
                case 34:
                    n = new PreferredAeadAlgorithmsPacket();
                    break;
                default:
                    n = new Failure();
                    n.h(b, d);
                    break;
            }

            return n;
        }
 
        /// <summary>
        /// Appends to base.M after base.ToString(). Versions 4 and 6 list both subpacket areas,
        /// version 3 shows the creation time and 8 key ID bytes, and then come the prefix, the salt
        /// for version 6 and any non-empty signature parts.
        /// </summary>
        public override string ToString()
        {
            base.ToString();
            base.M.B("\r\n\tVersion: ");
            base.M.N(GetVersion());
            base.M.B("\r\n\tSignature Type: ");
            base.M.N(GetSignatureType());
            base.M.B(", ");
            base.M.B(CryptoUtil.iB(GetSignatureType()));
            base.M.B("\r\n\tPublic-key Algorithm: ");
            base.M.B(CryptoUtil.NG(GetPublicKeyAlgorithm()));
            base.M.B("\r\n\tHash Algorithm: ");
            base.M.B(CryptoUtil.NV(GetHashAlgorithm()));
            if (version == 4 || version == 6)
            {
                Failure.C("Hashed Subpacket", this.GetHashedSubpackets(), base.M);
                Failure.C("Unhashed Subpacket", GetUnhashedSubpackets(), base.M);
            }
            else if (GetVersion() == 3)
            {
                base.M.B("\r\n\tCreation Time: ");
                CryptoUtil.iY(GetCreationTime(), "dd-MMM-yyyy HH:mm:ss", base.M);

                base.M.B("\r\n\tIssuer KeyId: ");
                CryptoUtil.iS(GetIssuerKeyId(), 8, base.M);
            }

            base.M.B("\r\n\tLeft 16 bits Hash: ");
            CryptoUtil.iS(GetHashPrefix(), this.GetHashPrefixLength(), base.M);
            if (version == 6)
            {
                base.M.B("\r\n\tSalt: ");
                CryptoUtil.iS(salt.u(), salt.D(), base.M);
            }

            if (GetSignatureData1Length() > 0)
            {
                base.M.B("\r\n\tSigned Data1: ");
                CryptoUtil.iS(GetSignatureData1(), GetSignatureData1Length(), base.M);
            }

            if (GetSignatureData2Length() > 0)
            {
                base.M.B("\r\n\tSigned Data2: ");
                CryptoUtil.iS(GetSignatureData2(), GetSignatureData2Length(), base.M);
            }

            return base.M.L();
        }
    }
}

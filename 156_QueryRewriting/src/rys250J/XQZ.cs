using System;

namespace rys250J
{
    /// <summary> Signature packet.
    /// 
    /// </summary>
    internal sealed class XQZ:XBk
    {
        private int sigVersion;
        private int sigType;
        private long creationTime;
        private int keyAlgorithm;
        private int hashAlgo;
        private eLF hashedSubPackets;
        private eLF unhashedSubPackets;
        private XYZ salt;
        private hXc leftTwoOctets;
        private hXc signatureData1;
        private hXc signatureData2;
        private int hashedAreaEnd;
        private hXc issuerKeyId = new hXc();
        /// <summary> Default constructor.</summary>
        public XQZ()
        {
            // Marks the packet as type 2 and sets the defaults: v4, binary signature, algorithm 1
            // and hash 2.
            base.l(2);
            sigVersion = 4;
            sigType = 0;
            keyAlgorithm = 1;
            hashAlgo = 2;
            hashedSubPackets = new eLF();
            unhashedSubPackets = new eLF();
            // create sub packet containers
            salt = new XYZ();
            leftTwoOctets = new hXc();
            signatureData1 = new hXc();
            signatureData2 = new hXc();

            hashedAreaEnd = 0;
            creationTime = Xih.A();
        }

        /// <summary> Gets the version of signature packet.</summary>
        /// <returns> a <code>int</code> representing the version of signature packet.
        /// </returns>
        public int d()
        {
            base.l();
            return sigVersion;
        }

        /// <summary> Sets the version of signature packet.
        /// 
        /// </summary>
        /// <param name="version">version of signature packet
        /// </param>
        public void q(int version)
        {

            if (sigVersion != version)
            {
                checkVersion(version);
                sigVersion = version;
                // v3 and older switch off a base packet mode through G(false). F() marks the
                // packet as changed so it is encoded again.
                if (sigVersion <= 3)
                {
                    base.G(false);
                }
                base.F();
            }
        }

        /// <summary> Gets signature type.</summary>
        /// <returns> a <code>int</code> representing signature type.
        /// </returns>
        public int k()
        {

            base.l();
            return sigType;
        }

        /// <summary> Set the signature type.
        /// 
        /// </summary>
        /// <param name="type">signature type
        /// </param>
        public void r(int type)
        {
            if (sigType != type)
            {
                sigType = type;
                base.F();
            }
        }

        /// <summary> Gets public-key algorithm number.
        /// 
        /// </summary>
        /// <returns> a <code>int</code> representing the public-key algorithm number.
        /// </returns>
        public int V()
        {

            base.l();
            return keyAlgorithm;
        }

        /// <summary> Sets the public-key algorithm.
        /// 
        /// </summary>
        /// <param name="algorithm">public-key algorithm number
        /// </param>
        public void G(int algorithm)
        {
            if (keyAlgorithm != algorithm)
            {
                keyAlgorithm = algorithm;
                base.F();
            }
        }

        /// <summary> Gets hash algorithm number.
        /// 
        /// </summary>
        /// <returns> a <code>int</code> representing the hash algorithm number.
        /// </returns>
        public int N()
        {
            base.l();
            return hashAlgo;
        }

        /// <summary> Sets the hash algorithm number.
        /// 
        /// </summary>
        /// <param name="hashAlgorithm">hash algorithm number.
        /// </param>
        public void A(int hashAlgorithm)
        {
            if (hashAlgo != hashAlgorithm)
            {
                hashAlgo = hashAlgorithm;
                base.F();
            }
        }

        /// <summary> Gets the hashed sub packet list.</summary>
        /// <returns> a <code>LinkedList</code> representing the list of hashed sub packets.
        /// </returns>
        public eLF T()
        {
            base.l();
            return hashedSubPackets;
        }

        /// <summary> Gets the unhashed sub packet list.</summary>
        /// <returns> a <code>LinkedList</code> representing the list of unhashed sub packets.
        /// </returns>
        public eLF c()
        {
            base.l();
            return unhashedSubPackets;
        }

        /// <summary> Gets signature left 2 octets of hash.</summary>
        /// <returns> a <code>byte[]</code> representing the left 2 octets of hash of signature.
        /// </returns>
        public byte[] j()
        {
            base.l();
            return leftTwoOctets.s();
        }

        /// <summary> Gets signature left 2 octets of hash size.</summary>
        /// <returns> a <code>int</code> representing the size of the left 2 octets of hash array.
        /// </returns>
        public int l()
        {
            base.l();
            return leftTwoOctets.q();
        }

        /// <summary> Sets the left 2 octets of hash.
        /// 
        /// </summary>
        /// <param name="twoOctets">left 2 octets of hash
        /// </param>
        /// <param name="size">size of the left 2 octets of hash array
        /// </param>
        public void c(byte[] twoOctets, int size)
        {
            leftTwoOctets.d(twoOctets, size);
            base.F();
        }
        /// <summary> Gets the salt of V6 signature.</summary>
        /// <returns> a <code>byte[]</code> representing the salt of V6 signature.
        /// </returns>
        public byte[] F()
        {
            base.l();
            return salt.j();
        }

        public void T(byte[] x)
        {
            salt.A(x);
            base.F();
        }


        /// <summary> Gets the first signature data.</summary>
        /// <returns> a <code>byte[]</code> representing the first signature data.
        /// </returns>
        public byte[] b()
        {
            base.l();
            return signatureData1.s();
        }

        /// <summary> Gets the first signature data size.</summary>
        /// <returns> a <code>int</code> representing the first signature data size.
        /// </returns>
        public int s()
        {

            base.l();
            return signatureData1.q();
        }

        /// <summary> Gets the second signature data.</summary>
        /// <returns> a <code>byte[]</code> representing the second signature data.
        /// </returns>
        public byte[] i()
        {
            base.l();
            return signatureData2.s();
        }

        /// <summary> Gets the second signature data size.</summary>
        /// <returns> a <code>int</code> representing the second signature data size.
        /// </returns>
        public int W()
        {
            base.l();
            return signatureData2.q();
        }

        /// <summary>Gets the mpi offset of this signature data. It is used to create <code>PGPSignature</code>.
        /// 
        /// </summary>
        /// <returns> int mpi offset
        /// 
        /// </returns>
        /// <seealso cref="XsT"/>
        public int z()
        {
            base.l(); base.d();
            return hashedAreaEnd;
        }



        /// <summary> Sets the hashed sub packets.</summary>
        /// <param name="signature">signature type</param>
        public void h(int signature)
        {
            r(signature, false);
        }

        /// <summary> Sets the hashed sub packets.
        /// 
        /// </summary>
        /// <param name="signature">signature type
        /// </param>
        /// <param name="critical">indicating if the sub packet is critical
        /// </param>
        public void r(int signature, bool critical)
        {
            // set signature creation time
            Xrj sigCreateTime = (Xrj)createSubPacket(2, false);
            sigCreateTime.k(Xih.A());
            hashedSubPackets.Add(sigCreateTime);

            // Types 16 to 19 get a creation time plus preferred algorithm, hash, compression,
            // features and key flags subpackets. A v6 signature always takes the critical path,
            // which adds subpacket 39 and sets features 0x09 instead of 0x01.
            if (signature >= 16 && signature <= 19)
            {
                if (sigVersion == 6)
                {
                    critical = true;
                }

                XrP prefAlgorithms = (XrP)createSubPacket(11, false);
                // In the compliance mode each preferred algorithm must be on the approved list.
                // Otherwise the call throws before any subpacket is added.
                if (eBg.D)
                {
                    byte[] algs = Xih.r();
                    for (int i = 0; i < algs.Length; i++)
                    {
                        if (!Xih.sl(Xih.G(), algs[i]))
                        {
                            throw new htc(125, Xih.rG(algs[i]) + " is not a FIPS compliant algorithm.");
                        }
                    }
                }
                prefAlgorithms.i(Xih.r(), Xih.F());
                hashedSubPackets.Add(prefAlgorithms);

                if (critical)
                {
                    XrF issuerKeyID = (XrF)createSubPacket(39, false);
                    byte[] ID = Xih.s();
                    issuerKeyID.i(ID, ID.Length);
                    hashedSubPackets.Add(issuerKeyID);
                }

                //hash algorithms
                Xrd prefHashAlg = (Xrd)createSubPacket(21, false);
                if (eBg.D)
                {
                    byte[] hashlgs = Xih.c();
                    for (int i = 0; i < hashlgs.Length; i++)
                    {
                        if (!Xih.sl(Xih.U(), hashlgs[i]))
                        {
                            throw new htc(126, Xih.rn(hashlgs[i]) + " is not a FIPS compliant algorithm.");
                        }
                    }
                }
                prefHashAlg.i(Xih.c(), Xih.b());
                hashedSubPackets.Add(prefHashAlg);
                //compression
                XrV prefCpsAlg = (XrV)createSubPacket(22, false);
                prefCpsAlg.i(Xih.y(), Xih.O());
                hashedSubPackets.Add(prefCpsAlg);
                XiQ features = (XiQ)createSubPacket(30, false);
                byte[] tmp = new byte[1];
                if (critical)
                {
                    tmp[0] = 0x09;
                }
                else
                {
                    tmp[0] = 0x01;
                }
                features.i(tmp, 1);
                hashedSubPackets.Add(features);

                XrA keyFlags = (XrA)createSubPacket(23, false);
                tmp[0] = (byte)0x80;
                keyFlags.i(tmp, 1);
                hashedSubPackets.Add(keyFlags);
            }



        }

        public bool d(XQL key, edS signatureOutput)
        {
            XYZ digest = new XYZ();
            finishHash(signatureOutput, digest);
            return verify(key, digest.j(), digest.A());
        }

        public bool l(XQL key, XBk packet)
        {
            XYZ digest = new XYZ();
            hashKeyBinding(key, packet, digest);
            return verify(key, digest.j(), digest.A());
        }

        public bool s(XQL subKey, XQL masterKey, XBk subkeyBinding)
        {
            XYZ digest = new XYZ();
            hashKeyBinding(masterKey, subkeyBinding, digest);
            return verify(subKey, digest.j(), digest.A());
        }

        /// <summary>
        /// Text mode forces a version 3 signature whatever the key version. A v6 signature needs a
        /// salt set beforehand, because this path does not create one.
        /// </summary>
        public void b(XQU privkeydata, string text, bool textMode, edS signatureOutput)
        {
            XYZ digest = new XYZ();
            int v = ((XQL)privkeydata).l();
            if (textMode)
            {
                v = 3;
            }
            q(v);
            setIssuerFingerprint(privkeydata);
            if (v == 6 && salt.A() == 0)
            {
                throw new htc(111, "Salt should be set.");
            }
            finishHash(signatureOutput, digest);
            sign(privkeydata, text, digest.j(), digest.A());
        }

        /// <summary>
        /// The version is set before ensureSalt, because salt creation depends on d() being 6 and
        /// on the current hash algorithm.
        /// </summary>
        public void G(XQU privkeydata, string text, XBk packet)
        {
            XYZ digest = new XYZ();
            q(((XQL)privkeydata).l());
            ensureSalt();
            setIssuerFingerprint(privkeydata);
            hashKeyBinding((XQL)privkeydata, packet, digest);
            sign(privkeydata, text, digest.j(), digest.A());
        }

        public void y(XQU privkeydata, XQL masterKey, string text, XBk subkey)
        {
            q(((XQL)privkeydata).l());
            ensureSalt();
            setIssuerFingerprint(privkeydata);
            XYZ digest = new XYZ();
            hashKeyBinding(masterKey, subkey, digest);
            sign(privkeydata, text, digest.j(), digest.A());
        }

        /// <summary> Gets the issuer fingerprint of a version 6 signature.
        /// 
        /// </summary>
        /// <returns> the issuer fingerprint, or an empty array if not present.
        /// </returns>
        public byte[] kd()
        {
            if (d() != 6)
            {
                return eet.C;
            }
            else
            {
                Xrh fip = (Xrh)findSubPacket(33, false);
                if (fip == null)
                {
                    return eet.C;
                }
                return fip.q();
            }
        }

        /// <summary> Gets the issuer key ID of the signature.
        /// 
        /// </summary>
        /// <returns> a <code>byte[]</code> representing the issuer key ID.
        /// </returns>
        public byte[] kk()
        {
            if (d() == 3)
            {
                return issuerKeyId.s();
            }
            else
            {
                XrL issuer = (XrL)findSubPacket(16, true);
                if (issuer == null)
                {
                    return eet.C;
                }
                else
                {
                    return issuer.F();
                }
            }
        }

        /// <summary>Set issuer key ID.
        /// 
        /// </summary>
        /// <param name="data">the issuer key ID
        /// </param>
        /// <param name="size">size of the issuer key ID
        /// </param>
        public void b(byte[] data, int size)
        {
            XrL packet = (XrL)findSubPacket(16, true);
            if (packet == null)
            {
                XrL newPacket = (XrL)createSubPacket(16, false);
                newPacket.V(data, size);
                c().Add(newPacket);
            }
            else
            {
                packet.V(data, size);
            }
            issuerKeyId.d(data, size);
            base.F();
        }

        public void k(byte[] data, int size)
        {
            Xrn packet = (Xrn)findSubPacket(32, true);
            if (packet == null)
            {
                Xrn newPacket = (Xrn)createSubPacket(32, false);
                newPacket.i(data, size);
                c().Add(newPacket);
            }
            else
            {
                packet.i(data, size);
            }
            base.F();
        }

        /// <summary> Gets the signature creation time.
        /// 
        /// </summary>
        /// <returns> a <code>long</code> representing the signature creation time.
        /// </returns>
        public long ka()
        {
            if (d() == 3)
            {
                return creationTime;
            }
            else
            {
                Xrj packet = (Xrj)findSubPacket(2, true);
                return packet == null ? 0 : packet.b();
            }
        }

        /// <summary> Gets the key expiration time.
        /// 
        /// </summary>
        /// <returns> a <code>long</code> representing the key expiration time.
        /// </returns>
        public uint kY()
        {
            if (d() == 3)
            {
                return 0;
            }
            else
            {
                Xrm packet = (Xrm)findSubPacket(9, true);
                return packet == null ? 0 : packet.l();
            }
        }

        /// <summary> Sets the key expiration time.
        /// 
        /// </summary>
        /// <param name="validSeconds">this key is valid till this long after creation
        /// </param>
        public void b(uint validSeconds)
        {
            Xrm packet = (Xrm)findSubPacket(9, true);
            // No expiration subpacket is created for zero, but an existing one is overwritten with
            // zero.
            if (packet == null && validSeconds != 0)
            {
                Xrm newPacket = (Xrm)createSubPacket(9, false);
                newPacket.j(validSeconds);
                T().Add(newPacket);
            }
            else
            {
                if (packet != null)
                {
                    packet.j(validSeconds);
                }
            }
            base.F();
        }

        /// <summary> Checks whether the key flags sub packet is present.
        /// 
        /// </summary>
        /// <returns> <code>true</code> if key flags are present.
        /// </returns>
        public bool ku()
        {
            return (d() != 3 && findSubPacket(27, true) != null);
        }

        public bool e(int subPacketType)
        {
            XBk packet = findSubPacket(subPacketType, true);
            return (packet != null);
        }
        /// <summary> Gets key flags.
        /// 
        /// </summary>
        /// <returns> a <code>int</code> representing the key falgs.
        /// 
        /// </returns>
        public int kg()
        {
            // A v3 signature, or one with no key flags subpacket, reports 15, which allows every
            // usage.
            if (d() == 3)
            {
                return 15;
            }
            XrZ packet = (XrZ)findSubPacket(27, true);

            if (packet == null)
            {
                return 15;
            }
            return packet.O()[0] & 0xff;
        }

        /// <summary> Gets the features flags.
        /// 
        /// </summary>
        /// <returns> a <code>int</code> representing the features flags.
        /// </returns>
        public int kV()
        {
            XiQ packet = (XiQ)findSubPacket(30, true);
            if (packet == null)
            {
                return 0;
            }
            return packet.O()[0] & 0xff;
        }

        /// <summary> Sets the key flags.
        /// 
        /// </summary>
        /// <param name="flags">the key flags. For example,
        /// a key with value 1 can be used to certify other keys.
        /// </param>
        public void l(int flags)
        {
            byte[] keyFlags = new byte[1];
            keyFlags[0] = unchecked((byte)(flags & 0xff));
            XrZ packet = (XrZ)findSubPacket(27, true);
            if (packet == null)
            {
                XrZ newPacket = (XrZ)createSubPacket(27, false);
                newPacket.i(keyFlags, 1);
                T().Add(newPacket);
            }
            else
            {
                packet.i(keyFlags, 1);
            }
            base.F();
        }

        /// <summary> Gets the revocation key fingerprint.
        /// 
        /// </summary>
        /// <returns> the revocation key fingerprint.
        /// </returns>
        public byte[] kN()
        {
            if (d() == 3)
            {
                return eet.C;
            }
            else
            {
                XrQ packet = (XrQ)findSubPacket(12, true);
                return packet == null ? eet.C : packet.F();
            }
        }

        /// <summary> Sets the revocation key fingerprint.
        /// 
        /// </summary>
        /// <param name="fingerprint">the revocation key fingerprint.
        /// </param>
        /// <param name="size">size of the fingerprint.
        /// </param>
        public void A(byte[] fingerprint, int size)
        {
            XrQ packet = (XrQ)findSubPacket(12, true);
            if (packet == null)
            {
                XrQ newPacket = (XrQ)createSubPacket(12, false);
                newPacket.e(fingerprint, size);
                T().Add(newPacket);
            }
            else
            {
                packet.e(fingerprint, size);
            }
            base.F();
        }

        /// <summary> Sets the class of the revocation key sub packet.
        /// 
        /// </summary>
        /// <param name="primary">indicates if the revocation key is sensitive
        /// </param>
        public void s(bool primary)
        {
            XrQ packet = (XrQ)findSubPacket(12, true);
            if (packet == null)
            {
                XrQ newPacket = (XrQ)createSubPacket(12, false);
                newPacket.V(primary);
                T().Add(newPacket);
            }
            else
            {
                packet.V(primary);
            }
            base.F();
        }

        /// <summary> Sets the revocable flag for this signature.
        /// 
        /// </summary>
        /// <param name="flag">the revocable flag for this signature
        /// </param>
        public void P(bool flag)
        {
            // A missing revocable subpacket means the signature is revocable, so one is created
            // only for false.
            Xro packet = (Xro)findSubPacket(7, true);
            if (packet == null)
            {
                if (!flag)
                {
                    Xro newPacket = (Xro)createSubPacket(7, false);
                    newPacket.s(flag);
                    T().Add(newPacket);
                }
            }
            else
            {
                packet.s(flag);
            }
            base.F();
        }

        /// <summary> Gets the revocation reason code.
        /// 
        /// </summary>
        /// <returns> a <code>int</code> representing the revocation reason code.
        /// May return 0 if the sub packet is not present (hashed or unhashed)
        /// </returns>
        public int kT()
        {
            if (d() == 3)
            {
                return 0;
            }
            else
            {
                Xri packet = (Xri)findSubPacket(29, true);
                return packet == null ? 0 : packet.e();
            }
        }

        /// <summary> Sets the revocation reason code.
        /// 
        /// </summary>
        /// <param name="reasonCode">the revocation reason code
        /// </param>
        public void F(int reasonCode)
        {
            Xri packet = (Xri)findSubPacket(29, true);
            if (packet == null)
            {
                Xri newPacket = (Xri)createSubPacket(29, false);
                newPacket.T(reasonCode);
                T().Add(newPacket);
            }
            else
            {
                packet.T(reasonCode);
            }
            base.F();
        }

        /// <summary> Gets the revocation reason text.
        /// 
        /// </summary>
        /// <returns> a <code>String</code>representing the revocation reason. 
        /// May return "" if the sub packet is not present (hashed or unhashed)
        /// </returns>
        public string kc()
        {
            if (d() == 3)
            {
                return "";
            }
            else
            {
                Xri packet = (Xri)findSubPacket(29, true);
                return packet == null ? "" : packet.V();
            }
        }

        /// <summary> Sets the revocation reason text.
        /// 
        /// </summary>
        /// <param name="reason">the revocation reason
        /// </param>
        public void i(string reason)
        {
            Xri packet = (Xri)findSubPacket(29, true);
            if (packet == null)
            {
                Xri newPacket = (Xri)createSubPacket(29, false);
                newPacket.s(reason);
                T().Add(newPacket);
            }
            else
            {
                packet.s(reason);
            }
            base.F();
        }

        /// <summary> Writes the preferred symmetric key algorithms to the buffer.</summary>
        public void c(hXc buffer)
        {
            // For v3 only the default is written, as no subpacket will be found.
            if (d() == 3)
            {
                buffer.V(Xih.G());
                return;
            }
            XrP packet = (XrP)findSubPacket(11, true);
            if (packet == null)
            {
                buffer.V(Xih.G());
            }
            else
            {
                buffer.k(packet.O(), packet.U());
            }
        }

        /// <summary> Writes the preferred hash algorithms to the buffer.</summary>
        public void V(hXc buffer)
        {
            int version = d();
            if (version == 3)
            {
                buffer.V(Xih.c());
                return;
            }
            Xrd packet = (Xrd)findSubPacket(21, true);
            if (packet == null)
            {
                buffer.V(Xih.c());
            }
            else
            {
                buffer.k(packet.O(), packet.U());
            }
        }

        /// <summary> Writes the preferred compression algorithms to the buffer.</summary>
        public void y(hXc buffer)
        {
            if (d() == 3)
            {
                buffer.k(XBU.E, 4);
                return;
            }
            XrV packet = (XrV)findSubPacket(22, true);
            if (packet == null)
            {
                buffer.k(XBU.E, 4);
            }
            else
            {
                buffer.k(packet.O(), packet.U());
            }
        }

        public void X(hXc buffer)
        {
            XrF packet = (XrF)findSubPacket(39, false);
            if (packet == null)
            {
                buffer.k(XBU.m, XBU.m.Length);
            }
            else
            {
                buffer.k(packet.O(), packet.U());
            }
        }

        private void checkVersion(int version)
        {
            if (version != 3 && version != 4 && version != 6)
            {
                hXc message = new hXc();
                message.c("Do not support version ");
                message.i(version);
                message.G("  signature packet");
                throw new htc(108, message.V());
            }
        }

        /// <summary>
        /// The fingerprint subpacket is added to the hashed area, so it is covered by the
        /// signature.
        /// </summary>
        private void setIssuerFingerprint(XQU privkeydata)
        {
            byte[] keyFingerprint = privkeydata.lP();
            Xrh fingerprint = (Xrh)findSubPacket(33, false);
            if (fingerprint == null)
            {
                Xrh newFingerprint = new Xrh();
                newFingerprint.T(d());
                newFingerprint.k(keyFingerprint, keyFingerprint.Length);
                T().Add(newFingerprint);
            }
            else
            {
                fingerprint.T(d());
                fingerprint.k(keyFingerprint, keyFingerprint.Length);
            }
            base.F();
        }

        /// <summary>
        /// The hashed area is searched first; the unhashed area, which is not covered by the
        /// signature, only when it is allowed. A hashed value therefore takes precedence.
        /// </summary>
        private XBk findSubPacket(int type, bool searchUnhashed)
        {
            int i, count;
            eLF subPackets;
            subPackets = T();

            for (i = 0, count = subPackets.Count; i < count; i++)
            {
                XBk obj = ((XBk)subPackets[i]);
                if (obj.N() == type)
                {
                    return obj;
                }
            }
            if (searchUnhashed)
            {
                subPackets = this.c();
                for (i = 0, count = subPackets.Count; i < count; i++)
                {
                    XBk obj = ((XBk)subPackets[i]);
                    if (obj.N() == type)
                    {
                        return obj;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Creates a salt only for v6 when none exists, sized for the current hash algorithm.
        /// Changing the hash afterwards leaves a salt of the wrong size, which encoding rejects.
        /// </summary>
        private void ensureSalt()
        {

            if (salt.A() == 0 && d() == 6)
            {
                int saltSize = Xih.VU(hashAlgo);
                Xih.W(salt, saltSize);
                base.F();
            }
        }

        /// <summary>
        /// Before running the public-key check, verify returns false if the digest is shorter than
        /// two octets or the stored left two octets do not match.
        /// </summary>
        private bool verify(XQL key, byte[] hash, int n)
        {
            checkVersion(d());
            //check length of left 2 octet
            if (n < 2 || l() != 2)
            {
                return false;
            }

            //check 2 octets signature hash
            if (hash[0] != j()[0] || hash[1] != j()[1])
            {
                return false;
            }
            object realKey = key.ly();

            return Xih.T(realKey, b(), s(), i(), W(), hash, n, Xih.rn(N()));

        }

        /// <summary>
        /// Stores the left two octets of the digest before signing. DSA, ECDSA and EdDSA output is
        /// split in half into two MPIs, while other algorithms fill only the first slot and clear
        /// the second.
        /// </summary>
        private void sign(XQU privkeydata, string text, byte[] outj, int size)
        {
            checkVersion(d());
            c(outj, 2);
            object realKey = privkeydata.s(text);

            int algo = V();
            int hashAlgoId = N();
            // SHA3 hashes are accepted only when the unwrapped key is an eXk. Every other key type
            // is rejected before signing.
            if ((hashAlgoId == 12 || hashAlgoId == 14) && !(realKey is eXk))
            {
                throw new htc(120, "SHA3-256/SHA3-512 cannot be used with " + Xih.rQ(algo));
            }

            try
            {
                hXc temp = new hXc();
                Xih.V(algo, realKey, outj, size, Xih.rn(hashAlgoId), temp);
                //if DSA, ECDSA or EdDSA
                if (algo == 17 || algo == 19 || algo == 22)
                {
                    // For an odd length the second half gets the extra octet. For example, a
                    // 65-octet result splits into 32 and 33.
                    int tmpInt = temp.q() / 2;
                    signatureData1.d(temp.s(), tmpInt);
                    signatureData2.d(temp.GV(tmpInt), temp.q() - tmpInt);
                }
                else
                {
                    signatureData1.d(temp.s(), temp.q());
                    signatureData2.c();
                }
            }
            catch (System.Security.Cryptography.CryptographicException e)
            {
                throw new htc(e, 120, Xih.VG(120));
            }
            // For algorithms 25 to 28 no issuer key ID subpacket is written. For all others the
            // key ID is added as an unhashed subpacket.
            if (keyAlgorithm != 27 && keyAlgorithm != 28 && keyAlgorithm != 25 && keyAlgorithm != 26)
            {
                hXc issuer = new hXc();
                privkeydata.T(issuer);
                b(issuer.s(), issuer.q());
            }
        }

        /// <summary>
        /// Hashes the signed data and then the trailer into the digest. For v4 and v6 the trailer
        /// covers the packet body up to the end of the hashed subpacket area, then the version and
        /// 0xff, then that length as four octets. For v3 it is the type octet and the creation
        /// time.
        /// </summary>
        private void finishHash(edS signatureOutput, XYZ digest)
        {
            // Without a running hash there is nothing to finish, so the method fails at once.
            if (signatureOutput == null)
            {
                throw new htc(508, "hash is null.");
            }
            int version = this.d();
            checkVersion(version);
            //write 2 octets signature hash
            byte[] x = new byte[2];
            try
            {
                hXc trailer = new hXc();
                if (version == 4 || version == 6)
                {
                    x[0] = (byte)version;
                    x[1] = unchecked((byte)0xff);
                    //update hash with data and other attributes
                    Xih.T(signatureOutput, ((XBk)this).d(), 0, this.z());
                    Xih.k(signatureOutput, x, 2);
                    // The trailer length uses four octets for v4 as well as v6. This is separate
                    // from the 2- or 4-octet length field of the subpacket area.
                    XBk.k(trailer, z(), 4);
                }
                else if (version == 3)
                {
                    XBk.k(trailer, k(), 1);
                    XBk.X(trailer, ka());
                }
                Xih.c(signatureOutput, trailer.s(), trailer.q());
                Xih.j(signatureOutput, digest);

            }
            catch (System.Security.Cryptography.CryptographicException ce)
            {
                throw new htc(ce);
            }
        }

        /// <summary>
        /// Builds the digest for certifications, key bindings and revocations. It hashes the
        /// primary key with a length prefix, then the target packet, then the same trailer as
        /// finishHash. The type check throws before anything is signed or verified.
        /// </summary>
        private void hashKeyBinding(XQL key, XBk rlpPacket, XYZ digest)
        {
            checkVersion(d());
            XBk packet = rlpPacket;
            hXc keyData = new hXc();
            try
            {
                int[] verSigTypes = new int[5];
                byte[] x = new byte[2];
                edS signatureOutput = Xih.G(N());
                // Packet type 11 is a signature packet, so the key prefix is skipped. Types 13 and
                // 6/14/5/7 hash the key first.
                if (packet.N() != 11)
                {
                    //write public key packet
                    if (sigVersion == 6)
                    {
                        keyData.d(salt.j(), salt.A());
                        keyData.j((byte)155); //1001 1011
                        // A v6 key length takes four octets, and a v4 key length takes two.
                        XBk.k(keyData, key.nEI(), 4);
                    }
                    else
                    {
                        x[0] = (byte)0x99;
                        Xih.k(signatureOutput, x, 1);
                        keyData.c();
                        XBk.k(keyData, key.nEI(), 2);
                    }
                    Xih.k(signatureOutput, keyData.s(), keyData.q());
                    Xih.k(signatureOutput, ((XBk)key).d(), key.nEI());
                }
                if (packet.N() == 13)
                {
                    //check signature types
                    verSigTypes[0] = 16;
                    verSigTypes[1] = 17;
                    verSigTypes[2] = 18;
                    verSigTypes[3] = 19;
                    // The user ID prefix is 0xb4. The length that follows is always four octets.
                    x[0] = unchecked((byte)0xb4);
                    checkSignatureType(verSigTypes, 4);
                    if (sigVersion == 4 || sigVersion == 6)
                    {
                        //write user packet
                        Xih.k(signatureOutput, x, 1);
                        keyData.c();
                        XBk.k(keyData, packet.k(), 4);
                        Xih.k(signatureOutput, keyData.s(), keyData.q());
                    }
                    Xih.k(signatureOutput, packet.d(), packet.k());
                }
                else if (packet.N() == 6 || packet.N() == 14 ||
                    packet.N() == 5 || packet.N() == 7)
                {
                    verSigTypes[0] = 24;
                    verSigTypes[1] = 25;
                    verSigTypes[2] = 40;
                    verSigTypes[3] = 32;
                    verSigTypes[4] = 31;
                    checkSignatureType(verSigTypes, 5);
                    // Types 31 and 32 pass the check but hash only the primary key. The bound key
                    // is added only for 24, 25 and 40.
                    if (k() == 24 || k() == 25 || k() == 40)
                    {
                        //key ID to identify the key
                        if (sigVersion == 6)
                        {
                            x[0] = unchecked((byte)0x9b);
                        }
                        else
                        {
                            x[0] = unchecked((byte)0x99);
                        }
                        // This cast assumes that packet types 6, 14, 5 and 7 are key packets. Any
                        // other object would throw here.
                        XQL realKey = (XQL)packet;
                        Xih.k(signatureOutput, x, 1);
                        keyData.c();
                        XBk.k(keyData, realKey.nEI(), sigVersion == 6 ? 4 : 2);
                        Xih.k(signatureOutput, keyData.s(), keyData.q());
                        Xih.k(signatureOutput, ((XBk)realKey).d(), realKey.nEI());
                    }

                }
                else if (packet.N() == 11)
                {
                    verSigTypes[0] = 0;
                    verSigTypes[1] = 1;
                    XQd signature = (XQd)packet;
                    checkSignatureType(verSigTypes, 2);
                    if (sigVersion == 6)
                    {
                        Xih.k(signatureOutput, salt.j(), salt.A());
                    }
                    Xih.k(signatureOutput, signature.A(), signature.d());
                }
                else
                {
                    throw new htc(112, "Unsupported signature type " + packet.N());
                }

                if (sigVersion == 4 || sigVersion == 6)
                {
                    //write signature sub packets | other's properties
                    x[0] = (byte)sigVersion;
                    x[1] = unchecked((byte)0xff);
                    Xih.k(signatureOutput, ((XBk)this).d(), z());
                    Xih.k(signatureOutput, x, 2);
                    keyData.c();
                    XBk.k(keyData, z(), 4);
                }
                else if (d() == 3)
                {
                    keyData.c();
                    XBk.k(keyData, k(), 1);
                    XBk.X(keyData, ka());
                }
                Xih.c(signatureOutput, keyData.s(), keyData.q());
                Xih.j(signatureOutput, digest);

            }
            catch (System.Security.Cryptography.CryptographicException ce)
            {
                throw new htc(ce);
            }
        }

        /// <summary>
        /// Only the first lenth entries are compared, so trailing zero slots in the fixed-size
        /// array never match by accident. A null array always throws.
        /// </summary>
        private void checkSignatureType(int[] expectedSigTypes, int lenth)
        {
            int currentType = 0;
            if (expectedSigTypes != null)
            {
                currentType = k();
                for (int i = 0; i < lenth; i++)
                {
                    if (currentType == expectedSigTypes[i])
                    {
                        return;
                    }
                }
            }
            throw new htc(111, "Unexpected signature type " + currentType);
        }

        /// <summary> Encodes signature packet.</summary>
        /// <param name="output">the buffer receiving the signature packet contents.
        /// </param>
        protected internal override void naK(hXc output)
        {
            // The layout depends on the version. v3 has a fixed 5-octet hashed block with time and
            // key ID. v4 and v6 have two subpacket areas. v6 adds a salt after the two hash
            // octets.
            checkVersion(sigVersion);
            XBk.k(output, sigVersion, 1);
            if (sigVersion == 3)
            {
                XBk.k(output, 5, 1);
            }
            XBk.k(output, sigType, 1);
            if (sigVersion == 3)
            {
                XBk.X(output, creationTime);
                XBk.T(output, issuerKeyId.s(), issuerKeyId.q());
            }
            XBk.k(output, keyAlgorithm, 1);
            XBk.k(output, hashAlgo, 1);

            if (sigVersion == 4 || sigVersion == 6)
            {
                //put hashed sub packets to byte array
                writeSubPackets(output, hashedSubPackets, sigVersion);
                // Records the offset of the end of the hashed area in the encoded body. The
                // trailer hash reads this value.
                hashedAreaEnd = output.q();
                //put unhashed sub packets to byte array
                writeSubPackets(output, unhashedSubPackets, sigVersion);
            }

            //put left 2 octets of hash to byte array
            output.k(leftTwoOctets.s(), leftTwoOctets.q());

            //salt
            if (sigVersion == 6)
            {
                // The salt length must equal the size defined for the hash algorithm. Otherwise
                // encoding throws rather than writing a packet that would be rejected.
                int saltSize = Xih.VU(hashAlgo);
                if (saltSize != salt.A())
                {
                    throw new htc(106, "Invalid salt for v6 signature.");
                }
                XBk.k(output, saltSize, 1);
                output.k(salt.j(), saltSize);
            }

            // For algorithms 27 and 28 the signature is written as raw octets. Other algorithms
            // write non-empty parts as MPIs.
            if (keyAlgorithm == 27 || keyAlgorithm == 28)
            {
                output.k(signatureData1.s(), signatureData1.q());
            }
            else
            {
                if (signatureData1.q() > 0)
                {
                    XBk.O(output, signatureData1.s(), signatureData1.q());
                }
                if (signatureData2.q() > 0)
                {
                    XBk.O(output, signatureData2.s(), signatureData2.q());
                }
            }
        }

        /// <summary> Parses signature packet.</summary>
        protected internal override void nEC()
        {

            sigVersion = s(1);
            checkVersion(sigVersion);
            if (sigVersion == 3)
            {
                // A v3 signature must declare a hashed length of exactly 5.
                if (s(1) != 5)
                {
                    throw new htc(105, "Unexpected data.");
                }
            }
            sigType = s(1);
            if (sigVersion == 3)
            {
                creationTime = base.ka();
                issuerKeyId.c();
                base.P(issuerKeyId);
            }
            keyAlgorithm = s(1);
            hashAlgo = s(1);

            //hashd sub packet area
            if (sigVersion == 4 || sigVersion == 6)
            {
                hashedSubPackets.Clear();
                readSubPackets(hashedSubPackets, sigVersion);
                hashedAreaEnd = base.z();
                unhashedSubPackets.Clear();
                readSubPackets(unhashedSubPackets, sigVersion);
            }

            //read left 2 octets of hash
            leftTwoOctets.c();
            base.y(leftTwoOctets, 2);

            //V6 salt
            if (sigVersion == 6)
            {
                int saltSize = s(1);
                if (saltSize != Xih.VU(hashAlgo))
                {
                    throw new htc(105, "Unexpected data. The salt size MUST match the value defined for the hash algorithm.");
                }
                salt.A(base.y(saltSize));
            }

            //read signature(s)
            if (keyAlgorithm == 27 || keyAlgorithm == 28)
            {
                signatureData1.c();
                signatureData2.c();
                // A size of -1 reads the rest of the body as the raw signature.
                base.y(signatureData1, -1);
            }
            else
            {
                signatureData1.c();
                // Each MPI is read only while body data remains, so a single-MPI signature leaves
                // the second part empty.
                if (!base.kk())
                {
                    base.c(signatureData1);
                }
                signatureData2.c();
                if (!base.kk())
                {
                    base.c(signatureData2);
                }
            }
        }

        /// <summary>
        /// Reads a length-prefixed subpacket area, which has a 4-octet length for v6 and a 2-octet
        /// length otherwise. Every subpacket length is bounds-checked against the end of the area,
        /// so malformed input throws instead of overreading.
        /// </summary>
        private void readSubPackets(eLF subList, int version)
        {
            int subPacketAreaSize = (version == 6) ? 4 : 2;
            j(subPacketAreaSize);
            int hashedSubPacketAreaSize = s(subPacketAreaSize);
            if (hashedSubPacketAreaSize > 0)
            {
                j(hashedSubPacketAreaSize);
                int endPos = base.H + hashedSubPacketAreaSize;
                while (base.H < endPos)
                {
                    int packetLength;
                    byte c = base.d()[base.H++];
                    if (c >= 192 && c <= 223)
                    {//2 octets
                        if (base.H >= endPos)
                        {
                            throw new htc(105, "Unexpected data.");
                        }
                        // A first octet from 192 to 223 gives a two-octet length. For example,
                        // 0xC1 0x05 gives (1<<8)+5+192 = 453.
                        packetLength = ((c - 192) << 8) + (base.d()[base.H++] & 0xff) + 192;
                    }
                    else if (c == 255)
                    {//5 octets
                        if (endPos - base.H < 4)
                        {
                            throw new htc(105, "Unexpected data.");
                        }
                        packetLength = Xih.N(base.d(), base.H, 4);
                        base.H += 4;
                    }
                    else
                    {
                        packetLength = c;
                    }
                    // The length includes the tag octet, so it must be at least 1 and fit in the
                    // area.
                    if (packetLength < 1 || packetLength > endPos - base.H)
                    {
                        throw new htc(105, "Unexpected data.");
                    }
                    // extract tag
                    byte ctb = base.d()[base.H++];
                    // The high bit of the tag is the critical flag, and the low seven bits are the
                    // type.
                    XBk subPacket = createSubPacket(ctb & 0x7f, Xih.sC(ctb, 7));
                    packetLength--;
                    // extract the subparacket data area
                    subPacket.q(XYn.q(base.d(), base.H, packetLength), packetLength);
                    base.H += packetLength;
                    subList.Add(subPacket);
                }
            }
        }

        /// <summary>
        /// Sizes each subpacket as the tag plus data. A size under 192 takes one octet, up to 8383
        /// takes two, and anything larger takes 0xff plus four octets. For example, 453 is written
        /// as 0xC1 0x05.
        /// </summary>
        private static void writeSubPackets(hXc buf, eLF subList, int version)
        {
            // calculate packet area's size
            hXc subPacketArea = new hXc();
            hXc temp = new hXc();
            for (int i = 0; subList != null && i < subList.Count; i++)
            {
                XBk subPacket = (XBk)subList[i];
                // Throws if a subpacket fails its own check before it is written.
                if (!subPacket.T())
                {
                    throw new htc(106, Xih.VG(106));
                }

                temp.d(subPacket.d(), subPacket.k());

                int subPacketSize = 1 + temp.q();

                // put sub packet size
                if (subPacketSize > 8383)
                {
                    subPacketArea.j((byte)0xff);
                    Xih.y(subPacketArea, (long)subPacketSize, 4);
                }
                else if (subPacketSize >= 192)
                {
                    int rest = subPacketSize - 192;
                    subPacketArea.j((byte)((rest >> 8) + 192));
                    subPacketArea.j((byte)(rest & 0xff));
                }
                else
                {
                    subPacketArea.j((byte)(subPacketSize & 0xff));
                }
                // put sub packet tag
                byte ctb = (byte)(subPacket.N() & 0xff);
                if (subPacket.c())
                {
                    ctb |= 0x80;
                }
                subPacketArea.j(ctb);

                // put sub packet data area
                subPacketArea.k(temp.s(), temp.q());
            }

            // put sub packet area's size
            XBk.k(buf, subPacketArea.q(), (version == 6) ? 4 : 2);

            // put sub packet area data to buffer
            buf.k(subPacketArea.s(), subPacketArea.q());
        }
        private static XBk createSubPacket(int type, bool critical)
        {
            XBk returnSubPacket = null;
            switch (type)
            {
                case 2:
                    returnSubPacket = new Xrj();
                    break;
                case 3:
                    returnSubPacket = new Xrg();
                    break;
                case 4:
                    returnSubPacket = new XrY();
                    break;
                case 5:
                    returnSubPacket = new XrB();
                    break;
                case 6:
                    returnSubPacket = new XrW();
                    break;
                case 7:
                    returnSubPacket = new Xro();
                    break;
                case 9:
                    returnSubPacket = new Xrm();
                    break;
                case 10:
                    returnSubPacket = new Xrk();
                    break;
                case 11:
                    returnSubPacket = new XrP();
                    break;
                case 12:
                    returnSubPacket = new XrQ();
                    break;
                case 16:
                    returnSubPacket = new XrL();
                    break;
                case 20:
                    returnSubPacket = new Xrr();
                    break;
                case 21:
                    returnSubPacket = new Xrd();
                    break;
                case 22:
                    returnSubPacket = new XrV();
                    break;
                case 23:
                    returnSubPacket = new XrA();
                    break;
                case 24:
                    returnSubPacket = new XrS();
                    break;
                case 25:
                    returnSubPacket = new XrU();
                    break;
                case 26:
                    returnSubPacket = new Xrc();
                    break;
                case 27:
                    returnSubPacket = new XrZ();
                    break;
                case 28:
                    returnSubPacket = new XiB();
                    break;
                case 29:
                    returnSubPacket = new Xri();
                    break;
                case 30:
                    returnSubPacket = new XiQ();
                    break;
                case 31:
                    returnSubPacket = new Xre();
                    break;
                case 32:
                    returnSubPacket = new Xrn();
                    break;
                case 33:
                    returnSubPacket = new Xrh();
                    break;
                case 35:
                    returnSubPacket = new XrX(critical);
                    break;
                case 39:
                    returnSubPacket = new XrF();
                    break;
                case 34:
                    returnSubPacket = new Xrt();
                    break;

                default:
                    returnSubPacket = new XBk();
                    returnSubPacket.c(type, critical);
                    break;
            }
            return returnSubPacket;

        }
        /// <summary> Gets a string representation of this object.
        /// 
        /// </summary>
        public override string ToString()
        {
            base.ToString();
            U.G("\r\n\tVersion: ");
            U.i(d());
            U.G("\r\n\tSignature Type: ");
            U.i(k());
            U.G(", ");
            U.G(Xih.VW(k()));

            U.G("\r\n\tPublic-key Algorithm: ");
            U.G(Xih.rQ(V()));
            U.G("\r\n\tHash Algorithm: ");
            U.G(Xih.rn(N()));
            if (sigVersion == 4 || sigVersion == 6)
            {
                XBk.r("Hashed Subpacket", T(), U);
                XBk.r("Unhashed Subpacket", c(), U);
            }
            else if (d() == 3)
            {
                U.G("\r\n\tCreation Time: ");
                Xih.HS(ka(), "dd-MMM-yyyy HH:mm:ss", U);
                U.G("\r\n\tIssuer KeyId: ");
                Xih.HH(kk(), 8, U);
            }
            U.G("\r\n\tLeft 16 bits Hash: ");
            Xih.HH(j(), l(), U);

            if (sigVersion == 6)
            {
                U.G("\r\n\tSalt: ");
                Xih.HH(salt.j(), salt.A(), U);
            }

            if (s() > 0)
            {
                U.G("\r\n\tSigned Data1: ");
                Xih.HH(b(), s(), U);
            }

            if (W() > 0)
            {
                U.G("\r\n\tSigned Data2: ");
                Xih.HH(i(), W(), U);
            }

            string res = U.V();
            return res;
        }


    }
}

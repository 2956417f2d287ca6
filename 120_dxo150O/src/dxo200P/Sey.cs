/*
 * Reads a password-protected certificate store and serves its certificates and private keys. Mw
 * records dzg, dzf and v, loads the bytes directly or, for type 2, from a file, and ParseStore
 * walks the content list. Encrypted parts go through DecryptContent and Decrypt first.
 * ParseSafeContents turns certificate bags into Sea entries in dzd and key bags into SeG entries
 * in keyEntries. The key methods find an entry by its X string and decrypt it on demand with dzg,
 * so Mw must run first. O writes a rebuilt store back to the file or into dzf.
 */
namespace dxo200P {
    internal sealed class Sey : SeF {
        /// <summary>
        /// Algorithm OID of the most recently decrypted key. DecryptPrivateKeyInfo, eS and NS
        /// overwrite it, and Nj reads it straight after DecryptPrivateKeyInfo has set it.
        /// </summary>
        private string keyAlgorithm = "";
        /// <summary>
        /// Key entries in store order. FindKeyEntry returns the first one with a matching X, so a
        /// later duplicate is never reached.
        /// </summary>
        private SDl keyEntries = new SDl();

        protected internal Sey() {
        }

        public override void Mw(int storeType, byte[] data, string password) {
            // These three fields are set before any check, so they change even when the store
            // later proves empty or fails to parse. O relies on dzg, v and dzf.
            dzg = password;
            dzf = SNF.n(data);
            v = storeType;
            bool flag = storeType != 2;
            if (!flag) {
                byte[] buffer = SDb.jg(SNF.hM(data));
                // A missing or empty file, like empty input bytes below, just returns and leaves
                // the store without entries.
                flag = (buffer != null) && (buffer.Length != 0);
                if (!flag) {
                    return;
                }
                data = buffer;
            } else {
                flag = data.Length == 0;
                if (flag) {
                    return;
                }
            }
            // Bytes that SNF.hK rejects are converted with SNF.Y(1, data) before parsing.
            flag = SNF.hK(data);
            if (!flag) {
                data = SNF.Y(1, data);
            }
            // Only SNa failures, such as the wrong-password error from Decrypt, are rewrapped with
            // the combined format-or-password message; other exception types propagate unchanged.
            try {
                ParseStore(data);
            } catch (SNa exception) {
                throw new SNa((System.Exception) exception, "Cannot open certificate store: Invalid format or the specified password is not correct.");
            }
        }

        private void ParseStore(byte[] data) {
            Sba sba = new Sba();
            sba.UN(data);
            SbG sbg = new SbG();
            // The outer content is read only when it is an SHH. Each element is then either an
            // SHH, parsed directly, or an STk, decrypted with the algorithm OID and parameters it
            // carries and then parsed. Other types are skipped.
            bool flag = !(sba.ebh.B.y is SHH);
            if (!flag) {
                sbg.UN(((SHH) sba.ebh.B.y).ddn);
            }
            for (int index = 0; index < sbg.i(); index++) {
                SHT sht = (SHT) sbg.L(index);
                flag = !(sht.B.y is SHH);
                if (!flag) {
                    ParseSafeContents(((SHH) sht.B.y).ddn);
                    continue;
                }
                flag = !(sht.B.y is STk);
                if (!flag) {
                    STk encryptedData = (STk) sht.B.y;
                    string algorithmOid = encryptedData.P.ebz.j.P;
                    SlI algorithmParameters = encryptedData.P.ebz.ebv;
                    byte[] buffer = DecryptContent(encryptedData.P.y.ddn, algorithmOid, algorithmParameters);
                    ParseSafeContents(buffer);
                }
            }
        }

        private void ParseSafeContents(byte[] data) {
            Sbq sbq = new Sbq();
            sbq.UN(data);
            int num = 0;
            while (num < sbq.i()) {
                Sbc sbc = (Sbc) sbq.L(num);
                // Only Sbb bags with type OID 1.2.840.113549.1.9.22.1 become certificate entries,
                // and only SbN bags become key entries; all other bags are dropped.
                bool flag = !(sbc.O.y is Sbb);
                if (!flag) {
                    Sbb certBag = (Sbb) sbc.O.y;
                    flag = !certBag.j.P.Equals("1.2.840.113549.1.9.22.1");
                    if (!flag) {
                        STq stq = new STq();
                        stq.UN(((SbT) certBag.ebq.y).ddn);
                        Sea item = new Sea();
                        // q and N hold the 9.21 and 9.20 attribute strings and are empty when
                        // absent. Ib passes q to NO, so a certificate counts as having a key
                        // whenever some key entry has the same X. This includes entries that both
                        // lack the attribute and therefore share the empty string.
                        item.q = GetAttribute(sbc.h.Y, "1.2.840.113549.1.9.21");
                        item.N = GetAttribute(sbc.h.Y, "1.2.840.113549.1.9.20");
                        item.v = stq;
                        dzd.Add(item);
                    }
                } else {
                    flag = !(sbc.O.y is SbN);
                    if (!flag) {
                        SeG keyEntry = new SeG();
                        keyEntry.X = GetAttribute(sbc.h.Y, "1.2.840.113549.1.9.21");
                        keyEntry.L = GetAttribute(sbc.h.Y, "1.2.840.113549.1.9.20");
                        keyEntry.l = (SbN) sbc.O.y;
                        keyEntries.Add(keyEntry);
                    }
                }
                num++;
            }
        }

        /// <summary>
        /// Reads only the first value of an attribute with the given OID. A 9.21 value needs tag 4
        /// and is rendered through SNF.i, and a 9.20 value needs tag 30 and is decoded as UTF-16BE.
        /// Any other tag or OID is passed over, and the result falls back to an empty string.
        /// </summary>
        private string GetAttribute(SDl attributes, string oid) {
            int index = 0;
            while (index < attributes.o()) {
                SbD attribute = (SbD) attributes.E(index);
                bool flag = !attribute.U.P.Equals(oid);
                if (!flag) {
                    SlI sli = attribute.h.L(0);
                    byte[] value = sli.ddn;
                    flag = !"1.2.840.113549.1.9.21".Equals(oid) || (sli.i != 4);
                    if (!flag) {
                        return string.Concat(SNF.i(value, 0, value.Length));
                    }
                    flag = !"1.2.840.113549.1.9.20".Equals(oid) || (sli.i != 30);
                    if (!flag) {
                        string str = SNF.pY(value, "UTF-16BE");
                        // Trailing NULs are trimmed one at a time. Example: bytes 00 41 00 42 00
                        // 00 decode to "AB" plus a NUL, and "AB" is returned.
                        while ((str.Length > 0) && (str[str.Length - 1] == '\0')) {
                            str = SNF.bb(str, 0, str.Length - 1);
                        }
                        return str;
                    }
                }
                index++;
            }
            return "";
        }

        /// <summary>
        /// Unlike Sex.aI, every entry whose NL-normalised Cg contains the NL-normalised subject
        /// replaces the earlier choice, so the last match wins. "*" selects the last entry, and
        /// matching E bytes through SNF.r also replace the choice.
        /// </summary>
        public override string aN(string subject, byte[] certificateData) {
            Sea item = null;
            int index = 0;
            while (index < dzd.o()) {
                Sea candidate = (Sea) dzd.E(index);
                bool flag = !subject.Equals("*");
                if (!flag) {
                    item = candidate;
                } else {
                    flag = SDb.NL(SeF.Cg(candidate.v)).IndexOf(SDb.NL(subject)) <= -1;
                    if (!flag) {
                        item = candidate;
                    }
                }
                flag = !SNF.r(certificateData, E(candidate.v));
                if (!flag) {
                    item = candidate;
                }
                index++;
            }
            return SeF.X(item.v);
        }

        /// <summary>
        /// Tries Decrypt once with dzg. When the password is anything but "" or "\0", any failure
        /// is final. When it is blank, a failure or a result rejected by SDF.Le triggers one retry
        /// with the other blank form, because the two forms reach key derivation as different
        /// passwords.
        /// </summary>
        private byte[] DecryptContent(byte[] data, string algorithmOid, SlI parameters) {
            byte[] buffer = null;
            System.Exception failure = null;
            try {
                buffer = Decrypt(data, algorithmOid, parameters);
            } catch (System.Exception exception) {
                if (!dzg.Equals("") && !dzg.Equals("\0")) {
                    throw;
                }
                failure = exception;
            }
            bool flag = (!dzg.Equals("") && !dzg.Equals("\0")) || (failure == null && SDF.Le(buffer));
            if (!flag) {
                string savedPassword = dzg;
                try {
                    // The retry result is used only if it passes SDF.Le, and its errors are
                    // ignored; the finally block restores dzg either way. Example: "" fails and
                    // "\0" passes, so the "\0" bytes are returned. If the retry also fails, the
                    // first exception is rethrown.
                    dzg = dzg.Equals("") ? "\0" : "";
                    byte[] retry = Decrypt(data, algorithmOid, parameters);
                    flag = !SDF.Le(retry);
                    if (!flag) {
                        buffer = retry;
                        failure = null;
                    }
                } catch (System.Exception exception) {
                } finally {
                    dzg = savedPassword;
                }
            }
            if (failure != null) {
                throw failure;
            }
            return buffer;
        }

        /// <summary>
        /// The PBES2 OID takes salt, iterations and hash OID from the key-derivation part, and the
        /// cipher OID and IV from the scheme part. It accepts one hash and three ciphers, and its
        /// unsupported-OID errors are thrown outside the try. Every other OID uses the SHA1 Saq
        /// derivation below, where any failure, the FIPS refusal included, becomes SNa 0x10f
        /// "password is not correct".
        /// </summary>
        private byte[] Decrypt(byte[] data, string algorithmOid, SlI parameters) {
            bool flag = !algorithmOid.Equals("1.2.840.113549.1.5.13");
            if (!flag) {
                SDF sdf = new SDF(parameters.ddn);
                SDF kdfParameters = sdf.i(0).i(1);
                byte[] salt = kdfParameters.W();
                int iterations = kdfParameters.n();
                string hashAlgorithm = kdfParameters.r().h();
                SDF encryptionScheme = sdf.i(1);
                string algName = encryptionScheme.h();
                byte[] iv = encryptionScheme.W();
                flag = !hashAlgorithm.Equals("1.2.840.113549.2.9");
                if (!flag) {
                    hashAlgorithm = "hmacsha256";
                } else {
                    throw new SNa(0x10f, "Cannot open certificate store: The specified hash algorithm is not supported for PBES2, oid=" + hashAlgorithm);
                }
                // Only these three cipher OIDs are mapped to the names passed to SDb.y.
                flag = !algName.Equals("2.16.840.1.101.3.4.1.42");
                if (!flag) {
                    algName = "AES-256-CBC";
                } else {
                    flag = !algName.Equals("2.16.840.1.101.3.4.1.2");
                    if (!flag) {
                        algName = "AES-128-CBC";
                    } else {
                        flag = !algName.Equals("1.2.840.113549.3.7");
                        if (!flag) {
                            algName = "DES-EDE3-CBC";
                        } else {
                            throw new SNa(0x10f, "Cannot open certificate store: The specified encryption algorithm is not supported for PBES2, oid=" + algName);
                        }
                    }
                }
                return SDb.y(data, dzg, algName, salt, false, hashAlgorithm, iterations, iv);
            }
            // Key length in bits by OID suffix: .1, .4 and .5 give 128, .2 and .6 give 40, and .3
            // gives 192. Any other OID leaves 0 and ends at the SDa.R return. keyBits / 8 is the
            // byte count asked of saq.h, for example 192 / 8 = 24 and 40 / 8 = 5.
            int keyBits = 0;
            flag = !algorithmOid.Equals("1.2.840.113549.1.12.1.1");
            if (!flag) {
                keyBits = 0x80;
            } else {
                flag = !algorithmOid.Equals("1.2.840.113549.1.12.1.2");
                if (!flag) {
                    keyBits = 40;
                } else {
                    flag = !algorithmOid.Equals("1.2.840.113549.1.12.1.3");
                    if (!flag) {
                        keyBits = 0xc0;
                    } else {
                        flag = !algorithmOid.Equals("1.2.840.113549.1.12.1.4");
                        if (!flag) {
                            keyBits = 0x80;
                        } else {
                            flag = !algorithmOid.Equals("1.2.840.113549.1.12.1.5");
                            if (!flag) {
                                keyBits = 0x80;
                            } else {
                                flag = !algorithmOid.Equals("1.2.840.113549.1.12.1.6");
                                if (!flag) {
                                    keyBits = 40;
                                }
                            }
                        }
                    }
                }
            }
            // The parameters are re-encoded and parsed as Sbe. Its h.ddn is given to saq, and its
            // j.i goes to both derivation calls.
            byte[] encodedParameters = parameters.o();
            Sbe sbe = new Sbe();
            sbe.UN(encodedParameters);
            Saq saq = new Saq();
            saq.UD(sbe.h.ddn);
            saq.Uw("SHA1");
            saq.Ul(dzg);
            try {
                byte[] key = saq.h(sbe.j.i, keyBits / 8);
                // The IV is always 8 bytes. The RC4 branch does not use it.
                byte[] rgbIV = saq.f(sbe.j.i, 8);
                System.Security.Cryptography.ICryptoTransform transform = null;
                flag = !algorithmOid.Equals("1.2.840.113549.1.12.1.1") && !algorithmOid.Equals("1.2.840.113549.1.12.1.2");
                if (!flag) {
                    // With SDa.g set, the RC4 branch throws a CryptographicException, which the
                    // catch below turns into the password error.
                    flag = !SDa.g;
                    if (!flag) {
                        throw new System.Security.Cryptography.CryptographicException("Error decrypting. RC4 is not supported in FIPS compliance mode.");
                    }
                    return SbF.n(data, key);
                }
                // Suffixes .3 and .4 use 3DES, and .5 and .6 use RC2, both in CBC mode with PKCS7
                // padding; RC2 also passes keyBits to SFj.p.
                flag = !algorithmOid.Equals("1.2.840.113549.1.12.1.3") && !algorithmOid.Equals("1.2.840.113549.1.12.1.4");
                if (!flag) {
                    System.Security.Cryptography.SymmetricAlgorithm algorithm = SFj.J("3des");
                    SFj.h(algorithm, System.Security.Cryptography.PaddingMode.PKCS7);
                    SFj.A(algorithm, System.Security.Cryptography.CipherMode.CBC);
                    transform = algorithm.CreateDecryptor(key, rgbIV);
                    return transform.TransformFinalBlock(data, 0, data.Length);
                }
                flag = !algorithmOid.Equals("1.2.840.113549.1.12.1.5") && !algorithmOid.Equals("1.2.840.113549.1.12.1.6");
                if (!flag) {
                    System.Security.Cryptography.SymmetricAlgorithm algorithm2 = SFj.J("rc2");
                    SFj.h(algorithm2, System.Security.Cryptography.PaddingMode.PKCS7);
                    SFj.A(algorithm2, System.Security.Cryptography.CipherMode.CBC);
                    SFj.p(algorithm2, keyBits);
                    transform = algorithm2.CreateDecryptor(key, rgbIV);
                    return transform.TransformFinalBlock(data, 0, data.Length);
                }
                return SDa.R;
            } catch (System.Exception exception) {
                throw new SNa(exception, 0x10f, "Cannot open certificate store: The specified password is not correct.");
            }
        }

        public override void IH(string name) {
            throw new SNa(0x2be, "Not implemented.");
        }

        private SeG FindKeyEntry(string localKeyId) {
            int index = 0;
            while (index < keyEntries.o()) {
                SeG keyEntry = (SeG) keyEntries.E(index);
                bool flag = !keyEntry.X.Equals(localKeyId);
                if (!flag) {
                    return keyEntry;
                }
                index++;
            }
            return null;
        }
        /// <summary>
        /// DecryptPrivateKeyInfo also sets keyAlgorithm, which then picks the output. The five OIDs
        /// that method rebuilds are returned as "PRIVATE KEY" text from SNF.m and SNF.hF, and other
        /// OIDs give an empty string. A missing entry or any exception ends in SNa 0x121.
        /// </summary>
        public override string Nj(string localKeyId) {
            SeG keyEntry = FindKeyEntry(localKeyId);
            bool flag = keyEntry == null;
            if (!flag) {
                try {
                    byte[] keyInfo = DecryptPrivateKeyInfo(keyEntry.l);
                    flag = (((this.keyAlgorithm.Equals("1.2.840.113549.1.1.1") || this.keyAlgorithm.Equals("1.2.840.10040.4.1")) || this.keyAlgorithm.Equals("1.2.840.10045.2.1")) || this.keyAlgorithm.Equals("1.3.101.112")) || this.keyAlgorithm.Equals("1.3.101.113");
                    if (flag) {
                        return SNF.hF(SNF.m(keyInfo, "PRIVATE KEY"));
                    }
                    return "";
                } catch (System.Exception exception) {
                }
            }
            throw new SNa(0x121, "Unable to parse private key");
        }

        private byte[] DecryptPrivateKeyInfo(SbN shroudedKey) {
            byte[] buffer = null;
            bool flag = shroudedKey == null;
            if (!flag) {
                string algorithmOid = shroudedKey.j.j.P;
                SlI algorithmParameters = shroudedKey.j.ebv;
                buffer = DecryptContent(shroudedKey.ebp.ddn, algorithmOid, algorithmParameters);
            }
            SbP sbp = new SbP();
            sbp.UN(buffer);
            this.keyAlgorithm = sbp.ebk.j.P;
            flag = !this.keyAlgorithm.Equals("1.2.840.113549.1.1.1");
            if (!flag) {
                byte[] rsaKey = SNF.n(sbp.ebl.ddn);
                sbp = new SbP();
                sbp.j.i = 0;
                sbp.ebk.j.P = this.keyAlgorithm;
                sbp.ebl.ddn = rsaKey;
                return SNF.n(sbp.o());
            }
            flag = !this.keyAlgorithm.Equals("1.2.840.10040.4.1");
            if (!flag) {
                byte[] dsaKey = SNF.n(sbp.ebl.ddn);
                SbP dsaInfo = new SbP();
                dsaInfo.j.i = 0;
                dsaInfo.ebk = sbp.ebk;
                dsaInfo.ebl.ddn = dsaKey;
                return SNF.n(dsaInfo.o());
            }
            flag = !this.keyAlgorithm.Equals("1.2.840.10045.2.1");
            if (!flag) {
                byte[] ecKey = SNF.n(sbp.ebl.ddn);
                SbP ecInfo = new SbP();
                ecInfo.j.i = 0;
                ecInfo.ebk = sbp.ebk;
                ecInfo.ebl.ddn = ecKey;
                return SNF.n(ecInfo.o());
            }
            flag = !this.keyAlgorithm.Equals("1.3.101.112") && !this.keyAlgorithm.Equals("1.3.101.113");
            if (!flag) {
                byte[] edKey = SNF.n(sbp.ebl.ddn);
                SbP p = new SbP();
                p.j.i = 1;
                p.ebk = sbp.ebk;
                p.ebl.ddn = edKey;
                // Without ebn, SFw is set to the OID and given the private bytes read from edKey.
                // V then runs, and cvm is encoded with SDF.s under 0x81. The value is also stored
                // back on the parsed sbp.
                flag = (sbp.ebn == null) || (sbp.ebn.Length == 0);
                if (flag) {
                    SFw keyPair = new SFw();
                    keyPair.E(sbp.ebk.j.P);
                    SDF sdf = new SDF(edKey);
                    keyPair.T = sdf.W();
                    keyPair.V();
                    SDF sdf2 = new SDF();
                    sdf2.s(keyPair.cvm, 0x81);
                    sbp.ebn = sdf2.Vu();
                }
                p.ebn = sbp.ebn;
                return SNF.n(p.o());
            }
            return null;
        }
        /// <summary>
        /// True when some key entry's X equals localKeyId; nothing is decrypted.
        /// </summary>
        public override bool NO(string localKeyId) {
            return (FindKeyEntry(localKeyId) != null);
        }
        /// <summary>
        /// Returns the entry's 9.20 string, or an empty string when no entry matches.
        /// </summary>
        public override string NR(string localKeyId) {
            SeG keyEntry = FindKeyEntry(localKeyId);
            bool flag = keyEntry == null;
            return (flag ? "" : keyEntry.L);
        }
        public override int eS() {
            bool flag = keyEntries.o() <= 0;
            if (!flag) {
                SbN shroudedKey = ((SeG) keyEntries.E(0)).l;
                byte[] buffer = null;
                string algorithmOid = shroudedKey.j.j.P;
                SlI algorithmParameters = shroudedKey.j.ebv;
                buffer = DecryptContent(shroudedKey.ebp.ddn, algorithmOid, algorithmParameters);
                SbP sbp = new SbP();
                sbp.UN(buffer);
                this.keyAlgorithm = sbp.ebk.j.P;
                flag = !this.keyAlgorithm.Equals("1.2.840.113549.1.1.1");
                if (flag) {
                    flag = !this.keyAlgorithm.Equals("1.2.840.10040.4.1");
                    if (flag) {
                        flag = !this.keyAlgorithm.Equals("1.2.840.10045.2.1");
                        if (flag) {
                            flag = !this.keyAlgorithm.Equals("1.3.101.112") && !this.keyAlgorithm.Equals("1.3.101.113");
                            if (flag) {
                                return -1;
                            }
                            return 4;
                        }
                        return 3;
                    }
                    return 2;
                }
                return 1;
            }
            return -1;
        }
        /// <summary>
        /// RSA is rebuilt from the eight integers in ebl. DSA is rebuilt from the parameters
        /// re-encoded from ebk.ebv plus the private value in ebl. Codes 3 and 4 go through SDb.m on
        /// the whole decrypted buffer and then SDb.wD with dzc. An unlisted OID returns null, while
        /// a missing entry or any exception throws SNa 0x121.
        /// </summary>
        public override Sqj NS(string localKeyId) {
            SeG keyEntry = FindKeyEntry(localKeyId);
            bool flag = keyEntry == null;
            if (!flag) {
                try {
                    byte[] buffer = null;
                    flag = keyEntry.l != null;
                    if (flag) {
                        string algorithmOid = keyEntry.l.j.j.P;
                        SlI algorithmParameters = keyEntry.l.j.ebv;
                        buffer = DecryptContent(keyEntry.l.ebp.ddn, algorithmOid, algorithmParameters);
                    }
                    SbP sbp = new SbP();
                    sbp.UN(buffer);
                    this.keyAlgorithm = sbp.ebk.j.P;
                    flag = !this.keyAlgorithm.Equals("1.2.840.113549.1.1.1");
                    if (!flag) {
                        Ska ska = new Ska();
                        ska.UN(sbp.ebl.ddn);
                        SGP modulus = new SGP(1, ska.w.ddn);
                        SGP publicExponent = new SGP(1, ska.N.ddn);
                        SGP privateExponent = new SGP(1, ska.f.ddn);
                        SGP prime1 = new SGP(1, ska.a.ddn);
                        SGP prime2 = new SGP(1, ska.ecm.ddn);
                        SGP exponent1 = new SGP(1, ska.p.ddn);
                        SGP exponent2 = new SGP(1, ska.e.ddn);
                        SGP coefficient = new SGP(1, ska.s.ddn);
                        SqO rsaSpec = new Sqy(modulus, publicExponent, privateExponent, prime1, prime2, exponent1, exponent2, coefficient);
                        SqR rsaFactory = SDb.Nz("RSA");
                        return rsaFactory.Ul(rsaSpec);
                    }
                    flag = !this.keyAlgorithm.Equals("1.2.840.10040.4.1");
                    if (!flag) {
                        Skw skw = new Skw();
                        skw.UN(sbp.ebk.ebv.o());
                        Skq skq = new Skq();
                        skq.UN(sbp.ebl.ddn);
                        SGP privateValue = new SGP(1, skq.ddn);
                        SGP prime = new SGP(1, skw.U.ddn);
                        SGP subPrime = new SGP(1, skw.M.ddn);
                        SGP generator = new SGP(1, skw.w.ddn);
                        SqO dsaSpec = new SqU(privateValue, prime, subPrime, generator);
                        SqR dsaFactory = SDb.Nz("DSA");
                        return dsaFactory.Ul(dsaSpec);
                    }
                    flag = !this.keyAlgorithm.Equals("1.2.840.10045.2.1");
                    if (!flag) {
                        SUl sul = new SUl();
                        SDb.m(sul, 3, buffer);
                        return SDb.wD(sul, dzc).Nv();
                    }
                    flag = !this.keyAlgorithm.Equals("1.3.101.112") && !this.keyAlgorithm.Equals("1.3.101.113");
                    if (!flag) {
                        SUl sul2 = new SUl();
                        SDb.m(sul2, 4, buffer);
                        return SDb.wD(sul2, dzc).Nv();
                    }
                    return null;
                } catch (System.Exception exception) {
                }
            }
            throw new SNa(0x121, "Unable to parse private key");
        }

        /// <summary>
        /// Adds one row per certificate in dzd order: its "CERTIFICATE" text from SNF.m, its Cg, n
        /// and Cj strings, and whether NO finds a key entry for its q.
        /// </summary>
        public override void Ib(SZv list) {
            int index = 0;
            while (index < dzd.o()) {
                STq certificate = ((Sea) dzd.E(index)).v;
                list.E(SNF.m(E(certificate), "CERTIFICATE"), SeF.Cg(certificate), base.n(certificate), Cj(certificate), NO(((Sea) dzd.E(index)).q));
                index++;
            }
        }

        /// <summary>
        /// Uses the same selection as aN, except that Cg is searched for subject without NL
        /// normalisation. Returns null when nothing matched.
        /// </summary>
        public override SGZ ae(string subject, byte[] certificateData) {
            Sea item = null;
            int index = 0;
            bool flag;
            while (index < dzd.o()) {
                Sea candidate = (Sea) dzd.E(index);
                flag = !subject.Equals("*");
                if (!flag) {
                    item = candidate;
                } else {
                    flag = SeF.Cg(candidate.v).IndexOf(subject) <= -1;
                    if (!flag) {
                        item = candidate;
                    }
                }
                flag = !SNF.r(certificateData, E(candidate.v));
                if (!flag) {
                    item = candidate;
                }
                index++;
            }
            flag = item != null;
            return (flag ? Cv(item.v) : null);
        }
        /// <summary>
        /// Builds the store bytes with SDb.y and the password kept by Mw. For store type 2 they are
        /// written to the file whose path dzf encodes; otherwise they replace dzf. Any failure
        /// becomes SNa 0x123 with SNa.IO's text.
        /// </summary>
        public override void O(string subject, int firstOption, int secondOption, int thirdOption, SDe settings, SeT signer, SDl entries, string label, int fourthOption, string algorithm, string description) {
            try {
                byte[] buffer = SDb.y(subject, firstOption, dzg, secondOption, thirdOption, settings, signer, entries, fourthOption, algorithm, description);
                bool flag = this.v != 2;
                if (!flag) {
                    SZb szb = new SZb(SNF.hM(dzf));
                    szb.Pw(buffer);
                    szb.NR();
                } else {
                    dzf = SNF.n(buffer);
                }
            } catch (System.Exception exception) {
                throw new SNa(0x123, SNa.IO(exception));
            }
        }
    }
}

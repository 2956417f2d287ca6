/*
 * Loads the certificates of a PKCS7 blob and hands one back as a filled SeT. Mw takes the bytes,
 * or for store type 0xb the file whose path they encode, and unwraps a PEM-style or signed-data
 * text block. LoadSignedData then appends one Sea per certificate to dzd, and SortChain reorders
 * dzd into a single chain linked by Cg and n strings. aI selects an entry by subject text or exact
 * bytes and copies its fields and digests into a new SeT.
 */
namespace dxo200P {
    internal sealed class Sex : SeF, Sev {
        protected internal Sex() {
        }
        /// <summary>
        /// Store type 0xb means data holds an encoded file path, and any other type means data is
        /// the blob itself. A failed open throws SNa 0x12f and a failed read throws SNa 0x131, and
        /// the read's own exception is dropped.
        /// </summary>
        public override void Mw(int storeType, byte[] data, string password) {
            bool flag = storeType != 0xb;
            if (!flag) {
                string path = SNF.hM(data);
                Skb file = new Skb(path);
                flag = file.g();
                if (!flag) {
                    throw new SNa(0x12f, "Could not open file (" + file.B() + ").");
                }
                try {
                    data = SDb.jg(path);
                } catch (System.Exception exception) {
                    throw new SNa(0x131, "Could not read file (" + file.B() + ").");
                }
            }
            byte[] bytes = SNF.hR("-----BEGIN PKCS7-----");
            byte[] endMarker = SNF.hR("-----END PKCS7-----");
            // Bytes that start with the PKCS7 begin marker are sliced as a PEM-style block.
            // Otherwise SNF.hG decides whether to search for the signed-data text markers, and
            // other input is parsed as it is.
            flag = !Seq.C(bytes, 0, data, 0, bytes.Length);
            if (!flag) {
                int index = bytes.Length;
                // Only CR and LF are skipped after the begin marker and before the end marker, so
                // spaces or tabs stay in the slice given to SNF.Y. Example: the marker, CR, LF,
                // "ABCD", CR, LF and then the end marker give index 23 and the end marker at 29.
                // end walks back from 28 to 26, so the slice is 26 - 23 + 1 = 4 bytes.
                while (index < data.Length && ((data[index] == 13) || (data[index] == 10))) {
                    index++;
                }
                int end = Seq.d(data, endMarker);
                flag = end >= 0;
                if (!flag) {
                    throw new SNa(0, "Cannot find '-----END PKCS7-----' in the P7B file.");
                }
                end--;
                while ((end >= 0) && ((data[end] == 13) || (data[end] == 10))) {
                    end--;
                }
                data = SNF.Y(SNF.p(data, index, (end - index) + 1));
            } else {
                flag = !SNF.hG(data);
                if (!flag) {
                    string innerXml = SNF.hM(data);
                    // The end marker must be found after the begin marker. If it is not, or if
                    // SNF.W throws on the stripped body, data keeps its original bytes and goes to
                    // LoadSignedData unchanged.
                    int startIndex = innerXml.IndexOf("-----BEGIN PKCS #7 SIGNED DATA-----");
                    flag = startIndex < 0;
                    if (!flag) {
                        int endIndex = innerXml.IndexOf("-----END PKCS #7 SIGNED DATA-----", startIndex);
                        flag = endIndex <= startIndex;
                        if (!flag) {
                            startIndex += "-----BEGIN PKCS #7 SIGNED DATA-----".Length;
                            innerXml = SNF.bb(innerXml, startIndex, endIndex);
                            // Whitespace is removed so that SNF.W receives one unbroken string.
                            innerXml = innerXml.Replace("\r", "").Replace("\n", "").Replace("\t", "").Replace(" ", "");
                            try {
                                byte[] decoded = SNF.W(innerXml);
                                data = decoded;
                            } catch (System.Exception exception) {
                            }
                        }
                    }
                }
            }
            this.LoadSignedData(data);
        }

        /// <summary>
        /// The parsed content must be an STI, otherwise SNa 0x10f is thrown. Entries are appended
        /// to whatever dzd already holds, with q set to each certificate's Cg string, and SortChain
        /// then reorders the whole list.
        /// </summary>
        private void LoadSignedData(byte[] data) {
            SHT sht = new SHT();
            sht.UN(data);
            bool flag = sht.B.y is STI;
            if (!flag) {
                throw new SNa(0x10f, "Blob is not a correct PKCS7 structure.");
            }
            STI signedData = (STI) sht.B.y;
            int index = 0;
            while (index < signedData.h.i()) {
                Sea item = new Sea();
                item.v = (STq) signedData.h.L(index);
                item.q = SeF.Cg(item.v);
                dzd.Add(item);
                index++;
            }
            this.SortChain(dzd);
        }

        /// <summary>
        /// Rebuilds entries as one chain seeded by its first element. Candidates are removed as
        /// they link, so each is used at most once and the loops end even for self-linked
        /// certificates. Entries not linked to the chain are discarded when entries is refilled.
        /// Example: with [B, A, C], where A's Cg equals B's n and C's n equals B's Cg, the result
        /// is [A, B, C]. Zero or one entry leaves the list untouched.
        /// </summary>
        private void SortChain(SDl entries) {
            SDl chain;
            Sea current;
            Sea issuer;
            int num;
            bool flag = entries.o() > 1;
            if (!flag) {
                return;
            }
            chain = new SDl();
            current = (Sea) entries.E(0);
            entries.i(0);
            chain.Add(current);
            while (true) {
                // Each issuer found is inserted at the front, so the chain runs from the topmost
                // issuer found down to the seed.
                issuer = FindLinked(current, entries, true);
                flag = issuer == null;
                if (!flag) {
                    current = issuer;
                    chain.B(current, 0);
                } else {
                    break;
                }
            }
            // The child walk starts from the chain tail, the seed, and collects children among
            // the candidates still left.
            current = (Sea) chain.E(chain.o() - 1);
            while (true) {
                Sea child = FindLinked(current, entries, false);
                flag = child == null;
                if (!flag) {
                    current = child;
                    chain.Add(current);
                } else {
                    break;
                }
            }
            entries.Clear();
            num = 0;
            while (true) {
                flag = num < chain.o();
                if (!flag) {
                    break;
                }
                entries.Add(chain.E(num));
                num++;
            }
        }

        /// <summary>
        /// In issuer mode a candidate matches when its Cg equals the entry's n, and in child mode
        /// when its n equals the entry's Cg. The first match is removed from candidates before it
        /// is returned.
        /// </summary>
        private Sea FindLinked(Sea entry, SDl candidates, bool findIssuer) {
            string subject = SeF.Cg(entry.v);
            string issuer = n(entry.v);
            int num;
            if (findIssuer) {
                for (num = 0; num < candidates.o(); num++) {
                    Sea item = (Sea) candidates.E(num);
                    if (issuer.Equals(SeF.Cg(item.v))) {
                        candidates.i(num);
                        return item;
                    }
                }
            } else {
                for (num = 0; num < candidates.o(); num++) {
                    Sea item = (Sea) candidates.E(num);
                    if (subject.Equals(n(item.v))) {
                        candidates.i(num);
                        return item;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Scans every entry and the last assignment wins, so dzd order matters; "*" picks the last
        /// entry. Otherwise a pq match on the raw or NL-normalised Cg string replaces the choice,
        /// while a case-insensitive substring match only fills an empty choice. An entry whose E
        /// bytes match certificateData through SNF.r also replaces the choice. No choice throws SNa
        /// 0x110.
        /// </summary>
        public override SeT aI(string subject, byte[] certificateData) {
            Sea item = null;
            int index = 0;
            bool flag;
            while (index < dzd.o()) {
                Sea candidate = (Sea) dzd.E(index);
                string str = SeF.Cg(candidate.v);
                flag = !subject.Equals("*");
                if (!flag) {
                    item = candidate;
                } else {
                    flag = !SNF.pq(str, subject) && !SNF.pq(SDb.NL(str), SDb.NL(subject));
                    if (!flag) {
                        item = candidate;
                    } else {
                        flag = (item != null) || ((str.ToLower().IndexOf(subject.ToLower()) <= -1) && !(SDb.NL(str).ToLower().IndexOf(SDb.NL(subject.ToLower())) > -1));
                        if (!flag) {
                            item = candidate;
                        }
                    }
                }
                flag = !SNF.r(certificateData, E(candidate.v));
                if (!flag) {
                    item = candidate;
                }
                index++;
            }
            SeT set = new SeT();
            flag = item != null;
            if (!flag) {
                throw new SNa(0x110, "Cannot find specified certificate.");
            }
            // dze keeps the chosen Cg string and is also written to the result through NP.
            dze = SeF.Cg(item.v);
            byte[] buffer = E(item.v);
            set.Nx(buffer);
            set.Na(r(item.v));
            set.Ny(W(item.v));
            set.NG(L(item.v));
            set.Nq(n(item.v));
            set.NF(K(item.v));
            set.Nc(item.q);
            set.Nw(u(item.v));
            set.Nl(i(item.v));
            set.ND(Cj(item.v));
            set.NU(CC(item.v));
            set.NP(dze);
            set.Nv(SeF.CP(item.v));
            set.NI(SDb.ww("MD5", buffer));
            set.NN(SDb.ww("SHA1", buffer));
            set.Ne(SDb.ww("SHA256", buffer));
            set.NH(CE(item.v));
            set.Nb(item.N);
            dzh = set.ea();
            return set;
        }
    }
}

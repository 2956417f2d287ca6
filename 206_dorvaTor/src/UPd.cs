using System;
using System.Collections;
using dorvaTor;

namespace dorvaTor
{
    internal class UPd : UPW, kP
    {
        /// <summary>
        /// First exception raised by a handler. While it is set, B, K, YJ and GY skip their work. K
        /// also stores an unbalanced-tag error here.
        /// </summary>
        protected internal Exception g;

        protected internal UBn X;
        protected internal UBn M;
        /// <summary>
        /// Maps each column name to the values seen for it outside any row (cmq false), in document
        /// order. Both attributes and text are collected here.
        /// </summary>
        protected internal UBS<string, UBQ<string>> b;
        protected internal UBS<string, string> p;
        protected internal UBS<string, string> j;
        /// <summary>
        /// T receives finished rows when a row element closes. F holds rows C completed under the
        /// cmm path until the enclosing row ends.
        /// </summary>
        protected internal UBF<UQQ> T;
        protected internal UBF<UQQ> F;
        /// <summary>
        /// One repeat-counter map per element depth, addressed as H.E(cmf - 1); see
        /// UpdateRepeatIndex.
        /// </summary>
        protected internal UBF<UBn> H;
        protected internal int cmf;
        protected internal UQQ E;
        protected internal UQQ C;
        protected internal Ull cmg;
        protected internal Ull cmh;
        protected internal Ull cmi;
        /// <summary>
        /// Saved lengths of cmg, cmh and cmi taken before each B. K pops one entry from each, so
        /// there must be exactly one entry per open element.
        /// </summary>
        protected internal UBQ<int> cmj;
        protected internal UBQ<int> cmk;
        protected internal UBQ<int> cml;
        /// <summary>
        /// q is the plain path of the current row element, set in B from cmh. cmn is the wildcard
        /// path that started rows, if any.
        /// </summary>
        protected internal string q;
        protected internal string cmm;
        protected internal string cmn;
        protected internal string e;
        protected internal int cmo;
        protected internal int cmp;
        /// <summary>
        /// cmq means the handler is inside a row element. cmr means it is inside an element whose
        /// plain path equals cmm.
        /// </summary>
        protected internal bool cmq;
        protected internal bool cmr;
        /// <summary>
        /// Enables automatic column names for values that no map covers while inside a row.
        /// </summary>
        public bool cms;
        protected internal Ull cmt;
        protected internal bool a;
        protected internal string O;
        /// <summary>
        /// Adds "[n]" repeat suffixes to cmg, which map lookups by indexed path and automatic names
        /// then see.
        /// </summary>
        protected internal bool cmu;
        internal UBn cmv;
        /// <summary>
        /// Values for cmv columns, joined with valueSeparator until their scope ends. cmw is used
        /// outside rows, cmx inside a row (written when the row closes), and cmy inside a cmm
        /// element (written when it closes).
        /// </summary>
        internal UBS<string, Ull> cmw;
        internal UBS<string, Ull> cmx;
        internal UBS<string, Ull> cmy;
        private string valueSeparator;
        private char nameSeparator;
        private string nestedFormat;
        /// <summary>
        /// Paths that start a nested subtree, mapped to the column that receives the subtree's
        /// serialized output. They are looked up by cmh or by the wildcard path cmi.
        /// </summary>
        private UBn nestedElements;
        private bool inNested;
        /// <summary>
        /// Path of the current node relative to the nested root, with its own length stack cnd.
        /// </summary>
        private Ull nestedPath;
        protected internal UBQ<int> cnd;
        private UPS nestedXmlWriter;
        private UPi nestedJsonWriter;
        protected internal Ugx cng;
        internal Udd cnh;
        /// <summary>
        /// Runs once per element start while repeat suffixes or a nested subtree are active; cmf is
        /// the depth. The first sibling with a given name gets 0 and no suffix, and later ones get
        /// 1, 2 and so on. With cmu set, three &lt;item&gt; siblings give "/item", "/item[1]" and
        /// "/item[2]" on cmg.
        /// </summary>
        private void UpdateRepeatIndex(string name) {
            cmf++;
            int level, count;
            bool skip = !a;
            if (!skip) {
                name = e + ":" + name;
            }
            // Depth grows by one per call, so at most one new map is needed. On a return to a
            // shallower depth, the deeper maps are cleared, so the children of a new parent count
            // from zero again.
            skip = H.d() >= cmf;
            if (!skip) {
                H.Add(new UBn());
            } else {
                skip = cmf >= H.d();
                if (!skip) {
                    for (level = cmf; level < H.d(); level++) {
                        H.E(level).Clear();
                    }
                }
            }
            // The row element (cmg equal to q) and the cmm element never get a suffix. This keeps
            // cmg equal to q, so K can recognise the row's end by plain comparison.
            skip = !cmg.ToString().Equals(q) && !cmg.ToString().Equals(cmm);
            if (!skip) {
                cmp = 0;
            } else {
                count = 0;
                skip = !H.E(cmf - 1).ContainsKey((object)name);
                if (!skip) {
                    count = (int)H.E(cmf - 1).s(name);
                    count++;
                    H.E(cmf - 1).d((object)name, (object)count);
                } else {
                    H.E(cmf - 1).d((object)name, (object)count);
                }
                cmp = count;
                skip = cmp < 1;
                if (!skip) {
                    skip = !cmu;
                    if (!skip) {
                        cmg.SU("[").SU((object)cmp).SU("]");
                    }
                    skip = !inNested;
                    if (!skip) {
                        nestedPath.SU("[").SU((object)cmp).SU("]");
                    }
                }
            }
        }
        /// <summary>
        /// Automatic column name. While cmr is set and cmh is at least as long as cmm, the text
        /// comes from cmh at offset q.Length + 1. Otherwise, inside a row, it comes from cmg at
        /// offset q.Length + 1, or at q.Length when q is exactly "/". The argument is kept only
        /// when neither branch applies.
        /// </summary>
        private string BuildColumnName(string path) {
            int rootLength;
            char[] buffer;
            int length, index;
            char current;
            string result;
            bool skip = !cmr;
            if (!skip) {
                skip = cmm.Length > cmh.j();
                if (!skip) {
                    path = UlQ.E(cmh, q.Length + 1);
                }
            } else {
                skip = !cmq;
                if (!skip) {
                    rootLength = q.Length;
                    skip = rootLength != 1 || !q.Equals("/");
                    if (!skip) {
                        path = UlQ.E(cmg, rootLength);
                    } else {
                        skip = rootLength >= cmg.j();
                        if (!skip) {
                            path = UlQ.E(cmg, rootLength + 1);
                        }
                    }
                }
            }
            // The result never has more characters than the input, so a buffer of path.Length is
            // enough.
            buffer = new char[path.Length];
            length = 0;
            // '/' and '[' become nameSeparator, '.' and ']' are dropped, and every other character
            // is copied. For example, "item/price[1]" with '_' becomes "item_price_1".
            for (index = 0; index < path.Length; index++) {
                current = path[index];
                skip = current != '/' && !(current == '[');
                if (!skip) {
                    buffer[length] = nameSeparator;
                    length++;
                } else {
                    skip = current == '.' || current == ']';
                    if (!skip) {
                        buffer[length] = current;
                        length++;
                    }
                }
            }
            result = new string(buffer, 0, length);
            return result;
        }
        /// <summary>
        /// Adds O and ':' unless O is null, Uni.MB(O) holds, or the name already contains a colon.
        /// The colon check keeps a name that already carries the e prefix from being prefixed
        /// twice.
        /// </summary>
        private string AddNamespacePrefix(string name) {
            string prefixed = name;
            string result;
            bool skip = O == null || Uni.MB(O) || !(name.IndexOf(':') == -1);
            if (!skip) {
                prefixed = O + ":" + name;
            }
            result = prefixed;
            return result;
        }
        /// <summary>
        /// Text content is gathered into cmt after Uni.MZ, and K reads it at the element's end.
        /// </summary>
        public void YJ(string text) {
            bool skip = g == null;
            if (!skip) {
            } else {
                try {
                    cmt.SU(Uni.MZ(text));
                } catch (Exception ex) {
                    g = ex;
                }
            }
        }
        /// <summary>
        /// Start-element handler. It updates the prefix e, extends the path builders, and detects
        /// the start of a row, a cmm element or a nested subtree. It then routes each attribute to
        /// a row column, to list b, or to a joined value.
        /// </summary>
        public void B(string namespaceUri, string localName, string qualifiedName, bool isEmpty) {
            int colon;
            string wildcardPath, plainPath, indexedPath, elementPath;
            int attributeIndex;
            string column, indexedKey, plainKey;
            bool skip = g == null;
            if (!skip) {
            } else {
                // e is recomputed only while a is set and the colon lies past position 0. K clears
                // it again at every end tag.
                colon = qualifiedName.IndexOf(':');
                skip = !a || !(colon > 0);
                if (!skip) {
                    e = UlQ.I(qualifiedName, 0, colon);
                }
                colon = localName.IndexOf(':');
                skip = colon <= 0;
                if (!skip) {
                    localName = UlQ.y(localName, colon + 1);
                }
                try {
                    cmo = cnh.A().v();
                    // The wildcard key is built from the parent path, before this element is
                    // appended.
                    wildcardPath = cmg.ToString() + "/*";
                    cmj.Add((object)cmg.j());
                    cmg.SU("/").SU(localName);
                    cmk.Add((object)cmh.j());
                    cmh.SU("/").SU(localName);
                    cml.Add((object)cmi.j());
                    cmi.SU("/").SU(localName);
                    skip = !inNested;
                    if (!skip) {
                        cnd.Add((object)nestedPath.j());
                        nestedPath.SU("/").SU(a && !Uni.MB(e) ? e + ":" : "").SU(localName);
                    }
                    // plainPath is cmg before any repeat suffix and indexedPath is cmg after it.
                    // The two differ only when UpdateRepeatIndex appended "[n]".
                    plainPath = cmg.ToString();
                    skip = !cmu && !inNested;
                    if (!skip) {
                        UpdateRepeatIndex(localName);
                    }
                    indexedPath = cmg.ToString();
                    elementPath = cmh.ToString();
                    skip = cmq;
                    if (!skip) {
                        skip = !j.ContainsKey((object)wildcardPath);
                        if (!skip) {
                            cmn = wildcardPath;
                            cmi.d(0);
                            cml.Clear();
                            cml.E((ICollection)cmj);
                            cml.Add((object)cmg.j());
                            cmi.SU(wildcardPath);
                            q = elementPath;
                            cmq = true;
                        } else {
                            skip = !p.ContainsKey((object)indexedPath) && !p.ContainsKey((object)elementPath);
                            if (!skip) {
                                cmq = true;
                                q = elementPath;
                            }
                        }
                    }
                    // Entering the cmm element. While cmr is set, AppendAttribute writes into C
                    // instead of E.
                    skip = !elementPath.Equals(cmm);
                    if (!skip) {
                        cmr = true;
                    }
                    // A nested subtree starts only inside a row and only when none is active. Its
                    // inner elements are then tracked in nestedPath instead of opening another
                    // subtree.
                    skip = inNested || !cmq || !(nestedElements.d() > 0);
                    if (!skip) {
                        skip = !nestedElements.ContainsKey((object)elementPath) && !nestedElements.ContainsKey((object)cmi.ToString());
                        if (!skip) {
                            inNested = true;
                            nestedPath.d(0);
                            cnd.Clear();
                            cnd.Add((object)nestedPath.j());
                            nestedPath.SU("/").SU(a && !Uni.MB(e) ? e + ":" : "").SU(localName);
                            // With cmu off, UpdateRepeatIndex did not run above, so it runs now to
                            // count this root. With cmu on it already ran, and only its suffix is
                            // copied to nestedPath.
                            if (!cmu) {
                                UpdateRepeatIndex(localName);
                            } else if (cmp >= 1) {
                                nestedPath.SU("[").SU((object)cmp).SU("]");
                            }
                            // The writer type follows nestedFormat (m or R). The XML writer omits
                            // the declaration because its output is stored as a value.
                            skip = !nestedFormat.Equals(m);
                            if (!skip) {
                                nestedXmlWriter = new UPS();
                                nestedXmlWriter.N(false);
                            } else {
                                skip = !nestedFormat.Equals(R);
                                if (!skip) {
                                    nestedJsonWriter = new UPi();
                                    nestedJsonWriter.M(true);
                                }
                            }
                        }
                    }
                    // Attribute lookup order is X by indexed key, then X by plain element key
                    // while cmr is set, then cmv, then automatic naming. X hits outside a row go
                    // to list b, and cmv hits are joined for later; only the remaining cases reach
                    // a column here.
                    for (attributeIndex = 0; attributeIndex < cmo; attributeIndex++) {
                        column = null;
                        indexedKey = indexedPath + "@" + cnh.y(attributeIndex);
                        plainKey = plainPath + "@" + cnh.y(attributeIndex);
                        skip = !X.ContainsKey((object)indexedKey);
                        if (!skip) {
                            column = (string)X.s(indexedKey);
                            skip = cmq;
                            if (!skip) {
                                skip = b.ContainsKey((object)column);
                                if (!skip) {
                                    b.I(column, new UBQ<string>());
                                }
                                b.I(column).Add((object)cnh.p(attributeIndex));
                                column = null;
                            }
                        } else {
                            skip = !cmr || !X.ContainsKey((object)(elementPath + "@" + cnh.y(attributeIndex)));
                            if (!skip) {
                                column = (string)X.s(elementPath + "@" + cnh.y(attributeIndex));
                            } else {
                                skip = !cmv.ContainsKey((object)plainKey);
                                if (!skip) {
                                    column = (string)cmv.s(plainKey);
                                    skip = !cmr;
                                    if (!skip) {
                                        skip = !cmy.ContainsKey((object)column);
                                        if (!skip) {
                                            cmy.I(column).SU(valueSeparator).SU(Uni.MZ(cnh.p(attributeIndex)));
                                        } else {
                                            cmy.I(column, new Ull(Uni.MZ(cnh.p(attributeIndex))));
                                        }
                                    } else {
                                        skip = !cmq;
                                        if (!skip) {
                                            skip = !cmx.ContainsKey((object)column);
                                            if (!skip) {
                                                cmx.I(column).SU(valueSeparator).SU(Uni.MZ(cnh.p(attributeIndex)));
                                            } else {
                                                cmx.I(column, new Ull(Uni.MZ(cnh.p(attributeIndex))));
                                            }
                                        } else {
                                            skip = !cmw.ContainsKey((object)column);
                                            if (!skip) {
                                                cmw.I(column).SU(valueSeparator).SU(Uni.MZ(cnh.p(attributeIndex)));
                                            } else {
                                                cmw.I(column, new Ull(Uni.MZ(cnh.p(attributeIndex))));
                                            }
                                        }
                                    }
                                    column = null;
                                } else {
                                    // An automatic attribute column is the automatic path name +
                                    // "@" + attribute name, for example "item@id", prefixed with e
                                    // when a is set.
                                    skip = !cms || !cmq;
                                    if (!skip) {
                                        column = BuildColumnName("/") + "@" + cnh.y(attributeIndex);
                                        skip = !a || Uni.MB(e);
                                        if (!skip) {
                                            column = e + ":" + column;
                                        }
                                    }
                                }
                            }
                        }
                        skip = column == null;
                        if (!skip) {
                            // Inside a nested subtree, attributes reach only the XML writer; the
                            // JSON writer receives no attributes.
                            skip = !inNested;
                            if (!skip) {
                                skip = !nestedFormat.Equals(m);
                                if (!skip) {
                                    WriteNestedValue(nestedPath.ToString() + "@" + cnh.y(attributeIndex), Uni.MZ(cnh.p(attributeIndex)));
                                }
                            } else {
                                AppendAttribute(AddNamespacePrefix(column), Uni.MZ(cnh.p(attributeIndex)));
                            }
                        }
                    }
                } catch (Exception ex) {
                    g = ex;
                }
                // cmt is passed to d(0) here and at the end of K. K uses the same call with saved
                // lengths to restore the path builders.
                cmt.d(0);
            }
        }
        /// <summary>
        /// End-element handler. It resolves a column for the text in cmt and closes the row, cmm
        /// element or nested subtree that ends here. It then pops the path builders outside the
        /// try, so the pops still happen after an error.
        /// </summary>
        public void K(string namespaceUri, string localName, string qualifiedName, bool isEmpty) {
            string indexedPath, elementPath, column, suffix;
            UBl keys;
            string key;
            UQQ row;
            int last;
            bool skip = g == null;
            if (!skip) {
            } else {
                // Mirrors the condition under which B ran UpdateRepeatIndex, which keeps cmf equal
                // to the depth.
                skip = !cmu && !inNested;
                if (!skip) {
                    cmf--;
                }
                skip = localName.IndexOf(':') <= 0;
                if (!skip) {
                    localName = UlQ.y(localName, localName.IndexOf(':') + 1);
                }
                indexedPath = cmg.ToString();
                elementPath = cmh.ToString();
                try {
                    column = null;
                    // Text lookup order is X by indexed path, M by plain path, cmv (joined), X by
                    // plain path while cmr is set, then automatic naming. As with attributes, X
                    // and M hits outside a row are gathered in list b.
                    skip = !X.ContainsKey((object)indexedPath);
                    if (!skip) {
                        column = (string)X.s(indexedPath);
                        skip = cmq;
                        if (!skip) {
                            skip = b.ContainsKey((object)column);
                            if (!skip) {
                                b.I(column, new UBQ<string>());
                            }
                            b.I(column).Add((object)cmt.ToString());
                            column = null;
                        }
                    } else {
                        skip = !this.M.ContainsKey((object)elementPath);
                        if (!skip) {
                            column = (string)this.M.s(elementPath);
                            skip = cmq;
                            if (!skip) {
                                skip = b.ContainsKey((object)column);
                                if (!skip) {
                                    b.I(column, new UBQ<string>());
                                }
                                b.I(column).Add((object)cmt.ToString());
                                column = null;
                            }
                        } else {
                            skip = !cmv.ContainsKey((object)elementPath);
                            if (!skip) {
                                column = (string)cmv.s(elementPath);
                                skip = !cmr;
                                if (!skip) {
                                    skip = !cmy.ContainsKey((object)column);
                                    if (!skip) {
                                        cmy.I(column).SU(valueSeparator).SU(cmt.ToString());
                                    } else {
                                        cmy.I(column, new Ull(cmt.ToString()));
                                    }
                                } else {
                                    skip = !cmq;
                                    if (!skip) {
                                        skip = !cmx.ContainsKey((object)column);
                                        if (!skip) {
                                            cmx.I(column).SU(valueSeparator).SU(cmt.ToString());
                                        } else {
                                            cmx.I(column, new Ull(cmt.ToString()));
                                        }
                                    } else {
                                        skip = !cmw.ContainsKey((object)column);
                                        if (!skip) {
                                            cmw.I(column).SU(valueSeparator).SU(cmt.ToString());
                                        } else {
                                            cmw.I(column, new Ull(cmt.ToString()));
                                        }
                                    }
                                }
                                column = null;
                            } else {
                                skip = !cmr || !X.ContainsKey((object)elementPath);
                                if (!skip) {
                                    column = (string)X.s(elementPath);
                                } else {
                                    skip = !cms || !cmq;
                                    if (!skip) {
                                        // Auto-naming for text. When there is text, repeat indices
                                        // are on and the element repeats, the trailing separator and
                                        // index are cut, so "item_price_1" becomes "item_price" and
                                        // every repeat shares one column.
                                        column = BuildColumnName("/");
                                        skip = cmt.j() <= 0 || !cmu;
                                        if (!skip) {
                                            suffix = string.Concat("_", Uni.MT(cmp));
                                            skip = cmp <= 0;
                                            if (!skip) {
                                                column = UlQ.I(column, 0, column.Length - suffix.Length);
                                            }
                                        }
                                        skip = !a || Uni.MB(e);
                                        if (!skip) {
                                            column = string.Concat(e, ":", column);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // Inside a nested subtree, each element's text goes to the nested writer even
                    // when no column was found. Outside one, a column value is followed by an
                    // "xml:repeatElementOrder" entry that holds the column name.
                    skip = !inNested;
                    if (!skip) {
                        WriteNestedValue(nestedPath.ToString(), cmt.ToString());
                    } else {
                        skip = column == null;
                        if (!skip) {
                            AppendAttribute(AddNamespacePrefix(column), cmt.ToString());
                            AppendAttribute("xml:repeatElementOrder", column);
                        }
                    }
                    skip = !indexedPath.Equals(q);
                    if (!skip) {
                        skip = !u();
                        if (!skip) {
                            cmx = UPW.b(cmx);
                        }
                        keys = cmx.k();
                        while (keys.oT()) {
                            key = (string)keys.oB();
                            AppendAttribute(key, cmx.I(key).ToString());
                        }
                        cmx.Clear();
                        cmq = false;
                        skip = F.d() <= 0;
                        if (!skip) {
                            UBM<UQQ> rows = F.g();
                            try {
                                while (rows.MoveNext()) {
                                    row = rows.Current;
                                    Uni.x(E, row, false);
                                    T.Add(row);
                                }
                            } finally {
                                skip = rows == null;
                                if (!skip) {
                                    ((IDisposable)rows).Dispose();
                                }
                            }
                            F = new UBF<UQQ>();
                        } else {
                            skip = !Uni.MB(cmn) && string.Concat(q, "/*").Equals(cmn);
                            if (!skip) {
                                T.Add(E);
                            }
                        }
                        // E is replaced by v(cng, E) for the next row.
                        E = v(cng, E);
                        skip = Uni.MB(cmn);
                        if (!skip) {
                            q = UlQ.I(cmn, 0, cmn.Length - 2);
                        }
                    } else {
                        // The cmm element is closing. Its joined cmy values are written to C, and
                        // C is queued in F for the enclosing row and then replaced.
                        skip = !elementPath.Equals(cmm);
                        if (!skip) {
                            skip = !u();
                            if (!skip) {
                                cmy = UPW.b(cmy);
                            }
                            keys = cmy.k();
                            while (keys.oT()) {
                                key = (string)keys.oB();
                                AppendAttribute(key, cmy.I(key).ToString());
                            }
                            cmy.Clear();
                            cmr = false;
                            F.Add(C);
                            C = v(cng, C);
                        }
                    }
                } catch (Exception ex) {
                    g = ex;
                }
                // UlQ.E of cmh from one past the saved length is compared with localName. On a
                // mismatch, an unbalanced-tag UgQ is stored in g.
                last = cmk.E() - 1;
                skip = !UlQ.E(cmh, cmk.N(last) + 1).Equals(localName);
                if (!skip) {
                    cmh.d(cmk.N(last));
                    cmk.x(last);
                } else {
                    g = new UgQ("RSBXmlBaseFireEndElement", string.Concat("Unbalanced element tag: ", localName));
                }
                last = cmj.E() - 1;
                cmg.d(cmj.N(last));
                cmj.x(last);
                last = cml.E() - 1;
                cmi.d(cml.N(last));
                cml.x(last);
                // If WriteNestedValue just closed the subtree, inNested is false and nestedPath is
                // left as is. B resets it at the next subtree start.
                skip = !inNested;
                if (!skip) {
                    last = cnd.E() - 1;
                    skip = last < 0;
                    if (!skip) {
                        nestedPath.d(cnd.N(last));
                        cnd.x(last);
                    }
                }
                // e is cleared so a prefix from this element does not carry over to a later
                // element that has none.
                e = "";
                cmt.d(0);
            }
        }
        /// <summary>
        /// Appended to cmt as given, without the Uni.MZ step that YJ applies.
        /// </summary>
        public void GY(string name, string value) {
            bool skip = g == null;
            if (!skip) {
            } else {
                cmt.SU(value);
            }
        }
        /// <summary>
        /// This callback and the ones below it have empty bodies, so those events change no state.
        /// </summary>
        public void YC(string text) {
        }
        public void GV(int code, string text) {
        }
        public void GR(string name, string[] values) {
        }
        public void Ym(string text) {
        }
        public void YP(string text) {
        }
        public void YU(string text) {
        }
        public void Go(string name, string value) {
        }
        public void Ye(string text) {
        }
        /// <summary>
        /// Writes into C while cmr is set, otherwise into E. When u() is false, the name passes
        /// through Uni.Mk. A name with '@' after position 0 is handled piece by piece through
        /// Uni.xM, so the joining '@' is kept: "item@id" becomes Mk("item") + "@" + Mk("id").
        /// </summary>
        private void AppendAttribute(string name, string value) {
            UQQ target = E;
            string[] parts;
            Ull builder;
            int index;
            bool skip = !cmr;
            if (!skip) {
                target = C;
            }
            skip = u();
            if (!skip) {
                skip = name.IndexOf('@') <= 0;
                if (!skip) {
                    parts = Uni.xM(name, "@");
                    builder = new Ull();
                    for (index = 0; index < parts.Length; index++) {
                        builder.SU(Uni.Mk(parts[index]));
                        skip = index >= parts.Length - 1;
                        if (!skip) {
                            builder.SU("@");
                        }
                    }
                    name = builder.ToString();
                } else {
                    name = Uni.Mk(name);
                }
            }
            target.AppendAttr(name, value);
        }
        /// <summary>
        /// Sends one value to the nested writer. When the nested root itself is ending, it stores
        /// the writer's whole output in the column mapped for that root and leaves nested mode.
        /// </summary>
        private void WriteNestedValue(string path, string value) {
            // The searches start at position 1 to pass over the leading '/'. A '[' counts only
            // when it lies in the first segment, before any later '/'. The path is then rebuilt
            // from the part before it and the part from '@' (a root attribute) or from the next
            // '/'.
            int bracket = path.IndexOf('[', 1);
            int slash = path.IndexOf('/', 1);
            int at = path.IndexOf('@', 1);
            string elementPath, wildcardPath;
            bool skip = bracket <= 0 || slash >= 0 && !(bracket < slash);
            if (!skip) {
                skip = at <= 0 || !(slash < 0);
                if (!skip) {
                    path = UlQ.I(path, 0, bracket) + UlQ.y(path, at);
                } else {
                    path = UlQ.I(path, 0, bracket) + (slash > 0 ? UlQ.y(path, slash) : "");
                }
            }
            skip = !nestedFormat.Equals(m);
            if (!skip) {
                nestedXmlWriter.j(path, value);
            } else {
                skip = !nestedFormat.Equals(R);
                if (!skip) {
                    nestedJsonWriter.p(path, value, UPB.y);
                }
            }
            elementPath = cmh.ToString();
            wildcardPath = cmi.ToString();
            // Attribute values (at >= 0) never close the subtree. Text from K closes it when cmh
            // or cmi is itself a nestedElements key, which means the nested root is ending.
            skip = !cmq || !nestedElements.ContainsKey((object)elementPath) && !nestedElements.ContainsKey((object)wildcardPath) || !(at < 0);
            if (!skip) {
                skip = !nestedFormat.Equals(m);
                if (!skip) {
                    skip = !nestedElements.ContainsKey((object)elementPath);
                    if (!skip) {
                        AppendAttribute((string)nestedElements.s(elementPath), nestedXmlWriter.ToString());
                    } else {
                        AppendAttribute((string)nestedElements.s(wildcardPath), nestedXmlWriter.ToString());
                    }
                } else {
                    skip = !nestedFormat.Equals(R);
                    if (!skip) {
                        skip = !nestedElements.ContainsKey((object)elementPath);
                        if (!skip) {
                            AppendAttribute((string)nestedElements.s(elementPath), nestedJsonWriter.ToString());
                        } else {
                            AppendAttribute((string)nestedElements.s(wildcardPath), nestedJsonWriter.ToString());
                        }
                    }
                }
                inNested = false;
            }
        }
        /// <summary>
        /// Values compared with nestedFormat to choose the nested writer.
        /// </summary>
        public static string m = "xml";
        public static string R = "json";
    }
}

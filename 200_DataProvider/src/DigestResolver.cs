/*
 * Translates between XML security algorithm identifiers and short names, and supplies small string
 * helpers and sink notification for the parser subclasses built on it. Five mapping methods
 * compare the input against a fixed list of identifiers with UriEquals and write the matching
 * short name (or URI) into a caller-supplied TextBuilder. The text helpers ContainsText,
 * FormatArg, FormatArgs, Concat, SubstringFrom, SubstringRange and IndexOfFrom all reuse one
 * scratch buffer, formatBuffer, so each call overwrites the text the previous call left there.
 * Notifications go to the optional eventSink and are dropped while no sink is set.
 */
using System;
using System.Linq;

namespace DataProvider {
    internal class DigestResolver : MarkupParser {
        /// <summary>
        /// Optional receiver for NotifyEvent; both constructors leave it null until SetEventSink is
        /// called, and subclasses may clear it directly.
        /// </summary>
        protected internal ITransformSink eventSink;
        /// <summary>
        /// Scratch buffer shared by the text helpers. Each helper reloads it with Set before
        /// working, so results do not leak between calls, but calls must not overlap.
        /// </summary>
        private TextBuilder formatBuffer = new TextBuilder();
        protected internal TextBuilder valueBuffer = new TextBuilder();
        protected internal TextBuilder nameBuffer = new TextBuilder();

        public DigestResolver() : base(null, new object()) {
            eventSink = null;
        }

        public DigestResolver(object w, object aa)
            : base(w, aa) {
            eventSink = null;
        }

        /// <summary>
        /// Writes the short name of a known canonicalization or transform URI into aa. Any other
        /// value is copied into aa unchanged, so aa is always overwritten. For example, the
        /// exclusive c14n URI gives "EXC_C14N".
        /// </summary>
        public void MapCanonicalization(string w, TextBuilder aa) {
            if (UriEquals(w, "http://www.w3.org/2000/09/xmldsig#enveloped-signature")) {
                aa.Set("ENVELOPED");
            } else if (UriEquals(w, "http://www.w3.org/2000/09/xmldsig#base64")) {
                aa.Set("BASE64");
            } else if (UriEquals(w, "http://www.w3.org/TR/2001/REC-xml-c14n-20010315")) {
                aa.Set("C14N");
            } else if (UriEquals(w, "http://www.w3.org/TR/2001/REC-xml-c14n-20010315#WithComments")) {
                aa.Set("C14N_COMMENTS");
            } else if (UriEquals(w, "http://www.w3.org/2006/12/xml-c14n11")) {
                aa.Set("C14N11");
            } else if (UriEquals(w, "http://www.w3.org/2006/12/xml-c14n11#WithComments")) {
                aa.Set("C14N11_COMMENTS");
            } else if (UriEquals(w, "http://www.w3.org/2001/10/xml-exc-c14n#")) {
                aa.Set("EXC_C14N");
            } else if (UriEquals(w, "http://www.w3.org/2001/10/xml-exc-c14n#WithComments")) {
                aa.Set("EXC_C14N_COMMENTS");
            } else {
                aa.Set(w);
            }
        }

        /// <summary>
        /// Writes the short name of a known digest URI into aa, such as the xmlenc sha256 URI
        /// giving "SHA256". Unlike MapCanonicalization there is no else branch, so an unknown URI
        /// leaves aa holding whatever it held before.
        /// </summary>
        public void MapDigestMethod(string w, TextBuilder aa) {
            if (UriEquals(w, "http://www.w3.org/2000/09/xmldsig#sha1")) {
                aa.Set("SHA1");
            } else if (UriEquals(w, "http://www.w3.org/2001/04/xmldsig-more#sha224")) {
                aa.Set("SHA224");
            } else if (UriEquals(w, "http://www.w3.org/2001/04/xmlenc#sha256")) {
                aa.Set("SHA256");
            } else if (UriEquals(w, "http://www.w3.org/2001/04/xmldsig-more#sha384")) {
                aa.Set("SHA384");
            } else if (UriEquals(w, "http://www.w3.org/2001/04/xmlenc#sha512")) {
                aa.Set("SHA512");
            }
        }

        /// <summary>
        /// Same pattern as MapDigestMethod, but for the xmlenc11 MGF1 identifiers. An unknown URI
        /// leaves aa untouched.
        /// </summary>
        public void MapMgfDigest(string w, TextBuilder aa) {
            if (UriEquals(w, "http://www.w3.org/2009/xmlenc11#mgf1sha1")) {
                aa.Set("SHA1");
            } else if (UriEquals(w, "http://www.w3.org/2009/xmlenc11#mgf1sha224")) {
                aa.Set("SHA224");
            } else if (UriEquals(w, "http://www.w3.org/2009/xmlenc11#mgf1sha256")) {
                aa.Set("SHA256");
            } else if (UriEquals(w, "http://www.w3.org/2009/xmlenc11#mgf1sha384")) {
                aa.Set("SHA384");
            } else if (UriEquals(w, "http://www.w3.org/2009/xmlenc11#mgf1sha512")) {
                aa.Set("SHA512");
            }
        }

        /// <summary>
        /// Reverse lookup from a short digest name to a value in aa. "SHA256" and "SHA512" give the
        /// xmlenc URIs. A name outside the listed set leaves aa untouched.
        /// </summary>
        public void ReadNodeValue(string w, TextBuilder aa) {
            if (UriEquals(w, "SHA1")) {
                aa.Set("");
            } else if (UriEquals(w, "SHA224")) {
                aa.Set("");
            } else if (UriEquals(w, "SHA256")) {
                aa.Set("http://www.w3.org/2001/04/xmlenc#sha256");
            } else if (UriEquals(w, "SHA384")) {
                aa.Set("");
            } else if (UriEquals(w, "SHA512")) {
                aa.Set("http://www.w3.org/2001/04/xmlenc#sha512");
            } else if (UriEquals(w, "MD5")) {
                aa.Set("");
            }
        }

        /// <summary>
        /// Looks up a short signature method name. A name outside the listed set leaves aa
        /// untouched, because there is no else branch.
        /// </summary>
        public void MapSignatureMethod(string w, TextBuilder aa) {
            if (UriEquals(w, "RSA-SHA1")) {
                aa.Set("");
            } else if (UriEquals(w, "RSA-SHA224")) {
                aa.Set("");
            } else if (UriEquals(w, "RSA-SHA256")) {
                aa.Set("");
            } else if (UriEquals(w, "RSA-SHA384")) {
                aa.Set("");
            } else if (UriEquals(w, "RSA-SHA512")) {
                aa.Set("");
            } else if (UriEquals(w, "RSA-MD5")) {
                aa.Set("");
            } else if (UriEquals(w, "DSA-SHA1")) {
                aa.Set("");
            } else if (UriEquals(w, "HMAC-SHA1")) {
                aa.Set("");
            } else if (UriEquals(w, "ECDSA-SHA1")) {
                aa.Set("");
            } else if (UriEquals(w, "ECDSA-SHA224")) {
                aa.Set("");
            } else if (UriEquals(w, "ECDSA-SHA256")) {
                aa.Set("");
            } else if (UriEquals(w, "ECDSA-SHA384")) {
                aa.Set("");
            } else if (UriEquals(w, "ECDSA-SHA512")) {
                aa.Set("");
            }
        }

        /// <summary>
        /// Returns the short name of a known block-cipher URI. Each step sets ab to the negated
        /// match and takes the branch when ab is false, so the first matching URI wins.
        /// </summary>
        public string MapEncryptionAlgorithm(string w)
        {
            string aa;
            bool ab = !UriEquals(w, "http://www.w3.org/2001/04/xmlenc#tripledes-cbc");
            if (!ab)
            {
                aa = "3DES";
            }
            else
            {
                ab = !UriEquals(w, "http://www.w3.org/2001/04/xmlenc#aes128-cbc");
                if (!ab)
                {
                    aa = "AES128";
                }
                else
                {
                    ab = !UriEquals(w, "http://www.w3.org/2001/04/xmlenc#aes192-cbc");
                    if (!ab)
                    {
                        aa = "AES192";
                    }
                    else
                    {
                        ab = !UriEquals(w, "http://www.w3.org/2001/04/xmlenc#aes256-cbc");
                        if (!ab)
                        {
                            aa = "AES256";
                        }
                        else
                        {
                            ab = !UriEquals(w, "http://www.w3.org/2001/04/xmlenc#des-cbc");
                            if (!ab)
                            {
                                aa = "DES";
                            }
                            else
                            {
                                ab = !UriEquals(w, "http://www.w3.org/2009/xmlenc11#aes128-gcm");
                                if (!ab)
                                {
                                    aa = "AES128GCM";
                                }
                                else
                                {
                                    ab = !UriEquals(w, "http://www.w3.org/2009/xmlenc11#aes192-gcm");
                                    if (!ab)
                                    {
                                        aa = "AES192GCM";
                                    }
                                    else
                                    {
                                        ab = !UriEquals(w, "http://www.w3.org/2009/xmlenc11#aes256-gcm");
                                        if (!ab)
                                        {
                                            aa = "AES256GCM";
                                        }
                                        else
                                        {
                                            // Any URI that matches none of the eight listed above
                                            // also yields "3DES", so the caller cannot tell an
                                            // unknown URI from the triple-DES one.
                                            aa = "3DES";
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return aa;
        }

        /// <summary>
        /// Splits a qualified name at the first colon: aa receives the prefix and ab the local
        /// part. For example, "ds:Signature" gives index 2, so ab drops the first 3 characters to
        /// leave "Signature", and aa keeps the range from 0 to 2, which is "ds".
        /// </summary>
        public void SplitPrefix(string w, TextBuilder aa, TextBuilder ab) {
            ab.Set(w);
            aa.Set(w);
            int ac = ab.IndexOf(":");
            bool ae = ac <= 0;
            if (!ae) {
                ab.RemoveFirst(ac + 1);
                aa.KeepRange(0, ac);
            } else {
                // The index is not positive here. Zero means a leading colon, so ":x" gives an
                // empty prefix and local part "x". A negative index means no colon was found, so
                // ab keeps the whole name and aa is emptied.
                ae = !(ac == 0);
                if (!ae) {
                    ab.RemoveFirst(1);
                    aa.Clear();
                }
                else
                {
                    aa.Clear();
                }
            }
        }

        /// <summary>
        /// Clears ab, then splits w on the delimiter aa with a Tokenizer. Each token is trimmed and
        /// only non-empty ones are kept, so "a, ,b" with "," gives ["a","b"].
        /// </summary>
        public void SplitToList(string w, string aa, StringList ab) {
            TextBuilder ac = new TextBuilder();
            Tokenizer ae = new Tokenizer();
            ab.Clear();
            ae.SetSource(w, aa);
            while (ae.HasMoreTokens()) {
                ac.Set(ae.ReadToken());
                ac.Trim();
                bool af = ac.Length() <= 0;
                if (!af) {
                    ab.Add(ac.GetText());
                }
            }
        }

        /// <summary>
        /// Static, and uses its own TextBuilder, so it does not touch formatBuffer and can be
        /// called from any of the mapping methods or helpers.
        /// </summary>
        public static bool UriEquals(string w, string aa) {
            TextBuilder ab = new TextBuilder();
            ab.Set(w);
            bool ac = ab.EqualsText(aa);
            return ac;
        }

        /// <summary>
        /// Like UriEquals, but the test is TextBuilder.MatchesText instead of EqualsText, using a
        /// fresh builder per call.
        /// </summary>
        public bool MatchesString(string w, string aa) {
            TextBuilder ab = new TextBuilder();
            ab.Set(w);
            bool ac = ab.MatchesText(aa);
            return ac;
        }

        public bool ContainsText(string w, string aa) {
            this.formatBuffer.Set(w);
            bool ab = this.formatBuffer.ContainsText(aa);
            return ab;
        }

        /// <summary>
        /// Substitutes aa for "{0}" in the template w. The result is read from the shared buffer
        /// before returning.
        /// </summary>
        public string FormatArg(string w, string aa) {
            this.formatBuffer.Set(w);
            this.formatBuffer.Replace("{0}", aa);
            string ab = this.formatBuffer.GetText();
            return ab;
        }

        /// <summary>
        /// Replaces "{0}" before "{1}", so a "{1}" appearing inside aa is also replaced by ab in
        /// the second step.
        /// </summary>
        public string FormatArgs(string w, string aa, string ab) {
            this.formatBuffer.Set(w);
            this.formatBuffer.Replace("{0}", aa);
            this.formatBuffer.Replace("{1}", ab);
            string ac = this.formatBuffer.GetText();
            return ac;
        }

        public string Concat(string w, string aa) {
            this.formatBuffer.Set(w);
            this.formatBuffer.Append(aa);
            string ab = this.formatBuffer.GetText();
            return ab;
        }

        /// <summary>
        /// Returns w without its first aa characters. When aa reaches or passes the length, the
        /// buffer is cleared instead, so "abc" with 3 gives an empty result rather than a failure.
        /// </summary>
        public string SubstringFrom(string w, int aa) {
            this.formatBuffer.Set(w);
            string ab;
            bool ac = aa < this.formatBuffer.Length();
            if (!ac) {
                this.formatBuffer.Clear();
                ab = this.formatBuffer.GetText();
            } else {
                this.formatBuffer.RemoveFirst(aa);
                ab = this.formatBuffer.GetText();
            }
            return ab;
        }

        /// <summary>
        /// Passes aa and ab straight to KeepRange with no range checks here, so out-of-range values
        /// are handled, or rejected, by TextBuilder.
        /// </summary>
        public string SubstringRange(string w, int aa, int ab) {
            this.formatBuffer.Set(w);
            this.formatBuffer.KeepRange(aa, ab);
            string ac = this.formatBuffer.GetText();
            return ac;
        }

        /// <summary>
        /// Renders the integer with a separate builder, because FormatArg reloads formatBuffer and
        /// would otherwise overwrite the number before it is used.
        /// </summary>
        public string FormatInt(string w, int aa) {
            TextBuilder ab = new TextBuilder();
            ab.SetInt(aa);
            string ac = FormatArg(w, ab.GetText());
            return ac;
        }

        public int IndexOfFrom(string w, string aa, int ab) {
            this.formatBuffer.Set(w);
            int ac = this.formatBuffer.IndexOf(aa, ab);
            return ac;
        }

        /// <summary>
        /// Returns the current eventSink, which may be null. Subclasses use it to reach the sink
        /// for input and output exchanges.
        /// </summary>
        public ITransformSink GetDisableEntityEvent() {
            ITransformSink w = eventSink;
            return w;
        }

        public void SetEventSink(ITransformSink w) {
            eventSink = w;
        }

        /// <summary>
        /// Forwards the message and code to the sink; does nothing while no sink is set.
        /// </summary>
        public void NotifyEvent(string w, int aa) {
            bool ab = eventSink == null;
            if (!ab) {
                eventSink.OnEvent(w, aa);
            }
        }

        /// <summary>
        /// Code 2 marks a start and code 3 (in NotifyFailed below) a failure. Both use the same
        /// sink path as NotifyEvent.
        /// </summary>
        public void NotifyStarted(string w) {
            this.NotifyEvent(w, 2);
        }

        public void NotifyFailed(string w) {
            this.NotifyEvent(w, 3);
        }

        /// <summary>
        /// Clears w when its length equals aa; otherwise calls AppendFrom(aa) on it.
        /// </summary>
        public void SetStateIfChanged(TextBuffer w, int aa) {
            bool ab = w.Length() != aa;
            if (!ab) {
                w.Clear();
            } else {
                w.AppendFrom(aa);
            }
        }
    }
}

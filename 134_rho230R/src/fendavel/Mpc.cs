/*
 * Syntax with a DXS header and a DXE trailer around ST/SE messages, and no group level. PF reads
 * the first DXS segment: the character after the tag becomes the element separator and the last
 * character of the data becomes the terminator. It runs the parser with these and stores a version
 * that ends in "UCS". uyW validates the parsed header and uyy checks control numbers. The
 * inherited trailer builders use the DXS04 value read by uNb, and JN swaps it to the front of DXE.
 */
using System;

namespace fendavel {
    
    internal sealed class Mpc : MpJ {
        /// <summary>
        /// One parser is reused for every header read. PF prepares it through B, and uXW resets it
        /// through l.
        /// </summary>
        private MYt parser = new MYt();
        private MJD headerDefinition = new MJD();
        private MJD trailerDefinition = new MJD();
        public Mpc() {
            this.InitializeSegmentNames();
            this.InitializeDefinitions();
        }
        public override int uyV() {
            int result = 7;
            return result;
        }
        /// <summary>
        /// Defaults: '*' between elements, '~' ends a segment, '&gt;' between components, '^'
        /// between repetitions and no release character. With no release character, Mpq.j throws
        /// when a value contains a delimiter.
        /// </summary>
        public override void uNr(Mpq delimiters) {
            delimiters.R('*');
            delimiters.v('~');
            delimiters.G('>');
            delimiters.Y('^');
            delimiters.U('\0');
        }
        public override void uXW() {
            base.uXW();
            this.parser.l();
        }
        /// <summary>
        /// The interchange control number is DXS04, at index 3.
        /// </summary>
        public override string uNb(Msi segment) {
            string result = segment.KG(3);
            return result;
        }
        /// <summary>
        /// There is no group level, so the group control number is always empty.
        /// </summary>
        public override string uNV(Msi segment) {
            string result = "";
            return result;
        }
        public override string uNZ(Msi segment) {
            string result = segment.KG(1);
            return result;
        }
        public override string uNt(Msi segment) {
            string result = segment.KG(0);
            return result;
        }
        /// <summary>
        /// Only DXS headers are checked. A header needs at least six elements, and no value may
        /// exceed its definition's uyN() length; the lower bound named in the message is not tested
        /// here. DXS02 must be exactly "DX", and DXS06 must be "P" or "T". Codes 1102, 1099, 1106
        /// and 1107 tell the failures apart.
        /// </summary>
        public override void uyW(Msi segment) {
            bool isHeader = "DXS".Equals(segment.k());
            if (isHeader) {
                bool longEnough = (segment.v() >= 6);
                if (!(longEnough)) {
                    throw new MhD(1102, "Invalid segment: Missing elements in DXS or DXS too short.");
                }
                for (int index = 0; index < segment.v(); index++) {
                    Mao element = segment.O((index));
                    MJt definition = ((MJt) (element.D()));
                    if (!(definition == null)) {
                        string value = element.T();
                        if ((value).Length > definition.uyN()) {
                            string message = ("Value for field " + definition.Y() + " has length (" + (value).Length + ") outside of range [" + definition.p() + "," + definition.uyN() + "].");
                            throw new MhD(1099, message);
                        }
                    }
                }
                string code = segment.O(1).T();
                if (!(code.Equals("DX"))) {
                    throw new MhD(1106, "DXS02 should be \'DX\'.");
                }
                code = segment.O(5).T();
                if ((!(code.Equals("P"))) && (!(code.Equals("T")))) {
                    throw new MhD(1107, "DXS06 should be \'P\' or \'T\'.");
                }
            }
        }
        /// <summary>
        /// False whenever MpZ.G rejects the stored version. Otherwise it is true only when MpZ.U of
        /// the version is 402 or more.
        /// </summary>
        public override bool uXu() {
            string version = this.uyb();
            bool result;
            if (!MpZ.G(version)) {
                result = false;
            } else {
                int number = MpZ.U(version);
                result = (number >= 402);
            }
            return result;
        }
        /// <summary>
        /// data must begin with "DXS". For "DXS*...~", index 3 gives the element separator '*', and
        /// the last character gives the terminator '~'. Component and repetition separators are
        /// cleared, so the header is split only at elements.
        /// </summary>
        public override Msi PF(Mpx reader, string data) {
            bool found = data.StartsWith("DXS", System.StringComparison.Ordinal);
            if (!found) {
                throw new MhD(1003, "Did not find DXS segment");
            }
            char elementSeparator = data[3];
            Mpq delimiters = new Mpq();
            char terminator = data[(data.Length - 1)];
            // Starts from the current delimiters so the release character carries over; only the
            // separator and terminator read from the data replace theirs.
            delimiters.rV(this.T());
            delimiters.R((elementSeparator));
            delimiters.v((terminator));
            delimiters.G('\0');
            delimiters.Y('\0');
            MJD definition = this.uyu("DXS");
            // The parser is driven in this order: B, n with the delimiters, uyF with the DXS
            // definition, U with the reader and data, then uXc. After that, n() yields the parsed
            // segment.
            this.parser.B();
            this.parser.n((delimiters));
            this.parser.uyF((definition));
            this.parser.U(reader, (data));
            this.parser.uXc();
            Msi segment = this.parser.n();
            // The version is element index 2, and it is stored only when it ends in "UCS".
            // "004010UCS" loses "UCS" to become "004010", then its trailing "0" to become "00401".
            // Any other value leaves the stored version unchanged.
            if (!(segment.v() < 2)) {
                string version = segment.O(2).T();
                if (version.EndsWith("UCS", System.StringComparison.Ordinal)) {
                    version = Ghs.m(version, 0, (version.Length - 3));
                    if (version.EndsWith("0", System.StringComparison.Ordinal)) {
                        version = Ghs.m(version, 0, (version.Length - 1));
                    }
                    this.uNS(version);
                }
            }
            // The delimiters become this instance's only after parsing succeeds, and they are
            // copied in by uNQ.
            this.uNQ(delimiters);
            Msi result = segment;
            return result;
        }
        /// <summary>
        /// Only DXS and DXE have definitions; every other tag, including ST and SE, gets null.
        /// </summary>
        public override MJD uyu(string tag) {
            MJD result;
            if ("DXS".Equals(tag)) {
                result = (this.headerDefinition);
            } else if ("DXE".Equals(tag)) {
                result = (this.trailerDefinition);
            } else {
                result = null;
            }
            return result;
        }
        public override string uyZ() {
            string result = "";
            return result;
        }
        public override void uyM(Msi segment) {
            segment.G(this.uyu("DXS"));
        }
        public override void uyN(Msi segment) {
        }
        /// <summary>
        /// The base puts count in element 0 and the control number in element 1; the swap puts the
        /// control number first, matching the DXE01 and DXE02 definitions. A count of 2 with
        /// control "105" ends as "105" then 2. When uXg is false, element 1 is not written by the
        /// base before the swap.
        /// </summary>
        public override void JN(Msi header, Msi trailer, int count) {
            base.JN((header), (trailer), (count));
            string first = trailer.KG(0);
            trailer.f(0, trailer.KG(1));
            trailer.f(1, first);
        }
        /// <summary>
        /// Uses the first segment definition of the supplied definition, or only the tag "ST" when
        /// none is given. The code always goes into element 0.
        /// </summary>
        public override void JM(MJx definition, string code, Msi segment) {
            if (!(definition == null)) {
                segment.G(definition.T(0));
            } else {
                segment.e("ST");
            }
            segment.f(0, code);
        }
        /// <summary>
        /// A DXS segment needs element index 3 and an ST segment needs index 1, according to
        /// segment.x. Other tags are not checked.
        /// </summary>
        public override void uyy(Msi segment) {
            if (this.T(segment.k())) {
                if (!(segment.x(3))) {
                    throw MpZ.ge(segment.q(), "Control Number");
                }
            } else if (this.i(segment.k())) {
                if (!(segment.x(1))) {
                    throw MpZ.ge(segment.q(), "Control Number");
                }
            }
        }
        /// <summary>
        /// The tag is set as both C and e. Each element is added in order with a name, a type code,
        /// minimum length, maximum length, optional flag and description.
        /// </summary>
        private void DefineSegment(string tag, MJD definition) {
            definition.C(tag);
            definition.e(tag);
            if (MpZ.e((tag), "DXS")) {
                this.AddElement(definition, "DXS01", 3, 1, 10, false, "Communications ID");
                this.AddElement(definition, "DXS02", 1, 2, 2, false, "Functional Identifier Code");
                this.AddElement(definition, "DXS03", 3, 1, 12, false, "Version/Release/Industry Identifier Code");
                this.AddElement(definition, "DXS04", 0, 1, 5, false, "Transmission Control Number");
                this.AddElement(definition, "DXS05", 3, 1, 10, true, "Communications ID");
                this.AddElement(definition, "DXS06", 1, 1, 1, true, "Test Indicator");
            } else if (MpZ.e((tag), "DXE")) {
                this.AddElement(definition, "DXE01", 4, 1, 5, false, "Transmission Control Number");
                this.AddElement(definition, "DXE02", 4, 1, 6, false, "Number of Transaction Sets Included");
            }
        }
        private void AddElement(MJD definition, string name, int type, int minLength, int maxLength, bool optional, string description) {
            definition.e((name), type, minLength, maxLength, optional, (description));
        }
        /// <summary>
        /// Slots 1 and 4 stay empty, so the j and l tag tests compare against "".
        /// </summary>
        private void InitializeSegmentNames() {
            string[] names = new string[6];
            names[0] = "DXS";
            names[1] = "";
            names[2] = "ST";
            names[3] = "SE";
            names[4] = "";
            names[5] = "DXE";
            this.O = names;
        }
        /// <summary>
        /// Runs once, from the constructor. H() is called on each definition before DefineSegment
        /// adds its elements.
        /// </summary>
        private void InitializeDefinitions() {
            this.headerDefinition.H();
            this.trailerDefinition.H();
            this.DefineSegment("DXS", (this.headerDefinition));
            this.DefineSegment("DXE", (this.trailerDefinition));
        }
    }
}

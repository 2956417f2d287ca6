/*
 * Syntax with UNB/UNZ interchange, UNG/UNE group and UNH/UNT message envelopes, two full sets of
 * envelope definitions, and '+', ':' and '\'' as default delimiters. The numeric syntax version,
 * set through e, picks the set in uyu: values below 4 use the V3 set, and 4 or "X" use the V4 set.
 * ParseInterchangeHeader reads that version from UNB before parsing. PF either applies a leading
 * UNA advice to the delimiters or parses UNB, and uyZ writes the advice back out. Changing the
 * annotation flag through uNK rebuilds all eight definitions, because AddElement and AddComponent
 * annotate only while the flag is on.
 */
using System;

namespace fendavel {
    
    internal sealed class Mpo : MpJ {
        /// <summary>
        /// Numeric form of syntaxVersion read by uyu: 4 for "X", otherwise MpZ.U of the string.
        /// </summary>
        private int versionNumber;
        private string syntaxVersion;
        /// <summary>
        /// Written into component 3 of UNH element 1 by JM; it starts as "UN" and uXW restores that
        /// value.
        /// </summary>
        private string controllingAgency;
        private MYt parser = new MYt();
        private MJD interchangeHeaderV3 = new MJD();
        private MJD groupHeaderV3 = new MJD();
        private MJD groupTrailerV3 = new MJD();
        private MJD interchangeTrailerV3 = new MJD();
        private MJD interchangeHeaderV4 = new MJD();
        private MJD groupHeaderV4 = new MJD();
        private MJD groupTrailerV4 = new MJD();
        private MJD interchangeTrailerV4 = new MJD();
        /// <summary>
        /// e("1") sets the starting version before anything calls uyu. InitializeDefinitions builds
        /// both sets either way.
        /// </summary>
        public Mpo() {
            this.e("1");
            this.controllingAgency = "UN";
            this.parser.G(null);
            this.InitializeSegmentNames();
            this.InitializeDefinitions();
        }
        /// <summary>
        /// The version returns to "1" before base.uyt runs. That base reset calls uNK(false), which
        /// rebuilds definitions only if annotation was on.
        /// </summary>
        public override void uyt() {
            this.e("1");
            base.uyt();
            this.parser.G(null);
        }
        public override int uyV() {
            int result = 1;
            return result;
        }
        public string n() {
            string result = (this.syntaxVersion);
            return result;
        }
        /// <summary>
        /// "X" counts as version 4. Any other string goes through MpZ.U, so "3" selects the V3
        /// definitions in uyu and "4" the V4 ones.
        /// </summary>
        public void e(string version) {
            this.syntaxVersion = version;
            bool isExtended = version.Equals("X");
            if (isExtended) {
                this.versionNumber = 4;
            } else {
                this.versionNumber = MpZ.U(version);
            }
        }
        public string B() {
            string result = (this.controllingAgency);
            return result;
        }
        public void f(string agency) {
            this.controllingAgency = agency;
        }
        /// <summary>
        /// Normalises the repetition separator on the passed object first, turning a space into
        /// '\0', and then the base copies it. The caller's object is changed as well.
        /// </summary>
        protected internal override void uNQ(Mpq delimiters) {
            Mpo.SetRepetitionSeparator(delimiters, delimiters.a());
            base.uNQ((delimiters));
        }
        /// <summary>
        /// When the flag changes, all definitions are rebuilt so the Mpn.m annotations appear or
        /// disappear to match it. An unchanged flag skips the rebuild.
        /// </summary>
        public override void uNK(bool value) {
            bool unchanged = (value == this.i());
            if (!unchanged) {
                base.uNK((value));
                this.InitializeDefinitions();
            }
        }
        /// <summary>
        /// Defaults: '+' between elements, '\'' ends a segment, ':' between components, '*' between
        /// repetitions and '?' as the release character.
        /// </summary>
        public override void uNr(Mpq delimiters) {
            delimiters.R('+');
            delimiters.v('\'');
            delimiters.G(':');
            delimiters.Y('*');
            delimiters.U('?');
        }
        /// <summary>
        /// The interchange and group control numbers both sit at element index 4, which is UNB5 and
        /// UNG5 in DefineSegment.
        /// </summary>
        public override string uNb(Msi segment) {
            string result = segment.KG(4);
            return result;
        }
        public override string uNV(Msi segment) {
            string result = segment.KG(4);
            return result;
        }
        /// <summary>
        /// The message reference is element 0 of UNH.
        /// </summary>
        public override string uNZ(Msi segment) {
            string result = segment.KG(0);
            return result;
        }
        /// <summary>
        /// Returns the first component of element 1 when it has components, and otherwise the
        /// element's whole value through m().
        /// </summary>
        public override string uNt(Msi segment) {
            Mao element = segment.O(1);
            string result;
            bool hasComponents = element.f() > 0;
            if (hasComponents) {
                result = element.i(0).H();
            } else {
                result = element.m();
            }
            return result;
        }
        /// <summary>
        /// Restores version "1" and agency "UN", then runs the base reset, then resets the parser.
        /// </summary>
        public override void uXW() {
            this.e("1");
            this.controllingAgency = "UN";
            base.uXW();
            this.parser.l();
        }
        /// <summary>
        /// For UNH, this joins components 1 and 2 of element 1: "ORDERS:D:96A:UN" gives "D" + "96A"
        /// = "D96A". With exactly two components only component 1 is stored; with fewer, the
        /// version is left unchanged.
        /// </summary>
        public override void uyW(Msi segment) {
            bool isMessageHeader = "UNH".Equals(segment.k());
            if (isMessageHeader) {
                Mao element = segment.O(1);
                int count = element.f();
                if (count >= 2) {
                    Maq component = element.i(1);
                    string version = component.H();
                    if (count >= 3) {
                        component = element.i(2);
                        version += component.H();
                    }
                    this.uNS(version);
                }
            }
        }
        /// <summary>
        /// Returns the V3 definition when versionNumber is below 4 and the V4 definition otherwise;
        /// tags other than the four envelopes get null.
        /// </summary>
        public override MJD uyu(string tag) {
            MJD result;
            if ("UNB".Equals(tag)) {
                result = this.versionNumber < 4 ? (this.interchangeHeaderV3) : (this.interchangeHeaderV4);
            } else if ("UNG".Equals(tag)) {
                result = this.versionNumber < 4 ? (this.groupHeaderV3) : (this.groupHeaderV4);
            } else if ("UNE".Equals(tag)) {
                result = this.versionNumber < 4 ? (this.groupTrailerV3) : (this.groupTrailerV4);
            } else if ("UNZ".Equals(tag)) {
                result = this.versionNumber < 4 ? (this.interchangeTrailerV3) : (this.interchangeTrailerV4);
            } else {
                result = null;
            }
            return result;
        }
        /// <summary>
        /// A UNA prefix only updates the delimiters and returns null; any other data must start
        /// with UNB.
        /// </summary>
        public override Msi PF(Mpx reader, string data) {
            Msi result;
            bool hasAdvice = data.StartsWith("UNA", System.StringComparison.Ordinal);
            if (hasAdvice) {
                result = this.ApplyServiceStringAdvice((reader), (data));
            } else {
                result = this.ParseInterchangeHeader((reader), (data));
            }
            return result;
        }
        /// <summary>
        /// With the defaults this gives "UNA:+.?*'", made of the component separator, element
        /// separator, '.', release character, repetition separator and terminator. An unset
        /// repetition separator is written as a space, and an unset terminator is left off.
        /// </summary>
        public override string uyZ() {
            Mpq delimiters = this.T();
            string advice;
            char terminator;
            string result;
            advice = "UNA" + delimiters.H() + delimiters.s() + '.' + delimiters.k() + Mpo.GetRepetitionSeparator(delimiters);
            terminator = (delimiters.e());
            if ((terminator) != '\0') {
                advice = advice + terminator;
            }
            result = advice;
            return result;
        }
        public override void uyM(Msi segment) {
            segment.G(this.uyu("UNB"));
        }
        public override void uyN(Msi segment) {
            segment.G(this.uyu("UNG"));
        }
        /// <summary>
        /// Element 1 receives the code at component 0, the first version character at component 1,
        /// Ghs.m(version, 1, 4) at component 2 and the agency at component 3. The "D96A" stored by
        /// uyW splits back into "D" and "96A". A version shorter than 4 leaves component 2 unset,
        /// and an empty one leaves components 1 and 2 unset.
        /// </summary>
        public override void JM(MJx definition, string code, Msi segment) {
            string version;
            bool missing;
            if (!(definition == null)) {
                segment.G(definition.T(0));
            } else {
                segment.e("UNH");
            }
            segment.U(1, 0, code);
            version = this.uyb();
            missing = version == null || version.Length < 1;
            if (!missing) {
                segment.U(1, 1, Ghs.m(version, 0, 1));
            }
            missing = version == null || version.Length < 4;
            if (!missing) {
                segment.U(1, 2, Ghs.m(version, 1, 4));
            }
            segment.U(1, 3, this.B());
        }
        /// <summary>
        /// UNB and UNG need element 4, and UNH needs element 0, according to segment.x. Other tags
        /// are not checked.
        /// </summary>
        public override void uyy(Msi segment) {
            if (this.T(segment.k())) {
                if (!(segment.x(4))) {
                    throw MpZ.ge(segment.q(), "Control Number");
                }
            } else if (this.j(segment.k())) {
                if (!(segment.x(4))) {
                    throw MpZ.ge(segment.q(), "Control Number");
                }
            } else if (this.i(segment.k())) {
                if (!(segment.x(0))) {
                    throw MpZ.ge(segment.q(), "Control Number");
                }
            }
        }
        /// <summary>
        /// Parses the advice into the live delimiter set, then stores it again through uNQ so the
        /// space-to-'\0' rule applies. No segment is produced, so the result is null.
        /// </summary>
        private Msi ApplyServiceStringAdvice(Mpx reader, string data) {
            Mpq delimiters = this.T();
            Mpo.x(data, delimiters);
            this.uNQ((delimiters));
            Msi result = null;
            return result;
        }
        /// <summary>
        /// The syntax version is the one character after the first component separator. In
        /// "UNB+UNOC:3+...", ':' sits at index 8, so "3" is taken. e must run before uyu("UNB"), so
        /// the parser receives the matching V3 or V4 definition.
        /// </summary>
        private Msi ParseInterchangeHeader(Mpx reader, string data) {
            char separator;
            int position;
            Msi segment;
            bool found = data.StartsWith("UNB", System.StringComparison.Ordinal);
            if (!(found)) {
                throw new MhD(1099, "Could not locate UNB segment. Make sure the Encoding set matches the document encoding.");
            }
            separator = this.T().H();
            position = data.IndexOf(separator);
            this.e(Ghs.m(data, (position + 1), ((position + 2))));
            this.parser.B();
            this.parser.n(this.T());
            this.parser.uyF(this.uyu("UNB"));
            this.parser.U(reader, (data));
            this.parser.uXc();
            segment = this.parser.n();
            return segment;
        }
        /// <summary>
        /// Builds on the base definition. It adds optional components to the first three UNB
        /// composites and reconfigures the date component (composite 3, component 0) of UNB and UNG
        /// with p(8) and R(8), replacing its 6-to-6 setup. UNE and UNZ stay as the base defines
        /// them.
        /// </summary>
        private void DefineVersion4Segment(string tag, MJD definition) {
            this.DefineSegment((tag), definition);
            MaE composite;
            MJt element;
            if ("UNB".Equals(tag)) {
                composite = definition.H(0);
                this.AddComponent(composite, 1, 1, 6, true, "Service code list directory version number");
                this.AddComponent(composite, 3, 1, 3, true, "Character encoding, coded");
                composite = definition.H(1);
                this.AddComponent(composite, 3, 1, 35, true, "Interchange sender internal identification");
                this.AddComponent(composite, 3, 1, 35, true, "Interchange sender internal sub-identification");
                composite = definition.H(2);
                this.AddComponent(composite, 3, 1, 35, true, "Interchange recipient internal identification");
                this.AddComponent(composite, 3, 1, 35, true, "Interchange recipient internal sub-identification");
                composite = definition.H(3);
                element = ((MJt) (composite.D(0)));
                element.p(8);
                element.R(8);
            } else if ("UNG".Equals(tag)) {
                composite = definition.H(3);
                element = ((MJt) (composite.D(0)));
                element.p(8);
                element.R(8);
            }
        }
        /// <summary>
        /// V3 adds one routing component to the UNB sender and recipient composites; the other tags
        /// stay as the base defines them.
        /// </summary>
        private void DefineVersion3Segment(string tag, MJD definition) {
            this.DefineSegment((tag), definition);
            MaE composite;
            if ("UNB".Equals(tag)) {
                composite = definition.H(1);
                this.AddComponent(composite, 3, 1, 14, true, "Address for reverse routing");
                composite = definition.H(2);
                this.AddComponent(composite, 3, 1, 14, true, "Routing address");
            }
        }
        /// <summary>
        /// H(i) fetches the i-th element added, so the order of the e and AddElement calls fixes
        /// the indices: UNB6 is H(5) and UNG7 is H(6). Each composite's components must be added
        /// after definition.e creates it.
        /// </summary>
        private void DefineSegment(string tag, MJD definition) {
            definition.C(tag);
            definition.e(tag);
            MaE composite;
            if ("UNB".Equals(tag)) {
                definition.e("UNB1", false, "SYNTAX IDENTIFIER");
                composite = definition.H(0);
                this.AddComponent(composite, 1, 4, 4, false, "Syntax identifier");
                this.AddComponent(composite, 3, 1, 1, false, "Syntax version number");
                definition.e("UNB2", false, "INTERCHANGE SENDER");
                composite = definition.H(1);
                this.AddComponent(composite, 3, 1, 35, false, "Interchange sender identification");
                this.AddComponent(composite, 3, 1, 4, true, "Identification code qualifier");
                definition.e("UNB3", false, "INTERCHANGE RECIPIENT");
                composite = definition.H(2);
                this.AddComponent(composite, 3, 1, 35, false, "Interchange recipient identification");
                this.AddComponent(composite, 3, 1, 4, true, "Identification code qualifier");
                definition.e("UNB4", false, "DATE AND TIME OF PREPARATION");
                composite = definition.H(3);
                this.AddComponent(composite, 5, 6, 6, false, "Date");
                this.AddComponent(composite, 6, 4, 4, false, "Time");
                this.AddElement(definition, "UNB5", 3, 1, 35, false, "Interchange control reference");
                definition.e("UNB6", true, "RECIPIENT\'S REFERENCE/PASSWORD DETAILS");
                composite = definition.H(5);
                this.AddComponent(composite, 3, 1, 14, true, "Recipient reference/password");
                this.AddComponent(composite, 3, 2, 2, true, "Recipient reference/password qualifier");
                this.AddElement(definition, "UNB7", 3, 1, 14, true, "Application reference");
                this.AddElement(definition, "UNB8", 3, 0, 1, true, "Processing priority code");
                this.AddElement(definition, "UNB9", 4, 0, 1, true, "Acknowledgement request");
                this.AddElement(definition, "UNB10", 3, 0, 35, true, "Interchange agreement identifier");
                this.AddElement(definition, "UNB11", 4, 0, 1, true, "Test indicator");
            } else if ("UNG".Equals(tag)) {
                this.AddElement(definition, "UNG1", 3, 1, 6, false, "Message group identification");
                definition.e("UNG2", false, "APPLICATION SENDER IDENTIFICATION");
                composite = definition.H(1);
                this.AddComponent(composite, 3, 1, 35, false, "Application sender identification");
                this.AddComponent(composite, 3, 1, 4, true, "Identification code qualifier");
                definition.e("UNG3", false, "APPLICATION RECIPIENT IDENTIFICATION");
                composite = definition.H(2);
                this.AddComponent(composite, 3, 1, 35, false, "Application recipient identification");
                this.AddComponent(composite, 3, 1, 4, true, "Identification code qualifier");
                definition.e("UNG4", false, "DATE AND TIME OF PREPARATION");
                composite = definition.H(3);
                this.AddComponent(composite, 5, 6, 6, false, "Date");
                this.AddComponent(composite, 6, 4, 4, false, "Time");
                this.AddElement(definition, "UNG5", 3, 1, 14, false, "Group reference number");
                this.AddElement(definition, "UNG6", 3, 1, 3, true, "Controlling agency, coded");
                definition.e("UNG7", true, "MESSAGE VERSION");
                composite = definition.H(6);
                this.AddComponent(composite, 3, 1, 3, false, "Message version number");
                this.AddComponent(composite, 3, 1, 3, false, "Message release number");
                this.AddComponent(composite, 3, 1, 6, true, "Association assigned code");
                this.AddElement(definition, "UNG8", 3, 1, 14, true, "Application password");
            } else if ("UNE".Equals(tag)) {
                this.AddElement(definition, "UNE1", 4, 1, 6, false, "Group control count");
                this.AddElement(definition, "UNE2", 3, 1, 14, false, "Group reference number");
            } else if ("UNZ".Equals(tag)) {
                this.AddElement(definition, "UNZ1", 4, 1, 6, false, "Interchange control count");
                this.AddElement(definition, "UNZ2", 3, 1, 14, false, "Interchange control reference");
            }
        }
        /// <summary>
        /// Annotation reads the last element through f() - 1, so it must come straight after the
        /// add.
        /// </summary>
        private void AddElement(MJD definition, string name, int type, int minLength, int maxLength, bool optional, string description) {
            definition.e((name), type, minLength, maxLength, optional, (description));
            if (this.i()) {
                Mpn.m(1, ((MJt) (definition.f(definition.f() - 1))), (description));
            }
        }
        /// <summary>
        /// Same rule as AddElement: the newest component is found through s() - 1.
        /// </summary>
        private void AddComponent(MaE composite, int type, int minLength, int maxLength, bool optional, string description) {
            composite.w(type, minLength, maxLength, optional, (description));
            if (this.i()) {
                Mpn.m(1, ((MJt) (composite.D(composite.s() - 1))), (description));
            }
        }
        private void InitializeSegmentNames() {
            string[] names = new string[6];
            names[0] = "UNB";
            names[1] = "UNG";
            names[2] = "UNH";
            names[3] = "UNT";
            names[4] = "UNE";
            names[5] = "UNZ";
            this.O = names;
        }
        /// <summary>
        /// H() is called on all eight definitions before they are rebuilt, and uNK calls this again
        /// whenever the flag changes.
        /// </summary>
        private void InitializeDefinitions() {
            this.interchangeHeaderV3.H();
            this.groupHeaderV3.H();
            this.groupTrailerV3.H();
            this.interchangeTrailerV3.H();
            this.interchangeHeaderV4.H();
            this.groupHeaderV4.H();
            this.groupTrailerV4.H();
            this.interchangeTrailerV4.H();
            this.DefineVersion3Segment("UNB", (this.interchangeHeaderV3));
            this.DefineVersion3Segment("UNG", (this.groupHeaderV3));
            this.DefineVersion3Segment("UNE", (this.groupTrailerV3));
            this.DefineVersion3Segment("UNZ", (this.interchangeTrailerV3));
            this.DefineVersion4Segment("UNB", (this.interchangeHeaderV4));
            this.DefineVersion4Segment("UNG", (this.groupHeaderV4));
            this.DefineVersion4Segment("UNE", (this.groupTrailerV4));
            this.DefineVersion4Segment("UNZ", (this.interchangeTrailerV4));
        }
        /// <summary>
        /// Maps '\0' to a space so the repetition position in a UNA advice is always filled.
        /// </summary>
        private static char GetRepetitionSeparator(Mpq delimiters) {
            char result = (((delimiters.a()) == 0) ? (' ') : (delimiters.a()));
            return result;
        }
        /// <summary>
        /// Inverse of GetRepetitionSeparator: a space is stored as '\0', meaning no repetition
        /// separator.
        /// </summary>
        private static void SetRepetitionSeparator(Mpq delimiters, char value) {
            if ((value) != ' ') {
                delimiters.Y(value);
            } else {
                delimiters.Y('\0');
            }
        }
        /// <summary>
        /// Reads the advice by position: 3 is the component separator, 4 the element separator, 5
        /// is skipped, 6 is the release character, 7 the repetition separator and 8 the optional
        /// terminator. "UNA:+.? '" gives ':', '+', '?', no repetition separator and '\''. Advice
        /// shorter than eight characters throws IndexOutOfRangeException. CR or LF at position 8
        /// counts as no terminator.
        /// </summary>
        public static void x(string advice, Mpq delimiters) {
            int position = 3;
            delimiters.G(advice[position++]);
            delimiters.R(advice[position++]);
            position++;
            delimiters.U(advice[position++]);
            Mpo.SetRepetitionSeparator((delimiters), (advice[position++]));
            char terminator = '\0';
            if (advice.Length > position) {
                terminator = advice[position];
                bool isTerminator = ((terminator) != '\r') && ((terminator) != '\n');
                if (!isTerminator) {
                    terminator = '\0';
                }
            }
            delimiters.v((terminator));
        }
    }
}

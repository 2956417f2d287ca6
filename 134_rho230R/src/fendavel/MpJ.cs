/*
 * Abstract base for one interchange syntax. It owns a delimiter set, a version string, a namespace
 * string, an annotation flag and the six-slot tag table O, which subclasses fill. Subclasses
 * supply default delimiters through uNr, header parsing through PF, header checks through uyW and
 * envelope definitions through uyu. The base uses these to build trailers in JN, Jy and yt: the
 * count goes into element 0 and, when uXg allows it, the control number read from the matching
 * header goes into element 1. The static helpers m, Y and s write one element value with padding
 * and escaping.
 */
using System;
using System.Text;

namespace fendavel {
    
    internal abstract class MpJ : EMp {
        /// <summary>
        /// The delimiter set this syntax owns. uNQ copies values into it, and T hands out this same
        /// instance, so changes made through T() land here.
        /// </summary>
        private Mpq delimiters = new Mpq();
        private string version = "";
        /// <summary>
        /// Subclasses fill all six slots. The trailer builders read slot 5 (JN), slot 4 (Jy) and
        /// slot 3 (yt), and an empty string marks a level the syntax lacks, as Mpc does for slots 1
        /// and 4.
        /// </summary>
        protected internal string[] O;
        private string namespaceUri;
        private bool annotateElements;
        public abstract int uyV();
        public abstract void uNr(Mpq delimiters);
        public abstract string uNt(Msi segment);
        public abstract string uNb(Msi segment);
        public abstract string uNV(Msi segment);
        public abstract string uNZ(Msi segment);
        public abstract void uyW(Msi segment);
        public abstract Msi PF(Mpx reader, string data);
        public abstract MJD uyu(string tag);
        public abstract string uyZ();
        public abstract void uyM(Msi segment);
        public abstract void uyN(Msi segment);
        public abstract void JM(MJx definition, string code, Msi segment);
        public abstract void uyy(Msi segment);
        /// <summary>
        /// uNr is virtual, so the subclass override runs here before the subclass constructor body
        /// does. The overrides shown only write to the argument they receive.
        /// </summary>
        public MpJ() {
            this.uNr((this.delimiters));
            this.namespaceUri = "http://www.edi-vendor.example";
            this.annotateElements = false;
        }
        /// <summary>
        /// Restores the subclass default delimiters, clears the version and restores the namespace
        /// value. The flag is reset through virtual uNK so a subclass can react; Mpo rebuilds its
        /// definitions when the flag was on.
        /// </summary>
        public virtual void uyt() {
            this.uNr((this.delimiters));
            this.version = "";
            this.namespaceUri = "http://www.edi-vendor.example";
            this.uNK(false);
        }
        /// <summary>
        /// Returns the O array itself, not a copy, so a caller writing into it changes this
        /// instance's tags.
        /// </summary>
        public string[] q() {
            string[] result = (this.O);
            return result;
        }
        public virtual string uyb() {
            string result = (this.version);
            return result;
        }
        protected internal virtual void uNS(string value) {
            this.version = value;
        }
        public Mpq T() {
            Mpq result = (this.delimiters);
            return result;
        }
        /// <summary>
        /// Copies every delimiter from value through rV instead of keeping the reference, so later
        /// changes to value do not reach this instance.
        /// </summary>
        protected internal virtual void uNQ(Mpq value) {
            this.delimiters.rV((value));
        }
        public string j() {
            string result = (this.namespaceUri);
            return result;
        }
        public void q(string value) {
            this.namespaceUri = value;
            return ;
        }
        public bool i() {
            bool result = (this.annotateElements);
            return result;
        }
        public virtual void uNK(bool value) {
            this.annotateElements = value;
        }
        /// <summary>
        /// T, j, i, Y, l and U with a string argument each compare tag, through MpZ.e, against
        /// slots 0, 1, 2, 3, 4 and 5 of O respectively.
        /// </summary>
        public bool T(string tag) {
            bool result = MpZ.e((this.Y()), (tag));
            return result;
        }
        public bool j(string tag) {
            bool result = MpZ.e((this.l()), (tag));
            return result;
        }
        public bool i(string tag) {
            bool result = MpZ.e((this.U()), (tag));
            return result;
        }
        public bool Y(string tag) {
            bool result = MpZ.e((this.k()), (tag));
            return result;
        }
        public bool l(string tag) {
            bool result = MpZ.e((this.p()), (tag));
            return result;
        }
        public bool U(string tag) {
            bool result = MpZ.e((this.w()), (tag));
            return result;
        }
        /// <summary>
        /// Y, l, U, k, p and w without arguments return slots 0 to 5 of O. The subclass must have
        /// set O before any of them is called.
        /// </summary>
        public string Y() {
            string result = this.O[0];
            return result;
        }
        public string l() {
            string result = this.O[1];
            return result;
        }
        public string U() {
            string result = this.O[2];
            return result;
        }
        public string k() {
            string result = this.O[3];
            return result;
        }
        public string p() {
            string result = this.O[4];
            return result;
        }
        public string w() {
            string result = this.O[5];
            return result;
        }
        /// <summary>
        /// Same reset as uyt. Mpc and Mpo override this one to reset their parser as well.
        /// </summary>
        public virtual void uXW() {
            this.uNr((this.delimiters));
            this.version = "";
            this.namespaceUri = "http://www.edi-vendor.example";
            this.uNK(false);
        }
        public virtual string uyX(Msi segment) {
            string result = segment.KG(1);
            return result;
        }
        /// <summary>
        /// These flags default to true, uyg to false, uXF to -1 and uXJ to null, until a subclass
        /// overrides them. The trailer builders read uXg to decide whether element 1 receives the
        /// control number.
        /// </summary>
        public virtual bool uXu() {
            bool result = true;
            return result;
        }
        public virtual bool uXM() {
            bool result = true;
            return result;
        }
        public virtual bool uXN() {
            bool result = true;
            return result;
        }
        public virtual bool uXy() {
            bool result = true;
            return result;
        }
        public virtual bool uXX() {
            bool result = true;
            return result;
        }
        public virtual bool uyg(Msi segment) {
            bool result = false;
            return result;
        }
        public virtual bool uXg() {
            bool result = true;
            return result;
        }
        public virtual int uXF() {
            int result = -1;
            return result;
        }
        public virtual MpJ uXJ() {
            MpJ result = null;
            return result;
        }
        /// <summary>
        /// Builds the slot 5 trailer. It takes its definition from uyu, puts count in element 0 and
        /// puts uNb(header) in element 1. For example, a count of 3 and a header control number
        /// "42" give elements 3 and "42".
        /// </summary>
        public virtual void JN(Msi header, Msi trailer, int count) {
            trailer.G(this.uyu(this.O[5]));
            string controlNumber = this.uNb(header);
            trailer.s(0, count);
            if (this.uXg()) {
                trailer.f(1, controlNumber);
            }
            return ;
        }
        /// <summary>
        /// Same shape for the slot 4 trailer, with uNV supplying the control number.
        /// </summary>
        public virtual void Jy(Msi header, Msi trailer, int count) {
            trailer.G(this.uyu(this.O[4]));
            string controlNumber = this.uNV(header);
            trailer.s(0, count);
            if (this.uXg()) {
                trailer.f(1, controlNumber);
            }
            return ;
        }
        /// <summary>
        /// Looks up slot 3 in the supplied definition through Y. When definition is null or has no
        /// such entry, the trailer gets only its tag through e(O[3]). The control number comes from
        /// uNZ.
        /// </summary>
        public virtual void yt(MJx definition, Msi header, Msi trailer, int count) {
            bool found = false;
            MJD segmentDefinition;
            string controlNumber;
            bool hasDefinition = (!(definition == null));
            if (hasDefinition) {
                segmentDefinition = definition.Y(this.O[3]);
                if (!(segmentDefinition == null)) {
                    trailer.G(segmentDefinition);
                    found = true;
                }
            }
            if (!(found)) {
                trailer.e(this.O[3]);
            }
            controlNumber = this.uNZ(header);
            trailer.s(0, count);
            if (this.uXg()) {
                trailer.f(1, controlNumber);
            }
            return ;
        }
        /// <summary>
        /// Returns the padding needed to reach element.p() characters. It is negative when value is
        /// longer: p() 5 with "1234567" gives -2, which s treats as nothing to add.
        /// </summary>
        public static int Y(MJt element, string value) {
            int padding = (element.p() - (value.Length));
            return padding;
        }
        /// <summary>
        /// With no element definition, the value is only escaped through delimiters.j. Otherwise
        /// R() selects the form: code 3 escapes and then right-pads with spaces, code 1 appends
        /// without escaping and right-pads with spaces, code 4 left-pads with zeros, and any other
        /// code appends the value unchanged.
        /// </summary>
        public static void m(MJt element, string value, Mpq delimiters, StringBuilder output) {
            string text;
            bool hasElement = (!(element == null));
            if (!(hasElement)) {
                delimiters.j((value), output);
            } else {
                text = value;
                switch (element.R()) {
                    case 3 : 
                        delimiters.j((text), output);
                        MpJ.s(MpJ.Y(element, (value)), ' ', output);
                        break;
                    case 1 : 
                        output.Append((text));
                        MpJ.s(MpJ.Y(element, (value)), ' ', output);
                        break;
                    case 4 : 
                        // Traced for p() 5: "42" gives "00042". For "-42", the padding is measured
                        // on the signed value (2), and one more zero is added after Ghs.ys(text,
                        // 1) drops the sign. That yields "-00042": the zeros and digits reach p()
                        // and the sign sits on top.
                        if ((text).StartsWith("-", System.StringComparison.Ordinal)) {
                            output.Append('-');
                            text = Ghs.ys((text), 1);
                            MpJ.s((MpJ.Y(element, (value)) + 1), '0', output);
                            output.Append((text));
                        } else {
                            MpJ.s(MpJ.Y(element, (value)), '0', output);
                            output.Append((text));
                        }
                        break;
                    default : 
                        output.Append((text));
                        break;
                }
            }
        }
        /// <summary>
        /// Appends character count times. A zero or negative count appends nothing, because the
        /// post-decrement test fails at once.
        /// </summary>
        public static void s(int count, char character, StringBuilder output) {
            while ((count--) > 0) {
                output.Append(character);
            }
            return ;
        }
    }
}

/*
 * Holds the seven delimiter characters of a syntax, each '\0' when unset, with getters, setters
 * and membership tests used to split and escape values. The tag separator falls back to the
 * element separator. When no terminator is set, f also treats CR and LF as terminators. j writes a
 * value with the release character before each delimiter, rV copies a whole set, and m reports
 * whether none of the seven is set.
 */
using System.Text;

namespace fendavel {
    internal sealed class Mpq : EMp {
        private char segmentTerminator;
        private char elementSeparator;
        private char componentSeparator;
        private char subComponentSeparator;
        private char repetitionSeparator;
        private char releaseCharacter;
        private char tagSeparator;
        /// <summary>
        /// Every delimiter starts unset, so m() is true until a setter runs.
        /// </summary>
        public Mpq() {
            this.segmentTerminator = '\0';
            this.elementSeparator = '\0';
            this.componentSeparator = '\0';
            this.subComponentSeparator = '\0';
            this.repetitionSeparator = '\0';
            this.releaseCharacter = '\0';
            this.tagSeparator = '\0';
        }
        public char k() {
            char value = (this.releaseCharacter);
            return value;
        }
        public void U(char value) {
            this.releaseCharacter = value;
            return ;
        }
        public char a() {
            char value = (this.repetitionSeparator);
            return value;
        }
        public void Y(char value) {
            this.repetitionSeparator = value;
            return ;
        }
        public char H() {
            char value = (this.componentSeparator);
            return value;
        }
        public void G(char value) {
            this.componentSeparator = value;
            return ;
        }
        public char D() {
            char value = (this.subComponentSeparator);
            return value;
        }
        public void j(char value) {
            this.subComponentSeparator = value;
            return ;
        }
        public char s() {
            char value = (this.elementSeparator);
            return value;
        }
        public void R(char value) {
            this.elementSeparator = value;
            return ;
        }
        public char e() {
            char value = (this.segmentTerminator);
            return value;
        }
        public void v(char value) {
            this.segmentTerminator = value;
            return ;
        }
        /// <summary>
        /// Falls back to the element separator while the tag separator is '\0'.
        /// </summary>
        public char i() {
            char value = (((this.tagSeparator) == 0) ? (this.s()) : (this.tagSeparator));
            return value;
        }
        public void C(char value) {
            this.tagSeparator = value;
            return ;
        }
        /// <summary>
        /// True for the terminator (including the CR/LF fallback), the element separator, the
        /// repetition separator or the tag separator.
        /// </summary>
        public bool q(char value) {
            bool result = (this.f((value)) || ((value) == (this.s())) || ((value) == (this.a())) || ((value) == (this.i())));
            return result;
        }
        public bool m() {
            bool empty = (((((((this.segmentTerminator) == 0) && ((this.elementSeparator) == 0)) && ((this.componentSeparator) == 0)) && ((this.subComponentSeparator) == 0)) && ((this.repetitionSeparator) == 0)) && ((this.releaseCharacter) == 0)) && ((this.tagSeparator) == 0);
            return empty;
        }
        /// <summary>
        /// T adds the component separator to q, and n adds the subcomponent separator to T.
        /// </summary>
        public bool T(char value) {
            bool result = (this.k((value)) || this.q((value)));
            return result;
        }
        public bool n(char value) {
            bool result = (this.H((value)) || this.T((value)));
            return result;
        }
        /// <summary>
        /// With no terminator set, '\r' and '\n' both test true; once '~' is set, only '~' does.
        /// </summary>
        public bool f(char value) {
            bool result = ((value) == (this.e()) || ((((this.e()) == 0) && ((((value) == '\r') || ((value) == '\n')))) ));
            return result;
        }
        public bool s(char value) {
            bool result = ((value) == (this.k()));
            return result;
        }
        public bool k(char value) {
            bool result = ((value) == (this.H()));
            return result;
        }
        public bool H(char value) {
            bool result = ((value) == (this.D()));
            return result;
        }
        /// <summary>
        /// Tests every delimiter, including the release character, but without the CR/LF fallback.
        /// Unset delimiters are '\0', so a '\0' inside a value matches too.
        /// </summary>
        public bool i(char value) {
            bool result = ((value) == (this.e()) || ((value) == (this.s())) || ((value) == (this.a())) || ((value) == (this.k())) || ((value) == (this.H())) || ((value) == (this.D())) || ((value) == (this.i())));
            return result;
        }
        /// <summary>
        /// With release '?' and element separator '+', "A+B" becomes "A?+B" and "50?" becomes
        /// "50??". If a delimiter appears and no release character is set, it throws 1099 after
        /// part of the value may already be written. A null value writes nothing.
        /// </summary>
        public void j(string value, StringBuilder output) {
            if (!(value == null)) {
                int length = value.Length;
                for (int index = 0; index < length; index++) {
                    char current = value[(index)];
                    bool isDelimiter = this.i((current));
                    if (isDelimiter) {
                        bool noRelease = ((this.k()) == '\0');
                        if (noRelease) {
                            string message = ("A delimiter is present in the document (" + current + "), but no release character has been set, or this standard does not support it. If the standard allows for a release character, define it, or remove the delimiter (" + current + ") from the values to translate this document.");
                            throw new MhD(1099, message);
                        }
                        output.Append(this.k());
                    }
                    output.Append(current);
                }
            }
            return ;
        }
        /// <summary>
        /// Copies the base state through base.rV, then all seven characters.
        /// </summary>
        public void rV(Mpq other) {
            base.rV((other));
            this.segmentTerminator = other.segmentTerminator;
            this.elementSeparator = other.elementSeparator;
            this.componentSeparator = other.componentSeparator;
            this.subComponentSeparator = other.subComponentSeparator;
            this.repetitionSeparator = other.repetitionSeparator;
            this.releaseCharacter = other.releaseCharacter;
            this.tagSeparator = other.tagSeparator;
            return ;
        }
    }
}

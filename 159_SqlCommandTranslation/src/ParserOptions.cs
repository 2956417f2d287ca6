/*
 * Stores seven boolean options, along with a text, a name array and a string-keyed table. The
 * parameterless constructor passes true for all seven options. Field initializers run before the
 * constructor body, so the arguments always replace the initializer defaults, and the keys table
 * is created in the body.
 */
namespace SqlCommandTranslation {
    internal class ParserOptions {
        private TypedHashtable<string, StringKey> keys;
        public ParserOptions() : this(true, true, true, true, true, true, true) {
        }

        private string text = "";
        private string[] names = new string[0];
        private bool option1 = true;
        private bool option2 = true;
        private bool option3 = true;
        private bool option4 = true;
        private bool option5 = true;
        private bool option6 = true;
        private bool option7 = true;
        public ParserOptions(bool a, bool b, bool c, bool d, bool f, bool g, bool h) {
            keys = new TypedHashtable<string, StringKey>();
            option1 = a;
            option2 = b;
            option3 = c;
            option4 = d;
            option5 = f;
            option6 = g;
            option7 = h;
        }
    }
}

/*
 * Implements ASCII: returns the numeric code of the first character of the text, 0 for empty text,
 * or null for a null argument; for example, "Abc" gives 65.
 */
namespace draleRex {

    // ASCII()
    internal class AsciiFunction : Py
    {
        public AsciiFunction() : base("ASCII", 11, 1, 1)
        {
        }

        public override object Kc(object[] args)
        {
            this.b(args);

            if (args[0] == null) {
                return null;
            }

            string text = Py.t.g(args[0], "\0");
            int code;

            if (text.Length <= 0) {
                code = 0;
            }
            else {
                code = text[0];
            }

            return code;
        }

    }

}

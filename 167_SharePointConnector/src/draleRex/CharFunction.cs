/*
 * Implements CHAR: turns a code from 0 to 255 into a one-character string, so 65 gives "A"; null,
 * -1 or any code outside that range gives null.
 */
namespace draleRex {

    // CHAR()
    internal class CharFunction : Py
    {
        public CharFunction() : base("CHAR", 16, 1, 1)
        {
        }

        public override object Kc(object[] args)
        {
            this.b(args);

            if (args[0] == null) {
                return null;
            }

            int code = Py.t.m(args[0], -1);

            if (code < 0 || code > 255) {
                return null;
            }

            return ((char)code).ToString();
        }

    }

}

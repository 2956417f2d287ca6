/*
 * Implements CHAR_LENGTH: a string argument gives its Length, so "abc" gives 3; anything else,
 * including null, goes to a new RiE.
 */
namespace draleRex {

    // CHAR_LENGTH()
    internal class CharLengthFunction : Py
    {
        public CharLengthFunction() : base("CHAR_LENGTH", 8, 1, 1)
        {
        }

        public override object Kc(object[] args)
        {
            this.b(args);

            if (args[0] is string) {
                return ((string)args[0]).Length;
            }

            RiE fallback = new RiE();
            return fallback.Kc(args);
        }

    }

}

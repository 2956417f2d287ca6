/*
 * Implements CONTAINS: a null first argument gives false at once, and a missing or null second
 * argument throws. Otherwise the result is 1 when the second text occurs in the first and 0 when
 * it does not.
 */
namespace draleRex {

    // CONTAINS()
    internal class ContainsFunction : Py
    {
        public ContainsFunction() : base("CONTAINS", 11, 1, 3)
        {
        }

        public override object Kc(object[] args)
        {
            this.b(args);

            if (args[0] == null) {
                return false;
            }

            if (args.Length < 2 || args[1] == null) {
                throw RCQ.m("Function", RCQ.H("The parameter is not a valid value.", new object[0]), new object[0]);
            }

            int found;
            // string.IndexOf(string) compares using the current culture, and an empty search text
            // is found at index 0, which gives 1.
            if (Py.t.g(args[0], null).IndexOf(Py.t.g(args[1], null)) < 0) {
                found = 0;
            }
            else {
                found = 1;
            }

            return found;
        }

    }

}

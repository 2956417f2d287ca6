/*
 * Implements CONCAT: each argument is read through Py.t.g with "" as its second argument, and the
 * resulting array goes to LE.Oh with a "" first argument.
 */
namespace draleRex {

    // CONCAT()
    internal class ConcatFunction : Py
    {
        public ConcatFunction() : base("CONCAT", 16, 1, -1)
        {
        }

        public override object Kc(object[] args)
        {
            this.b(args);
            string[] parts = new string[args.Length];

            for (int i = 0; i < args.Length; i++) {
                parts[i] = Py.t.g(args[i], "");
            }

            return LE.Oh("", parts);
        }

    }

}

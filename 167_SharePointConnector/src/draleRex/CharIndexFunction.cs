/*
 * Implements CHARINDEX: the second argument is the text searched, the first is the search term,
 * and an optional third argument is sent after the term; a null first or second argument gives
 * null. One static CEB instance, shared by every CharIndexFunction, runs the search through OD,
 * and its string answer is passed to Py.t.m with -1 before it is returned.
 */
namespace draleRex {

    //CHARINDEX()
    internal class CharIndexFunction : Py
    {
        private static CEB finder = new CEB();

        public CharIndexFunction() : base("CHARINDEX", 11, 2, 3)
        {
        }

        public override object Kc(object[] args)
        {
            this.b(args);

            if (args[0] == null || args[1] == null) {
                return null;
            }

            string position;

            if (args.Length == 2) {
                string text = Py.t.g(args[1], null);
                string[] searchArgs = new string[] { Py.t.g(args[0], null) };
                position = CharIndexFunction.finder.OD(text, searchArgs);
            }
            else {
                string text = Py.t.g(args[1], null);
                string[] searchArgs = new string[] { Py.t.g(args[0], null), Py.t.g(args[2], null) };
                position = CharIndexFunction.finder.OD(text, searchArgs);
            }

            return Py.t.m(position, -1);
        }

    }

}

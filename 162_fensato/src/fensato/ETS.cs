/*
 * Reads a number through qi() and then a text through EIJ.r from the given EJW, in that order. V
 * and a return the two values.
 */
namespace fensato
{
    internal sealed class ETS : global::fensato.EJd
    {
        private int _number;
        private string _text;
        public ETS(global::fensato.Edy conn, global::fensato.EJW cribble) : base(conn)
        {
            _number = cribble.qi();
            _text = global::fensato.EIJ.r(cribble);
        }
        public int V()
        {
            return _number;
        }
        public string a()
        {
            return _text;
        }
    }
}

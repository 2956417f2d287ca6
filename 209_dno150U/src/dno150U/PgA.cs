/*
 * Holds seven string fields and a PeT<PgA> of the same type, which Initialize sets to empty
 * strings and a new empty collection at construction.
 */
namespace dno150U
{
    internal sealed class PgA
    {
        public string T;
        public string X;
        public string L;
        public string w;
        public string N;
        public string v;
        public string q;
        public PeT<PgA> byw;
        public PgA()
        {
            Initialize();
        }
        private void Initialize()
        {
            T = "";
            X = "";
            L = "";
            w = "";
            N = "";
            v = "";
            q = "";
            byw = new PeT<PgA>();
        }
    }
}

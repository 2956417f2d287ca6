/*
 * Parses and holds a view-definition statement: an optional LOCAL marker, VIEW, the name, an
 * optional column list, and AS followed by a query. Setters allow the query and the local flag to
 * be replaced. Qw copies the column list and the query by reference, so a clone shares them with
 * its source and changes to one show in the other.
 */
using System;

namespace dno230Y
{
    public class Amm : ARX
    {
        private bool isLocal = false;

        private ARI<AmA> columns = null;

        private AuG query = null;

        public Amm(Auy parser, RA context)
            : base(context)
        {
            Parse(parser);
        }

        public Amm(RA context)
            : base(context)
        {
        }

        public void g(AuG value)
        {
            query = value;
        }

        public void r(bool value)
        {
            isLocal = value;
        }

        private void Parse(Auy parser)
        {
            parser.Y();
            Auu token = parser.C();

            if (token.r("LOCAL"))
            {
                parser.Y();
                isLocal = true;
            }

            parser.g("VIEW");
            // The name is parsed with AIo.a and cac is derived from it, rather than rebuilt into
            // cad as the table statements do.
            cad = AIo.a(parser, caa);
            cac = cad.v();
            token = parser.C();

            // A column list is parsed only when the next token equals Auu.s, and it is closed by
            // the text of Auu.cck.
            if (token.Equals(Auu.s))
            {
                parser.Y();
                columns = AIo.s(parser, this);
                parser.g(Auu.cck.x);
            }

            parser.g("AS");
            query = AIo.r(parser, caa);
        }

        public override void QP(AcV visitor)
        {
        }

        public override object hE()
        {
            Amm obj = new Amm((RA)null);
            obj.Qw(this);
            return obj;
        }

        public override ARI<AmA> hA()
        {
            ARI<AmA> result = columns;
            return result;
        }

        public AuG g()
        {
            AuG result = query;
            return result;
        }

        public bool u()
        {
            bool result = isLocal;
            return result;
        }

        protected override void Qw(ARX other)
        {
            base.Qw(other);
            Amm amm = (Amm)other;
            columns = amm.hA();
            isLocal = amm.u();
            query = amm.g();
        }
    }
}

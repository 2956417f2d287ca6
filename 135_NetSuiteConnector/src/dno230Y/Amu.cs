/*
 * Parses and holds a row-deletion statement: DELETE, an optional FROM, the table and a source
 * built by AIo.g, then either WHERE EXISTS with a subquery or a general condition. QB replaces the
 * condition and QK extends it, and visitors see the target table and the condition. Qw deep-copies
 * the subquery, the condition and the source.
 */
namespace dno230Y
{
    public class Amu : ARX
    {
        private AuG existsQuery;

        private AmD criteria;

        private AuA source;

        public override void QP(AcV visitor)
        {
            visitor.QQ(cad);
            visitor.QQ((AmD)(object)criteria);
        }

        public AuA b()
        {
            AuA result = source;
            return result;
        }

        public override AmD hm()
        {
            AmD result = criteria;
            return result;
        }

        public override void QB(AmD condition)
        {
            criteria = condition;
        }

        public override void QK(AmD condition)
        {
            // The first condition is stored as it is, and later ones are ANDed onto it; for
            // example, adding c2 to c1 gives an AmG of c1 And c2.
            if (criteria == null)
            {
                criteria = condition;
            }
            else
            {
                criteria = new AmG(criteria, AJs.And, (AmD)(object)condition);
            }
        }

        public Amu(RA context)
            : base(context)
        {
        }

        public Amu(Auy parser, RA context)
            : base(context)
        {
            parser.O("DELETE");
            ParseTable(parser);
            // Saves the position because up to two tokens are read ahead to detect WHERE EXISTS.
            // When that pattern is absent the parser rewinds, so AIo.p sees the tokens from the
            // start. In the EXISTS form the constructor returns early, which leaves criteria null
            // and skips AIo.k.
            int position = parser.O();
            if (parser.Y().r("WHERE") && parser.Y().r("EXISTS"))
            {
                existsQuery = AIo.r(parser, context);
                return;
            }
            parser.u(position);
            criteria = AIo.p(parser, this);
            AIo.k(this, parser);
        }

        public AuG t()
        {
            AuG result = existsQuery;
            return result;
        }

        public void W(AuG query)
        {
            existsQuery = query;
        }

        public override object hE()
        {
            Amu obj = new Amu((RA)null);
            obj.Qw(this);
            return obj;
        }

        protected override void Qw(ARX other)
        {
            base.Qw(other);
            Amu amu = (Amu)other;
            existsQuery = ((amu.existsQuery == null) ? null : ((AuG)amu.existsQuery.hE()));
            criteria = ((amu.criteria == null) ? null : ((AmD)amu.criteria.hE()));
            source = ((amu.source == null) ? null : ((AuA)amu.source.hE()));
        }

        private void ParseTable(Auy parser)
        {
            Auu token = parser.C();
            if (token.r("FROM"))
            {
                parser.g("FROM");
            }
            AuR table = AIo.u(parser, caa);
            // A table whose v() fails wn.sT is rejected here, before cac and cad are set or the
            // source is parsed.
            if (wn.sT(table.v()))
            {
                throw parser.X(AKo.g("Expected table name but statement ended prematurely."));
            }
            cac = table.v();
            cad = new AuR(table.X(), table.Y(), cac, cac);
            source = AIo.g(parser, this);
        }
    }
}

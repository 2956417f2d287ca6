/*
 * Parses and holds a table-creation statement: leading modifier words up to TABLE, an optional IF
 * NOT EXISTS guard, the table name, then either AS with a query or a column definition list, and
 * an optional ON COMMIT <action> ROWS clause. Setters let callers replace the modifiers, the
 * commit action and the column definitions after parsing. hE clones through an empty instance and
 * Qw, which deep-copies the column list and the query but shares the strings.
 */
namespace dno230Y
{
    public class AmR : ARX
    {
        private ARI<Amh> columnDefinitions = new ARI<Amh>();

        private bool ifNotExists = false;

        private AuG query = null;

        private string modifiers = "";

        private string onCommitAction = null;

        public bool I()
        {
            bool result = ifNotExists;
            return result;
        }

        public string p()
        {
            string result = modifiers;
            return result;
        }

        public void X(string value)
        {
            modifiers = value;
        }

        public void I(string value)
        {
            onCommitAction = value;
        }

        public string J()
        {
            string result = onCommitAction;
            return result;
        }

        public ARI<Amh> v()
        {
            ARI<Amh> result = columnDefinitions;
            return result;
        }

        public AuG t()
        {
            AuG result = query;
            return result;
        }

        public void g(ARI<Amh> definitions)
        {
            columnDefinitions = definitions;
        }

        public override void QP(AcV visitor)
        {
        }

        public AmR(RA context)
            : base(context)
        {
        }

        public AmR(Auy parser, RA context)
            : base(context)
        {
            parser.Y();
            Auu token = parser.C();
            // Collects every token before TABLE into modifiers, separated by spaces; for example,
            // two words A and B ahead of TABLE give "A B". The loop also stops at end of input,
            // and then parser.O("TABLE") meets no TABLE token.
            while (!token.r("TABLE") && !token.W())
            {
                if (modifiers == null || modifiers.Length == 0)
                {
                    modifiers = token.x;
                }
                else
                {
                    modifiers = modifiers + " " + token.x;
                }
                parser.Y();
                token = parser.C();
            }
            parser.O("TABLE");
            ParseTableName(parser);
            token = parser.C();
            if (token.r("AS"))
            {
                parser.Y();
                query = AIo.r(parser, context);
            }
            else
            {
                // Without AS, the definitions are parsed into the existing columnDefinitions list
                // and query stays null, so the two forms never both apply.
                AIo.r(parser, columnDefinitions, caa);
            }
            token = parser.C();
            if (token.r("ON"))
            {
                parser.Y();
                parser.O("COMMIT");
                // Takes the token after COMMIT verbatim as the action, whatever its text.
                Auu obj = parser.Y();
                onCommitAction = obj.x;
                parser.O("ROWS");
            }
        }

        private void ParseTableName(Auy parser)
        {
            Auu token = parser.C();
            if (token.r("IF"))
            {
                parser.Y();
                parser.g("NOT");
                parser.g("EXISTS");
                ifNotExists = true;
                token = parser.C();
            }
            if (token.W())
            {
                throw parser.X(AKo.g("Expected table name but statement ended prematurely."));
            }
            // Calls base.p() by name because this class's own p() returns the modifiers string
            // instead.
            AuR table = AIo.u(parser, base.p());
            cac = table.v();
            cad = new AuR(table.X(), table.Y(), cac, cac);
        }

        public override object hE()
        {
            AmR obj = new AmR((RA)null);
            obj.Qw(this);
            return obj;
        }

        protected override void Qw(ARX other)
        {
            base.Qw(other);
            AmR amR = (AmR)other;
            columnDefinitions = ((amR.columnDefinitions != null) ? ((ARI<Amh>)amR.columnDefinitions.hE()) : null);
            ifNotExists = amR.ifNotExists;
            modifiers = amR.modifiers;
            onCommitAction = amR.onCommitAction;
            if (amR.t() == null)
            {
                query = null;
            }
            else
            {
                AuG sourceQuery = amR.t();
                AuG copy = (AuG)sourceQuery.hE();
                query = copy;
            }
        }
    }
}

/*
 * Parses and holds a statement naming a TABLE, LOCAL VIEW or VIEW, with an optional IF EXISTS
 * guard. It records the object kind as text and keeps the target name in the inherited cac and cad
 * fields. Visitors see nothing, and cloning goes through an empty instance that Qw fills.
 */
namespace dno230Y
{
    public class AmL : ARX
    {
        private bool ifExists = false;

        private string objectType = "TABLE";

        public AmL(RA context) : base(context)
        {
        }

        public bool a()
        {
            bool result = ifExists;
            return result;
        }

        public override void QP(AcV visitor)
        {
        }

        public AmL(Auy parser, RA context) : base(context)
        {
            // Steps past the statement's opening token. When the next word is neither TABLE nor
            // LOCAL, VIEW is handed to parser.g directly and objectType becomes "VIEW".
            parser.Y();
            Auu token = parser.C();
            if (token.r("TABLE"))
            {
                parser.Y();
                objectType = "TABLE";
            }
            else if (token.r("LOCAL"))
            {
                parser.Y();
                parser.g("VIEW");
                objectType = "LOCAL VIEW";
            }
            else
            {
                parser.g("VIEW");
                objectType = "VIEW";
            }
            ParseName(parser);
        }

        public override object hE()
        {
            AmL obj = new AmL((RA)null);
            obj.Qw(this);
            return obj;
        }

        public string M()
        {
            string result = objectType;
            return result;
        }

        protected override void Qw(ARX other)
        {
            base.Qw(other);
            AmL amL = (AmL)other;
            ifExists = amL.ifExists;
            objectType = amL.objectType;
        }

        private void ParseName(Auy parser)
        {
            Auu token = parser.C();
            if (token.r("IF"))
            {
                parser.Y();
                parser.g("EXISTS");
                ifExists = true;
                token = parser.C();
            }
            // Checked after the optional IF EXISTS, so a statement that stops right after the
            // guard still reports a missing name.
            if (token.W())
            {
                throw parser.X(AKo.g("Expected table name but statement ended prematurely."));
            }
            AuR table = AIo.u(parser, p());
            cac = table.v();
            // The stored name is rebuilt from the parsed one, with its v() value in both trailing
            // positions.
            cad = new AuR(table.X(), table.Y(), cac, cac);
        }
    }
}

/*
 * Parses and holds a SCHEMA statement with an optional IF NOT EXISTS guard and a schema name.
 * Visitors see nothing, and cloning goes through an empty instance that Qw fills with the flag and
 * the name.
 */
namespace dno230Y
{
    public class Braretec : ARX
    {
        private bool ifNotExists = false;

        private string schemaName = "";

        public Braretec(RA context)
            : base(context)
        {
        }

        public Braretec(Auy parser, RA context)
            : base(context)
        {
            parser.Y();
            parser.g("SCHEMA");
            Auu token = parser.C();
            if (token.r("IF"))
            {
                parser.Y();
                parser.g("NOT");
                parser.g("EXISTS");
                ifNotExists = true;
                token = parser.C();
            }
            // The schema name is taken from one token, so reaching end of input after SCHEMA or IF
            // NOT EXISTS throws instead. The final Y steps past the name, and any tokens after it
            // are left to the caller.
            if (token.W())
            {
                throw parser.X(AKo.g("Expected schema name but statement ended prematurely."));
            }
            schemaName = token.x;
            parser.Y();
        }

        public string Y()
        {
            string result = schemaName;
            return result;
        }

        public bool H()
        {
            bool result = ifNotExists;
            return result;
        }

        public override void QP(AcV visitor)
        {
        }

        public override object hE()
        {
            Braretec obj = new Braretec((RA)null);
            obj.Qw(this);
            return obj;
        }

        protected override void Qw(ARX other)
        {
            base.Qw(other);
            Braretec braretec = (Braretec)other;
            ifNotExists = braretec.ifNotExists;
            schemaName = braretec.schemaName;
        }
    }
}

/*
 * Parses and holds a SCHEMA statement with an optional IF EXISTS guard and a schema name. Visitors
 * see nothing, and cloning goes through an empty instance that Qw fills with the flag and the
 * name.
 */
namespace dno230Y
{
    public class Amy : ARX
    {
        private bool ifExists = false;

        private string schemaName = "";

        public Amy(RA context)
            : base(context)
        {
        }

        public Amy(Auy parser, RA context)
            : base(context)
        {
            parser.Y();
            parser.g("SCHEMA");
            Auu token = parser.C();
            if (token.r("IF"))
            {
                parser.Y();
                parser.g("EXISTS");
                ifExists = true;
                token = parser.C();
            }
            // The schema name is taken from one token, so reaching end of input after SCHEMA or IF
            // EXISTS throws instead. The final Y steps past the name, and any tokens after it are
            // left to the caller.
            if (token.W())
            {
                throw parser.X(AKo.g("Expected schema name but statement ended prematurely."));
            }
            schemaName = token.x;
            parser.Y();
        }

        public bool e()
        {
            bool result = ifExists;
            return result;
        }

        public string n()
        {
            string result = schemaName;
            return result;
        }

        public override void QP(AcV visitor)
        {
        }

        public override object hE()
        {
            Amy obj = new Amy((RA)null);
            obj.Qw(this);
            return obj;
        }

        protected override void Qw(ARX other)
        {
            base.Qw(other);
            Amy amy = (Amy)other;
            ifExists = amy.ifExists;
            schemaName = amy.schemaName;
        }
    }
}

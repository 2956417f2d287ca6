/*
 * Parses a SET statement into two parallel lists, one of option names and one of values; an
 * embedded SELECT or EXEC statement fills both slots. The constructor drives the parse, and
 * ReadOption and ReadValue consume multi-word names and values by matching them against the
 * Options and IsolationLevels tables that the static constructor fills. An option followed by a
 * comma gets the UnknownValue marker, and a final pass replaces each marker with the last value in
 * the list.
 */
namespace ruo240C
{
    internal class KqC : vdW
    {
        private static string[] Options;
        
        private static string[] IsolationLevels;
        
        /// <summary>
        /// Marker stored for an option whose value comes later in a comma list.
        /// </summary>
        private static readonly string UnknownValue;
        
        private vsl<vdW> subStatements = new vsl<vdW>();
        
        /// <summary>
        /// Every branch of the constructor adds one entry to names and one to values, so the entry
        /// at index i of one pairs with the entry at index i of the other.
        /// </summary>
        private vaG<object> names = new vaG<object>();
        
        private vaG<object> values = new vaG<object>();
        
        public KqC(JO context) : base(context)
        {
        }
        
        public KqC(GHv parser, JO context) : base(context)
        {
            parser.n("SET");
            GHH token = parser.q();
            if (token.H == null)
            {
                throw new KqY(16, ErrorMessages.x(parser.S()));
            }
            // When S holds, the statement is a single assignment: the name token is passed over, =
            // is required, and the right side is parsed by GvJ.C.
            if (token.S())
            {
                parser.j();
                names.Add(token.H);
                parser.n("=");
                values.Add(GvJ.C(parser, this));
                return;
            }
            while (!parser.E())
            {
                token = parser.q();
                vdW statement = null;
                if (token.C("SELECT"))
                {
                    statement = GvJ.Vf(parser, context);
                }
                if (token.C("EXEC"))
                {
                    statement = new vqK(parser, context);
                }
                if (statement != null)
                {
                    // A nested statement stands as both its own name and its own value, which
                    // keeps the two lists the same length.
                    names.Add(statement);
                    values.Add(statement);
                    continue;
                }
                // A repeated SET is passed over, but token still holds SET, so control falls to
                // the else branch and the next words are read as an option.
                if (token.C("SET"))
                {
                    parser.j();
                }
                if (token.C(""))
                {
                    parser.j();
                }
                else
                {
                    string option = ReadOption(parser, Options);
                    names.Add(option);
                    string value = UnknownValue;
                    token = parser.q();
                    // A comma right after the option means its value comes from later in the list,
                    // so the comma is consumed and the marker is kept.
                    if (token.C(","))
                    {
                        parser.j();
                    }
                    else
                    {
                        value = ReadValue(option, parser);
                    }
                    values.Add(value);
                }
            }
            // Each marker takes the list's last value. Example: SET SHOWPLAN_TEXT, FMTONLY ON
            // gives values [UNKNOWN_VALUE, ON], which become [ON, ON].
            for (int index = 0; index < names.Rl(); index++)
            {
                object value = values.Vc(index);
                if (value.Equals(UnknownValue))
                {
                    value = values.Vc(values.Rl() - 1);
                    values.A(index, value);
                }
            }
        }
        
        /// <summary>
        /// Takes at least one token and joins tokens with single spaces. It stops once the text
        /// equals a candidate, or once no candidate starts with the text. The token that ends a
        /// prefix run stays in the result. Example: TRANSACTION, then TRANSACTION ISOLATION, then
        /// TRANSACTION ISOLATION LEVEL, which matches.
        /// </summary>
        private string ReadOption(GHv parser, string[] candidates)
        {
            KOO builder = new KOO();
            do
            {
                GHH token = parser.j();
                if (builder.I() > 0)
                {
                    builder.iJ(" ");
                }
                builder.iJ(token.H);
                if (IsOption(builder.ToString(), candidates))
                {
                    break;
                }
                if (!IsOptionPrefix(builder.ToString(), candidates))
                {
                    break;
                }
            }
            while (!parser.E());
            return builder.ToString();
        }
        
        private string ReadValue(string option, GHv parser)
        {
            // An isolation level such as READ COMMITTED can span several words, so it is read
            // through ReadOption; any other option's value is a single token.
            if (UK.Xd(option, "TRANSACTION ISOLATION LEVEL"))
            {
                return ReadOption(parser, IsolationLevels);
            }
            GHH token = parser.j();
            return token.H;
        }
        
        private static bool IsOptionPrefix(string text, string[] candidates)
        {
            string prefix = UK.Ej(text);
            foreach (string candidate in candidates)
            {
                if (candidate.StartsWith(prefix))
                {
                    return true;
                }
            }
            return false;
        }
        
        private static bool IsOption(string text, string[] candidates)
        {
            foreach (string candidate in candidates)
            {
                if (KOR.O(candidate, text))
                {
                    return true;
                }
            }
            return false;
        }
        
        public override void RQ(vPJ b)
        {
        }
        
        public override object Nl()
        {
            // The copy gets only base state from MX, so its names and values lists start empty.
            KqC copy = new KqC(null);
            copy.MX(this);
            return copy;
        }
        
        protected override void MX(vdW b)
        {
            base.MX(b);
            KqC source = (KqC)b;
        }
        
        static KqC()
        {
            string[] b = new string[15];
            b[0] = "SHOWPLAN_ALL";
            b[1] = "SHOWPLAN_TEXT";
            b[2] = "SHOWPLAN_XML";
            b[3] = "STATISTICS IO";
            b[4] = "STATISTICS XML";
            b[5] = "STATISTICS PROFILE";
            b[6] = "STATISTICS TIME";
            b[7] = "TRANSACTION ISOLATION LEVEL";
            b[8] = "FMTONLY";
            b[9] = "IMPLICIT TRANSACTIONS";
            b[10] = "IMPLICIT_TRANSACTIONS";
            b[11] = "TEXTSIZE";
            b[12] = "ARITHABORT";
            b[13] = "CONCAT_NULL_YIELDS_NULL";
            b[14] = "IOSLATION LEVEL";
            Options = b;
            b = new string[5];
            b[0] = "READ UNCOMMITTED";
            b[1] = "READ COMMITTED";
            b[2] = "REPEATABLE READ";
            b[3] = "SNAPSHOT";
            b[4] = "SERIALIZABLE";
            IsolationLevels = b;
            UnknownValue = "UNKNOWN_VALUE";
        }
    }
}

/*
 * Turns a statement and its row of values into backend command text. Statements of kind evc.OSA
 * that carry one value per column of their table are written directly as INSERT INTO ...
 * VALUES(...). The command prefix and column types are cached by pb.U(), so only the first call
 * for a given text fetches column metadata. Every other statement is bound through gL and written
 * by HFn. When an HnD is passed, null values on the direct path and eww references on the other
 * path each add one t(null, HLO.P, -1) entry to it.
 */
using System;

namespace EvdeFen.Cassandra
{
    /// <summary>
    /// Packs a request for processing.
    /// </summary>
    internal sealed class RequestPacker
    {
        /// <summary>
        /// The backend connection.
        /// </summary>
        private readonly Ic conn;

        /// <summary>
        /// Reference to the configuration section.
        /// </summary>
        private readonly HHI conf;

        /// <summary>
        /// Reference to the database model.
        /// </summary>
        private readonly BA schema;

        /// <summary>
        /// Caches prepared insert statements by query.
        /// </summary>
        private kev<string, PreparedInsert> map = new kev<string, PreparedInsert>();

        public RequestPacker(Ic conn, HHI conf, BA schema)
        {
            this.conn = conn;
            this.conf = conf;
            this.schema = schema;
        }

        public string Pack(eIn pb, ejv cache, HnD prep)
        {
            PreparedInsert ps;
            string command;

            // The direct path needs as many values as the table has columns, since FormatValues
            // pairs value i with column type i.
            if (pb.B() == evc.OSA && cache != null && cache.n() == pb.IK().jY().n())
            {
                if (map.ContainsKey(pb.U()))
                {
                    ps = map.P(pb.U());

                    command = ps.Command + " VALUES(" + FormatValues(cache, this.schema, ps.Types, prep) + ")";
                }
                else
                {
                    ps = new PreparedInsert();
                    ps.Statement = pb;

                    kDq names = new kDq();

                    ecn table = pb.IK();
                    ps.Types = new int[table.jY().n()];
                    // Types are found by column name in the metadata conn.rc returns for
                    // table.js().g() and table.g(), and HLR.t maps each entry's L() to the codes
                    // FormatValues switches on.
                    jR columns = new jR(conn.rc(null, table.js().g(), table.g()));
                    for (int i = 0; i < table.jY().n(); i++)
                    {
                        ewc e = table.jY().q(i);

                        if (names.y() > 0)
                        {
                            names.wG(",");
                        }

                        if (conf.cyt)
                        {
                            names.wG(QuoteIdentifier(e.f()));
                        }
                        else
                        {
                            names.wG(e.f());
                        }

                        eDD cell = columns.L(e.f());
                        int type = HLR.t(cell.L());

                        ps.Types[i] = type;
                    }

                    eIR table2 = table.js();

                    // With conf.cyt set every identifier is quoted: for example, js().g() ks,
                    // table t and columns a, b give INSERT INTO "ks"."t"("a","b"). When nR.GT
                    // holds for a name, that name and its dot are left out.
                    string namespace_ = "";
                    if (!nR.GT(table2.g()))
                    {
                        if (conf.cyt)
                        {
                            namespace_ += QuoteIdentifier(table2.g()) + ".";
                        }
                        else
                        {
                            namespace_ += table2.g() + ".";
                        }
                    }

                    if (!nR.GT(table.g()))
                    {
                        if (conf.cyt)
                        {
                            namespace_ += QuoteIdentifier(table.g());
                        }
                        else
                        {
                            namespace_ += table.g();
                        }
                    }

                    ps.Command = ("INSERT " + "INTO " + namespace_ + "(" + names.ToString() + ")");

                    // Later statements with the same U() text skip the metadata lookup and reuse
                    // Command and Types.
                    map.C(pb.U(), ps);

                    command = ps.Command + " VALUES(" + FormatValues(cache, this.schema, ps.Types, prep) + ")";
                }
            }
            else
            {
                // When K() is set, gL.q binds the values into the statement and HFn.h builds a new
                // one. Otherwise gL.P merges the values into the text, which is wrapped in a new
                // eIn with no K() and the same B() kind.
                if (pb.K() != null)
                {
                    gL.q(pb, cache, new ejg(Hku.Q.E(occ.T, evH.T.s), null, null));

                    pb = HFn.h(pb, this.conn);
                }
                else
                {
                    string query = gL.P(pb.U(), cache);

                    pb = new eIn(query, null, pb.B());
                }

                // prep is non-null here whenever czc is set, because BatchRequest creates an HnD
                // exactly when the same table.O().czc flag is on.
                if (conf.czc && pb.K() != null)
                {
                    ewH<eww> references = new ewH<eww>();

                    // HFv walks K() and collects its eww references; only their count is used,
                    // adding one parameter entry for each.
                    HFv descendant = new HFv(references, new HFy());
                    pb.K().cl(descendant);

                    ewF<eww> i = references.L();
                    try
                    {
                        while (i.MoveNext())
                        {
                            eww reference = i.Current;

                            prep.t(null, HLO.P, -1);
                        }
                    }
                    finally
                    {
                        if (i != null)
                        {
                            ((IDisposable)i).Dispose();
                        }
                    }

                    command = HFn.g(pb.K(), pb.U(), this.conf.cyt, false, true);
                }
                else
                {
                    command = HFn.V(pb.K(), pb.U(), this.conf.cyt, false);
                }
            }

            return command;
        }

        /// <summary>
        /// Formats the values of a row as the value list of an insert statement.
        /// </summary>
        private static string FormatValues(ejv cache, BA schema, int[] types, HnD prep)
        {
            kDq names = new kDq();

            for (int i = 0; i < cache.n(); i++)
            {
                if (names.y() > 0)
                {
                    names.wG(", ");
                }

                ejI cell = cache.q(i);
                int type = (int)types[i];
                object value = cell.q();
                if (null != value)
                {
                    string raw = null;

                    // Date and time values are built from Fn parts joined with - or :, and every
                    // other value is turned to text by schema.fh.
                    if (type == 17) /* date */
                    {
                        Fn stamp = (Fn)value;
                        raw = stamp.B() + "-" + stamp.Z() + "-" + stamp.Xy();
                    }
                    else if (type == 18) /* time */
                    {
                        Fn stamp = (Fn)value;

                        raw = stamp.Xu() + ":" + stamp.XO() + ":" + stamp.Xe();
                    }
                    else
                    {
                        raw = schema.fh(value);
                    }

                    switch (type)
                    {
                        case 2:
                        case 4:
                        case 5:
                        case 6:
                        case 7:
                        case 8:
                        case 9:
                        case 12:
                        case 14:
                        case 15:
                        case 32:
                        case 33:
                        case 34:
                        case 48:
                        case 49:
                            {
                                // In these cases text made only of digits, letters, '.', '+' and
                                // '-' is written bare, so 1.5e+3 stays as it is; text such as 1; x
                                // goes to the default case and is quoted.
                                if (raw != null && !IsLiteralToken(raw))
                                {
                                    goto default;
                                }
                                names.wG(raw);
                            }
                            break;

                        case 11:
                        case 17: /* date */
                        case 18: /* time */
                            {
                                names.wG("'");
                                // Backslashes are doubled before single quotes are, so a\'b
                                // becomes 'a\\''b'.
                                names.wG(raw?.Replace("\\", "\\\\").Replace("'", "''"));
                                names.wG("'");
                            }
                            break;

                        case 3:
                        case 10:
                        case 13:
                        case 16:
                        default:
                            {
                                kDq buffer = new kDq("'");
                                // Doubles backslashes and single quotes one character at a time,
                                // giving the same text as the 11, 17 and 18 case; for example,
                                // it's becomes 'it''s'.
                                for (int index = 0; index < raw.Length; index++)
                                {
                                    char r = raw[index];
                                    if (r == '\\')
                                    {
                                        buffer.wG('\\');
                                    }
                                    else if (r == '\'')
                                    {
                                        buffer.wG('\'');
                                    }
                                    buffer.wG(r);
                                }
                                buffer.wG("'");

                                names.wG(buffer.ToString());
                            }
                            break;
                    }
                }
                else
                {
                    // With an HnD a null value becomes a ? placeholder and adds one entry, so the
                    // HnD gains one entry per null in value order; without one the value is
                    // written as NULL.
                    if (prep != null)
                    {
                        prep.t(null, HLO.P, -1);

                        names.wG("?");
                    }
                    else
                    {
                        names.wG("NULL");
                    }
                }
            }

            string result = names.ToString();

            return result;
        }

        /// <summary>
        /// Doubles embedded double quotes, so my"col becomes "my""col"; a null name gives an empty
        /// quoted identifier.
        /// </summary>
        private static string QuoteIdentifier(string name)
        {
            return "\"" + name?.Replace("\"", "\"\"") + "\"";
        }

        private static bool IsLiteralToken(string raw)
        {
            // Empty text is not a literal token, so it is quoted by the default case.
            if (raw.Length == 0)
            {
                return false;
            }

            foreach (char c in raw)
            {
                bool allowed = (c >= '0' && c <= '9') || (c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || c == '.' || c == '+' || c == '-';
                if (!allowed)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// A cached insert statement.
        /// </summary>
        internal sealed class PreparedInsert
        {
            /// <summary>
            /// The statement.
            /// </summary>
            public eIn Statement;

            /// <summary>
            /// The insert command up to its value list.
            /// </summary>
            public string Command;

            /// <summary>
            /// The types of the columns.
            /// </summary>
            public int[] Types = new int[0];
        }
    }
}

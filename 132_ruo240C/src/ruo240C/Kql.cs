/*
 * Adapts generic SQL handling to a bracket-quoted dialect with parameterized execution. KM and KN
 * peek at the next token and claim only the statements and expressions they recognize, returning
 * null otherwise. Kc, Kh, KZ and ws render expressions, column definitions, key clauses and
 * literals as dialect text, where null means no special rendering.
 */
using System;

namespace ruo240C;

internal class Kql : JO
{
    private static readonly string ExecuteSqlProcedure = "sp_executesql";

    /// <summary>
    /// Computed once from vdm.s.E() when the type loads, and returned unchanged by every call to
    /// Ke.
    /// </summary>
    private static readonly vdm DefaultInfo = vdm.s.E();

    public override vdW KM(GHv parser)
    {
        vdW statement = null;
        // Peeks rather than consumes, because the SET and DECLARE statement constructors read the
        // keyword themselves.
        GHH token = parser.q();
        if (token.C("SET"))
        {
            statement = new KqC(parser, this);
        }
        else if (token.C("DECLARE"))
        {
            statement = new KqR(parser, this);
        }
        else if (token.C("execute"))
        {
            // Saves the position so that, when the word after execute is not sp_executesql, the
            // parser can be rewound to the execute token and null returned.
            int position = parser.L();
            parser.j();
            token = parser.j();
            if (!token.C(ExecuteSqlProcedure))
            {
                parser.q(position);
                return statement;
            }
            // The token after sp_executesql holds the inner SQL. Its text is parsed as a new
            // statement in this dialect, and that statement replaces the execute call.
            token = parser.j();
            vzU inner = vzU.y(token.H, this);
            statement = inner.U();
        }
        return statement;
    }

    public override vdB KN(GHv parser)
    {
        GHH token = parser.q();
        vdB expression = null;
        // A token starting with @@ becomes a KqJ variable reference. Only tokens that become an
        // expression are consumed, so a null result leaves the parser where it was.
        if (token.I == GHC.kp && token.H.StartsWith("@@"))
        {
            parser.j();
            expression = new KqJ(token.H);
        }
        else if (token.I == GHC.kt)
        {
            string s = token.H.ToUpper();
            // Only numbers in exponent form are rewritten; the result is formatted through
            // string.Format with the invariant culture.
            if (UK.KT(s, true) && !UK.KT(s, false) && s.IndexOf("E") > -1)
            {
                // For a literal 1E3 that parses to 1000, the new literal text is "1000"; a token
                // failing the test stays in place and yields null.
                double d = UK.PM(token.H, 0.0);
                expression = new GHm(GHJ.kG, string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}", d));
                parser.j();
            }
        }
        else if (token.I == GHC.kr)
        {
            parser.j();
            // A text that UK.Xd matches to "true" gives literal 1, any other text gives 0, and a
            // null text stays null.
            expression = new GHm(GHJ.kG, (token.H != null) ? (UK.Xd("true", token.H) ? "1" : "0") : null);
        }
        vdB result = expression;
        return result;
    }

    public override string Kc(vdB expression)
    {
        if (expression is KqJ)
        {
            KqJ variable = (KqJ)expression;
            return variable.I();
        }
        if (expression is vds)
        {
            vds function = (vds)expression;
            string text = ((vdd)function).I();
            // COUNT is rebuilt as COUNT_BIG with the same arguments and passed back through the
            // dialect's writer, so COUNT_BIG is rendered in its place.
            if (UK.Xd("COUNT", text))
            {
                vdz writer = vdz.x(this);
                vds countBig = new vds("COUNT_BIG", function.x(), function.f(), function.A(), null);
                return writer.uu(countBig);
            }
            // With two arguments, the first is written before FROM and the second after it, so
            // TRIM('x', col) becomes TRIM('x' FROM col). The function name keeps the case it was
            // written in.
            if (UK.Xd("TRIM", text) && (function.f().H() == 1 || function.f().H() == 2))
            {
                vdz writer = vdz.x(this);
                KOO builder = new KOO();
                builder.iJ(text).iJ("(");
                if (function.f().H() == 2)
                {
                    builder.iJ(writer.uu(function.f().x(0))).iJ(" FROM ");
                    builder.iJ(writer.uu(function.f().x(1)));
                }
                else
                {
                    builder.iJ(writer.uu(function.f().x(0)));
                }
                builder.iJ(")");
                return builder.ToString();
            }
        }
        return null;
    }

    /// <summary>
    /// Returns value untouched when it is null or empty, or when open or close is an empty string;
    /// a null open or close falls back to brackets. Each character equal to the first character of
    /// close is doubled, so with "]" the name a]b becomes a]]b.
    /// </summary>
    public override string Pw(string value, string open, string close)
    {
        string result;
        if (value == null || value.Length == 0 || (open != null && open.Length == 0) || (close != null && close.Length == 0))
        {
            result = value;
        }
        else
        {
            if (open == null || close == null)
            {
                open = "[";
                close = "]";
            }
            char closeChar = close[0];
            KOO builder = new KOO();
            for (int i = 0; i < value.Length; i++)
            {
                char current = value[i];
                if (current == closeChar)
                {
                    builder.iJ(current);
                }
                builder.iJ(current);
            }
            result = builder.ToString();
        }
        return result;
    }

    public override string Kh(vsa column)
    {
        string result;
        // A UUID-typed column is written only as its bracketed name and uniqueidentifier, with no
        // nullability, default or other settings.
        if ("UUID".Equals(column.o))
        {
            result = "[" + Pw(column.m, "[", "]") + "] uniqueidentifier";
        }
        else if (UK.Xd(column.g, "AUTOINCREMENT") || UK.Xd(column.g, "AUTO_INCREMENT"))
        {
            KOO builder = new KOO();
            builder.iJ("[").iJ(Pw(column.m, "[", "]")).iJ("]");
            builder.iJ(" ").iJ(vBs.k(column.o, column.cbp, column.P));
            if (!column.V)
            {
                builder.iJ(" NOT NULL");
            }
            if (!column.g.Equals(""))
            {
                builder.iJ(" ").iJ("IDENTITY");
            }
            if (!column.T.Equals(""))
            {
                builder.iJ(" DEFAULT ").iJ(column.T);
            }
            if (column.J)
            {
                builder.iJ(" UNIQUE");
            }
            if (column.cbr != null && column.cbr.Length > 0)
            {
                builder.iJ(" COLLATE ").iJ(column.cbr);
            }
            result = builder.ToString();
        }
        else
        {
            result = null;
        }
        return result;
    }

    /// <summary>
    /// Emits a key clause only if some key column has type UUID, and then lists every key column.
    /// Key columns id (UUID) and org give PRIMARY KEY([id], [org]), and without a UUID key column
    /// the result is null.
    /// </summary>
    public override string KZ(vsl<vsa> columns)
    {
        bool hasUuidKey = false;
        using (vst<vsa> enumerator = columns.f())
        {
            while (enumerator.MoveNext())
            {
                vsa column = enumerator.Current;
                if (column.u && "UUID".Equals(column.o))
                {
                    hasUuidKey = true;
                }
            }
        }
        string result;
        if (!hasUuidKey)
        {
            result = null;
        }
        else
        {
            KOO builder = new KOO();
            using (vst<vsa> enumerator = columns.f())
            {
                while (enumerator.MoveNext())
                {
                    vsa column = enumerator.Current;
                    if (!column.u)
                    {
                        continue;
                    }
                    if (builder.I() > 0)
                    {
                        builder.iJ(", ");
                    }
                    builder.iJ("[").iJ(Pw(column.m, "[", "]")).iJ("]");
                }
            }
            result = "PRIMARY KEY(" + builder.ToString() + ")";
        }
        return result;
    }

    public override string ws(GHm literal)
    {
        GHU value = literal.NF();
        string result;
        // A missing value, or a value of kind kD, renders as NULL.
        if (value.O() == null || value.G() == GHJ.kD)
        {
            result = "NULL";
        }
        else if (value.G() == GHJ.kA)
        {
            // String text is wrapped in quotes, with embedded quote characters doubled.
            result = "'" + value.y("").Replace("'", "''") + "'";
        }
        else if (value.G() == GHJ.kE)
        {
            KOO builder = new KOO();
            GvH.S(builder, value.O("", System.Globalization.CultureInfo.InvariantCulture));
            result = builder.ToString();
        }
        else
        {
            result = value.O("", System.Globalization.CultureInfo.InvariantCulture);
        }
        return result;
    }

    public override vdm Ke()
    {
        vdm result = DefaultInfo;
        return result;
    }
}

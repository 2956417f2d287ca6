/*
 * Static helpers for the connection layer: trimming the instance part from a server name, turning
 * a statement and its parameters into SQL text, matching parameters to column metadata, and
 * writing prelogin, login and token details to a tU log. An error token of type 170 seen by A
 * becomes a tE exception. settings is created once in the static constructor and shared by every
 * call to I.
 */
namespace ruo240C
{
    internal class Kdi
    {
        private Kdi()
        {
        }

        static Kdi()
        {
            settings = vdm.s.E();
            settings.G(true);
        }

        internal static string D(string serverName)
        {
            // When the name has a backslash, KOR.G gets the range from 0 to its index; a name
            // without one is returned unchanged.
            var num = serverName.IndexOf('\\');
            string result;
            if (num != -1)
            {
                result = KOR.G(serverName, 0, num);
            }
            else
            {
                result = serverName;
            }
            return result;
        }

        internal static string t(vzU statement, GKt parameters)
        {
            var result = Kdi.I(new Kql(), statement, parameters);
            return result;
        }

        internal static string I(JO dialect, vzU statement, GKt parameters)
        {
            string result;
            if (parameters != null && parameters.H() > 0)
            {
                var num = parameters.H();
                for (var index = 0; index < num; index++)
                {
                    var parameter = parameters.x(index);
                    // Parameters whose f() is 3 are changed in place: S(14) is applied and the
                    // value becomes 1 or 0, depending on UK.Xd comparing "true" with A().
                    if (parameter.f() == 3)
                    {
                        parameter.S(14);
                        var text = parameter.A();
                        parameter.H((UK.Xd("true", text) ? 1 : 0));
                    }
                }
                // When U() is set and the command type is not StoredProcedure, BH.O gets the
                // statement, parameters and marker text, and control falls through to the builder;
                // otherwise KdY.wP builds the result from O().
                if (statement.U() != null && statement.C() != GHP.StoredProcedure)
                {
                    var text2 = KxH.b.t(GGJ.ParameterMarker);
                    BH.O(statement, parameters, new GKU(text2, text2, null, null));
                }
                else
                {
                    return new KdY().wP(statement.O(), parameters);
                }
            }
            else if (statement.U() == null)
            {
                return statement.O();
            }
            // The builder renders U() with the shared settings, on which G(true) was set once in
            // the static constructor.
            var builder = vdz.x(dialect);
            builder.W(settings);
            builder.S(statement.U());
            result = builder.p();
            return result;
        }

        internal static vaG<Kzz> H(GKt parameters, GKJ[] columns, KxE context)
        {
            var vaG = new vaG<Kzz>();
            for (var index = 0; index < parameters.H(); index++)
            {
                var parameter = parameters.x(index);
                var column = new Kzz();
                GKJ match = null;
                var index2 = 0;
                // Each parameter is matched to a column by name first, with 1 passed to UK.t as
                // the start for names that begin with "@"; if none matches, the column at the same
                // index is used.
                while (index2 < columns.Length)
                {
                    var columnName = columns[index2].y();
                    var num = columnName.StartsWith("@") ? 1 : 0;
                    var parameterName = parameter.y();
                    var num2 = parameterName.StartsWith("@") ? 1 : 0;
                    if (UK.t(columnName, num, parameterName, num2))
                    {
                        match = columns[index2];
                        break;
                    }
                    index2++;
                }
                // A parameter with no name match and no column at its index is left out, so the
                // result can be shorter than parameters.
                if (match == null && index < columns.Length)
                {
                    match = columns[index];
                }
                if (match != null)
                {
                    column.Q = Kqd.I(match.j(), context.dir, match.D(), (byte)match.p(), (byte)match.O(), match.G());
                    column.Q.dnd = KqG.BX(context.m);
                    column.Q.N = match.VE();
                    column.N = match.y();
                    column.H = parameter.t();
                    column.Y = 0;
                    column.E = match.MV("USER_DEFINED_TYPE_NAME");
                    // b() values of 2 and 4 set bit 1 of Y; other values leave Y at 0.
                    if (match.b() == 2 || match.b() == 4)
                    {
                        column.Y |= 1;
                    }
                    vaG.Add(column);
                }
            }
            return vaG;
        }

        internal static void U(tU log, vaG<KWd> options)
        {
            var koo = new KOO();
            using (var kts = options.v())
            {
                while (kts.MoveNext())
                {
                    var kwd = kts.Current;
                    // Entries are joined with UK.aua; nothing is logged when the list is empty or
                    // log is null.
                    if (koo.I() > 0)
                    {
                        koo.iJ(UK.aua);
                    }
                    koo.iJ("PreLoginResponse,type=" + kwd.h + ",value=" + FormatValue(kwd.M));
                }
            }
            if (koo.I() > 0 && log != null)
            {
                log.R(2, OE.XP, koo.ToString(), new object[0]);
            }
        }

        internal static void O(tU log, KzB response)
        {
            // Collects tokens from W, then b, then dmu if present, and logs them all at level 2,
            // since -1 matches every type.
            var vaG = new vaG<KsJ>();
            using (var kts = response.W.v())
            {
                while (kts.MoveNext())
                {
                    var o = kts.Current;
                    vaG.Add(o);
                }
            }
            using (var kts2 = response.b.v())
            {
                while (kts2.MoveNext())
                {
                    var o = kts2.Current;
                    vaG.Add(o);
                }
            }
            if (response.dmu != null)
            {
                vaG.Add(response.dmu);
            }
            Kdi.D(log, null, -1, vaG, 2);
            // The login-ack line is written only when both log and response.R exist.
            if (log != null && response.R != null)
            {
                var p2 = log;
                var p3 = 2;
                var xp = OE.XP;
                var p4 = "Login7ResponseACK,InterfaceVal={0},TDSVersion={1},ProgName={2},ProgVersion={3}";
                var p5 = new object[4];
                p5[0] = FormatValue(response.R.E);
                p5[1] = FormatValue(response.R.l.ToString());
                p5[2] = FormatValue(response.R.o);
                p5[3] = FormatValue(response.R.c);
                p2.R(p3, xp, p4, p5);
            }
        }

        internal static void D<Y>(tU log, string category, int tokenType, vaG<Y> tokens, int level) where Y : KsJ
        {
            var vaG = new vaG<KsJ>();
            O<Y>(tokenType, tokens, vaG);
            var koo = new KOO();
            // The text is logged only when some token matched and log is non-null; category goes
            // through OE.XP.Pi.
            if (vaG.Rl() > 0)
            {
                using (var kts = vaG.v())
                {
                    while (kts.MoveNext())
                    {
                        var o = kts.Current;
                        AppendToken(koo, o);
                    }
                }
                if (log != null)
                {
                    log.R(level, OE.XP.Pi(category), koo.ToString(), new object[0]);
                }
            }
        }

        internal static void O<P>(int tokenType, vaG<P> tokens, vaG<KsJ> target) where P : KsJ
        {
            using (var kts = tokens.v())
            {
                while (kts.MoveNext())
                {
                    KsJ o = kts.Current;
                    // A tokenType of -1 selects every token.
                    if (o.Y == tokenType || tokenType == -1)
                    {
                        target.Add(o);
                    }
                }
            }
        }

        internal static void A(int tokenType, vaG<KsJ> tokens)
        {
            if (tokens == null || tokens.Rl() <= 0)
            {
                return;
            }
            KOO koo = null;
            using (var kts = tokens.v())
            {
                while (kts.MoveNext())
                {
                    var o = kts.Current;
                    // Only tokens of tokenType are used, so an exception can come only when
                    // tokenType is 170; the first match then throws at once, with text holding
                    // just that error.
                    if (o.Y != tokenType)
                    {
                        continue;
                    }
                    if (koo == null)
                    {
                        koo = new KOO();
                    }
                    AppendToken(koo, o);
                    var text = koo.ToString();
                    if (o.Y == 170)
                    {
                        var error = (KzF)o;
                        throw new tE(string.Concat(error.E), text);
                    }
                }
            }
        }

        public static string C(string address)
        {
            var result = "";
            // Returns "" when UK.Eq holds for the address or for uri.x(); otherwise the first
            // piece UK.XT yields from KOR.j(text, 1) with "/".
            if (!UK.Eq(address))
            {
                var uri = new Uv(address);
                var text = uri.x();
                if (!UK.Eq(text))
                {
                    var array = UK.XT(KOR.j(text, 1), "/");
                    result = array[0];
                }
            }
            return result;
        }

        private static void AppendToken(KOO builder, KsJ token)
        {
            // The UK.aua separator goes before every entry except the first.
            if (builder.I() > 0)
            {
                builder.iJ(UK.aua);
            }
            // Type 170 is formatted as an error with number, state, severity, message, server and
            // line; 227 as an environment change with its old and new values; any other type by
            // its number only.
            if (token.Y == 170)
            {
                var error = (KzF)token;
                builder.iJ(KqO.S("The SQL Error Number is {0}, State is {1}, Severity is {2}, Error is '{3}', Server name is {4}, Line number is {5}.", new object[]
                {
                    error.E,
                    error.C,
                    error.S,
                    error.r,
                    error.a,
                    error.d
                }));
            }
            else if (token.Y == 227)
            {
                var envChangeToken = (KzJ)token;
                builder.iJ(KqO.S("The ENVCHANGE Token, EnvType is {0}, Old value is {1}, New value is {2}.", new object[]
                {
                    envChangeToken.u,
                    FormatValue(envChangeToken.K),
                    FormatValue(envChangeToken.S)
                }));
            }
            else
            {
                builder.iJ(KqO.S("The Token Type is {0}", new object[]
                {
                    token.Y
                }));
            }
        }

        private static object FormatValue(object value)
        {
            object result;
            // Byte arrays pass through UK.CD and then UK.Ej; int arrays are joined with dots, so
            // {7, 0, 0} becomes "7.0.0"; anything else is returned unchanged.
            if (value is byte[])
            {
                result = UK.Ej(UK.CD((byte[])value));
            }
            else if (value is int[])
            {
                var koo = new KOO();
                var array = (int[])value;
                foreach (var num in array)
                {
                    if (koo.I() > 0)
                    {
                        koo.iJ(".");
                    }
                    koo.iJ(num.ToString());
                }
                result = koo.ToString();
            }
            else
            {
                result = value;
            }
            return result;
        }

        private static vdm settings;
    }
}

/*
 * Static helpers used around statement execution. j produces SQL text: it rewrites type-3
 * parameters to 1 or 0, then either inlines values as text through UFR or binds them with gl.E and
 * formats the statement with an RFz builder using the shared formatOptions. R and Y build value
 * arrays, one for named columns and one for the scope_identity() query. U matches runtime
 * parameters to parameter definitions, and the remaining methods filter received tokens by type,
 * either to log them or to throw on an error token as tg.
 */
using System;

namespace ruo220N {
    internal sealed class UFj {
        /// <summary>
        /// Built once in the static constructor from RFO.J.Gk() with K(true), and shared by every
        /// call of j.
        /// </summary>
        private static RFO formatOptions;

        static UFj() {
            formatOptions = RFO.J.Gk();
            formatOptions.K(true);
        }

        private UFj() {
        }
        internal static string w(ROH statement, Rbt parameters) {
            return UFj.j(new UYY(), statement, parameters);
        }
        internal static string j(YQ dialect, ROH statement, Rbt parameters) {
            if (parameters != null && parameters.P() > 0) {
                int count = parameters.P();
                for (int index = 0; index < count; index++) {
                    RbX parameter = parameters.h(index);
                    // A type-3 parameter has h(2) called on it. Its value is then set to 1 when
                    // its text matches "true" under Sc.Cf, and to 0 otherwise.
                    if (parameter.x() == 3) {
                        parameter.h(2);
                        string text = parameter.C();
                        parameter.o((object) (Sc.Cf("true", text) ? 1 : 0));
                    }
                }
                // Without a t() value, or when h() is Rkw.dkc, the builder is not used and UFR
                // inlines the values into the f() text instead.
                if (statement.t() == null || statement.h() == Rkw.dkc) {
                    return new UFR().py(statement.f(), parameters);
                }
                // Otherwise the parameters are bound into the statement before the builder formats
                // it below.
                gl.E(statement, parameters, new Rbl(UlO.r.j(Raw.dgE), null, null));
            }
            else if (statement.t() == null) {
                return statement.f();
            }
            RFz builder = RFz.C(dialect);
            builder.L(UFj.formatOptions);
            builder.R(statement.t());
            return builder.j();
        }
        /// <summary>
        /// Builds one value per column. Each column name is compared by Sc.Cf with the G() names
        /// from statement.t().Sc(); the first match supplies the type through bu().bJ(), and the
        /// value is that type's B(). Unmatched columns use RkH.j().B().
        /// </summary>
        internal static object[] R(ROH statement, Rbt parameters, RaS[] columns) {
            object[] values = new object[columns.Length];

            if (parameters != null && parameters.P() > 0) {
                gl.E(statement, parameters, new Rbl(UlO.r.j(Raw.dgE), null, null));
            }
            for (int index = 0; index < columns.Length; index++) {
                RaS column = columns[index];
                RkH type = RkH.j();
                using (RYS<RYM> candidates = statement.t().Sc().C()) {
                    while (candidates.MoveNext()) {
                        RYM candidate = candidates.Current;
                        if (Sc.Cf(column.w(), candidate.G())) {
                            type = candidate.bu().bJ();
                            break;
                        }
                    }
                }
                values[index] = type.B();
            }
            return values;
        }
        /// <summary>
        /// Runs select scope_identity() on the channel, advances the reader once with rk and copies
        /// every column through f before closing the reader with i.
        /// </summary>
        internal static object[] Y(UeD channel, Ult context) {
            UHR command = new UHR(channel, context, "select scope_identity()");
            USb reader = command.OT();
            reader.rk();
            object[] values = new object[reader.B().Length];
            for (int index = 0; index < reader.B().Length; index++) {
                values[index] = reader.f(index);
            }
            reader.i();
            return values;
        }
        internal static RMS<UOQ> U(Rbt parameters, RbM[] definitions, UHn settings) {
            RMS<UOQ> result = new RMS<UOQ>();

            for (int index = 0; index < parameters.P(); index++) {
                RbX parameter = parameters.h(index);
                UOQ info = new UOQ();
                RbM match = null;

                for (int candidate = 0; candidate < definitions.Length; candidate++) {
                    string name = definitions[candidate].f();
                    int nameStart = name.StartsWith("@") ? 1 : 0;
                    string parameterName = parameter.B();
                    int parameterStart = parameterName.StartsWith("@") ? 1 : 0;
                    if (Sc.k(name, nameStart, parameterName, parameterStart)) {
                        match = definitions[candidate];
                        break;
                    }
                }
                if (match == null && index < definitions.Length) {
                    match = definitions[index];
                }
                if (match != null) {
                    info.U = UwX.w(match.d(), settings.k, match.v(), (byte) match.Y(), (byte) match.o(), match.a());
                    info.U.dfc = UYM.B(settings.G);
                    info.G = match.f();
                    info.F = parameter.q();
                    info.V = 0;
                    info.c = match.ny("USER_DEFINED_TYPE_NAME");
                    // t() values 2 and 4 set bit 1 of V; other values leave V at 0.
                    if (match.t() == 2 || match.t() == 4) {
                        info.V |= 1;
                    }
                    result.Add(info);
                }
            }
            return result;
        }
        /// <summary>
        /// Describes every token of tokenType in one message, one entry per token separated by
        /// Sc.l. listener.pS is called only when at least one token matched and a listener is
        /// given.
        /// </summary>
        internal static void U<T>(aa listener, string source, int tokenType, RMS<T> tokens, int level) where T : UFi {
            RMS<UFi> matching = new RMS<UFi>();
            UFj.t(tokenType, tokens, matching);
            nDj message = new nDj();

            if (matching.Sy() > 0) {
                using (nVO<UFi> enumerator = matching.h()) {
                    while (enumerator.MoveNext()) {
                        UFj.AppendTokenInfo(message, enumerator.Current);
                    }
                }
                if (listener != null) {
                    listener.pS(level, source, message.ToString());
                }
            }
        }
        internal static void t<T>(int tokenType, RMS<T> tokens, RMS<UFi> matching) where T : UFi {
            using (nVO<T> enumerator = tokens.h()) {
                while (enumerator.MoveNext()) {
                    UFi token = enumerator.Current;
                    if (token.m == tokenType) {
                        matching.Add(token);
                    }
                }
            }
        }
        /// <summary>
        /// Throws on the first matching token of type 170, so it can throw only when tokenType is
        /// 170. The tg carries that token's error number H and its description.
        /// </summary>
        internal static void j(int tokenType, RMS<UFi> tokens) {
            if (tokens == null || tokens.Sy() <= 0) {
                return;
            }
            nDj message = null;
            using (nVO<UFi> enumerator = tokens.h()) {
                while (enumerator.MoveNext()) {
                    UFi token = enumerator.Current;
                    if (token.m != tokenType) {
                        continue;
                    }
                    if (message == null) {
                        message = new nDj();
                    }
                    UFj.AppendTokenInfo(message, token);
                    string text = message.ToString();
                    if (token.m == 170) {
                        Uwi error = (Uwi) token;
                        throw new tg("" + error.H, text);
                    }
                }
            }
        }
        /// <summary>
        /// Adds Sc.l first when the message is not empty. It then writes a detail sentence for type
        /// 170 (the error fields) or type 227 (the old and new ENVCHANGE values), and always ends
        /// with the token type. The detail and type sentences are joined with no separator.
        /// </summary>
        private static void AppendTokenInfo(nDj message, UFi token) {
            object[] arguments;

            if (message.K() > 0) {
                message.yl(Sc.l);
            }
            if (token.m == 170) {
                Uwi error = (Uwi) token;
                string format = "The SQL Error Number is {0}, State is {1}, Severity is {2}, Error is '{3}', Server name is {4}, Line number is {5}.";
                arguments = new object[6];
                arguments[0] = error.H;
                arguments[1] = error.a;
                arguments[2] = error.p;
                arguments[3] = error.y;
                arguments[4] = error.N;
                arguments[5] = error.g;
                message.yl(UYk.Y(format, arguments));
            }
            else if (token.m == 227) {
                Uwp change = (Uwp) token;
                string format = "The ENVCHANGE Token, Old value is {0}, New value is {1}.";
                arguments = new object[2];
                arguments[0] = change.w;
                arguments[1] = change.J;
                message.yl(UYk.Y(format, arguments));
            }
            string typeFormat = "The Token Type is {0}";
            arguments = new object[1];
            arguments[0] = token.m;
            message.yl(UYk.Y(typeFormat, arguments));
        }
    }
}

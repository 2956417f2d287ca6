/*
 * Builds statements that call stored functions or procedures, and runs them. The static factories
 * f, B and O start from a parsed call, a table reference or raw text. With no parameter set they
 * wrap the quoted name or the text in a Bul. Otherwise they get candidate overloads from conn.n,
 * take the first whose parameters match, and build "CALL" for procedures or "SELECT * FROM" for
 * anything else. The instance keeps the SQL, its routine-call flag, cursor flags and outputs; G
 * runs it and issues FETCH for returned cursor names.
 */
using System;

namespace fpp220m {
    internal abstract class BuX {
        /// <summary>
        /// True for BuS and Bul and false for BuB; A returns its negation.
        /// </summary>
        private bool isRoutineCall;

        private bool hasCursors;

        private JCe parsedStatement;

        private string sql;

        private Bdn connection;

        /// <summary>
        /// One entry per result column; G issues a FETCH only for columns whose entry is nonzero.
        /// </summary>
        private int[] cursorColumns;

        /// <summary>
        /// Routine parameters with direction 2 or 4 from the chosen overload; E reports whether any
        /// list was given.
        /// </summary>
        private JhP<Jay> outputParameters;

        protected internal BuX(Bdn conn, string statement, bool isRoutineCall, bool hasCursors, int[] cursorColumns, JhP<Jay> outputParameters) {
            connection = conn;
            sql = statement;
            this.isRoutineCall = isRoutineCall;
            this.hasCursors = hasCursors;
            this.cursorColumns = cursorColumns;
            this.outputParameters = outputParameters;
        }

        private void EnsureParsed() {
            // Parses sql with JCe.M once and keeps the result, so later calls to v reuse it.
            if (parsedStatement == null) {
                parsedStatement = JCe.M(sql, new BCB());
            }
        }

        private static string EscapeIdentifier(string identifier) {
            // Doubles every double quote so the name can sit inside quotes: a"b becomes a""b. A
            // null name stays null.
            return identifier == null ? null : identifier.Replace("\"", "\"\"");
        }

        private static object ToParameterValue(Jue expression) {
            // Converts an argument expression to a value according to its Jua kind. A null
            // expression or a null X() gives null, and a DateTime raw value of a Date expression
            // is wrapped in ly.
            if (expression == null || expression.X() == null) {
                return null;
            }
            Jua type = expression.D();
            if (type == Jua.Boolean) {
                return expression.U(false);
            }
            if (type == Jua.Date) {
                object raw = expression.X();
                if (raw is System.DateTime) {
                    return new ly((System.DateTime) raw);
                }
                return expression.C(null);
            }
            if (type == Jua.Number) {
                return expression.A((object) 0d);
            }
            if (type == Jua.Null) {
                return null;
            }
            if (type == Jua.String) {
                return expression.s((string) null);
            }
            return expression.X();
        }

        private static int[] GetCursorFlags(JhP<Jay> parameters) {
            // Sorts the parameters with qL, ascending by I(), and sets flags[i] to 1 when the i-th
            // sorted parameter has an iscursor attribute; the other flags stay 0.
            int[] flags = new int[parameters.Jd()];
            Jay[] sorted = parameters.X(typeof(Jay));
            System.Array.Sort<Jay>(sorted, new BuX.qL());
            int index = 0;
            foreach (Jay parameter in sorted) {
                if (parameter.Kh("iscursor") != null) {
                    flags[index] = 1;
                }
                index++;
            }
            return flags;
        }

        internal JhP<Jay> C() {
            return this.outputParameters;
        }

        internal bool E() {
            return this.outputParameters != null;
        }

        public static BuX f(Bdn conn, Jwo statement, Jau parameters) {
            // Builds a call from a parsed statement whose arguments are matched to routine
            // parameters by name. Without a parameter set it returns a Bul over the qualified name
            // with no arguments.
            string name = statement.B();
            string schema = statement.JZ().k();
            if (parameters == null) {
                return new Bul(conn, QualifyName(schema, name), false, null, null);
            }
            XKu<Jae, Jay[]> routineParameters = new XKu<Jae, Jay[]>();
            Jae[] routines = conn.n(schema, name, routineParameters);
            if (routines == null || routines.Length == 0) {
                throw new System.Exception("Unknown stored function/procedure " + name);
            }
            Jou<Joy> arguments = statement.VP();
            Jae routine = null;
            JhP<Jay> outputs = null;
            Jou<Joy> matched = new Jou<Joy>();
            bool hasCursor = false;
            int[] cursorFlags = null;
            // Tries each candidate in order. Its parameters with direction 2 or 4 are collected as
            // outputs, and any parameter with an iscursor attribute marks the candidate as having
            // a cursor, even if that parameter takes no part in matching.
            foreach (Jae candidate in routines) {
                matched = new Jou<Joy>();
                Jay[] candidateParameters = routineParameters.G(candidate);
                JhP<Jay> candidateOutputs = new JhP<Jay>();
                bool candidateHasCursor = false;
                bool isRecord = candidate.Kh("isrecord") != null;
                foreach (Jay routineParameter in candidateParameters) {
                    int direction = routineParameter.f();
                    if (direction == 2 || direction == 4) {
                        candidateOutputs.Add(routineParameter);
                    }
                    if (routineParameter.Kh("iscursor") != null) {
                        candidateHasCursor = true;
                    }
                    // Only directions 1 and 2 take part in matching, and a parameter whose name
                    // kR-matches returnValue is skipped.
                    if (direction != 1 && direction != 2) {
                        continue;
                    }
                    string routineParameterName = routineParameter.p();
                    if (ve.kR(routineParameterName, "returnValue")) {
                        continue;
                    }
                    // A leading "$" on the routine parameter, and a leading "@" or "$" on the
                    // argument, go through Xrg.Q(…, 1) before kR compares the names. The first
                    // argument that matches is added to matched.
                    if (routineParameterName.StartsWith("$")) {
                        routineParameterName = Xrg.Q(routineParameterName, 1);
                    }
                    JoP<Joy> argumentEnumerator = arguments.D();
                    try {
                        while (argumentEnumerator.MoveNext()) {
                            Joy argument = argumentEnumerator.Current;
                            string argumentName = argument.B();
                            if (argumentName.StartsWith("@") || argumentName.StartsWith("$")) {
                                argumentName = Xrg.Q(argumentName, 1);
                            }
                            if (ve.kR(argumentName, routineParameterName)) {
                                matched.Add(argument);
                                break;
                            }
                        }
                    } finally {
                        if (argumentEnumerator != null) {
                            ((System.IDisposable) argumentEnumerator).Dispose();
                        }
                    }
                }
                // A candidate wins when matched has as many entries as arguments, and no later
                // candidate is checked. Example: arguments a and b against direction-1 parameters
                // a, b and c give 2 matches, so the candidate is taken.
                if (matched.W() == arguments.W()) {
                    routine = candidate;
                    outputs = candidateOutputs;
                    hasCursor = candidateHasCursor;
                    if (isRecord && candidateHasCursor && candidateOutputs.Jd() > 0) {
                        cursorFlags = GetCursorFlags(candidateOutputs);
                    }
                    break;
                }
            }
            if (routine == null) {
                throw new System.Exception("Unknown stored function/procedure signature." + name);
            }
            // When a cursor exists but GetCursorFlags supplied no flags, a single flag of 1 is
            // used, so G fetches only from the first column.
            if (cursorFlags == null && hasCursor) {
                cursorFlags = new int[] { 1 };
            }
            // Procedures get CALL and anything else gets SELECT * FROM. Each part of the schema
            // path from GetSchemaPath is quoted and followed by a dot before the name.
            bool isProcedure = ve.kR(routine.v(), "PROCEDURE");
            string namespaceOid = routine.Kh("nsOid");
            string[] schemaPath = GetSchemaPath(namespaceOid, schema, conn);
            Xrd builder = new Xrd(isProcedure ? "CALL " : "SELECT * FROM ");
            if (schemaPath != null) {
                foreach (string part in schemaPath) {
                    builder.Nx("\"").Nx(EscapeIdentifier(part)).Nx("\".");
                }
            }
            builder.Nx("\"").Nx(EscapeIdentifier(name)).Nx("\"(");
            JhP<object> values = new JhP<object>();
            object value = null;
            JoP<Joy> matchedEnumerator = matched.D();
            try {
                while (matchedEnumerator.MoveNext()) {
                    Joy argument = matchedEnumerator.Current;
                    if (argument == null) {
                        throw new System.Exception("Unknown stored function/procedure signature." + name);
                    }
                    // A reference argument takes its value from the parameter set entry whose name
                    // kR-matches the reference, after a leading "@" on either name goes through
                    // Xrg.Q. Other arguments are converted by ToParameterValue.
                    if (argument.VJ()) {
                        Juy reference = (Juy) (object) argument.VK();
                        string referenceName = reference.I();
                        if (referenceName != null && referenceName.StartsWith("@")) {
                            referenceName = Xrg.Q(referenceName, 1);
                        }
                        JoP<JaC> parameterEnumerator = parameters.D();
                        try {
                            while (parameterEnumerator.MoveNext()) {
                                JaC parameter = parameterEnumerator.Current;
                                string parameterName = parameter.X();
                                if (parameterName != null && parameterName.StartsWith("@")) {
                                    parameterName = Xrg.Q(parameterName, 1);
                                }
                                if (ve.kR(parameterName, referenceName)) {
                                    value = parameter.E();
                                    break;
                                }
                            }
                        } finally {
                            if (parameterEnumerator != null) {
                                ((System.IDisposable) parameterEnumerator).Dispose();
                            }
                        }
                    } else {
                        Jue expression = argument.VK() == null ? null : argument.VK().Ve();
                        value = ToParameterValue(expression);
                    }
                    // Values are added in matched order, which follows the routine's parameter
                    // order rather than the order of arguments in the statement.
                    values.Add(value);
                }
            } finally {
                if (matchedEnumerator != null) {
                    ((System.IDisposable) matchedEnumerator).Dispose();
                }
            }
            // BTT.k receives the builder and the values before the closing parenthesis is added.
            BTT.k(conn, builder, values);
            builder.Nx(")");
            return new BuS(conn, builder.ToString(), hasCursor, cursorFlags, outputs);
        }

        public static BuX B(Bdn conn, Jow statement, Jau parameters) {
            // Builds a call for a statement that names a table. With no parameter set, the
            // qualified name alone is wrapped in a Bul; otherwise ResolveRoutine matches the
            // parameters.
            Juv table = statement.JZ();
            BuX result;
            if (parameters == null) {
                result = new Bul(conn, QualifyName(table.k(), table.X()), false, null, null);
            } else {
                result = ResolveRoutine(table.k(), table.X(), parameters, conn);
            }
            return result;
        }

        public static BuX O(Bdn conn, string text, Jau parameters) {
            // Returns null for text not shaped like a call. Otherwise the trimmed text is wrapped
            // as it is when there are no parameters, or parsed as a SELECT source so that its
            // schema and name can go to ResolveRoutine.
            text = text.Trim();
            if (!IsCallSyntax(text)) {
                return null;
            }
            if (parameters == null) {
                return new Bul(conn, text, false, null, null);
            }
            JCe parsed = JCe.v("SELECT * FROM " + text);
            if (parsed.J != null) {
                throw new System.Exception("Unknown stored function/procedure " + text);
            }
            Juv table = parsed.I().JZ();
            return ResolveRoutine(table.k(), table.X(), parameters, conn);
        }

        private static bool IsCallSyntax(string text) {
            // Needs a closing parenthesis at the end and the first opening one at index 2 or
            // later: "fn(x)" passes, but "f(x)" fails because its "(" is at index 1.
            return text.EndsWith(")") && text.IndexOf("(") > 1;
        }

        private static string QualifyName(string schema, string name) {
            string quotedName = "\"" + EscapeIdentifier(name) + "\"";
            // Gives the quoted name alone when ve.gF accepts schema, otherwise "schema"."name",
            // with both parts escaped.
            return ve.gF(schema) ? quotedName : "\"" + EscapeIdentifier(schema) + "\"." + quotedName;
        }

        private static BuX ResolveRoutine(string schema, string name, Jau parameters, Bdn conn) {
            // Matches a supplied parameter set against the overloads that conn.n returns, then
            // builds the call text and wraps it in a Bul.
            XKu<Jae, Jay[]> routineParameters = new XKu<Jae, Jay[]>();
            Jae[] routines = conn.n(schema, name, routineParameters);
            if (routines == null || routines.Length == 0) {
                throw new System.Exception("Unknown stored function/procedure " + QualifyName(schema, name));
            }
            Jau matched = new Jau();
            Jae routine = null;
            JhP<Jay> outputs = null;
            bool hasCursor = false;
            int unnamedCount = 0;
            int outParameterCount = 0;
            JoP<JaC> enumerator = parameters.D();
            try {
                // Counts the unnamed parameters, those whose name, after an optional "@", passes
                // ve.gF or kR-matches the two-quote text. Parameters with Q() of 1 are counted in
                // outParameterCount.
                while (enumerator.MoveNext()) {
                    JaC parameter = enumerator.Current;
                    string parameterName = parameter.X();
                    if (parameterName.StartsWith("@")) {
                        parameterName = Xrg.Q(parameterName, 1);
                    }
                    if (ve.gF(parameterName) || ve.kR(parameterName, "\"\"")) {
                        unnamedCount++;
                    }
                    if (parameter.Q() == 1) {
                        outParameterCount++;
                    }
                }
            } finally {
                if (enumerator != null) {
                    ((System.IDisposable) enumerator).Dispose();
                }
            }
            // The call is positional only when unnamedCount equals parameters.W(). In that case
            // routine parameters are counted without comparing names.
            bool positional = unnamedCount == parameters.W();
            int[] cursorFlags = null;
            foreach (Jae candidate in routines) {
                Jay[] candidateParameters = routineParameters.G(candidate);
                int matchCount = 0;
                JhP<Jay> candidateOutputs = new JhP<Jay>();
                bool candidateHasCursor = false;
                bool isRecord = candidate.Kh("isrecord") != null;
                foreach (Jay routineParameter in candidateParameters) {
                    int direction = routineParameter.f();
                    if (direction == 2 || direction == 4) {
                        candidateOutputs.Add(routineParameter);
                    }
                    if (routineParameter.Kh("iscursor") != null) {
                        candidateHasCursor = true;
                    }
                    if (direction != 1 && direction != 2) {
                        continue;
                    }
                    string routineParameterName = routineParameter.p();
                    if (ve.kR(routineParameterName, "returnValue")) {
                        continue;
                    }
                    if (positional) {
                        matchCount++;
                        continue;
                    }
                    if (routineParameterName.StartsWith("$")) {
                        routineParameterName = Xrg.Q(routineParameterName, 1);
                    }
                    JoP<JaC> parameterEnumerator = parameters.D();
                    try {
                        while (parameterEnumerator.MoveNext()) {
                            JaC parameter = parameterEnumerator.Current;
                            string parameterName = parameter.X();
                            if (parameterName.StartsWith("@") || parameterName.StartsWith("$")) {
                                parameterName = Xrg.Q(parameterName, 1);
                            }
                            if (ve.kR(parameterName, routineParameterName)) {
                                matched.Add(parameter);
                                matchCount++;
                                break;
                            }
                        }
                    } finally {
                        if (parameterEnumerator != null) {
                            ((System.IDisposable) parameterEnumerator).Dispose();
                        }
                    }
                }
                // A candidate is taken when its match count equals parameters.W() minus
                // outParameterCount; otherwise matched is cleared before the next candidate.
                // Example: 3 positional parameters, one with Q() of 1, need 2 routine parameters
                // of direction 1 or 2 that are not returnValue.
                if (matchCount == parameters.W() - outParameterCount) {
                    routine = candidate;
                    outputs = candidateOutputs;
                    hasCursor = candidateHasCursor;
                    if (positional) {
                        // In positional mode the whole parameter set, in its own order, becomes
                        // the match list.
                        matched = parameters;
                    }
                    if (isRecord && candidateHasCursor && candidateOutputs.Jd() > 0) {
                        cursorFlags = GetCursorFlags(candidateOutputs);
                    }
                    break;
                }
                matched.Clear();
            }
            if (routine == null) {
                throw new System.Exception("Unknown stored function/procedure signature." + QualifyName(schema, name));
            }
            if (cursorFlags == null && hasCursor) {
                cursorFlags = new int[] { 1 };
            }
            bool isProcedure = ve.kR(routine.v(), "PROCEDURE");
            string namespaceOid = routine.Kh("nsOid");
            string[] schemaPath = GetSchemaPath(namespaceOid, schema, conn);
            Xrd builder = new Xrd(isProcedure ? "CALL " : "SELECT * FROM ");
            if (schemaPath != null) {
                foreach (string part in schemaPath) {
                    builder.Nx("\"").Nx(EscapeIdentifier(part)).Nx("\".");
                }
            }
            builder.Nx("\"").Nx(EscapeIdentifier(name)).Nx("\"(");
            JhP<object> values = new JhP<object>();
            JoP<JaC> matchedEnumerator = matched.D();
            try {
                while (matchedEnumerator.MoveNext()) {
                    JaC parameter = matchedEnumerator.Current;
                    if (parameter == null) {
                        throw new System.Exception("Unknown stored function/procedure signature." + QualifyName(schema, name));
                    }
                    // Positional parameters with Q() of 1 add no value here; for procedures they
                    // are filled with null further down.
                    if (positional && parameter.Q() == 1) {
                        continue;
                    }
                    values.Add(parameter.E());
                }
            } finally {
                if (matchedEnumerator != null) {
                    ((System.IDisposable) matchedEnumerator).Dispose();
                }
            }
            BTT.k(conn, builder, values);
            // For a procedure, each counted out parameter adds a null argument, preceded by a
            // comma when values is not empty or a null has already been added. Example: 2 values
            // and 1 out parameter end the list with ", null".
            if (isProcedure && outParameterCount > 0) {
                bool needsSeparator = values.Jd() > 0;
                while (outParameterCount-- > 0) {
                    builder.Nx(needsSeparator ? ", null" : "null");
                    needsSeparator = true;
                }
            }
            builder.Nx(")");
            return new Bul(conn, builder.ToString(), hasCursor, cursorFlags, outputs);
        }

        private static string[] GetSchemaPath(string namespaceOid, string schema, Bdn conn) {
            // With no schema there is no path, so the name stays unqualified. Otherwise
            // conn.lH(namespaceOid) supplies the path, falling back to the schema alone.
            if (ve.gF(schema)) {
                return null;
            }
            string[] path = conn.lH(namespaceOid);
            return path ?? new string[] { schema };
        }

        public JCe v() {
            if (parsedStatement == null) {
                EnsureParsed();
            }
            return parsedStatement;
        }

        public bool A() {
            return !isRoutineCall;
        }

        public bool U() {
            return hasCursors;
        }

        public Ke G(BoT b, int g) {
            // mm.B(g) selects FORWARD 1, mm.R(g) selects FORWARD 0, and anything else selects ALL
            // as the fetch direction.
            string direction = mm.B(g) ? "FORWARD 1" : mm.R(g) ? "FORWARD 0" : "ALL";
            Ke result;
            try {
                // Es is called first unless Eo reports InTransaction. On any exception in this
                // block, EH is called and the exception is rethrown.
                if (connection.Eo() != Bdr.InTransaction) {
                    connection.Es();
                }
                Ke reader = connection.ll(sql);
                Xrd fetch = new Xrd();
                // For each row that xh reads, every flagged column whose value is a string adds a
                // FETCH statement naming that cursor, quoted and escaped.
                while (reader.xh()) {
                    for (int index = 0; index < this.cursorColumns.Length; index++) {
                        if (this.cursorColumns[index] == 0) {
                            continue;
                        }
                        object cursorName = reader.xg(index);
                        if (cursorName is string) {
                            fetch.Nx("FETCH ").Nx(direction).Nx(" IN \"").Nx(EscapeIdentifier((string) cursorName)).Nx("\";\n");
                        }
                    }
                }
                // When no FETCH was collected, the original sql is passed to connection.M instead
                // of the fetch text.
                result = connection.M(connection, b, fetch.O() == 0 ? sql : fetch.ToString(), null, 0, true);
            } catch (System.Exception e) {
                connection.EH();
                throw e;
            }
            return result;
        }

        public sealed class qL : System.Collections.Generic.IComparer<Jay> {
            public int Compare(Jay left, Jay right) {
                // Orders parameters ascending by I() by subtracting the two values.
                return left.I() - right.I();
            }
        }
    }
}

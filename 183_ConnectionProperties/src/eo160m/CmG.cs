/*
 * Parses SQL-style command text into command objects. F reads the leading keyword and hands the
 * parser to a statement-specific constructor, and x handles text whose first non-blank character
 * is '<'. The SELECT path runs R → m → parseSelectTerm → parseSelectQuery or parseWithStatement,
 * then parseSetOperations and parseSelectTail. Expressions descend by precedence from I (OR)
 * through parseAndExpression, parseConditionExpression, parseAdditiveExpression and
 * parseMultiplyExpression to parseBaseExpression. Every member is static, so state is held by the
 * shared CAE parser and the context objects passed along, chiefly the parameter list N() that
 * nested subqueries append back into their outer context.
 */
namespace eo160m
{
    using System;

    /// <summary>
    /// Declares no fields, so each call works only on the parser and context objects it is given.
    /// </summary>
    sealed class CmG
    {
        #region parseCommand
        /// <summary>
        /// Any exception thrown inside the try becomes a failure result built from parser.D(), with
        /// a null aggregation and the exception in U. commandType is assigned before each
        /// constructor runs, so a failure inside the CJC constructor, for example, still reports
        /// Delete.
        /// </summary>
        public static CJH F(CAE parser, CCJ tcontext)
        {
            CmK commandType = CmK.None;
            CoC aggregation = null;
            CAC token;
            CJH cmd;

            try
            {
                parser.v();
                token = parser.S();
                // Leading comment tokens are skipped and discarded here. W, by contrast, keeps the
                // comments that follow a select.
                while (token.k == CAU.Comment)
                {
                    parser.g();
                    token = parser.S();
                }

                // When b() holds for the first real token, the result carries commandType None and
                // the "Empty statement." error in U. It is returned directly rather than thrown,
                // so it does not pass through the catch.
                if (token.b())
                {
                    cmd = new CJH(parser.D(), null, commandType);
                    cmd.U = parser.v(CmT.l("Empty statement.", new object[0]));
                    return cmd;
                }

                // t looks past any number of "(" for SELECT, FROM or WITH. So "(SELECT …)", "FROM
                // t SELECT …" and "WITH …" all take the select route alongside a plain SELECT.
                if (token.Equals("SELECT") || t(parser))
                {
                    commandType = CmK.Select;
                    // R yields a Cmy when parseSelectQuery built one for SELECT … INTO and no set
                    // operator followed it. That type is how SelectInto is told apart from Select.
                    aggregation = R(parser, tcontext);
                    if (aggregation is Cmy)
                        commandType = CmK.SelectInto;
                }
                else if (token.Equals("DELETE"))
                {
                    commandType = CmK.Delete;
                    aggregation = new CJC(parser, tcontext);
                }
                else if (token.Equals("INSERT"))
                {
                    commandType = CmK.Insert;
                    aggregation = new CJp(parser, tcontext);
                }
                else if (token.Equals("UPSERT"))
                {
                    commandType = CmK.Upsert;
                    aggregation = new Cmm(parser, tcontext);
                }
                else if (token.Equals("UPDATE"))
                {
                    commandType = CmK.Update;
                    aggregation = new CmJ(parser, tcontext);
                }
                else if (token.Equals("CACHE"))
                {
                    commandType = CmK.Cache;
                    aggregation = new Com(parser, tcontext);
                }
                else if (token.Equals("CHECKCACHE"))
                {
                    commandType = CmK.CheckCache;
                    aggregation = new Cop(parser, tcontext);
                }
                else if (token.Equals("REPLICATE"))
                {
                    commandType = CmK.Replicate;
                    aggregation = new CJX(parser, tcontext);
                }
                else if (token.Equals("KILL"))
                {
                    commandType = CmK.Kill;
                    aggregation = new CJB(parser, tcontext);
                }
                else if (token.Equals("GETDELETED"))
                {
                    commandType = CmK.GetDeleted;
                    aggregation = new CJm(parser, tcontext);
                }
                else if (token.Equals("METAQUERY"))
                {
                    commandType = CmK.MetaQuery;
                    aggregation = new CJn(parser, tcontext);
                }
                else if (token.Equals("MEMORYQUERY"))
                {
                    commandType = CmK.MemoryQuery;
                    aggregation = new CJv(parser, tcontext);
                }
                else if (token.Equals("LOADMEMORYQUERY"))
                {
                    commandType = CmK.LoadMemoryQuery;
                    aggregation = new CJQ(parser, tcontext);
                }
                else if (token.Equals("QUERYCACHE"))
                {
                    commandType = CmK.QueryCache;
                    aggregation = new CJW(parser, tcontext);
                }
                else if (token.Equals("RESET"))
                {
                    commandType = CmK.Reset;
                    aggregation = new CJF(parser, tcontext);
                }
                else if (token.Equals("EXEC") || token.Equals("EXECUTE"))
                {
                    // EXEC and EXECUTE are synonyms that map to the same command type and the same
                    // CJU constructor.
                    commandType = CmK.Execute;
                    aggregation = new CJU(parser, tcontext);
                }
                else if (token.Equals("CALL"))
                {
                    commandType = CmK.Call;
                    aggregation = new CoA(parser, tcontext);
                }
                else if (token.Equals("CREATE"))
                {
                    commandType = CmK.Create;
                    aggregation = new CJy(parser, tcontext);
                }
                else if (token.Equals("DROP"))
                {
                    commandType = CmK.Drop;
                    aggregation = new CJE(parser, tcontext);
                }
                else if (token.Equals("COMMIT"))
                {
                    commandType = CmK.Commit;
                    aggregation = new Col(parser, tcontext);
                }
                else if (token.Equals("ALTER"))
                {
                    // ALTER is consumed and only a following TABLE is accepted. Any other word
                    // raises "Unrecognized keyword" with commandType already set to Unknown.
                    parser.g();
                    token = parser.S();
                    if (token.Equals("TABLE"))
                    {
                        commandType = CmK.AlterTable;
                        aggregation = new CoE(parser, tcontext);
                    }
                    else
                    {
                        commandType = CmK.Unknown;
                        throw parser.v(CmT.l("Unrecognized keyword: {0}", new object[] { token.K }));
                    }
                }
                else
                {
                    // For any other leading word, a non-null tcontext gets the parser through pC.
                    // A non-null result is returned at once with type Unknown, skipping the
                    // end-of-statement check below. If pC returns null, control falls through to
                    // that check and the result carries a null aggregation. With no tcontext, the
                    // keyword raises an error that the catch turns into an Unknown failure result.
                    commandType = CmK.Unknown;
                    if (null != tcontext)
                    {
                        aggregation = tcontext.pC(parser);
                        if (aggregation != null)
                        {
                            return new CJH(parser.F(), aggregation, commandType);
                        }
                    }
                    else
                    {
                        throw parser.v(CmT.l("Unrecognized keyword: {0}", new object[] { token.K }));
                    }
                }

                // After the statement body, the next token must either equal CAC.w, which is then
                // consumed, or satisfy b(). Anything else throws "Unexpected token encountered",
                // which the catch reports under the command type already chosen.
                token = parser.S();
                if (token.Equals(CAC.w))
                    parser.g();
                else if (!token.b())
                    throw parser.v(CmT.l("Unexpected token encountered: [{0}].", new object[] { token.K }));
            }
            catch (Exception e)
            {
                // Every Exception lands here, including those thrown by the statement constructors
                // above. It is recorded in U rather than rethrown.
                cmd = new CJH(parser.D(), null, commandType);
                cmd.U = e;
                return cmd;
            }

            // Successful results take their text from parser.F(), while failed ones take it from
            // parser.D().
            return new CJH(parser.F(), aggregation, commandType);
        }
        #endregion

        #region parseXmlCommand
        /// <summary>
        /// Returns a CJH of type Xml over the whole, unmodified text when its first non-whitespace
        /// character is '&lt;'. Empty or all-whitespace text, or any other first character, gives
        /// null, so callers need another route for those. A null text throws on the Length read.
        /// </summary>
        public static CJH x(string text, CCJ tcontext)
        {
            int index = 0;
            while (index < text.Length && char.IsWhiteSpace(text[index]))
                index++;

            if (index < text.Length && text[index] == '<')
            {
                CmQ aggregation = new CmQ(text, tcontext);
                return new CJH(text, aggregation, CmK.Xml);
            }
            return null;
        }
        #endregion

        #region hasAsterisk
        /// <summary>
        /// Reports whether any column is a CmB, the node created for "*" entries. A null list gives
        /// false. H relies on this to leave ORDER BY ordinals alone when the select list has a "*".
        /// </summary>
        public static bool N(Cod<Con> columns)
        {
            bool found = false;
            if (columns != null)
            {
                using (CoQ<Con> it = columns.b())
                {
                    while (it.MoveNext())
                    {
                        if (it.Current is CmB)
                        {
                            found = true;
                            break;
                        }
                    }
                }
            }
            return found;
        }
        #endregion

        #region isParameter
        /// <summary>
        /// Only a Cmp can qualify, and the answer then comes from its v(). parseBaseExpression uses
        /// this to decide whether a custom expression from the table context joins the parameter
        /// list.
        /// </summary>
        public static bool A(Cov expr)
        {
            if (expr is Cmp)
            {
                return ((Cmp)expr).v();
            }
            return false;
        }
        #endregion

        #region hasMultipleTables
        /// <summary>
        /// True when b() holds more than one entry or Eo() holds any entry, so a single table with
        /// one join also counts. addTable fills Eo() through S with every join reachable from each
        /// table.
        /// </summary>
        public static bool S(CJZ select)
        {
            bool result = false;
            if (select.b().e() > 1)
                result = true;
            if (select.Eo().e() > 0)
                result = true;
            return result;
        }
        #endregion

        #region collectComments
        /// <summary>
        /// Moves the text of each consecutive comment token into tcontext.O() in order, stopping at
        /// the first token of another kind. parseSelectTail calls this last, so comments after a
        /// select are kept on it.
        /// </summary>
        public static void W(CoC tcontext, CAE parser)
        {
            CAC token = parser.S();
            while (token.k == CAU.Comment)
            {
                tcontext.O().Add(token.K);
                parser.g();
                token = parser.S();
            }
        }
        #endregion

        #region parseSelectColumns
        /// <summary>
        /// Parses a comma-separated select list. Each entry is either a bare "*" (a CmB) or an
        /// expression with an optional alias. The aliases map records alias → source name, so
        /// unaliased columns that repeat a name get numbered aliases. Each expression is then
        /// wrapped in the column type that matches its kind.
        /// </summary>
        public static Cod<Con> j(CAE parser, CoC tcontext)
        {
            Cod<Con> columns = new Cod<Con>();
            ClW<string, string> aliases = new ClW<string, string>();
            while (true)
            {
                Cov expr;
                // A bare "*" becomes a CmB without going through I; N later detects it by that
                // type.
                if (parser.S().Equals("*"))
                {
                    parser.g();
                    expr = new CmB();
                }
                else
                {
                    expr = I(parser, tcontext);
                    CAC token = parser.S();
                    string alias = null;
                    // Any string or identifier right after the expression is taken as an alias, so
                    // "SELECT a b" names column a as b. "AS" itself is consumed before the alias
                    // token is read.
                    if (token.Equals("AS") || token.k == CAU.String || token.k == CAU.Identifier)
                    {
                        if (token.Equals("AS"))
                            parser.g();
                        alias = parser.g().K;
                        // Aliases for Con expressions are recorded against l() when K() is set and
                        // against D() otherwise. Later unaliased columns look among these values
                        // for clashes.
                        if (expr is Con)
                        {
                            Con column = (Con)expr;
                            if (column.K() != null)
                                aliases.m(alias, column.l());
                            else
                                aliases.m(alias, column.D());
                        }
                    }
                    else if (expr is Con)
                    {
                        // An unaliased Con is named by t(), or by l() when K() is set. If that
                        // name is already a key, the number of entries whose value equals it
                        // becomes a suffix. For "SELECT a, a, a", the first stores a→a; the second
                        // finds one match and gets alias a1; the third finds two and gets a2. A
                        // name seen for the first time maps to itself.
                        Con column = (Con)expr;
                        string name = column.t();
                        int duplicates = 0;
                        if (name != null)
                        {
                            if (column.K() != null)
                                name = column.l();
                            if (aliases.ContainsKey(name))
                            {
                                EyZ it = aliases.b();
                                while (it.GC())
                                {
                                    string key = (string)it.GL();
                                    if (aliases.K(key).Equals(name))
                                        duplicates++;
                                }
                            }
                        }
                        if (duplicates > 0)
                        {
                            alias = name + duplicates;
                            aliases.m(alias, name);
                        }
                        else
                        {
                            aliases.m(name, name);
                        }
                    }

                    // The wrapper depends on the expression's type. CJT becomes CJG, Cmp becomes
                    // CoZ and CmU becomes CmE, each with or without the alias (including a
                    // generated one such as a1) according to WI.pm(alias). CJo and CJJ are rebuilt
                    // only when that check lets the alias through. CmB is excluded from the CJJ
                    // case, so "*" keeps its type.
                    if (expr is CJT)
                    {
                        CJT operation = (CJT)expr;
                        if (!WI.pm(alias))
                            expr = new CJG(alias, operation);
                        else
                            expr = new CJG(operation);
                    }
                    else if (expr is Cmp)
                    {
                        if (!WI.pm(alias))
                            expr = new CoZ(alias, (Cmp)expr);
                        else
                            expr = new CoZ((Cmp)expr);
                    }
                    else if (expr is CmU)
                    {
                        if (!WI.pm(alias))
                            expr = new CmE(alias, (CmU)expr);
                        else
                            expr = new CmE((CmU)expr);
                    }
                    else if (expr is CJo)
                    {
                        if (!WI.pm(alias))
                        {
                            CJo function = (CJo)expr;
                            expr = new CJo(function.D(), alias, function.j());
                        }
                    }
                    else if (expr is CJJ && !(expr is CmB))
                    {
                        if (!WI.pm(alias))
                        {
                            CJJ reference = (CJJ)expr;
                            expr = new CJJ(reference.pV(), reference.D(), alias, reference.pJ());
                        }
                    }
                }

                // A null expression is dropped instead of added, and the loop still checks for a
                // comma.
                if (expr != null)
                    columns.Add((Con)expr);

                if (!parser.S().Equals(","))
                    break;
                parser.g();
            }
            return columns;
        }
        #endregion

        #region isSubquery
        /// <summary>
        /// Steps past any number of "(" tokens and tests the next one for SELECT, FROM or WITH. It
        /// hands the m() value taken at the start back to A before returning, the same pairing used
        /// by the other look-ahead helpers.
        /// </summary>
        public static bool t(CAE parser)
        {
            int pos = parser.m();
            CAC token = parser.S();
            while (token.Equals("("))
            {
                parser.g();
                token = parser.S();
            }
            bool result = token.Equals("SELECT") || token.Equals("FROM") || token.Equals("WITH");
            parser.A(pos);
            return result;
        }
        #endregion

        #region parseExpression
        /// <summary>
        /// OR has the lowest precedence and groups to the left: "a OR b OR c" becomes CoH(CoH(a,
        /// Or, b), Or, c). Each operand is a whole AND chain, so AND binds tighter.
        /// </summary>
        public static Cov I(CAE parser, CoC tcontext)
        {
            Cov expr = parseAndExpression(parser, tcontext);
            CAC token = parser.S();
            while (token.Equals("OR"))
            {
                parser.g();
                expr = new CoH(expr, CJK.Or, parseAndExpression(parser, tcontext));
                token = parser.S();
            }
            return expr;
        }
        #endregion

        #region parseSelectWhereClause
        /// <summary>
        /// Returns null when no WHERE is present. A Cmp whose pB().O() is Boolean and for which
        /// pB().e(true) is false becomes a CoS with AlwaysFalse and null operands. Any other
        /// non-Cor expression is wrapped as an Is comparison against a TRUE boolean literal, so
        /// "WHERE flag" becomes CoS(flag, Is, "PREDICT TRUE", TRUE).
        /// </summary>
        public static Cor b(CAE parser, CoC tcontext)
        {
            CAC token = parser.S();
            Cov expr = null;

            if (token.Equals("WHERE"))
            {
                parser.g();
                expr = I(parser, tcontext);
                if (expr is Cmp && expr.pB().O() == Cmd.Boolean)
                {
                    if (!expr.pB().e(true))
                    {
                        expr = new CoS((Cov)null, CIG.AlwaysFalse, (Cov)null);
                    }
                }
                else if (!(expr is Cor))
                {
                    CmA trueValue = new CmA(Cmd.Boolean, "TRUE");
                    expr = new CoS(expr, CIG.Is, "PREDICT TRUE", new Cmp(trueValue));
                }
            }
            return (Cor)expr;
        }
        #endregion

        #region parseTableName
        /// <summary>
        /// Reads a multi-part name. The first token comes from g() regardless of its kind, then one
        /// more part is taken through t() after each token equal to CAC.G. The parts land
        /// right-aligned in a three-slot array, with unused slots null. One part p gives [null,
        /// null, p], and two parts p, q give [null, p, q]. With four parts p, q, r, s only the last
        /// three are kept: [q, r, s].
        /// </summary>
        public static string[] j(CAE parser)
        {
            Cod<string> parts = new Cod<string>();
            CAC token = parser.g();
            parts.Add(token.K);
            token = parser.S();
            while (token.Equals(CAC.G))
            {
                parser.g();
                parts.Add(parser.t().K);
                token = parser.S();
            }

            string[] tableInfo = new string[3];
            if (parts != null && parts.e() > 0)
            {
                if (1 == parts.e())
                {
                    tableInfo[2] = parts.j(0);
                }
                else if (2 == parts.e())
                {
                    tableInfo[1] = parts.j(0);
                    tableInfo[2] = parts.j(1);
                }
                else if (3 == parts.e())
                {
                    tableInfo[0] = parts.j(0);
                    tableInfo[1] = parts.j(1);
                    tableInfo[2] = parts.j(2);
                }
                else
                {
                    tableInfo[2] = parts.j(parts.e() - 1);
                    tableInfo[1] = parts.j(parts.e() - 2);
                    tableInfo[0] = parts.j(parts.e() - 3);
                }
            }

            return tableInfo;
        }
        #endregion

        #region isIdentifier
        /// <summary>
        /// Rejects null, empty, and the names parseTableReference generates for derived tables:
        /// NESTED_QUERY or NESTED_JOIN followed by a number, and VALUES_DERIVED_TABLE.
        /// </summary>
        public static bool U(string name)
        {
            if (name == null || name.Equals(""))
                return false;
            if (name.StartsWith("NESTED_QUERY") ||
                name.StartsWith("NESTED_JOIN") ||
                name.StartsWith("VALUES_DERIVED_TABLE"))
                return false;
            return true;
        }
        #endregion

        #region collectJoins
        /// <summary>
        /// Collects joins depth-first. The table reached through g() is visited before the table's
        /// own join in b(). After adding that join, the walk continues into the table it joins,
        /// R(). For a table that parseJoins rebuilt as a joined to b and b joined to c, the list
        /// receives the a–b join and then the b–c join.
        /// </summary>
        public static void S(Cod<CJd> joins, CmI table)
        {
            if (table != null)
            {
                if (table.g() != null)
                {
                    CmI parent = table.g();
                    S(joins, parent);
                }

                if (table.b() != null)
                {
                    joins.Add(table.b());
                    S(joins, table.b().R());
                }
            }
        }
        #endregion

        #region parseSelectStatement
        /// <summary>
        /// Starts a top-level select with a parameter offset of zero.
        /// </summary>
        public static CJS R(CAE parser, CCJ tcontext)
        {
            CJS select = m(parser, tcontext, 0);
            return select;
        }

        /// <summary>
        /// Parses one select term and then any UNION, EXCEPT, MINUS or INTERSECT that follow.
        /// paramCount goes to the new CJZ; nested callers compute it as the outer b() plus the
        /// outer parameter count.
        /// </summary>
        public static CJS m(CAE parser, CCJ tcontext, int paramCount)
        {
            CJS child = parseSelectTerm(parser, tcontext, paramCount);
            CJS select = parseSetOperations(child, parser, tcontext);
            return select;
        }
        #endregion

        #region parseGroupByExpression
        /// <summary>
        /// Handles GROUP [EACH] BY followed by comma-separated expressions. The each flag is true
        /// only when EACH directly follows GROUP, and nothing is stored when the clause is absent.
        /// The expressions use the select as context, so parameters inside them join its list.
        /// </summary>
        public static void g(CJZ select, CAE parser)
        {
            CAC token = parser.S();
            if (token.Equals("GROUP"))
            {
                parser.g();
                token = parser.S();
                bool each = false;
                if (token.Equals("EACH"))
                {
                    each = true;
                    parser.g();
                }
                parser.c("BY");
                Cod<Cov> groupBy = new Cod<Cov>();
                while (true)
                {
                    Cov expr = I(parser, (CoC)select);
                    groupBy.Add(expr);
                    token = parser.S();
                    if (token.Equals(","))
                        parser.g();
                    else
                        break;
                }
                select.K(groupBy, each);
            }
        }
        #endregion

        #region parseOrderByExpression
        /// <summary>
        /// Parses ORDER BY items, each an expression with optional ASC or DESC and NULLS FIRST or
        /// LAST, and stores them through En. A plain number is taken as a 1-based position in the
        /// select list unless that list contains "*".
        /// </summary>
        public static void H(CJS select, CAE parser)
        {
            CAC token = parser.S();
            if (token.Equals("ORDER"))
            {
                parser.g();
                parser.c("BY");
                Cod<CJr> orderBy = new Cod<CJr>();
                while (true)
                {
                    Cov expr = I(parser, (CoC)select);
                    CIZ direction = CIZ.Ascending;

                    // "ORDER BY 2" picks the second select column. A negative number such as -1
                    // picks the first column and makes the order descending. A column for which
                    // EC() holds is replaced by a fresh CJJ named by its t(); otherwise the column
                    // object itself is used. Number text that is not an integer makes int.Parse
                    // throw.
                    if (expr is Cmp && expr.pB().O() == Cmd.Number)
                    {
                        if (!N(select.pf()))
                        {
                            int index = int.Parse(expr.pB().m(null));
                            if (index < 0)
                            {
                                direction = CIZ.Descending;
                                index = -index;
                            }
                            Con column = select.pf().j(index - 1);

                            if (column.EC())
                            {
                                expr = new CJJ(column.t());
                            }
                            else
                            {
                                expr = column;
                            }
                        }
                    }

                    // An explicit DESC overrides the direction. ASC is only consumed and does not
                    // reset a direction already made descending by a negative ordinal, so "ORDER
                    // BY -1 ASC" stays descending.
                    token = parser.S();
                    if (token.Equals("DESC"))
                    {
                        direction = CIZ.Descending;
                        parser.g();
                    }
                    else if (token.Equals("ASC"))
                    {
                        parser.g();
                    }

                    // nullsOrder records whether NULLS was written. Without it, nullsFirst follows
                    // the direction: false for ascending, true for descending. After NULLS, only
                    // FIRST or LAST is accepted; anything else throws through CmT.N.
                    token = parser.S();
                    bool nullsFirst = false;
                    bool nullsOrder = false;
                    if (token.Equals("NULLS"))
                    {
                        nullsOrder = true;
                        parser.g();
                        token = parser.S();
                        if (token.Equals("FIRST"))
                        {
                            parser.g();
                            nullsFirst = true;
                        }
                        else if (token.Equals("LAST"))
                        {
                            parser.g();
                            nullsFirst = false;
                        }
                        else
                        {
                            throw CmT.N("parseOrderBy", "Expected FIRST or LAST after NULLS", new object[0]);
                        }
                        token = parser.S();
                    }
                    else
                    {
                        if (direction == CIZ.Ascending)
                        {
                            nullsFirst = false;
                        }
                        else
                        {
                            nullsFirst = true;
                        }
                    }
                    CJr order = new CJr(expr, direction, nullsFirst, nullsOrder);
                    orderBy.Add(order);

                    if (token.Equals(","))
                        parser.g();
                    else
                        break;
                }
                select.En(orderBy);
            }
        }
        #endregion

        #region parseColumnDefinitions
        /// <summary>
        /// Parses a column list opened by CAC.X and closed by CAC.C. A table-level PRIMARY KEY
        /// entry can only mark columns already added, so it has to come after their definitions.
        /// CONSTRAINT is rejected, and every other entry goes through K.
        /// </summary>
        public static void q(CAE parser, Cod<CoG> fieldDecl)
        {
            parser.c(CAC.X.K);

            CAC token = parser.S();
            while (true)
            {
                if (token.Equals("PRIMARY"))
                {
                    parsePrimaryKey(parser, fieldDecl);
                }
                else
                {
                    if (token.Equals("CONSTRAINT"))
                        throw parser.v(CmT.l("Constraint is not supported yet. Only the primary key can be used.", new object[0]));
                    CoG spec = K(parser);
                    fieldDecl.Add(spec);
                }
                token = parser.S();
                if (token.Equals(","))
                {
                    parser.g();
                    token = parser.S();
                }
                else
                {
                    break;
                }
            }
            parser.c(CAC.C.K);

            // The token after the closing one must satisfy b(), otherwise a syntax error is
            // raised. A list that ends up with no column definitions is rejected afterwards.
            if (!parser.g().b())
                throw parser.v(CmT.l("Syntax error near [{0}]", new object[] { parser.g().K }));

            if (fieldDecl.e() <= 0)
                throw parser.v(CmT.l("Expected column definition but statement ended prematurely.", new object[0]));
        }
        #endregion

        #region parseColumnSpec
        /// <summary>
        /// Reads a column name and a type as the next two tokens, then an optional size group. It
        /// then reads any number of modifiers, in any order, until a token it does not recognise; q
        /// then checks that token for a comma.
        /// </summary>
        public static CoG K(CAE parser)
        {
            CoG spec = new CoG();

            string name = parser.g().K;
            string type = parser.g().K;
            if (WI.pm(name))
                throw parser.v(CmT.l("Expecting column name but statement ended prematurely.", new object[0]));
            if (WI.pm(type))
                throw parser.v(CmT.l("Expected data type but statement ended prematurely.", new object[0]));
            spec.h = name;
            spec.E = type;

            CAC token = parser.S();
            // Inside "(", the first token is stored in t and, after a comma, the next one in c,
            // and the group is then closed through c(")"). So "DECIMAL(10, 2)" stores 10 and 2,
            // while "VARCHAR(50)" stores only 50.
            if (token.Equals("("))
            {
                parser.g();
                token = parser.g();
                if (token.b())
                    throw parser.v(CmT.l("Expecting column size but statement ended prematurely.", new object[0]));
                spec.t = token.K;
                token = parser.S();
                if (token.Equals(","))
                {
                    parser.g();
                    token = parser.g();
                    spec.c = token.K;
                }
                parser.c(")");
            }
            // Modifiers may repeat, and a later one overwrites an earlier value. NOT NULL sets y
            // to false, PRIMARY KEY sets C, and either auto-increment spelling stores the token
            // text itself in d. UNIQUE sets bkg.
            while (true)
            {
                token = parser.S();
                if (token.Equals("NOT"))
                {
                    parser.g();
                    parser.c("NULL");
                    spec.y = false;
                }
                else if (token.Equals("PRIMARY"))
                {
                    parser.g();
                    parser.c("KEY");
                    spec.C = true;
                }
                else if (token.Equals("AUTO_INCREMENT") || token.Equals("AUTOINCREMENT"))
                {
                    spec.d = token.K;
                    parser.g();
                }
                else if (token.Equals("DEFAULT"))
                {
                    parser.g();
                    // The default is exactly one token. When its blh flag is set, the text is
                    // wrapped in single quotes, so text abc becomes 'abc'; otherwise it is stored
                    // as it is.
                    CAC defaultToken = parser.g();
                    string defaultValue = defaultToken.blh ? "'" + defaultToken.K + "'" : defaultToken.K;
                    spec.f = defaultValue;
                }
                else if (token.Equals("UNIQUE"))
                {
                    parser.g();
                    spec.bkg = true;
                }
                else
                {
                    break;
                }
            }

            return spec;
        }
        #endregion

        #region parseIfExistsClause
        /// <summary>
        /// Returns true only when IF was seen, after which EXISTS is passed to c. Without IF
        /// nothing is consumed.
        /// </summary>
        public static bool b(CAE parser)
        {
            bool ifExists = false;

            CAC token = parser.S();
            if (token.Equals("IF"))
            {
                parser.g();
                parser.c("EXISTS");
                ifExists = true;
            }

            return ifExists;
        }
        #endregion

        // Private Methods :

        #region parsePrimaryKey
        private static void parsePrimaryKey(CAE parser, Cod<CoG> fieldDecl)
        {
            // Entered on the PRIMARY token. Each listed name must match an already-declared
            // column, compared after ToLower on both sides, and the first match gets C set. An
            // unknown name raises "No column definition". Entries are separated by "," and ended
            // by ")"; any other separator is a syntax error.
            parser.g();
            parser.c("KEY");
            parser.c("(");
            while (true)
            {
                CAC token = parser.g();
                if (token.b())
                    throw parser.v(CmT.l("Expected primary key but statement ended prematurely.", new object[0]));

                bool markedAsPrimary = false;
                using (CoQ<CoG> it = fieldDecl.b())
                {
                    while (it.MoveNext())
                    {
                        CoG colDef = it.Current;
                        if (colDef.h.ToLower().Equals(token.K.ToLower()))
                        {
                            colDef.C = true;
                            markedAsPrimary = true;
                            break;
                        }
                    }
                }
                if (!markedAsPrimary)
                {
                    throw parser.v(CmT.l("No column definition [{0}].", new object[] { token.K }));
                }
                token = parser.S();
                if (token.Equals(","))
                    parser.g();
                else if (token.Equals(")"))
                {
                    parser.g();
                    break;
                }
                else
                    throw parser.v(CmT.l("Syntax error near [{0}]", new object[] { token.K }));
            }
        }
        #endregion

        #region parseSelectTerm
        /// <summary>
        /// A "(" starts a nested m call with the same paramCount, so a parenthesised term may
        /// itself contain set operations. WITH goes to parseWithStatement, and anything else is
        /// parsed as a plain query block.
        /// </summary>
        private static CJS parseSelectTerm(CAE parser, CCJ tcontext, int paramCount)
        {
            CAC token = parser.S();

            if (token.Equals("("))
            {
                parser.g();
                CJS select = m(parser, tcontext, paramCount);
                parser.c(")");
                return select;
            }
            else if (token.Equals("WITH"))
            {
                CJS select = parseWithStatement(tcontext, parser);
                return select;
            }
            else
            {
                CJZ select = parseSelectQuery(parser, tcontext, paramCount);
                return select;
            }
        }
        #endregion

        #region isTableFunction
        /// <summary>
        /// Trial-parses a whole expression against a throwaway CJZ built from tcontext, hands the
        /// saved position back to A, and reports whether the result was a CJo. Parameters met
        /// during the trial land in the throwaway select's list. The real select records them when
        /// parseTableReference parses the expression again.
        /// </summary>
        private static bool isTableFunction(CAE parser, CCJ tcontext)
        {
            int pos = parser.m();
            Cov expr = I(parser, (CoC)new CJZ(tcontext));
            parser.A(pos);
            return expr is CJo;
        }
        #endregion

        #region parseBaseExpression
        /// <summary>
        /// Parses the smallest expression unit. The table context, when present, may claim the
        /// token first through pT; otherwise the token kind decides the node. A brace that neither
        /// escape check accepts, or a keyword other than SELECT, gives null.
        /// </summary>
        private static Cov parseBaseExpression(CAE parser, CoC tcontext)
        {
            Cov expr = null;
            CAC token = parser.S();
            CCJ tableContext = tcontext.R();

            if (tableContext != null)
            {
                Cov custom = tableContext.pT(parser);
                if (custom != null)
                {
                    // A custom result that A reports as a parameter is added to the list, so later
                    // positional parameters count it when they are numbered.
                    if (A(custom))
                    {
                        tcontext.N().Add((Cmp)custom);
                    }
                    return custom;
                }
            }

            // "()" gives an empty CJI. A single item in parentheses is returned as that item, so
            // the parentheses only group. Two or more items give a CJI holding them in order, so
            // "(a, b)" yields a two-element CJI.
            if (token.k == CAU.OpenParen)
            {
                parser.g();
                token = parser.S();
                if (token.Equals(")"))
                {
                    expr = new CJI(new Cov[0]);
                }
                else
                {
                    Cod<Cov> items = new Cod<Cov>();
                    while (true)
                    {
                        expr = I(parser, tcontext);
                        items.Add(expr);
                        token = parser.S();
                        if (token.Equals(","))
                            parser.g();
                        else
                            break;
                    }
                    if (items.e() > 1)
                    {
                        expr = new CJI(items.t(typeof(Cov)));
                    }
                }
                parser.c(")");
            }
            else if (token.k == CAU.OpenBrace)
            {
                // After a brace accepted by isFunctionEscape or isDateTimeEscape, the opening
                // token and the word after it (fn, d, t or ts) are passed over. The inner
                // expression is returned unwrapped, so the escape leaves no node of its own.
                if (isFunctionEscape(parser) || isDateTimeEscape(parser))
                {
                    parser.c(CAC.v.K);
                    parser.g();
                    expr = I(parser, tcontext);
                    parser.c(CAC.D.K);
                }
            }
            else if (token.k == CAU.Parameter)
            {
                parser.g();
                // A parameter token equal to CAC.i gets a positional name: "@" plus the context's
                // b(), plus the parameters already listed, plus one. With b() at 0 and two listed
                // parameters, it becomes "@3". Any other parameter token keeps its own text. Every
                // parameter is appended to the list that this numbering counts.
                if (token.Equals(CAC.i))
                {
                    expr = new Cmp("@" + (tcontext.b() + tcontext.N().e() + 1));
                }
                else
                {
                    expr = new Cmp(token.K);
                }
                tcontext.N().Add((Cmp)expr);
            }
            else if (token.k == CAU.Keyword)
            {
                // SELECT starts a scalar subquery, parsed with the table context and an offset of
                // the outer b() plus the outer parameter count. Its parameters are then appended
                // to the outer list, and the select is wrapped in a CmU.
                if (token.Equals("SELECT"))
                {
                    CJS select = m(parser, tcontext.R(), tcontext.b() + tcontext.N().e());
                    addParameters(tcontext.N(), select.N());
                    expr = new CmU(select);
                }
            }
            else if (token.k == CAU.Identifier)
            {
                string word = token.K;
                bool quoted = token.blh;
                parser.g();
                token = parser.S();
                // After an identifier, a following "." starts a qualified name, and an unquoted
                // CASE not followed by "(" starts a CASE expression. A "(" starts a function call,
                // the word "*" gives a CmB, and anything else becomes a column reference. A quoted
                // CASE is therefore an ordinary name.
                if (token.Equals("."))
                {
                    parser.g();
                    Cod<string> parts = new Cod<string>();
                    parts.Add(word);
                    expr = parseQualifiedName(parser, parts, tcontext);
                }
                else if (ECB.U(word, "CASE") && !quoted && !token.Equals("("))
                {
                    expr = parseCaseExpression(parser, tcontext);
                }
                else if (token.Equals("("))
                {
                    parser.g();
                    Cod<string> parts = new Cod<string>();
                    parts.Add(word);
                    expr = parseFunctionCall(parser, parts, tcontext);
                }
                else if (word.Equals("*"))
                {
                    expr = new CmB();
                }
                else
                {
                    expr = new CJJ(word);
                }
            }
            else if (token.k == CAU.Boolean)
            {
                parser.g();
                expr = new Cmp(Cmd.Boolean, token.K);
            }
            else if (token.k == CAU.Number)
            {
                parser.g();
                expr = new Cmp(Cmd.Number, token.K);
            }
            else if (token.k == CAU.String)
            {
                parser.g();
                expr = new Cmp(Cmd.String, token.K);
                token = parser.S();
                // A COLLATE after a string literal is consumed together with the token after it,
                // and that collation name is kept nowhere.
                if (token.k == CAU.Keyword && token.Equals("COLLATE"))
                {
                    parser.g();
                    parser.g();
                }
            }
            else if (token.k == CAU.Null)
            {
                parser.g();
                expr = new Cmp(CmA.D());
            }
            else
            {
                // A token of any kind not handled above is consumed and yields null.
                parser.g();
            }
            return expr;
        }
        #endregion

        #region parseQualifiedName
        /// <summary>
        /// Continues a qualified name after its first part, collecting identifier parts while they
        /// are joined by CAC.G. If CAC.X follows, the parts name a function and go to
        /// parseFunctionCall. Otherwise they are right-aligned into four slots. A final "*" gives a
        /// CmB over the table built from the first three slots, and anything else gives a CJJ. For
        /// parts s, t, c the result is CJJ(CmI(null, s, t), c).
        /// </summary>
        private static Cov parseQualifiedName(CAE parser, Cod<string> parts, CoC tcontext)
        {
            Cov expr = null;
            CAC token = parser.S();

            while (token.k == CAU.Identifier)
            {
                CAC part = parser.g();
                parts.Add(part.K);
                token = parser.S();
                if (token.Equals(CAC.G))
                {
                    parser.g();
                    token = parser.S();
                }
                else
                {
                    break;
                }
            }

            if (token.Equals(CAC.X))
            {
                parser.g();
                expr = parseFunctionCall(parser, parts, tcontext);
            }
            else
            {
                string[] names = splitQualifiedName(parts);
                if (WI.FF("*", names[3]))
                {
                    expr = new CmB(new CmI(names[0], names[1], names[2]));
                }
                else
                {
                    expr = new CJJ(new CmI(names[0], names[1], names[2]), names[3]);
                }
            }
            return expr;
        }
        #endregion

        #region splitQualifiedName
        /// <summary>
        /// Right-aligns parts into slots 0 to 3, leaving unused leading slots null: one part fills
        /// only slot 3, and three parts fill slots 1 to 3. With more than four parts only the last
        /// four are kept, so p1 to p5 gives [p2, p3, p4, p5]. An empty or null list gives four
        /// nulls.
        /// </summary>
        private static string[] splitQualifiedName(Cod<string> tokens)
        {
            string[] tokenInOrder = new string[4];
            if (tokens != null && tokens.e() > 0)
            {
                if (1 == tokens.e())
                {
                    tokenInOrder[3] = tokens.j(0);
                }
                else if (2 == tokens.e())
                {
                    tokenInOrder[2] = tokens.j(0);
                    tokenInOrder[3] = tokens.j(1);
                }
                else if (3 == tokens.e())
                {
                    tokenInOrder[1] = tokens.j(0);
                    tokenInOrder[2] = tokens.j(1);
                    tokenInOrder[3] = tokens.j(2);
                }
                else if (4 == tokens.e())
                {
                    tokenInOrder[0] = tokens.j(0);
                    tokenInOrder[1] = tokens.j(1);
                    tokenInOrder[2] = tokens.j(2);
                    tokenInOrder[3] = tokens.j(3);
                }
                else
                {
                    tokenInOrder[3] = tokens.j(tokens.e() - 1);
                    tokenInOrder[2] = tokens.j(tokens.e() - 2);
                    tokenInOrder[1] = tokens.j(tokens.e() - 3);
                    tokenInOrder[0] = tokens.j(tokens.e() - 4);
                }
            }
            return tokenInOrder;
        }
        #endregion

        #region parseCaseExpression
        /// <summary>
        /// Entered after CASE. The searched form (WHEN right away) starts the argument list with a
        /// null placeholder; the simple form starts with the operand. WHEN/THEN pairs follow, and
        /// an ELSE value comes last. "CASE WHEN a THEN 1 ELSE 0 END" gives [null, a, 1, 0], and
        /// "CASE x WHEN 1 THEN 2 END" gives [x, 1, 2], so an even count means an ELSE is present.
        /// </summary>
        private static Cov parseCaseExpression(CAE parser, CoC tcontext)
        {
            CAC token = parser.S();
            Cod<Cov> arguments = new Cod<Cov>();

            if (token.Equals("WHEN"))
            {
                parser.g();
                arguments.Add(null);
                while (true)
                {
                    arguments.Add(I(parser, tcontext));
                    parser.c("THEN");
                    arguments.Add(I(parser, tcontext));
                    token = parser.S();
                    if (token.Equals("WHEN"))
                        parser.g();
                    else
                        break;
                }
            }
            else
            {
                arguments.Add(I(parser, tcontext));
                parser.c("WHEN");
                while (true)
                {
                    arguments.Add(I(parser, tcontext));
                    parser.c("THEN");
                    arguments.Add(I(parser, tcontext));
                    token = parser.S();
                    if (token.Equals("WHEN"))
                        parser.g();
                    else
                        break;
                }
            }

            if (token.Equals("ELSE"))
            {
                parser.g();
                arguments.Add(I(parser, tcontext));
            }
            parser.c("END");

            CJo caseExpr = new CJo("CASE", arguments);
            return caseExpr;
        }
        #endregion

        #region parseFunctionCall
        /// <summary>
        /// Parses arguments after the opening token, naming the function by the last entry of
        /// tokens. CAST, COUNT, TOSTRING and CONCAT have special argument shapes. Any other
        /// function takes a plain comma-separated expression list and gets no argument when the
        /// next token equals CAC.C.
        /// </summary>
        private static Cov parseFunctionCall(CAE parser, Cod<string> tokens, CoC tcontext)
        {
            string functionName = tokens.j(tokens.e() - 1);
            CAC token;

            Cod<Cov> arguments = new Cod<Cov>();
            while (true)
            {
                // CAST(x AS type) yields x, then the type name as a string literal (l() of a plain
                // name, D() of a typed call), then any arguments the type carried, padded with
                // "-1" numbers up to four. A plain type gives [x, name, -1, -1], and DECIMAL(10,
                // 2) gives [x, its D(), 10, 2].
                if (WI.FF("CAST", functionName))
                {
                    arguments.Add(I(parser, tcontext));
                    parser.c("AS");
                    Cov castType = I(parser, tcontext);
                    if (castType is CJJ)
                    {
                        arguments.Add(new Cmp(Cmd.String, ((CJJ)castType).l()));
                    }
                    else if (castType is CJo)
                    {
                        CJo typeFunction = (CJo)castType;
                        arguments.Add(new Cmp(Cmd.String, typeFunction.D()));
                        using (CoQ<Cov> it = typeFunction.j().b())
                        {
                            while (it.MoveNext())
                            {
                                Cov typeArg = it.Current;
                                arguments.Add(typeArg);
                            }
                        }
                    }
                    if (arguments.e() <= 4)
                    {
                        int missing = 4 - arguments.e();
                        for (int i = 0; i < missing; i++)
                        {
                            arguments.Add(new Cmp(Cmd.Number, "-1"));
                        }
                    }
                }
                else if (WI.FF("COUNT", functionName))
                {
                    // COUNT(DISTINCT x) becomes a single argument CJo("DISTINCT", [x]), COUNT(*)
                    // becomes a CmB, and anything else is one expression. DISTINCT only counts
                    // when it is a Keyword token.
                    token = parser.S();
                    if (token.Equals("DISTINCT") && token.k == CAU.Keyword)
                    {
                        parser.g();
                        Cod<Cov> distinctArray = new Cod<Cov>();
                        distinctArray.Add(I(parser, tcontext));
                        arguments.Add(new CJo("DISTINCT", distinctArray));
                    }
                    else
                    {
                        token = parser.S();
                        if (token.Equals("*"))
                        {
                            parser.g();
                            arguments.Add(new CmB());
                        }
                        else
                        {
                            arguments.Add(I(parser, tcontext));
                        }
                    }
                }
                else if (WI.FF("TOSTRING", functionName))
                {
                    // When the call came from a qualified name, the part before the function name
                    // becomes a CJJ argument. For parts col and TOSTRING the argument is CJJ(col),
                    // and nothing is parsed inside the call. Without a qualifier, one expression
                    // is read. CONCAT does the same but still reads one more expression after the
                    // qualifier argument.
                    if (tokens.e() > 1)
                    {
                        arguments.Add(new CJJ(tokens.j(tokens.e() - 2)));
                    }
                    else
                    {
                        arguments.Add(I(parser, tcontext));
                    }
                }
                else if (WI.FF("CONCAT", functionName))
                {
                    if (tokens.e() > 1)
                    {
                        arguments.Add(new CJJ(tokens.j(tokens.e() - 2)));
                        arguments.Add(I(parser, tcontext));
                    }
                    else
                    {
                        arguments.Add(I(parser, tcontext));
                    }
                }
                else
                {
                    token = parser.S();
                    if (!token.Equals(CAC.C))
                    {
                        arguments.Add(I(parser, tcontext));
                    }
                }
                token = parser.S();
                if (token.Equals(","))
                {
                    parser.g();
                }
                else
                {
                    break;
                }
            }

            parser.c(CAC.C.K);

            CJo func = new CJo(functionName, arguments);
            return func;
        }
        #endregion

        #region parseAndExpression
        /// <summary>
        /// AND chains group to the left. Each operand is a full condition with its NOT, comparison,
        /// LIKE, IN and BETWEEN forms.
        /// </summary>
        private static Cov parseAndExpression(CAE parser, CoC tcontext)
        {
            Cov result = parseConditionExpression(parser, tcontext);

            while (parser.S().Equals("AND"))
            {
                parser.g();
                result = new CoH(result, CJK.And, parseConditionExpression(parser, tcontext));
            }
            return result;
        }
        #endregion

        #region parseConditionExpression
        /// <summary>
        /// A leading NOT wraps the next condition in CoF, and EXISTS wraps a subquery in CoW.
        /// Otherwise an arithmetic operand is followed by a loop of postfix predicates, each of
        /// which may be preceded by NOT. The loop repeats, so "a = b = c" groups as (a = b) = c. It
        /// ends at the first token that is neither a known operator nor a custom one.
        /// </summary>
        private static Cov parseConditionExpression(CAE parser, CoC tcontext)
        {
            Cov expr;
            CAC token = parser.S();

            if (token.Equals("NOT"))
            {
                parser.g();
                expr = new CoF(parseConditionExpression(parser, tcontext));
            }
            else if (token.Equals("EXISTS"))
            {
                parser.g();
                parser.c("(");
                // Subqueries here, as in IN and quantified comparisons, use the table context and
                // an offset of the outer b() plus the outer parameter count. Their parameters are
                // appended to the outer list afterwards.
                CJS select = m(parser, tcontext.R(), tcontext.b() + tcontext.N().e());
                parser.c(")");
                addParameters(tcontext.N(), select.N());
                expr = new CoW(select);
            }
            else
            {
                expr = parseRelationExpression(parser, tcontext);
                token = parser.S();

                while (true)
                {
                    bool negated = false;
                    if (token.Equals("NOT"))
                    {
                        negated = true;
                        parser.g();
                        token = parser.S();
                    }

                    if (token.Equals("LIKE"))
                    {
                        parser.g();
                        Cov pattern = parseRelationExpression(parser, tcontext);
                        token = parser.S();
                        bool isEscapeClause = false;

                        // A token equal to CAC.v after the pattern is consumed, and isLikeEscape
                        // decides beforehand whether c(CAC.D.K) is called once the node is built.
                        // An ESCAPE keyword produces the three-operand CoS with no operator id;
                        // otherwise a Like comparison is built.
                        if (token.Equals(CAC.v))
                        {
                            isEscapeClause = isLikeEscape(parser);
                            parser.g();
                            token = parser.S();
                        }
                        if (token.Equals("ESCAPE"))
                        {
                            parser.g();
                            Cov escape = parseRelationExpression(parser, tcontext);
                            expr = new CoS(expr, pattern, escape);
                        }
                        else
                        {
                            expr = new CoS(expr, CIG.Like, pattern);
                        }
                        if (isEscapeClause)
                        {
                            parser.c(CAC.D.K);
                        }
                    }
                    else if (token.Equals("IS"))
                    {
                        // IS and IS NOT both take an arithmetic operand on the right, as in "x IS
                        // NOT NULL", and give Is or IsNot comparisons.
                        parser.g();
                        token = parser.S();
                        if (token.Equals("NOT"))
                        {
                            parser.g();
                            Cov right = parseRelationExpression(parser, tcontext);
                            expr = new CoS(expr, CIG.IsNot, right);
                        }
                        else
                        {
                            Cov right = parseRelationExpression(parser, tcontext);
                            expr = new CoS(expr, CIG.Is, right);
                        }
                    }
                    else if (token.Equals("IN"))
                    {
                        parser.g();
                        parser.c("(");
                        // With a subquery, IN builds a CoX with false and CIG.Equal. These are the
                        // same arguments the quantified branch passes for SOME or ANY with that
                        // operator. With a value list, NOT is folded into a NotIn operator and
                        // cleared, so only the subquery form gets the CoF wrapper below.
                        if (t(parser))
                        {
                            CJS select = m(parser, tcontext.R(), tcontext.b() + tcontext.N().e());
                            expr = new CoX(expr, select, false, CIG.Equal);
                            addParameters(tcontext.N(), select.N());
                        }
                        else
                        {
                            Cod<Cov> values = new Cod<Cov>();
                            while (true)
                            {
                                values.Add(I(parser, tcontext));
                                token = parser.S();
                                if (token.Equals(","))
                                    parser.g();
                                else
                                    break;
                            }

                            CIG opID = CIG.In;
                            if (negated)
                            {
                                negated = false;
                                opID = CIG.NotIn;
                            }
                            expr = new CoS(expr, opID, new CJI(values.t(typeof(Cov))));
                        }
                        parser.c(")");
                    }
                    else if (token.Equals("BETWEEN"))
                    {
                        // BETWEEN is rewritten as two comparisons joined by AND: "x BETWEEN 1 AND
                        // 5" becomes CoH(x >= 1, And, x <= 5), sharing the same x node. The bounds
                        // are read as arithmetic operands, so the AND in the middle is not taken
                        // as a logical AND.
                        parser.g();
                        Cov betweenFrom = parseRelationExpression(parser, tcontext);
                        parser.c("AND");
                        Cov betweenTo = parseRelationExpression(parser, tcontext);
                        CoS greaterThanExpr = new CoS(expr, CIG.GreaterOrEqual, betweenFrom);
                        CoS lessThanExpr = new CoS(expr, CIG.LessOrEqual, betweenTo);

                        expr = new CoH(greaterThanExpr, CJK.And, lessThanExpr);
                    }
                    else
                    {
                        // The token is mapped by CoS.H. When that gives None, the table context
                        // may supply a custom operator text through pi, which is kept and used for
                        // the node. If neither applies, the predicate loop ends without consuming
                        // the token.
                        CIG opID = CoS.H(token.K);
                        string customOperator = null;
                        if (opID == CIG.None)
                        {
                            if (tcontext.R() != null)
                            {
                                customOperator = tcontext.R().pi(parser);
                                if (customOperator != null)
                                {
                                    opID = CIG.Custom;
                                }
                            }
                        }
                        if (opID == CIG.None)
                        {
                            break;
                        }

                        parser.g();
                        token = parser.S();

                        // ALL, SOME or ANY after the operator turns the right side into a
                        // subquery. "x > ALL (SELECT …)" gives a CoX with modifiedAll true, while
                        // SOME and ANY give false. Without a quantifier, the right side is an
                        // arithmetic operand.
                        bool modifiedAll = false;
                        bool quantified = false;
                        if (token.j("ALL"))
                        {
                            modifiedAll = true;
                            quantified = true;
                        }
                        else if (token.j("SOME") || token.j("ANY"))
                        {
                            modifiedAll = false;
                            quantified = true;
                        }
                        if (quantified)
                        {
                            parser.g();
                            parser.c("(");
                            CJS select = m(parser, tcontext.R(), tcontext.b() + tcontext.N().e());
                            addParameters(tcontext.N(), select.N());
                            expr = new CoX(expr, select, modifiedAll, opID);
                            parser.c(")");
                        }
                        else
                        {
                            Cov right = parseRelationExpression(parser, tcontext);
                            if (opID == CIG.Custom)
                            {
                                expr = new CoS(expr, customOperator, right);
                            }
                            else
                            {
                                expr = new CoS(expr, opID, right);
                            }
                        }
                    }

                    // A NOT that was not absorbed by NOT IN with a list wraps the predicate, so "x
                    // NOT LIKE p" becomes a CoF around the Like node.
                    if (negated)
                    {
                        expr = new CoF(expr);
                    }

                    token = parser.S();
                }
            }

            return expr;
        }
        #endregion

        #region parseRelationExpression
        /// <summary>
        /// Only arithmetic is parsed here; comparison operators are handled by the loop in
        /// parseConditionExpression.
        /// </summary>
        private static Cov parseRelationExpression(CAE parser, CoC tcontext)
        {
            Cov expr = parseAdditiveExpression(parser, tcontext);
            return expr;
        }
        #endregion

        #region parseAdditiveExpression
        /// <summary>
        /// Addition and subtraction group to the left over multiplicative operands, so "a - b + c"
        /// becomes Add(Subtract(a, b), c). A number token that begins with "-" right after an
        /// operand is read as a subtraction, with the right operand built from ECB.v of the text
        /// from index 1. An operand followed by a negative number therefore does not end the
        /// expression.
        /// </summary>
        private static Cov parseAdditiveExpression(CAE parser, CoC tcontext)
        {
            Cov expr = parseMultiplyExpression(parser, tcontext);
            CAC token = parser.S();

            while (true)
            {
                if (token.Equals("+"))
                {
                    parser.g();
                    expr = new CJT(CJl.Add, expr, parseMultiplyExpression(parser, tcontext));
                }
                else if (token.Equals("-"))
                {
                    parser.g();
                    expr = new CJT(CJl.Subtract, expr, parseMultiplyExpression(parser, tcontext));
                }
                else if (token.k == CAU.Number && token.K.StartsWith("-"))
                {
                    parser.g();
                    string num = ECB.v(token.K, 1, token.K.Length);
                    Cmp value = new Cmp(Cmd.Number, num);
                    expr = new CJT(CJl.Subtract, expr, value);
                }
                else
                {
                    break;
                }
                token = parser.S();
            }
            return expr;
        }
        #endregion

        #region parseMultiplyExpression
        /// <summary>
        /// Multiplication, division and modulo bind tighter than addition: "a + b * c" becomes
        /// Add(a, Multiply(b, c)). "a / b % c" groups as Modulo(Divide(a, b), c).
        /// </summary>
        private static Cov parseMultiplyExpression(CAE parser, CoC tcontext)
        {
            Cov expr = parseBaseExpression(parser, tcontext);
            CAC token = parser.S();

            while (true)
            {
                if (token.Equals("*"))
                {
                    parser.g();
                    expr = new CJT(CJl.Multiply, expr, parseBaseExpression(parser, tcontext));
                }
                else if (token.Equals("/"))
                {
                    parser.g();
                    expr = new CJT(CJl.Divide, expr, parseBaseExpression(parser, tcontext));
                }
                else if (token.Equals("%"))
                {
                    parser.g();
                    expr = new CJT(CJl.Modulo, expr, parseBaseExpression(parser, tcontext));
                }
                else
                {
                    break;
                }
                token = parser.S();
            }
            return expr;
        }
        #endregion

        #region isIdentityQuery
        /// <summary>
        /// True only for a list of exactly one column whose D() is non-null and matches
        /// LAST_INSERT_ID or SCOPE_IDENTITY through ECB.U.
        /// </summary>
        private static bool isIdentityQuery(Cod<Con> columns)
        {
            if (1 == columns.e())
            {
                string funcName = columns.j(0).D();
                if (funcName != null)
                {
                    if (ECB.U(funcName, "LAST_INSERT_ID") || ECB.U(funcName, "SCOPE_IDENTITY"))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        #endregion

        #region isConstantSelect
        /// <summary>
        /// True when every column is a CoZ, the wrapper j gives to Cmp items such as literals and
        /// parameters. An empty list also gives true.
        /// </summary>
        private static bool isConstantSelect(Cod<Con> columns)
        {
            bool result = true;
            using (CoQ<Con> it = columns.b())
            {
                while (it.MoveNext())
                {
                    Con column = it.Current;
                    if (!(column is CoZ))
                    {
                        result = false;
                        break;
                    }
                }
            }
            return result;
        }
        #endregion

        #region parseSelectQuery
        /// <summary>
        /// Parses one query block in one of three shapes: SELECT columns with an optional FROM or
        /// INTO, FROM first ("FROM t SELECT cols"), or the WITH form. Its CJZ is built from
        /// tcontext and paramCount.
        /// </summary>
        private static CJZ parseSelectQuery(CAE parser, CCJ tcontext, int paramCount)
        {
            bool fromFirst = false;
            bool isWith = false;
            bool isInto = false;
            Cmp intoDatabase = null;
            CmI intoTable = null;

            CAC token = parser.S();
            if (token.Equals("SELECT"))
            {
                parser.g();
                fromFirst = false;
            }
            else if (token.Equals("WITH"))
            {
                isWith = true;
            }
            else
            {
                parser.c("FROM");
                fromFirst = true;
            }

            CJZ select = new CJZ(tcontext, paramCount);
            if (fromFirst)
            {
                parseFrom(select, parser);
                parser.c("SELECT");
                parseSelectColumns(select, parser);
            }
            else if (isWith)
            {
                parseWithSelect(select, parser);
            }
            else
            {
                parseSelectColumns(select, parser);
                token = parser.S();
                if (token.Equals("FROM"))
                {
                    parser.g();
                    parseFrom(select, parser);
                }
                else if (token.Equals("INTO"))
                {
                    // SELECT … INTO reads the target through j and uses the table part as both
                    // name and alias. It accepts an optional IN followed by a single database
                    // token before FROM.
                    isInto = true;
                    parser.g();
                    string[] tableInfo = j(parser);
                    string tableName = tableInfo[2];
                    intoTable = new CmI(tableInfo[0], tableInfo[1], tableName, tableName);
                    token = parser.S();
                    if (token.Equals("IN"))
                    {
                        parser.g();
                        CAC database = parser.g();
                        intoDatabase = new Cmp(Cmd.String, database.K);
                    }
                    parser.c("FROM");
                    parseFrom(select, parser);
                }
                else
                {
                    // When neither FROM nor INTO follows and b() is false for the next token, some
                    // selects return at once: one made of a single identity function, or only of
                    // literal and parameter columns. They skip WHERE, GROUP BY and HAVING, so in
                    // "SELECT 1 UNION SELECT 2" the UNION is left for parseSetOperations. Any
                    // other select then needs FROM.
                    if (!token.b())
                    {
                        if (isIdentityQuery(select.pf()) || isConstantSelect(select.pf()))
                            return select;

                        parser.c("FROM");
                    }
                }
            }
            // WHERE, GROUP BY and HAVING are read in that order. ORDER BY and LIMIT are left to
            // parseSelectTail at the set-operation level.
            select.pu(b(parser, (CoC)select));
            g(select, parser);
            parseHaving(select, parser);
            // For SELECT … INTO, the parsed block is copied into a Cmy together with the target
            // table and database. That type is what makes F report SelectInto.
            if (isInto)
            {
                select = new Cmy(intoTable, intoDatabase, select.pf(), select.F(), select.pX(), select.Ek(), select.Ep(), select.EE(), select.b(), select.N(), select.Ei(), select.R(), select.Y(), select.x(), ((CoC)select).R());
            }
            return select;
        }
        #endregion

        #region renameWithTables
        /// <summary>
        /// Applies the WITH renaming to both sides of a set operation, t() and K().
        /// </summary>
        private static void renameSetOperationTables(Cod<CmI> withTables, CmC setOperation)
        {
            renameWithTables(withTables, setOperation.t());
            renameWithTables(withTables, setOperation.K());
        }

        /// <summary>
        /// For a CJZ, each entry of b() with no S() whose c() matches a WITH table through WI.FF is
        /// replaced. The new CmI takes the WITH table's first three values and its S(), while
        /// keeping the entry's Y(), b(), g() and j(). Entries with their own S() are searched
        /// recursively. Every matching WITH table is applied in turn, so the last match wins.
        /// </summary>
        private static void renameWithTables(Cod<CmI> withTables, CJS select)
        {
            if (select is CJZ)
            {
                CJZ query = (CJZ)select;
                Cod<CmI> tables = query.b();

                for (int idx = 0; idx < tables.e(); idx++)
                {
                    CmI table = tables.j(idx);
                    if (table.S() == null)
                    {
                        for (int i = 0; i < withTables.e(); i++)
                        {
                            CmI withTable = withTables.j(i);
                            if (WI.FF(table.c(), withTable.c()))
                            {
                                tables.O(idx, new CmI(withTable.e(), withTable.l(), withTable.x(), table.Y(), table.b(), table.g(), withTable.S(), table.j()));
                            }
                        }
                    }
                    else
                    {
                        renameWithTables(withTables, table.S());
                    }
                }
            }
            else
            {
                // Other selects have their ps() table replaced outright by a matching WITH table,
                // or searched recursively if it has an S(). Each join in Eo() whose R() matches is
                // rebuilt with the WITH table and keeps its other four values.
                CmI table = select.ps();
                if (table.S() == null)
                {
                    for (int i = 0; i < withTables.e(); i++)
                    {
                        CmI withTable = withTables.j(i);
                        if (WI.FF(table.c(), withTable.c()))
                        {
                            select.pB(withTable);
                        }
                    }
                }
                else
                {
                    renameWithTables(withTables, table.S());
                }
                Cod<CJd> joins = select.Eo();
                for (int idx = 0; idx < joins.e(); idx++)
                {
                    CJd join = joins.j(idx);
                    for (int i = 0; i < withTables.e(); i++)
                    {
                        CmI withTable = withTables.j(i);
                        if (WI.FF(join.R().c(), withTable.c()))
                        {
                            joins.O(idx, new CJd(join.x(), withTable, join.g(), join.O(), join.e()));
                        }
                    }
                }
            }
        }
        #endregion

        #region parseWithSelect
        /// <summary>
        /// Parses the WITH clauses, stores them on select through S, and then requires SELECT. When
        /// the inner query is a CJZ, its tables and clauses are copied onto select one by one.
        /// select then carries the inner query's parts together with the WITH list.
        /// </summary>
        private static void parseWithSelect(CJZ select, CAE parser)
        {
            parser.c("WITH");
            Cod<CmI> withTables = new Cod<CmI>();
            parseWithClauses(parser, ((CoC)select).R(), withTables);
            select.S(withTables);

            CAC token = parser.S();
            if (token.Equals("SELECT"))
            {
                CJS inner = R(parser, ((CoC)select).R());
                renameWithTables(withTables, inner);
                if (inner is CJZ)
                {
                    CJZ query = (CJZ)inner;
                    renameWithTables(withTables, inner);
                    Cod<CmI> tables = query.b();
                    using (CoQ<CmI> it = tables.b())
                    {
                        while (it.MoveNext())
                        {
                            CmI table = it.Current;
                            select.b(table);
                        }
                    }
                    select.En(query.Ek());
                    select.pw(query.pf());
                    select.q(query.x());
                    select.EL(query.Ei());
                    select.py(query.pX());
                    select.l(query.R());
                    select.x(query.Y());
                    select.U(query.F());
                    select.K(query.Ep(), query.EE());
                }
            }
            else
            {
                throw parser.v(CmT.l("Unexpected token encountered: [{0}].", new object[] { token.K }));
            }
        }
        #endregion

        #region parseWithStatement
        /// <summary>
        /// Parses "WITH name [(columns)] AS select, …" and then requires SELECT. The main query
        /// receives the list through S. References whose c() matches a WITH name are rewritten
        /// through renameSetOperationTables or renameWithTables, depending on whether R returned a
        /// set operation.
        /// </summary>
        private static CJS parseWithStatement(CCJ tcontext, CAE parser)
        {
            parser.c("WITH");
            Cod<CmI> withTables = new Cod<CmI>();
            parseWithClauses(parser, tcontext, withTables);
            CAC token = parser.S();
            if (token.Equals("SELECT"))
            {
                CJS select = R(parser, tcontext);
                select.S(withTables);
                if (select is CmC)
                {
                    renameSetOperationTables(withTables, (CmC)select);
                }
                else
                {
                    renameWithTables(withTables, select);
                }
                return select;
            }
            else
            {
                throw parser.v(CmT.l("Unexpected token encountered: [{0}].", new object[] { token.K }));
            }
        }
        #endregion

        #region parseFrom
        /// <summary>
        /// The caller has already consumed FROM, so what remains is a table list.
        /// </summary>
        private static void parseFrom(CJZ select, CAE parser)
        {
            parseTableList(select, parser);
        }
        #endregion

        #region parseTableList
        /// <summary>
        /// Reads comma-separated table references, each with its joins through addTable, until a
        /// token other than ",".
        /// </summary>
        private static void parseTableList(CJZ select, CAE parser)
        {
            while (true)
            {
                CmI table = parseTableReference(select, parser);
                addTable(table, select, parser);
                CAC token = parser.S();
                if (!token.Equals(","))
                    break;
                parser.g();
            }
        }
        #endregion

        #region addTable
        /// <summary>
        /// Joins are parsed before the table is recorded. The first table becomes the select's ps()
        /// through pB, with its x() passed to W; later tables go through b(table). S then appends
        /// every join reachable from the table to Eo(). For "FROM a JOIN b ON …, c", a and its join
        /// become ps(), c goes through b, and Eo() holds the a–b join.
        /// </summary>
        private static void addTable(CmI table, CJZ select, CAE parser)
        {
            table = parseJoins(table, select, parser);
            if (null == select.ps())
            {
                select.pB(table);
                select.W(table.x());
            }
            else
            {
                select.b(table);
            }
            S(select.Eo(), table);
        }
        #endregion

        #region parseTableReference
        /// <summary>
        /// Reads one table reference in one of six forms: a subquery or a table with joins after
        /// CAC.X, the CAC.v form with "oj", a VALUES list, a table function, or a plain name.
        /// Except for the CAC.v form, an alias is read next and the CmI is rebuilt with it. A plain
        /// name or a table function serves as its own default alias.
        /// </summary>
        private static CmI parseTableReference(CJZ select, CAE parser)
        {
            CmI result = null;
            string qualifiedName = null;

            CAC token = parser.S();
            if (token.Equals(CAC.X))
            {
                parser.g();
                if (t(parser))
                {
                    CJS subquery = m(parser, ((CoC)select).R(), ((CoC)select).b() + select.N().e());
                    addParameters(select.N(), subquery.N());
                    // The subquery table is named NESTED_QUERY followed by the m() value at that
                    // point; U treats this prefix as generated.
                    qualifiedName = "NESTED_QUERY" + parser.m();
                    result = new CmI(subquery, qualifiedName, (string)null);
                }
                else
                {
                    result = parseTableReference(select, parser);
                    result = parseJoins(result, select, parser);

                    // A table inside the CAC.X form is wrapped in a NESTED_JOIN table only when it
                    // has a join, a subquery or a g(). A lone name is used as it is.
                    if (!(result.b() == null && result.S() == null && result.g() == null))
                    {
                        result = new CmI((string)null, (string)null, "NESTED_JOIN" + parser.m(), (string)null, result);
                    }
                }
                qualifiedName = result.x();
                parser.c(CAC.C.K);
            }
            else if (token.Equals(CAC.v))
            {
                parser.g();
                parser.g("oj");
                result = parseTableReference(select, parser);
                result = parseJoins(result, select, parser);
                parser.c(CAC.D.K);
                return result;
            }
            else if (token.Equals("VALUES"))
            {
                // A VALUES list becomes a table named VALUES_DERIVED_TABLE, a name that U rejects.
                parser.g();
                Cod<Cov> values = new Cod<Cov>();
                while (true)
                {
                    Cov value = I(parser, (CoC)select);
                    values.Add(value);

                    token = parser.S();
                    if (token.Equals(","))
                        parser.g();
                    else
                        break;
                }
                qualifiedName = "VALUES_DERIVED_TABLE";
                result = new CmI(qualifiedName, qualifiedName);
            }
            else if (isTableFunction(parser, ((CoC)select).R()))
            {
                CJo function = (CJo)I(parser, (CoC)select);
                qualifiedName = function.D();
                result = new CmI(function);
            }
            else
            {
                string[] tableInfo = j(parser);
                qualifiedName = tableInfo[2];
                result = new CmI(tableInfo[0], tableInfo[1], qualifiedName, qualifiedName);
            }

            // The rebuilt CmI keeps every value of the parsed reference except the fourth, which
            // takes the alias.
            string aliasName = parseTableAlias(parser, qualifiedName, select);
            result = new CmI(result.e(), result.l(), result.x(), aliasName, result.b(), result.g(), result.S(), result.j());
            return result;
        }
        #endregion

        #region parseTableAlias
        /// <summary>
        /// Returns the given default unless an alias follows. An alias comes after AS, or as a bare
        /// identifier that fails b() and is not LEFT, RIGHT or FULL; an expression is parsed and
        /// its D() used when it is a Con. Excluding those words keeps "FROM a LEFT JOIN b" from
        /// reading LEFT as an alias of a when LEFT comes as an identifier token.
        /// </summary>
        private static string parseTableAlias(CAE parser, string alias, CoC select)
        {
            CAC token = parser.S();
            if (token.Equals("AS"))
            {
                parser.g();
                Cov expr = I(parser, select);
                if (expr is Con)
                {
                    alias = ((Con)expr).D();
                }
            }
            else if (token.k == CAU.Identifier)
            {
                if (!(token.b() || token.Equals("LEFT") || token.Equals("RIGHT") || token.Equals("FULL")))
                {
                    Cov expr = I(parser, select);
                    if (expr is Con)
                    {
                        alias = ((Con)expr).D();
                    }
                }
            }
            return alias;
        }
        #endregion

        #region getJoinType
        /// <summary>
        /// Maps a join keyword to CIH. Anything else gives None, which ends the loop in parseJoins.
        /// </summary>
        private static CIH getJoinType(string str)
        {
            CIH joinType;
            if (WI.FF("LEFT", str))
            {
                joinType = CIH.Left;
            }
            else if (WI.FF("RIGHT", str))
            {
                joinType = CIH.Right;
            }
            else if (WI.FF("FULL", str))
            {
                joinType = CIH.Full;
            }
            else if (WI.FF("INNER", str))
            {
                joinType = CIH.Inner;
            }
            else if (WI.FF("JOIN", str)) // JOIN is same as INNER JOIN
            {
                joinType = CIH.Inner;
            }
            else if (WI.FF("NATURAL", str))
            {
                joinType = CIH.Natural;
            }
            else if (WI.FF("CROSS", str))
            {
                joinType = CIH.Cross;
            }
            else
            {
                joinType = CIH.None;
            }
            return joinType;
        }
        #endregion

        #region parseJoins
        /// <summary>
        /// Reads a run of joins after node. Each join keyword is consumed, with an optional OUTER
        /// after LEFT, RIGHT or FULL, and c("JOIN") is called after any keyword other than JOIN
        /// itself. An optional EACH follows, then the joined table with its own joins, then ON
        /// unless the join is CROSS. Each step stores in chain a copy of the current table rebuilt
        /// with the new CJd.
        /// </summary>
        private static CmI parseJoins(CmI node, CJZ select, CAE parser)
        {
            CAC token = parser.S();
            CmI current = node;
            EyS<CmI> chain = new EyS<CmI>();
            while (true)
            {
                CIH joinType = getJoinType(token.K);
                bool isJoin = WI.FF("JOIN", token.K);
                Cor condition = null;

                if (joinType == CIH.None)
                    break;

                parser.g();

                bool outerJoin = false;
                if (joinType == CIH.Left
                    || joinType == CIH.Right
                    || joinType == CIH.Full)
                {
                    token = parser.S();
                    if (token.Equals("OUTER"))
                    {
                        outerJoin = true;
                        parser.g();
                    }
                }
                if (!isJoin)
                {
                    parser.c("JOIN");
                }

                bool eachKeyword = false;
                token = parser.S();
                if (token.Equals("EACH"))
                {
                    parser.g();
                    eachKeyword = true;
                }

                CmI child = parseTableReference(select, parser);
                child = parseJoins(child, select, parser);

                token = parser.S();
                if (joinType != CIH.Cross && token.Equals("ON"))
                {
                    parser.g();
                    condition = (Cor)I(parser, (CoC)select);
                }
                CJd join = new CJd(joinType, child, condition, eachKeyword, outerJoin);

                current = new CmI(current.e(), current.l(), current.x(), current.Y(), join, current.g(), current.S(), current.j());
                chain.Add(current);
                current = child;
                token = parser.S();
            }

            // The chain is relinked from the end: each earlier copy is rebuilt so its join points
            // at the rebuilt later one. For "a JOIN b ON x JOIN c ON y", chain holds a→b and b→c,
            // and the result is a joined to b, whose own join reaches c. With no joins, node comes
            // back unchanged.
            CmI last = node;
            if (chain.m() > 0)
            {
                last = chain.N(chain.m() - 1);
            }
            CmI result = last;
            for (int index = chain.m() - 1; index >= 1; index--)
            {
                CmI previous = chain.N(index - 1);
                result = new CmI(previous.e(), previous.l(), previous.x(), previous.Y(), new CJd(previous.b().x(), last, previous.b().g(), previous.b().O(), previous.b().e()), previous.g(), previous.S(), previous.j());
                last = result;
            }
            return result;
        }
        #endregion

        #region parseSelectColumns
        /// <summary>
        /// Modifiers are read before the column list, which is stored through pw.
        /// </summary>
        private static void parseSelectColumns(CJZ select, CAE parser)
        {
            parseSelectModifiers(select, parser);
            select.pw(j(parser, (CoC)select));
        }
        #endregion

        #region parseSelectModifiers
        /// <summary>
        /// Checks a single token, so at most one of _LAST_, TOP and DISTINCT is taken per select.
        /// </summary>
        private static void parseSelectModifiers(CJZ select, CAE parser)
        {
            CAC token = parser.S();
            if (token.Equals("_LAST_"))
            {
                parser.g();
                select.EL(true);
            }
            else if (token.Equals("TOP"))
            {
                parseTop(select, parser);
            }
            else if (token.Equals("DISTINCT"))
            {
                parser.g();
                select.q(true);
            }
        }
        #endregion

        #region parseTop
        /// <summary>
        /// Reads one base expression after TOP and stores it through l, the same setter LIMIT uses.
        /// "TOP 5" and "TOP (5)" both store 5, because a single parenthesised item comes back
        /// unwrapped. If the result is a CJI, as for "TOP (1, 2)", A gets the position saved before
        /// TOP and nothing is stored.
        /// </summary>
        private static void parseTop(CJZ select, CAE parser)
        {
            int pos = parser.m();
            parser.g();
            Cov expr = parseBaseExpression(parser, select);
            if (expr is CJI)
            {
                parser.A(pos);
            }
            else
            {
                select.l(expr);
            }
        }
        #endregion

        #region parseHaving
        /// <summary>
        /// HAVING is parsed with the query block as context and stored through U after a cast to
        /// Cor.
        /// </summary>
        private static void parseHaving(CJZ queryBlock, CAE parser)
        {
            CAC token = parser.S();
            if (token.Equals("HAVING"))
            {
                parser.g();
                queryBlock.U((Cor)I(parser, (CoC)queryBlock));
            }
        }
        #endregion

        #region parseSetOperations
        /// <summary>
        /// Set operators group to the left: "A UNION B EXCEPT C" becomes CmC(CmC(A, B), C). Bare
        /// UNION and UNION DISTINCT both give Union, UNION ALL gives UnionAll, and MINUS is the
        /// same as EXCEPT. The right side is a single term whose offset is the set operation's
        /// current parameter count. parseSelectTail runs once after the loop, so ORDER BY and LIMIT
        /// attach to the outermost result.
        /// </summary>
        private static CJS parseSetOperations(CJS left, CAE parser, CCJ tcontext)
        {
            CAC token = parser.S();
            while (true)
            {
                if (token.Equals("UNION"))
                {
                    CmC setOperation = new CmC(left, tcontext);

                    parser.g();
                    token = parser.S();
                    if (token.Equals("ALL"))
                    {
                        setOperation.H(Cmv.UnionAll);
                        parser.g();
                    }
                    else if (token.Equals("DISTINCT"))
                    {
                        setOperation.H(Cmv.Union);
                        parser.g();
                    }
                    else
                    {
                        setOperation.H(Cmv.Union);
                    }

                    setOperation.t(parseSelectTerm(parser, tcontext, setOperation.N().e()));
                    left = setOperation;
                }
                else if (token.Equals("MINUS") || token.Equals("EXCEPT"))
                {
                    CmC setOperation = new CmC(left, tcontext);

                    parser.g();
                    setOperation.H(Cmv.Except);
                    setOperation.t(parseSelectTerm(parser, tcontext, setOperation.N().e()));
                    left = setOperation;
                }
                else if (token.Equals("INTERSECT"))
                {
                    CmC setOperation = new CmC(left, tcontext);

                    parser.g();
                    setOperation.H(Cmv.Intersect);
                    setOperation.t(parseSelectTerm(parser, tcontext, setOperation.N().e()));
                    left = setOperation;
                }
                else
                {
                    break;
                }
                token = parser.S();
            }
            parseSelectTail(left, parser);

            return left;
        }
        #endregion

        #region parseLimitExpression
        /// <summary>
        /// "LIMIT n" stores n through l, and "LIMIT n OFFSET m" also stores m through x. "LIMIT a,
        /// b" stores a as the offset and b as the limit, so "LIMIT 10, 5" gives offset 10 and limit
        /// 5. Without LIMIT nothing is read.
        /// </summary>
        private static void parseLimitExpression(CJS select, CAE parser)
        {
            CAC token = parser.S();
            if (token.Equals("LIMIT"))
            {
                parser.g();
                Cov expr = I(parser, (CoC)select);
                select.l(expr);

                token = parser.S();
                if (token.Equals("OFFSET"))
                {
                    parser.g();
                    Cov offset = I(parser, (CoC)select);
                    select.x(offset);
                }
                else if (token.Equals(","))
                {
                    parser.g();
                    Cov offset = expr;
                    expr = I(parser, (CoC)select);
                    select.x(offset);
                    select.l(expr);
                }
            }
        }
        #endregion

        #region parseSelectTail
        /// <summary>
        /// The order is ORDER BY, then LIMIT, then the trailing comments.
        /// </summary>
        private static void parseSelectTail(CJS select, CAE parser)
        {
            H(select, parser);
            parseLimitExpression(select, parser);
            W(select, parser);
        }
        #endregion

        #region Escape checks
        /// <summary>
        /// Each escape check reads an OpenBrace token and the identifier after it and compares that
        /// word: fn here, escape for LIKE, and d, t or ts in isDateTimeEscape. The saved m()
        /// position goes back to A whatever the outcome.
        /// </summary>
        private static bool isFunctionEscape(CAE parser)
        {
            bool result = false;
            int pos = parser.m();
            CAC token = parser.S();
            if (token.k == CAU.OpenBrace)
            {
                parser.g();
                token = parser.S();
                if (token.k == CAU.Identifier && token.Equals("fn"))
                {
                    result = true;
                }
            }
            parser.A(pos);
            return result;
        }

        private static bool isLikeEscape(CAE parser)
        {
            bool result = false;
            int pos = parser.m();
            CAC token = parser.S();

            if (token.k == CAU.OpenBrace)
            {
                parser.g();
                token = parser.S();
                if (token.k == CAU.Identifier && token.Equals("escape"))
                {
                    result = true;
                }
            }
            parser.A(pos);
            return result;
        }

        private static bool isDateTimeEscape(CAE parser)
        {
            bool result = false;
            int pos = parser.m();
            CAC token = parser.S();

            if (token.k == CAU.OpenBrace)
            {
                parser.g();
                token = parser.S();
                if (token.k == CAU.Identifier)
                {
                    if (token.Equals("d") || token.Equals("t") || token.Equals("ts"))
                    {
                        result = true;
                    }
                }
            }
            parser.A(pos);
            return result;
        }
        #endregion

        #region addParameters
        /// <summary>
        /// Appends every source parameter in order, without removing duplicates. Nested subqueries
        /// call it, so the outer list includes their parameters and the outer statement's later
        /// numbering counts them.
        /// </summary>
        private static void addParameters(Cod<Cmp> target, Cod<Cmp> source)
        {
            using (CoQ<Cmp> it = source.b())
            {
                while (it.MoveNext())
                {
                    Cmp parameter = it.Current;
                    target.Add(parameter);
                }
            }
        }
        #endregion

        #region parseWithClauses
        /// <summary>
        /// Each clause is a name token and an optional parenthesised column list, passed over token
        /// by token up to ")" or a token satisfying b() and not kept. Then come AS and a select
        /// parsed through R, whose parseSelectTerm handles a body in parentheses. Each clause
        /// becomes a CmI over that select, named by the clause name, and clauses continue while a
        /// comma follows.
        /// </summary>
        private static void parseWithClauses(CAE parser, CCJ tcontext, Cod<CmI> withTables)
        {
            bool done = false;
            while (!done)
            {
                CAC token = parser.g();
                string name = token.K;
                token = parser.S();
                if (token.Equals("("))
                {
                    parser.g();
                    do
                    {
                        token = parser.g();
                    } while (!token.Equals(")") && !token.b());
                }
                parser.c("AS");
                CJS select = R(parser, tcontext);
                withTables.Add(new CmI(select, name, name));
                CAC next = parser.S();
                if (next.Equals(","))
                    parser.g();
                else
                    done = true;
            }
        }
        #endregion
    }
}

/*
 * Maps SQL type names to integer type codes and back, classifies table names by their '#'
 * suffixes, and checks function names against fixed lists. It also walks query expression trees to
 * gather parameters, column references and facts about constant parts. Query collection runs a
 * QueryCollector visitor with a rewriter (DefaultRewriter, AliasRewriter or one the caller
 * passes), and that rewriter decides per OperatorKind whether to traverse, whether to rewrite
 * names and how to rebuild each MappingSpec. ApplyStandardVisitors runs that collector and then
 * SubqueryCollector, QueryFlattener and JoinResolver, handing the table list from the first pass
 * to the second. The helpers are static and share only the two static arrays at the end of the
 * class; FunctionSpec supplies the argument bounds that ValidateArgumentCount enforces.
 */
using System;
using System.Collections.Generic;

namespace QueryRewriting
{
    /// <summary>
    /// Holds only static members; the public constructor creates an instance with no state.
    /// </summary>
    internal sealed class SqlHelpers
    {
        /// <summary>
        /// Turns an integer type code into a SQL type name. Codes 10 and 14 both give SMALLINT, and
        /// any code without a case falls to VARCHAR, the same name code 16 gives.
        /// </summary>
        public static string ToSqlTypeName(int typeCode)
        {
            switch (typeCode)
            {
                case 1:
                    return "BINARY";
                case 3:
                    return "BIT";
                case 5:
                    return "DATE";
                case 6:
                    return "TIMESTAMP";
                case 17:
                    return "TIME";
                case 7:
                    return "DECIMAL";
                case 8:
                    return "DOUBLE";
                case 14:
                case 10:
                    return "SMALLINT";
                case 11:
                    return "INTEGER";
                case 12:
                    return "BIGINT";
                case 15:
                    return "FLOAT";
                case 16:
                    return "VARCHAR";
                case 9:
                    return "UUID";
                default:
                    return "VARCHAR";
            }
        }

        /// <summary>
        /// Turns a SQL type name into its integer code by running the StringUtil.nk checks in the
        /// order written; the first check that holds decides the result. BINARY and VARBINARY share
        /// code 1, and a name that matches nothing gets 16, the VARCHAR code.
        /// </summary>
        public static int ToTypeCode(string typeName)
        {
            if (StringUtil.nk(typeName, "VARCHAR"))
            {
                return 16;
            }
            if (StringUtil.nk(typeName, "BIT"))
            {
                return 3;
            }
            if (StringUtil.nk(typeName, "BINARY"))
            {
                return 1;
            }
            if (StringUtil.nk(typeName, "VARBINARY"))
            {
                return 1;
            }
            if (StringUtil.nk(typeName, "BIGINT"))
            {
                return 12;
            }
            if (StringUtil.nk(typeName, "INTEGER"))
            {
                return 11;
            }
            if (StringUtil.nk(typeName, "SMALLINT"))
            {
                return 10;
            }
            if (StringUtil.nk(typeName, "FLOAT"))
            {
                return 15;
            }
            if (StringUtil.nk(typeName, "DOUBLE"))
            {
                return 8;
            }
            if (StringUtil.nk(typeName, "DECIMAL"))
            {
                return 7;
            }
            if (StringUtil.nk(typeName, "NUMERIC"))
            {
                return 21;
            }
            if (StringUtil.nk(typeName, "DATE"))
            {
                return 5;
            }
            if (StringUtil.nk(typeName, "TIME"))
            {
                return 17;
            }
            if (StringUtil.nk(typeName, "TIMESTAMP"))
            {
                return 6;
            }
            if (StringUtil.nk(typeName, "UUID"))
            {
                return 9;
            }
            return 16;
        }

        /// <summary>
        /// Goes through ToTypeCode, so an unrecognised name becomes 16 (VARCHAR) and is reported as
        /// not fractional.
        /// </summary>
        public static bool IsFractionalType(string typeName)
        {
            bool b = IsFractionalCode(ToTypeCode(typeName));
            return b;
        }

        /// <summary>
        /// True for exactly four codes: 15 (FLOAT), 8 (DOUBLE), 7 (DECIMAL) and 21, the code
        /// ToTypeCode gives for NUMERIC.
        /// </summary>
        public static bool IsFractionalCode(int typeCode)
        {
            bool b = typeCode == 15 || typeCode == 8 || typeCode == 7 || typeCode == 21;
            return b;
        }

        /// <summary>
        /// Lowercases the name before the suffix test, so "Orders#Cache" and "ORDERS#CACHE" both
        /// match. A null name throws NullReferenceException at ToLower.
        /// </summary>
        public static bool IsCacheTable(string name)
        {
            bool b = name.ToLower().EndsWith("#cache");
            return b;
        }

        /// <summary>
        /// Lowercased suffix test, so the "#Temp" suffix that CreateTempCopy appends is recognised
        /// here. A null name throws NullReferenceException.
        /// </summary>
        public static bool IsTempTable(string name)
        {
            bool b = name.ToLower().EndsWith("#temp");
            return b;
        }

        /// <summary>
        /// Same case-insensitive suffix test as the two methods above, here for "#deleted".
        /// </summary>
        public static bool IsDeletedTable(string name)
        {
            bool b = name.ToLower().EndsWith("#deleted");
            return b;
        }

        /// <summary>
        /// Any name for which StringUtil.uu holds counts as hidden. Every other name is decided by
        /// StartsWithHash.
        /// </summary>
        public static bool IsHiddenName(string name)
        {
            if (StringUtil.uu(name))
            {
                return true;
            }
            return StartsWithHash(name);
        }

        /// <summary>
        /// Returns false when StringUtil.uu holds for the name. Otherwise the first '#' must sit at
        /// index 0, and StringUtil.t must also hold for the literal "#dummy" with both offsets at
        /// zero. A name whose first '#' is later, or that has no '#' (IndexOf gives -1), returns
        /// false.
        /// </summary>
        public static bool StartsWithHash(string name)
        {
            if (StringUtil.uu(name))
            {
                return false;
            }
            int index = name.IndexOf('#');
            return index == 0 && StringUtil.t("#dummy", 0, name, index);
        }

        /// <summary>
        /// Scans AggregateFunctions in array order and returns true on the first entry whose name
        /// passes StringSlice.F. A null name returns false before the scan.
        /// </summary>
        public static bool IsAggregateFunction(string functionName)
        {
            if (functionName == null)
            {
                return false;
            }
            foreach (FunctionSpec spec in AggregateFunctions)
            {
                if (StringSlice.F(functionName, spec.GetName()))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Checks argumentCount against the first AggregateFunctions entry whose name matches.
        /// Names for which StringUtil.uu holds, and names matching no entry, return without a
        /// check. When min equals max the count must be exactly that number; for example COUNT with
        /// 2 arguments throws "The COUNT function requires 1 parameter(s)." Otherwise -1 on either
        /// bound leaves that side open, so STRING_AGG (1 to 2) with 3 arguments throws the "1 to 2"
        /// message. The thrown exception is whatever source.v returns for the formatted text.
        /// </summary>
        public static void ValidateArgumentCount(string functionName, int argumentCount, CommandTextSource source)
        {
            if (StringUtil.uu(functionName))
            {
                return;
            }
            foreach (FunctionSpec spec in AggregateFunctions)
            {
                if (!StringSlice.F(functionName, spec.GetName()))
                {
                    continue;
                }
                if (spec.GetMinArgs() == spec.GetMaxArgs())
                {
                    if (argumentCount != spec.GetMinArgs())
                    {
                        throw source.v(ErrorFactory2.j("The {0} function requires {1} parameter(s).", new object[] { functionName, spec.GetMinArgs() }));
                    }
                }
                else
                {
                    // A bound of -1 counts as satisfied, so each side of the range is tested only
                    // when it is set.
                    bool inRange = (spec.GetMinArgs() == -1 || argumentCount >= spec.GetMinArgs()) && (spec.GetMaxArgs() == -1 || argumentCount <= spec.GetMaxArgs());
                    if (!inRange)
                    {
                        throw source.v(ErrorFactory2.j("The {0} function requires {1} to {2} parameter(s).", new object[] { functionName, spec.GetMinArgs(), spec.GetMaxArgs() }));
                    }
                }
                // Stops after the first matching entry, so a later entry with the same name would
                // never be checked.
                return;
            }
        }

        /// <summary>
        /// Rebuilds the six-name list on every call and compares each name with StringSlice.F,
        /// returning true on the first that holds. A null name returns false.
        /// </summary>
        public static bool IsRankingFunction(string functionName)
        {
            string[] rankingFunctions = new string[] { "RANK", "DENSE_RANK", "ROW_NUMBER", "NTILE", "PERCENT_RANK", "LAG" };
            if (functionName == null)
            {
                return false;
            }
            foreach (string rankingFunction in rankingFunctions)
            {
                if (StringSlice.F(rankingFunction, functionName))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True only when all four flags on the table are false; any one of them set makes the
        /// table count as not plain.
        /// </summary>
        public static bool IsPlainSelect(MappingSpec table)
        {
            bool b = !table.wp() && !table.wc() && !table.ww() && !table.wj();
            return b;
        }

        /// <summary>
        /// Creates a fresh list and has a QueryCollector using DefaultRewriter fill it while it
        /// visits the query through Accept, then returns the filled list.
        /// </summary>
        public static ColumnCollection<MappingSpec> CollectQueries(DbObject query)
        {
            ColumnCollection<MappingSpec> tables = new ColumnCollection<MappingSpec>();
            QueryCollector collector = new QueryCollector(tables, new DefaultRewriter());
            query.Accept(collector);
            return tables;
        }

        /// <summary>
        /// Same as CollectQueries, except the caller's rewriter decides how each MappingSpec is
        /// traversed and rebuilt.
        /// </summary>
        public static ColumnCollection<MappingSpec> CollectQueriesWith(DbObject query, IQueryRewriter rewriter)
        {
            ColumnCollection<MappingSpec> tables = new ColumnCollection<MappingSpec>();
            QueryCollector collector = new QueryCollector(tables, rewriter);
            query.Accept(collector);
            return tables;
        }

        /// <summary>
        /// Appends to target, in source order, each item for which matcher.wc returns 0; target is
        /// not cleared first. The enumerator is disposed in finally, so it is released even when
        /// the matcher throws.
        /// </summary>
        public static void CopyMatching<T>(ColumnCollection<T> source, ColumnCollection<T> target, IMatcher<T> matcher) where T : INamedExpression
        {
            ListEnumerator<T> items = source.N();
            try
            {
                while (items.MoveNext())
                {
                    T item = items.Current;
                    if (0 == matcher.wc(item))
                    {
                        target.Add(item);
                    }
                }
            }
            finally
            {
                if (items != null)
                {
                    ((IDisposable)items).Dispose();
                }
            }
        }

        /// <summary>
        /// Returns at once for a null query or one with no identifier. A BinaryOperatorNode is not
        /// visited itself; both of its sides get the same treatment recursively.
        /// </summary>
        public static void ApplyStandardVisitors(DbObject query)
        {
            if (query == null || query.GetIdentifier() == null)
            {
                return;
            }
            BinaryOperatorNode binary = query as BinaryOperatorNode;
            if (binary != null)
            {
                ApplyStandardVisitors(binary.A());
                ApplyStandardVisitors(binary.G());
            }
            else
            {
                // Order matters here: SubqueryCollector receives the list the AliasRewriter
                // collector has just filled, so the collector pass must run first. The flattener
                // and the join resolver then run over the same query.
                ColumnCollection<MappingSpec> tables = new ColumnCollection<MappingSpec>();
                QueryCollector collector = new QueryCollector(tables, new AliasRewriter());
                query.Accept(collector);
                query.Accept(new SubqueryCollector(tables));
                query.Accept(new QueryFlattener());
                query.Accept(new JoinResolver());
            }
        }

        /// <summary>
        /// Rebuilds the table with the same first two parts and its name plus "#Temp". IsTempTable
        /// recognises that suffix and StripTableSuffix removes it.
        /// </summary>
        public static MappingSpec CreateTempCopy(MappingSpec table)
        {
            string b = table.M() + "#Temp";
            MappingSpec d = MappingSpec.j(table.j(), table.L(), b).v();
            return d;
        }

        /// <summary>
        /// Appends one null-valued DbParameter2 for each computed definition column, in column
        /// order, and then the parameters found in the query's relation conditions. A null query or
        /// list adds nothing. A computed column whose referenced node is not a RowMatch throws
        /// InvalidCastException at the cast.
        /// </summary>
        public static void CollectParameters(DbObject query, IList<DbParameter2> parameters)
        {
            if (query == null || parameters == null)
            {
                return;
            }
            ColumnCollection<NamedReference> columns = query.GetDefinitionColumns();
            for (int i = 0; i < columns.j(); i++)
            {
                NamedReference column = columns.N(i);
                if (column.IsComputed())
                {
                    parameters.Add(new DbParameter2(((RowMatch)column.GetReferencedNode()).q(), (object)null));
                }
            }
            CollectLeafParameters(query.GetRelation(), parameters);
        }

        /// <summary>
        /// Adds at most one null-valued parameter per comparison. A constant found in the L()
        /// operand is used only when the D() operand is a NamedExpression; only if L() holds no
        /// constant is the D() side tried, with the same test the other way round. Logical nodes
        /// recurse into both children that are TableRef, and negations recurse into a TableRef
        /// inner node. Any other condition adds nothing.
        /// </summary>
        public static void CollectLeafParameters(TableRef condition, IList<DbParameter2> parameters)
        {
            if (condition == null || parameters == null)
            {
                return;
            }
            ComparisonExpression comparison = condition as ComparisonExpression;
            if (comparison != null)
            {
                SchemaNode right = FindConstant(comparison.L());
                if (right != null)
                {
                    if (comparison.D() is NamedExpression)
                    {
                        // The cast always succeeds, because FindConstant returns only a RowMatch
                        // or null.
                        parameters.Add(new DbParameter2(((RowMatch)right).q(), (object)null));
                    }
                }
                else
                {
                    SchemaNode left = FindConstant(comparison.D());
                    if (left != null && comparison.L() is NamedExpression)
                    {
                        parameters.Add(new DbParameter2(((RowMatch)left).q(), (object)null));
                    }
                }
                return;
            }
            LogicalExpression logical = condition as LogicalExpression;
            if (logical != null)
            {
                if (logical.o() is TableRef)
                {
                    CollectLeafParameters((TableRef)logical.o(), parameters);
                }
                if (logical.s() is TableRef)
                {
                    CollectLeafParameters((TableRef)logical.s(), parameters);
                }
                return;
            }
            NotNode negation = condition as NotNode;
            if (negation != null)
            {
                SchemaNode inner = negation.A();
                if (inner is TableRef)
                {
                    CollectLeafParameters((TableRef)inner, parameters);
                }
            }
        }

        /// <summary>
        /// Gathers the NamedReference operands of every comparison, the D() operand before the L()
        /// operand, recursing through logical nodes and negations. Unlike CollectLeafParameters it
        /// recurses into a negation's inner node whatever its type. Null input adds nothing.
        /// </summary>
        public static void CollectValues(SchemaNode node, IList<NamedReference> references)
        {
            if (node == null || references == null)
            {
                return;
            }
            ComparisonExpression comparison = node as ComparisonExpression;
            if (comparison != null)
            {
                SchemaNode left = comparison.D();
                SchemaNode right = comparison.L();
                if (left is NamedReference)
                {
                    references.Add((NamedReference)left);
                }
                if (right is NamedReference)
                {
                    references.Add((NamedReference)right);
                }
                return;
            }
            LogicalExpression logical = node as LogicalExpression;
            if (logical != null)
            {
                SchemaNode first = logical.o();
                SchemaNode second = logical.s();
                CollectValues(first, references);
                CollectValues(second, references);
                return;
            }
            NotNode negation = node as NotNode;
            if (negation != null)
            {
                CollectValues(negation.A(), references);
            }
        }

        /// <summary>
        /// Picks an accessor on the literal by its kind and passes the argument written for that
        /// kind. A Null kind returns the shared LiteralValue.k() without reading the literal, and
        /// unlisted kinds go to literal.N(). A null literal gives null.
        /// </summary>
        public static object ToClrValue(LiteralValue literal)
        {
            if (literal == null)
            {
                return null;
            }
            LiteralKind kind = literal.r();
            if (kind == LiteralKind.String)
            {
                return literal.W("");
            }
            if (kind == LiteralKind.Number)
            {
                return literal.r((object)0);
            }
            if (kind == LiteralKind.Boolean)
            {
                return literal.x(true);
            }
            if (kind == LiteralKind.DateTime)
            {
                return literal.G((DateTimeParameterValue)null);
            }
            if (kind == LiteralKind.Null)
            {
                return LiteralValue.k();
            }
            return literal.N();
        }

        /// <summary>
        /// Turns a CLR value into a literal. For example 42 becomes a Number literal with text
        /// "42", taken from string.Concat's ToString call, and true becomes Boolean "true" in lower
        /// case. byte[] and sbyte use the integer constructor with 1 and 14, the numbers
        /// ToSqlTypeName maps to BINARY and SMALLINT. Types not listed, such as byte or uint,
        /// become LiteralKind.Other with their ToString text.
        /// </summary>
        public static LiteralValue ToSqlLiteral(object value)
        {
            if (value == null)
            {
                return new LiteralValue(LiteralKind.Null, "");
            }
            if (value is string)
            {
                return new LiteralValue(LiteralKind.String, (string)value);
            }
            if (value is short || value is int || value is long || value is decimal || value is float || value is double)
            {
                return new LiteralValue(LiteralKind.Number, string.Concat(value));
            }
            if (value is bool)
            {
                return new LiteralValue(LiteralKind.Boolean, (bool)value ? "true" : "false");
            }
            if (value is DateTimeParameterValue)
            {
                return new LiteralValue(LiteralKind.DateTime, string.Concat(value));
            }
            if (value is byte[])
            {
                return new LiteralValue(1, value, (ITransaction)null);
            }
            if (value is sbyte)
            {
                return new LiteralValue(14, value, (ITransaction)null);
            }
            return new LiteralValue(LiteralKind.Other, string.Concat(value));
        }

        /// <summary>
        /// After StringUtil.EF with '@', the text is cut at the first '#'. When there is no '#'
        /// (IndexOf gives -1) the string is returned as EF produced it.
        /// </summary>
        public static string StripTableSuffix(string name)
        {
            string b = StringUtil.EF(name, '@');
            int d = b.IndexOf("#");
            if (d > -1)
            {
                b = StringSlice.s(b, 0, d);
            }
            return b;
        }

        /// <summary>
        /// Puts the column as a NamedExpression on the first operand and the value on the last. A
        /// null value becomes a Null-kind RowMatch instead of a String literal holding null.
        /// </summary>
        public static ComparisonExpression CreateComparison(string column, ComparisonOp op, string value)
        {
            RowMatch literal;
            if (value == null)
            {
                literal = new RowMatch(LiteralKind.Null, (string)null);
            }
            else
            {
                literal = new RowMatch(LiteralKind.String, value);
            }
            return new ComparisonExpression(new NamedExpression(column), op, literal);
        }

        /// <summary>
        /// Builds "column IN (...)" with one RowMatch per array element, in the same order; null
        /// elements become Null-kind literals. An empty array gives an empty list, and a null array
        /// throws NullReferenceException at values.Length.
        /// </summary>
        public static ComparisonExpression CreateInList(string column, string[] values)
        {
            SchemaNode[] items = new SchemaNode[values.Length];
            for (int i = 0; i < values.Length; i++)
            {
                string value = values[i];
                if (value == null)
                {
                    items[i] = new RowMatch(LiteralKind.Null, (string)null);
                }
                else
                {
                    items[i] = new RowMatch(LiteralKind.String, value);
                }
            }
            return new ComparisonExpression(new NamedExpression(column), ComparisonOp.In, new ArrayExpression(items));
        }

        /// <summary>
        /// Same as CreateInList, but it strips trimChar from both ends of each non-null value, so
        /// "'abc'" trimmed with '\'' becomes "abc".
        /// </summary>
        public static ComparisonExpression CreateTrimmedList(string column, string[] values, char trimChar)
        {
            SchemaNode[] items = new SchemaNode[values.Length];
            for (int i = 0; i < values.Length; i++)
            {
                string value = values[i];
                if (value == null)
                {
                    items[i] = new RowMatch(LiteralKind.Null, (string)null);
                }
                else
                {
                    string trimmed = value.Trim(trimChar);
                    items[i] = new RowMatch(LiteralKind.String, trimmed);
                }
            }
            return new ComparisonExpression(new NamedExpression(column), ComparisonOp.In, new ArrayExpression(items));
        }

        /// <summary>
        /// Folds the list using the op passed in, putting each later condition on the left of the
        /// result so far. For [a, b, c] the result is (c op (b op a)). A null or empty list gives
        /// null, and a single element comes back as it is. A leading null element is replaced by
        /// the next one, so [null, b] gives b.
        /// </summary>
        public static TableRef CombineWithAnd(IList<TableRef> conditions, LogicalOperator op)
        {
            TableRef result = null;
            if (conditions != null)
            {
                for (int i = 0; i < conditions.Count; i++)
                {
                    TableRef condition = conditions[i];
                    if (result == null)
                    {
                        result = condition;
                    }
                    else
                    {
                        result = new LogicalExpression(condition, op, result);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Tests the name against NiladicFunctionNames through StringUtil.nU.
        /// </summary>
        public static bool IsNiladicFunction(string functionName)
        {
            bool b = StringUtil.nU(NiladicFunctionNames, functionName);
            return b;
        }

        /// <summary>
        /// A ConstNode is constant. A RoutineReference is constant when every argument passes
        /// IsDeterministic, so one with no arguments counts as constant. An ExprWrapper needs both
        /// sides of its parent ColumnPair to pass, and a BinaryPredicate needs its left side and
        /// its alias to pass; any other expression is not constant. This method and IsDeterministic
        /// call each other and recurse until they reach leaf nodes.
        /// </summary>
        public static bool IsConstantExpression(NamedReference expression)
        {
            if (expression is ConstNode)
            {
                return true;
            }
            RoutineReference routine = expression as RoutineReference;
            if (routine != null)
            {
                ListEnumerator<SchemaNode> arguments = routine.GetArguments().N();
                try
                {
                    while (arguments.MoveNext())
                    {
                        if (!IsDeterministic(arguments.Current))
                        {
                            return false;
                        }
                    }
                }
                finally
                {
                    if (arguments != null)
                    {
                        ((IDisposable)arguments).Dispose();
                    }
                }
                return true;
            }
            ExprWrapper wrapper = expression as ExprWrapper;
            if (wrapper != null)
            {
                // The parent node is cast to ColumnPair without a check, so any other parent type
                // throws InvalidCastException.
                SchemaNode first = ((ColumnPair)wrapper.GetParentNode()).t();
                SchemaNode second = ((ColumnPair)wrapper.GetParentNode()).D();
                return IsDeterministic(first) && IsDeterministic(second);
            }
            BinaryPredicate predicate = expression as BinaryPredicate;
            if (predicate != null)
            {
                return IsDeterministic(predicate.GetLeft()) && IsDeterministic(predicate.GetAlias());
            }
            return false;
        }

        /// <summary>
        /// A NamedReference that is not constant fails at once. A constant one falls through to the
        /// structural checks below and usually ends at the final true. Comparisons, logical nodes
        /// and negations pass only when all of their operands pass, and any other node type counts
        /// as deterministic.
        /// </summary>
        public static bool IsDeterministic(SchemaNode node)
        {
            NamedReference reference = node as NamedReference;
            if (reference != null && !IsConstantExpression(reference))
            {
                return false;
            }
            ComparisonExpression comparison = node as ComparisonExpression;
            if (comparison != null)
            {
                return IsDeterministic(comparison.D()) && IsDeterministic(comparison.L());
            }
            LogicalExpression logical = node as LogicalExpression;
            if (logical != null)
            {
                return IsDeterministic(logical.o()) && IsDeterministic(logical.s());
            }
            NotNode negation = node as NotNode;
            if (negation != null)
            {
                return IsDeterministic(negation.A());
            }
            return true;
        }

        /// <summary>
        /// Depth-first search for the first RowMatch for which C() holds, looking only through
        /// routine arguments and in argument order. A RowMatch that fails C() stops that branch
        /// with null, and any other node type gives null.
        /// </summary>
        public static SchemaNode FindConstant(SchemaNode node)
        {
            RowMatch literal = node as RowMatch;
            if (literal != null)
            {
                return literal.C() ? literal : null;
            }
            RoutineReference routine = node as RoutineReference;
            if (routine != null)
            {
                ColumnCollection<SchemaNode> arguments = routine.GetArguments();
                for (int i = 0; i < arguments.j(); i++)
                {
                    SchemaNode found = FindConstant(arguments.N(i));
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Needs both the wj() flag and the name check against "VALUES_DERIVED_TABLE".
        /// </summary>
        public static bool IsDerivedValues(MappingSpec table)
        {
            bool b = table.wj() && StringUtil.nk(table.M(), "VALUES_DERIVED_TABLE");
            return b;
        }

        /// <summary>
        /// TableRef nodes are resolved through bd with the flag. Every other node ignores the flag
        /// and returns its own GetSqlValue.
        /// </summary>
        public static LiteralValue ResolveTerm(SchemaNode node, bool flag)
        {
            if (node is TableRef)
            {
                return ((TableRef)node).bd(flag);
            }
            return node.GetSqlValue();
        }

        /// <summary>
        /// Same split as ResolveTerm: TableRef uses bK with the flag, and other nodes ignore it and
        /// return HasValue.
        /// </summary>
        public static bool ResolveFlag(SchemaNode node, bool flag)
        {
            if (node is TableRef)
            {
                return ((TableRef)node).bK(flag);
            }
            return node.HasValue();
        }

        /// <summary>
        /// Returns false when there is no select item. Otherwise it needs a non-null keyword that
        /// passes the equality check, exactly one definition column, and that column being a
        /// RoutineReference whose name passes StringUtil.nk against "SCOPE_IDENTITY".
        /// </summary>
        public static bool IsIdentityQuery(QueryDefinition query)
        {
            SourceItem select = query.B();
            if (select == null)
            {
                return false;
            }
            string keyword = select.GetKeyword();
            return keyword != null && keyword.Equals("") && select.GetDefinitionColumns().j() == 1 && select.GetDefinitionColumns().N(0) is RoutineReference && StringUtil.nk(select.GetDefinitionColumns().N(0).GetName(), "SCOPE_IDENTITY");
        }

        /// <summary>
        /// Needs both the wj() flag and the name check against "NativeQuery".
        /// </summary>
        public static bool IsNativeQuery(MappingSpec table)
        {
            bool b = table.wj() && StringUtil.nk(table.M(), "NativeQuery");
            return b;
        }

        /// <summary>
        /// Returns true as soon as one item contains a NamedExpression at any depth, as
        /// ReferencesColumn finds it. An empty collection gives false.
        /// </summary>
        public static bool HasConstantItem(ColumnCollection<NamedReference> items)
        {
            for (int i = 0; i < items.j(); i++)
            {
                if (ReferencesColumn(items.N(i)))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Looks for a NamedExpression through routine arguments, both sides of an ExprWrapper's
        /// parent ColumnPair, and a BinaryPredicate's left side and alias. This mirrors
        /// IsConstantExpression's structure but uses "any" where that method uses "all".
        /// </summary>
        private static bool ReferencesColumn(SchemaNode node)
        {
            if (node is NamedExpression)
            {
                return true;
            }
            RoutineReference routine = node as RoutineReference;
            if (routine != null)
            {
                ListEnumerator<SchemaNode> arguments = routine.GetArguments().N();
                try
                {
                    while (arguments.MoveNext())
                    {
                        if (ReferencesColumn(arguments.Current))
                        {
                            return true;
                        }
                    }
                }
                finally
                {
                    if (arguments != null)
                    {
                        ((IDisposable)arguments).Dispose();
                    }
                }
                return false;
            }
            ExprWrapper wrapper = node as ExprWrapper;
            if (wrapper != null)
            {
                SchemaNode first = ((ColumnPair)wrapper.GetParentNode()).t();
                SchemaNode second = ((ColumnPair)wrapper.GetParentNode()).D();
                return ReferencesColumn(first) || ReferencesColumn(second);
            }
            BinaryPredicate predicate = node as BinaryPredicate;
            if (predicate != null)
            {
                return ReferencesColumn(predicate.GetLeft()) || ReferencesColumn(predicate.GetAlias());
            }
            return false;
        }
        public SqlHelpers()
        {
        }
        /// <summary>
        /// Public and mutable; IsNiladicFunction reads it on every call.
        /// </summary>
        public static string[] NiladicFunctionNames = new string[]{"CURRENT_TIME", "CURRENT_TIMESTAMP", "CURRENT_DATE", "LOCALTIME", "LOCALTIMESTAMP"};
        /// <summary>
        /// Sixteen entries, each with its minimum and maximum argument count. Only STRING_AGG has a
        /// range (1 to 2), none uses the -1 open bound, and _ROW_NUMBER_ accepts only zero
        /// arguments. Lookups scan this array in order.
        /// </summary>
        private static FunctionSpec[] AggregateFunctions = new FunctionSpec[]{new FunctionSpec("AVG", 1, 1), new FunctionSpec("SUM", 1, 1), new FunctionSpec("MIN", 1, 1), new FunctionSpec("MAX", 1, 1), new FunctionSpec("COUNT", 1, 1), new FunctionSpec("STDDEV", 1, 1), new FunctionSpec("STDEV", 1, 1), new FunctionSpec("STDDEV_POP", 1, 1), new FunctionSpec("STDEVP", 1, 1), new FunctionSpec("VARIANCE", 1, 1), new FunctionSpec("VAR", 1, 1), new FunctionSpec("VAR_POP", 1, 1), new FunctionSpec("VARP", 1, 1), new FunctionSpec("COUNT_BIG", 1, 1), new FunctionSpec("STRING_AGG", 1, 2), new FunctionSpec("_ROW_NUMBER_", 0, 0)};
    }
}

namespace QueryRewriting
{
    /// <summary>
    /// Rewriter used by CollectQueries: it traverses only Join and From nodes and rewrites names
    /// only for Target nodes.
    /// </summary>
    internal sealed class DefaultRewriter : IQueryRewriter
    {
        /// <summary>
        /// Ignores kind and rebuilds the spec from its two leading parts and its name, with nothing
        /// added.
        /// </summary>
        public MappingSpec Transform(MappingSpec table, OperatorKind kind)
        {
            string d = table.M();
            MappingSpec h = MappingSpec.j(table.j(), table.L(), d).v();
            return h;
        }

        /// <summary>
        /// True only for Target nodes whose name passes QueryParser.W.
        /// </summary>
        public bool ShouldRewriteNames(MappingSpec table, OperatorKind kind)
        {
            bool d = OperatorKind.Target == kind && QueryParser.W(table.M());
            return d;
        }

        public bool ShouldTraverse(MappingSpec table, OperatorKind kind)
        {
            bool d = OperatorKind.Join == kind || OperatorKind.From == kind;
            return d;
        }
        public DefaultRewriter()
        {
        }
    }
}

namespace QueryRewriting
{
    /// <summary>
    /// Rewriter used by ApplyStandardVisitors: it traverses and rewrites names for every node kind.
    /// </summary>
    internal sealed class AliasRewriter : IQueryRewriter
    {
        /// <summary>
        /// Every kind carries table.v() over through B. Alias nodes also carry table.i() through F
        /// before that, and other kinds drop it.
        /// </summary>
        public MappingSpec Transform(MappingSpec table, OperatorKind kind)
        {
            MappingSpec d;
            if (OperatorKind.Alias == kind)
            {
                d = MappingSpec.j(table.j(), table.L(), table.M()).F(table.i()).B(table.v()).v();
            }
            else
            {
                d = MappingSpec.j(table.j(), table.L(), table.M()).B(table.v()).v();
            }
            return d;
        }

        public bool ShouldRewriteNames(MappingSpec table, OperatorKind kind)
        {
            bool d = true;
            return d;
        }

        public bool ShouldTraverse(MappingSpec table, OperatorKind kind)
        {
            bool d = true;
            return d;
        }
        public AliasRewriter()
        {
        }
    }
}

namespace QueryRewriting
{
    /// <summary>
    /// Builds each spec exactly as AliasRewriter does, but never rewrites names at Subquery nodes.
    /// </summary>
    internal sealed class SubqueryRewriter : IQueryRewriter
    {
        public MappingSpec Transform(MappingSpec table, OperatorKind kind)
        {
            MappingSpec d;
            if (OperatorKind.Alias == kind)
            {
                d = MappingSpec.j(table.j(), table.L(), table.M()).F(table.i()).B(table.v()).v();
            }
            else
            {
                d = MappingSpec.j(table.j(), table.L(), table.M()).B(table.v()).v();
            }
            return d;
        }

        public bool ShouldRewriteNames(MappingSpec table, OperatorKind kind)
        {
            // Subquery is the only kind whose names stay unchanged.
            bool d = kind != OperatorKind.Subquery;
            return d;
        }

        public bool ShouldTraverse(MappingSpec table, OperatorKind kind)
        {
            bool d = true;
            return d;
        }
        public SubqueryRewriter()
        {
        }
    }
}

namespace QueryRewriting
{
    /// <summary>
    /// Immutable record of a function name and its argument bounds; ValidateArgumentCount reads -1
    /// in either bound as no limit on that side.
    /// </summary>
    internal sealed class FunctionSpec
    {
        private string name;
        private int minArgs;
        private int maxArgs;
        public FunctionSpec(string name, int minArgs, int maxArgs)
        {
            this.name = name;
            this.minArgs = minArgs;
            this.maxArgs = maxArgs;
        }

        public string GetName()
        {
            string a = this.name;
            return a;
        }

        public int GetMinArgs()
        {
            int a = this.minArgs;
            return a;
        }

        public int GetMaxArgs()
        {
            int a = this.maxArgs;
            return a;
        }
    }
}

/*
 * Decides which query expressions, tables and functions can be handled, and turns result rows into
 * typed values. Cqt is the checker. AA stores the current table, the other overrides test each
 * expression, and every rejection calls Nj((GCO)2) followed by S(expression) before returning
 * false. Cqi and CsG wrap a CXO row source and convert each cell, caching per source column
 * whether its values are nested. CqX, CqO and Cqy read responses and events from a Cie reader in a
 * fixed field order, and Cqu writes a statement id with bound values. CsC, CsF and CsV buffer
 * pages of rows and expand them into output rows through a Csa layout of Csb entries.
 */
using System;
namespace rcp240Y
{
    /// <summary>
    /// Checker whose overrides return true when an expression can be handled and false after
    /// calling Nj((GCO)2) and S(expression). Along the way it records the tables and columns that
    /// matter for aggregation.
    /// </summary>
    internal class Cqt : KGC
    {
        /// <summary>
        /// Set by AA. AK reads it for the column lookup, and Af falls back to it when a column
        /// expression names no table.
        /// </summary>
        private GlK currentTable;
        /// <summary>
        /// Stays null until Af first reaches the column-loading step. It is then filled once, from
        /// that first table's columns, and later tables never refill it.
        /// </summary>
        private KJV<GGw> candidateColumns = null;
        private KJV<Ksz> aggregatedColumns = new KJV<Ksz>();
        /// <summary>
        /// Collects exceptions from Af's column loading and name lookup, so those failures do not
        /// abort the check.
        /// </summary>
        private KJV<Exception> errors = new KJV<Exception>();
        /// <summary>
        /// Rejects every expression: it always calls the rejection pair and returns false.
        /// </summary>
        protected internal override bool AQ(Ksu expression)
        {
            Nj((GCO)2);
            S(expression);
            bool supported = false;
            return supported;
        }
        /// <summary>
        /// An expression is supported only if a schema can be reached and the first column whose
        /// name matches has a COF.m property. Otherwise it is rejected.
        /// </summary>
        protected internal override bool AK(KzH expression)
        {
            bool supported = false;
            Kyt schema = null;
            // Each link of the bnj.C().q().Qf() chain is null-checked. If any link is missing, the
            // schema stays null and the expression is rejected.
            if (((bnj != null) && (bnj.C() != null)))
            {
                Ksq statement = bnj.C().q();
                if ((statement != null))
                {
                    schema = statement.Qf();
                }
            }
            string name = expression.P();
            if (((schema != null) && (name != null)))
            {
                mV settings = this.ei();
                GGw[] columns = new GGw[0];
                // Any exception leaves the column list empty, which leads to rejection. This
                // includes the NullReferenceException raised when AA has not yet set currentTable.
                try
                {
                    columns = bni.pe(null, null, currentTable.X());
                }
                catch (Exception)
                {
                }
                GGw[] candidates = columns;
                // Only the first column whose name matches is examined. The loop breaks whether or
                // not that column carries COF.m.
                for (int i = 0; (i < candidates.Length); i++)
                {
                    GGw column = candidates[i];
                    if (HG.Fw(column.C(), name))
                    {
                        if ((column.KQ(COF.m) != null))
                        {
                            supported = true;
                        }
                        break;
                    }
                }
            }
            if (!supported)
            {
                Nj((GCO)2);
                S(expression);
            }
            bool result = supported;
            return result;
        }
        /// <summary>
        /// For a KyO column expression, the checks run in a fixed order and the first one that
        /// fails rejects the expression. The order is: a function not named in
        /// passthroughFunctions, a Gll part, COUNT, an unknown table or column (both accepted),
        /// MIN_MAX, a COF.X column, and finally the KC() and CXd.L flag rules. For Kyi, only Kuq.sU
        /// passes on to the base check.
        /// </summary>
        protected internal override bool Af(Ksu expression)
        {
            mV settings = this.ei();
            if ((expression is KyO))
            {
                KyO column = ((KyO)(expression));
                string columnName = column.O();
                // Every name counts as restricted unless HG.FG matches it to an entry of
                // passthroughFunctions. For example, a Kyl expression named "TOKEN" passes the
                // first check below.
                bool isRestricted = true;
                string[] functions = passthroughFunctions;
                for (int i = 0; (i < functions.Length); i++)
                {
                    string function = functions[i];
                    if (HG.FG(function, columnName))
                    {
                        isRestricted = false;
                        break;
                    }
                }
                if (((column.j() is Kyl) && isRestricted))
                {
                    Nj((GCO)2);
                    S(expression);
                    return false;
                }
                if (((column.V() is Gll) || (column.j() is Gll)))
                {
                    Nj((GCO)2);
                    S(expression);
                    return false;
                }
                if ((column.u() == Kqu.COUNT))
                {
                    Nj((GCO)2);
                    S(expression);
                    return false;
                }
                Ksz target = ((Ksz)(column.j()));
                // Uses the table attached to the expression if it has one, and otherwise the table
                // stored by AA.
                GlK table = ((target.Qg() != null) ? target.Qg() : currentTable);
                ya columnLookup = new ya();
                // With no table at all, there is nothing to look up, so the expression is
                // accepted.
                if ((table == null))
                {
                    return true;
                }
                GGw[] tableColumns = new GGw[0];
                try
                {
                    // When the table carries a G() value, the columns are loaded with it and k().
                    // Otherwise only X() is used. On failure the exception is recorded and the
                    // lookup stays as it was.
                    if ((table.G() != null))
                    {
                        tableColumns = qK.L(settings, null, table.G(), table.k());
                    }
                    else
                    {
                        tableColumns = qK.V(settings, table.X());
                    }
                    columnLookup.Y(tableColumns);
                }
                catch (Exception ex)
                {
                    errors.Add(ex);
                }
                // Candidates are the columns for which KC() is true and that have no COF.m
                // property.
                if ((candidateColumns == null))
                {
                    candidateColumns = new KJV<GGw>();
                    int j = 0;
                    for (; (j < tableColumns.Length); j++)
                    {
                        GGw tableColumn = tableColumns[j];
                        if ((tableColumn.KC() && (tableColumn.KQ(COF.m) == null)))
                        {
                            candidateColumns.Add(tableColumn);
                        }
                    }
                }
                GGw match = null;
                try
                {
                    match = columnLookup.q(columnName);
                }
                catch (ad ex)
                {
                    errors.Add(ex);
                }
                // A column name that cannot be resolved is accepted rather than rejected.
                if ((null == match))
                {
                    return true;
                }
                if ((column.u() == Kqu.MIN_MAX))
                {
                    Nj((GCO)2);
                    S(expression);
                    return false;
                }
                // A column with a COF.X property records its expression in aggregatedColumns and
                // is accepted without the KC() checks.
                if ((match.KQ(COF.X) != null))
                {
                    this.aggregatedColumns.Add(((Ksz)(column.j())));
                    return true;
                }
                bool clientSideEvaluation = false;
                // Reads the CXd.L setting, defaulting to false. A missing value or a parse failure
                // leaves it false.
                try
                {
                    if ((this.ei() != null))
                    {
                        clientSideEvaluation = HG.Ft(this.ei().wp(CXd.L), false);
                    }
                }
                catch (Exception)
                {
                }
                // A KC() column passes only with the CXd.L flag set or under AVG or SUM. For
                // example, MIN_MAX has already been rejected above, and any other kind fails here
                // unless the flag is set.
                if (match.KC())
                {
                    if (!((clientSideEvaluation || (Kqu.AVG == column.u())) || (Kqu.SUM == column.u())))
                    {
                        Nj((GCO)2);
                        S(expression);
                        return false;
                    }
                }
                else
                {
                    // A column that is not KC() is recorded in aggregatedColumns before the flag
                    // decides, so it counts in X() even when rejected.
                    this.aggregatedColumns.Add(((Ksz)(column.j())));
                    if (!clientSideEvaluation)
                    {
                        Nj((GCO)2);
                        S(expression);
                        return false;
                    }
                    return true;
                }
                return true;
            }
            else if ((expression is Kyi))
            {
                Kyi condition = ((Kyi)(expression));
                if ((Kuq.sU != condition.b()))
                {
                    Nj((GCO)2);
                    S(expression);
                    return false;
                }
            }
            return base.Af(expression);
        }
        /// <summary>
        /// Stores the table before any check, so AK and Af see it even when this call returns
        /// false.
        /// </summary>
        protected internal override bool AA(GlK table)
        {
            currentTable = table;
            // Only when the CXd.N setting matches "Relational" is the table looked up through Cqe.
            // The table must then report Cqa.sZ, or it is rejected.
            if (((bni != null) && HG.FG("Relational", bni.wp(CXd.N))))
            {
                // When the table has no G() value, the connection's "database" setting is used
                // instead.
                Cqe tableInfo = Cqe.P(bni, ((table.G() != null) ? table.G() : bni.wp("database")), table.k());
                if ((Cqa.sZ != tableInfo.E()))
                {
                    return false;
                }
            }
            return base.AA(table);
        }
        /// <summary>
        /// Non-Kyl expressions go to the base check. A Kyl function passes unless one of two things
        /// holds. Either GlJ.X flags its name while aggregates are disabled or the name is not in
        /// the aggregate list. Or its single argument is a Kyl named DISTINCT.
        /// </summary>
        protected internal override bool Ae(Ksz expression)
        {
            if ((!(expression is Kyl)))
            {
                return base.Ae(expression);
            }
            else
            {
                Kyl function = ((Kyl)(expression));
                // Aggregates count as enabled unless the CXd.deh setting parses to false. An ad
                // exception keeps the default of true.
                bool aggregatesEnabled = true;
                try
                {
                    if ((bni != null))
                    {
                        aggregatesEnabled = HG.Ft(bni.wp(CXd.deh), true);
                    }
                }
                catch (ad)
                {
                }
                if (GlJ.X(function.M()))
                {
                    if (!(aggregatesEnabled && IsAggregateFunction(function.M())))
                    {
                        Nj((GCO)2);
                        S(expression);
                        return false;
                    }
                }
                // For example, a function whose only argument is the Kyl "DISTINCT" is rejected,
                // whatever the outer function is.
                if ((1 == function.X().n()))
                {
                    Ksu argument = function.X().M(0);
                    if ((argument is Kyl))
                    {
                        Kyl innerFunction = ((Kyl)(argument));
                        if (HG.FG("DISTINCT", innerFunction.M()))
                        {
                            Nj((GCO)2);
                            S(expression);
                            return false;
                        }
                    }
                }
                return true;
            }
        }
        protected internal override KGF Aw(Kzi expression)
        {
            KGF result = base.Aw(expression);
            return result;
        }
        /// <summary>
        /// True once Af has recorded an aggregated column, or once the candidate list was built
        /// with at least one entry.
        /// </summary>
        protected internal bool X()
        {
            bool result = ((aggregatedColumns.mB() > 0) || ((candidateColumns != null) && (candidateColumns.mB() > 0)));
            return result;
        }
        /// <summary>
        /// Compares the name against AVG, SUM, MIN, MAX and COUNT with Cbm.O. A null name returns
        /// false.
        /// </summary>
        private bool IsAggregateFunction(string name)
        {
            bool found = false;
            string[] names = new string[5]
            {
                "AVG",
                "SUM",
                "MIN",
                "MAX",
                "COUNT"
            };
            if ((name != null))
            {
                for (int i = 0; (i < names.Length); i++)
                {
                    string aggregate = names[i];
                    if (Cbm.O(aggregate, name))
                    {
                        found = true;
                        break;
                    }
                }
            }
            return found;
        }
        /// <summary>
        /// Function names exempt from the restriction on Kyl expressions in Af.
        /// </summary>
        private static string[] passthroughFunctions = new string[] {
                "TOKEN"};
    }
    /// <summary>
    /// Row adapter over a CXO source. Output column i maps directly to source column i, and each
    /// value is converted by the ud converter.
    /// </summary>
    internal sealed class Cqi : CXO, wq, za
    {
        private readonly ud converter;
        private GGw[] columns;
        private readonly COd metadata;
        /// <summary>
        /// Holds one entry per source column. Each entry stays null until that column's first value
        /// is read, and then holds the cached result of COH.X for that value.
        /// </summary>
        private object[] nestedFlags;
        /// <summary>
        /// Builds default metadata from the connection's a() value and uses ud.bkn as the
        /// converter.
        /// </summary>
        public Cqi(CXb connection, string query, bool flag) : this(connection, query, ((COd)(new COm(null, null, connection.a(), new XP(null)))), ud.bkn, flag) { }
        public Cqi(CXb connection, string query, COd metadata, ud converter, bool flag) : base(connection, query, null, true, flag)
        {
            this.converter = converter;
            this.columns = new GGw[0];
            this.metadata = metadata;
            this.nestedFlags = new object[k().Length];
        }
        public bool ly()
        {
            bool result = false;
            return result;
        }
        public bool lN()
        {
            bool result = this.NJ();
            return result;
        }
        /// <summary>
        /// An index of -1 calls C(), and any other index calls j(index).
        /// </summary>
        public bool ls(int index)
        {
            if ((-1 != index))
            {
                return this.j(index);
            }
            else
            {
                return this.C();
            }
        }
        /// <summary>
        /// Loads the column descriptors from metadata on first use and reloads them while the array
        /// is still empty.
        /// </summary>
        public GGw[] lc()
        {
            if (((this.columns == null) || (0 == this.columns.Length)))
            {
                this.columns = this.metadata.yc(this.k());
            }
            return this.columns;
        }
        /// <summary>
        /// Reads the column type from the loaded descriptors, so lc must have filled them first.
        /// </summary>
        public object lZ(int index)
        {
            int type = this.columns[index].W();
            return this.pN(index, type);
        }
        /// <summary>
        /// The first value read in a column decides, for every later row, whether that column is
        /// treated as nested.
        /// </summary>
        public object pN(int index, int type)
        {
            object value = this.yi(index);
            if ((null == this.nestedFlags[index]))
            {
                this.nestedFlags[index] = COH.X(value);
            }
            bool isNested = (bool)this.nestedFlags[index];
            if (isNested)
            {
                // A nested value is wrapped with its source descriptor as a one-element path and
                // rendered with COH.X, using the connection's den setting.
                return COH.X(COH.P(new object[] {
                                this.k()[index]}, value), false, base.h.a().den);
            }
            else
            {
                // A plain value is converted from the source descriptor's q() type to the
                // requested type.
                return COK.P(this.converter, value, this.k()[index].q(), type);
            }
        }
        public int lJ()
        {
            int count = ((this.columns != null) ? this.columns.Length : 0);
            return count;
        }
        public int ls()
        {
            int result = -1;
            return result;
        }
        public void wx(um value) { }
        public bool eN(int index)
        {
            bool result = this.j(index);
            return result;
        }
        public int Ar()
        {
            int result = this.q();
            return result;
        }
        public void et(int value) { }
        public int Al()
        {
            int result = 0;
            return result;
        }
        public bool Aw()
        {
            bool result = false;
            return result;
        }
        public bool AB()
        {
            bool result = this.j();
            return result;
        }
        public bool Ae()
        {
            bool result = this.N;
            return result;
        }
    }
    internal sealed class CqX : Ciz
    {
        private int code;
        private string message;
        /// <summary>
        /// The code is read before the message, so the reads must keep this order to match the
        /// stream.
        /// </summary>
        public CqX(Csd protocol, Cie reader) : base(protocol, reader)
        {
            this.code = reader.NQ();
            this.message = COq.d(reader);
        }
        public int P()
        {
            int result = this.code;
            return result;
        }
        public string k()
        {
            string result = this.message;
            return result;
        }
    }
    /// <summary>
    /// Reads an event response. Only schema-change events are accepted, and any other event name
    /// makes the constructor throw.
    /// </summary>
    internal class CqO : Ciz
    {
        private Cie reader;
        private Cqy schemaChange;
        private Cqq eventType = Cqq.g;
        private Cqs changeType = Cqs.q;
        public CqO(Csd protocol, Cie reader) : base(protocol, reader)
        {
            this.reader = reader;
            string eventName = COq.d(this.reader);
            this.eventType = F(eventName);
            // F recognises TOPOLOGY_CHANGE and STATUS_CHANGE too, but only Cqq.p is parsed. Every
            // other value, known or not, throws with the event name.
            if ((Cqq.p == this.eventType))
            {
                schemaChange = T(protocol, reader);
            }
            else
            {
                throw CXs.X("EventResponse", "Unsupported event: {0}.", new Object[] {
                        eventName});
            }
        }
        /// <summary>
        /// Reads a schema change. The change kind is read first, then fields that depend on the
        /// protocol version and the target. Unread text fields stay "", and arguments stay null
        /// unless a function or aggregate was read.
        /// </summary>
        public static Cqy T(Csd protocol, Cie reader)
        {
            string keyspace = "";
            string table = "";
            string type = "";
            string target = "";
            string function = "";
            string aggregate = "";
            KJV<string> arguments = null;
            string changeName = COq.d(reader);
            Cqs change = L(changeName);
            Cqy result;
            // Below protocol 3, only the keyspace and table follow, and target stays "".
            if ((protocol.q() < 3))
            {
                keyspace = COq.d(reader);
                table = COq.d(reader);
            }
            else
            {
                target = COq.d(reader);
                keyspace = COq.d(reader);
                // From protocol 3 on, the target and keyspace come first. TABLE and TYPE add one
                // name. KEYSPACE adds nothing. FUNCTION and AGGREGATE add a name and an argument
                // list. Any other target throws.
                if (HG.FG("TABLE", target))
                {
                    table = COq.d(reader);
                }
                else if (HG.FG("TYPE", target))
                {
                    type = COq.d(reader);
                }
                else if (!HG.FG("KEYSPACE", target))
                {
                    if (HG.FG("FUNCTION", target))
                    {
                        function = COq.d(reader);
                        arguments = COq.a(reader);
                    }
                    else if (HG.FG("AGGREGATE", target))
                    {
                        aggregate = COq.d(reader);
                        arguments = COq.a(reader);
                    }
                    else
                    {
                        throw CXs.X("EventResponse", "Unknown event target: {0}.", new Object[] {
                                target});
                    }
                }
            }
            // The constructor takes target before type and aggregate before function, which
            // differs from the field order, and the arguments are passed in the constructor's
            // order.
            result = new Cqy(change, keyspace, table, target, type, aggregate, function, arguments);
            return result;
        }
        /// <summary>
        /// Maps an event name to Cqq. Any name that does not match falls through to Cqq.g.
        /// </summary>
        public static Cqq F(string name)
        {
            if (Cbm.O(name, "TOPOLOGY_CHANGE"))
            {
                return Cqq.d;
            }
            else if (Cbm.O(name, "STATUS_CHANGE"))
            {
                return Cqq.P;
            }
            else if (Cbm.O(name, "SCHEMA_CHANGE"))
            {
                return Cqq.p;
            }
            else
            {
                return Cqq.g;
            }
        }
        /// <summary>
        /// Maps UPDATED, DROPPED and CREATED to Cqs. Any other name yields Cqs.q.
        /// </summary>
        public static Cqs L(string name)
        {
            if (Cbm.O(name, "UPDATED"))
            {
                return Cqs.d;
            }
            else if (Cbm.O(name, "DROPPED"))
            {
                return Cqs.P;
            }
            else if (Cbm.O(name, "CREATED"))
            {
                return Cqs.p;
            }
            else
            {
                return Cqs.q;
            }
        }
    }
    internal class Cqy
    {
        private readonly Cqs change;
        private readonly string keyspace;
        private readonly string table;
        private readonly string type;
        private readonly string target;
        private readonly string function;
        private readonly string aggregate;
        private readonly KJV<string> arguments;
        /// <summary>
        /// Parameters are matched by name to fields, not by their declaration order.
        /// </summary>
        public Cqy(Cqs change, string keyspace, string table, string target, string type, string aggregate, string function, KJV<string> arguments)
        {
            this.change = change;
            this.keyspace = keyspace;
            this.table = table;
            this.type = type;
            this.aggregate = aggregate;
            this.function = function;
            this.arguments = arguments;
            this.target = target;
        }
    }
    /// <summary>
    /// Request that carries a statement id and one bound value per statement column.
    /// </summary>
    internal sealed class Cqu : CXG
    {
        private readonly Cqz statement;
        private readonly GCX parameters;
        public Cqu(byte version, short flags, short stream, Cqz statement, GCX parameters) : base(version, flags, stream)
        {
            this.statement = statement;
            this.parameters = parameters;
        }
        public override void yU(Cib writer)
        {
            // After the header, it writes the id's length followed by its bytes, then M, the fixed
            // value 1 and the column count. Each value follows, encoded with its column's q()
            // type.
            COq.X(writer, this.Y, 0, k, 10);
            writer.yB(this.statement.dgg.Length);
            writer.yQ(this.statement.dgg);
            writer.yB(this.M);
            writer.iZ(1);
            writer.yB(this.statement.m.Length);
            for (int i = 0; (i < this.statement.m.Length); i++)
            {
                COw column = this.statement.m[i];
                // Parameter i is paired with statement column i, so parameters needs at least as
                // many entries as the statement has columns.
                GCi parameter = this.parameters.M(i);
                Object value = parameter.M();
                COq.X(writer, column.q(), value);
            }
        }
    }
    internal sealed class Cqz
    {
        /// <summary>
        /// Both arrays are stored as given, without being copied.
        /// </summary>
        public readonly COw[] m;
        public readonly byte[] dgg;
        public Cqz(COw[] columns, byte[] id)
        {
            this.m = columns;
            this.dgg = id;
        }
    }
    /// <summary>
    /// Describes how nested element names are joined: either with a separator character or in
    /// bracketed index form.
    /// </summary>
    internal class Csl
    {
        private readonly char separator;
        private readonly bool useBrackets;
        public Csl(char separator, bool useBrackets)
        {
            this.separator = separator;
            this.useBrackets = useBrackets;
        }
        public char k()
        {
            char result = this.separator;
            return result;
        }
        public bool M()
        {
            bool result = this.useBrackets;
            return result;
        }
        /// <summary>
        /// Formats an index step. For example, index 3 gives "[3]" with brackets, or ".3" with the
        /// '.' separator.
        /// </summary>
        public string M(int index)
        {
            string result = ((this.M()) ? (("[" + index) + "]") : (this.k().ToString() + index));
            return result;
        }
        /// <summary>
        /// True when splitting the name gives more than one part. A null result or any exception
        /// gives false.
        /// </summary>
        public bool P(string name)
        {
            try
            {
                object[] parts = null;
                if (this.M())
                {
                    parts = HG.ub(name, this.k());
                }
                else
                {
                    parts = HG.uc(name, this.k());
                }
                bool isNested = ((null != parts) && (1 < parts.Length));
                return isNested;
            }
            catch (Exception)
            {
            }
            return false;
        }
        /// <summary>
        /// Default format: the '.' separator without brackets.
        /// </summary>
        public static Csl m = new Csl('.', false);
    }
    internal class CsK
    {
        private readonly Csl format;
        public CsK(Csl format)
        {
            this.format = format;
        }
        public Csl d()
        {
            Csl result = this.format;
            return result;
        }
        /// <summary>
        /// Splits a name into path parts. In separator mode, a leading "$" part is dropped, so the
        /// parts {"$","a","b"} become {"a","b"}. The bracket form is returned as split.
        /// </summary>
        public object[] I(string name)
        {
            object[] parts;
            if (this.d().M())
            {
                return HG.ub(name, this.d().k());
            }
            else
            {
                parts = HG.uc(name, this.d().k());
                if (((0 < parts.Length) && parts[0].Equals("$")))
                {
                    object[] trimmed = new object[parts.Length - 1];
                    for (int i = 1; (i < parts.Length); i++)
                    {
                        trimmed[i - 1] = parts[i];
                    }
                    return trimmed;
                }
                else
                {
                    return parts;
                }
            }
        }
    }
    /// <summary>
    /// Row adapter whose output columns are located in the source by name. A nested source value is
    /// followed along the output column's path before conversion.
    /// </summary>
    internal sealed class CsG : CXO, wq, za
    {
        private readonly CsK nameBuilder;
        private readonly ud converter;
        private GGw[] columns = null;
        private readonly COd metadata;
        /// <summary>
        /// Sized and indexed by source column, not by output column, so every output column that
        /// reads the same source shares one cached flag.
        /// </summary>
        private object[] nestedFlags;
        public CsG(CXb connection, string query, COd metadata, ud converter, CsK nameBuilder, bool flag) : base(connection, query, null, true, flag)
        {
            this.nameBuilder = nameBuilder;
            this.converter = converter;
            this.metadata = metadata;
            this.nestedFlags = new object[k().Length];
        }
        public bool ly()
        {
            bool result = false;
            return result;
        }
        public bool lN()
        {
            bool result = this.NJ();
            return result;
        }
        public bool ls(int index)
        {
            if ((-1 != index))
            {
                return this.j(index);
            }
            else
            {
                return this.C();
            }
        }
        public GGw[] lc()
        {
            if (((this.columns == null) || (0 == this.columns.Length)))
            {
                this.columns = this.metadata.yc(this.k());
            }
            return this.columns;
        }
        public object lZ(int index)
        {
            int type = this.columns[index].W();
            return this.pN(index, type);
        }
        /// <summary>
        /// Splits the output name into a path and takes the source name from COF.l, or else from
        /// the first path part. It tries that name, then the alias, and throws if neither matches a
        /// source column.
        /// </summary>
        public object pN(int index, int type)
        {
            string name = this.columns[index].C();
            string alias = this.columns[index].Hw();
            object[] path = this.nameBuilder.I(name);
            // For example, with the '.' format, the name "addr.city" gives the path
            // {"addr","city"} and the source name "addr", unless COF.l overrides the source name.
            string columnName = ((this.columns[index].KQ(COF.l) != null) ? this.columns[index].KQ(COF.l) : path[0].ToString());
            int sourceIndex = FindColumn(columnName);
            if ((-1 == sourceIndex))
            {
                sourceIndex = FindColumn(alias);
                if ((-1 == sourceIndex))
                {
                    throw CXs.X("FlattenResultSet", "The column name '{0}' is unknown.", new Object[] {
                            name});
                }
            }
            object value = this.yi(sourceIndex);
            int scale = this.columns[index].V();
            if ((null == this.nestedFlags[sourceIndex]))
            {
                this.nestedFlags[sourceIndex] = COH.X(value);
            }
            bool isNested = (bool)this.nestedFlags[sourceIndex];
            if (isNested)
            {
                string text = null;
                // The full path, including its first part, is applied to the value. A nested
                // result is rendered with COH.X, any other non-null result is turned into text,
                // and a null result becomes "".
                object nested = COH.P(path, value);
                if (COH.X(nested))
                {
                    text = COH.X(COH.P(path, value), false, this.h.a().den);
                }
                else if ((null != nested))
                {
                    text = nested.ToString();
                }
                else
                {
                    text = "";
                }
                // The text is converted using the output column's type and its V() scale.
                return this.converter.pt(text, type, scale);
            }
            else
            {
                // The source descriptor is taken at the resolved source position, not the output
                // position.
                return COK.P(this.converter, value, this.k()[sourceIndex].q(), type);
            }
        }
        /// <summary>
        /// Expects lc to have loaded the columns, since the array starts out null.
        /// </summary>
        public int lJ()
        {
            int count = this.columns.Length;
            return count;
        }
        public int ls()
        {
            int result = -1;
            return result;
        }
        public void wx(um value) { }
        /// <summary>
        /// Finds the first source column whose L() name matches with HG.FG, or returns -1.
        /// </summary>
        private int FindColumn(String name)
        {
            int found = -1;
            for (int i = 0; (i < this.k().Length); i++)
            {
                COw column = this.k()[i];
                if (HG.FG(column.L(), name))
                {
                    found = i;
                    break;
                }
            }
            int result = found;
            return result;
        }
        public bool eN(int index)
        {
            bool result = this.j(index);
            return result;
        }
        public int Ar()
        {
            int result = this.q();
            return result;
        }
        public void et(int value) { }
        public int Al()
        {
            int result = 0;
            return result;
        }
        public bool Aw()
        {
            bool result = false;
            return result;
        }
        public bool AB()
        {
            bool result = this.j();
            return result;
        }
        public bool Ae()
        {
            bool result = this.N;
            return result;
        }
    }
    /// <summary>
    /// Executes a query in pages and buffers the output rows of the current page. The mm override
    /// expands each source row into zero or more rows shaped by the Csa layout.
    /// </summary>
    internal abstract class CsC
    {
        protected internal readonly Csa m;
        private GGw[] columns = null;
        private readonly COd metadata;
        private readonly string query;
        private readonly CXb connection;
        private Csq page = null;
        private readonly ud converter = ud.bkn;
        private KJV<object[]> rows = new KJV<object[]>();
        /// <summary>
        /// Index of the current buffered row. It is -1 before the first row and after a reset or a
        /// new page.
        /// </summary>
        private int rowIndex = -1;
        protected internal CsC(CXb connection, Csa layout, string query, COd metadata)
        {
            this.connection = connection;
            this.m = layout;
            this.metadata = metadata;
            this.query = query;
        }
        public bool ly()
        {
            bool result = false;
            return result;
        }
        /// <summary>
        /// Moves to the next buffered row, or fetches pages until one yields rows. For example,
        /// with a page of 2 rows, the first call fetches and lands on index 0, the second moves to
        /// 1, and the third fetches the next page or returns false.
        /// </summary>
        public bool lN()
        {
            bool hasRow;
            if (((this.rows.mB() > 0) && (this.rowIndex + 1 < this.rows.mB())))
            {
                this.rowIndex++;
                hasRow = true;
            }
            else if ((0 == this.rows.mB()) || (this.rowIndex + 1 >= this.rows.mB()))
            {
                // A page can expand to no rows and still report more pages, so fetching continues
                // until rows appear or no page remains.
                while (this.FetchNextPage())
                {
                    if ((this.rows.mB() > 0))
                    {
                        this.rowIndex++;
                        hasRow = true;
                        return hasRow;
                    }
                }
                hasRow = false;
            }
            else
            {
                hasRow = false;
            }
            return hasRow;
        }
        /// <summary>
        /// The first call runs the query. Each later call first calls q() on the current page, then
        /// fetches the next page using that page's X() state. Buffered rows and the index are reset
        /// before the new page's rows are added.
        /// </summary>
        private bool FetchNextPage()
        {
            bool hasRows;
            if ((null == this.page))
            {
                this.page = this.connection.G(this.query, null);
                this.AddRows(this.page, this.rows);
                // Overwritten just below; the value returned is always taken from the current
                // page's row count and paging state.
                hasRows = (0 < this.page.k());
            }
            else if (this.page.P())
            {
                ((Ciz)(this.page)).q();
                this.page = this.connection.q(this.query, this.page.X(), null);
                this.rows.Clear();
                this.rowIndex = -1;
                this.AddRows(this.page, this.rows);
            }
            else
            {
                return false;
            }
            // True when the new page has rows or reports P(), so a caller keeps going past an
            // empty page.
            hasRows = ((0 < this.page.k()) || this.page.P());
            return hasRows;
        }
        /// <summary>
        /// Drains every source row from the page and passes each one to mm.
        /// </summary>
        private void AddRows(Csq source, KJV<object[]> target)
        {
            while (source.q())
            {
                this.mm(target, source.M());
            }
        }
        public bool ls(int index)
        {
            bool result = false;
            return result;
        }
        /// <summary>
        /// Clears the buffer and the index and calls q() on the current page. The page reference is
        /// kept, so the next fetch goes through the P() branch.
        /// </summary>
        public void lt()
        {
            this.rowIndex = -1;
            this.rows.Clear();
            if ((null != this.page))
            {
                ((Ciz)(this.page)).q();
            }
        }
        /// <summary>
        /// Loads the descriptors once. Unlike the other adapters, an empty result is not reloaded.
        /// </summary>
        public GGw[] lc()
        {
            if ((null == this.columns))
            {
                this.columns = this.metadata.yc(null);
            }
            return this.columns;
        }
        public object lZ(int index)
        {
            int type = this.columns[index].W();
            return this.pN(index, type);
        }
        public object pN(int index, int type)
        {
            object value = this.rows.fQ(this.rowIndex)[index];
            if (COH.X(value))
            {
                return COH.X(value, false, this.connection.a().den);
            }
            else
            {
                // The source type comes from the layout, which reports 13 for a column with no
                // entry.
                return COK.P(this.converter, value, this.m.a(index), type);
            }
        }
        public int lJ()
        {
            int count = ((this.columns != null) ? this.columns.Length : 0);
            return count;
        }
        public int ls()
        {
            int result = -1;
            return result;
        }
        public void wx(um value) { }
        /// <summary>
        /// Appends to rows the output rows produced from one source row.
        /// </summary>
        protected internal abstract void mm(KJV<object[]> rows, object[] row);
    }
    /// <summary>
    /// Expands the array cell of each source row into one output row per element.
    /// </summary>
    internal sealed class CsF : CsC, wq
    {
        public CsF(CXb connection, Csa layout, string query, COd metadata) : base(connection, layout, query, metadata) { }
        protected internal override void mm(KJV<object[]> rows, object[] row)
        {
            // The layout's array column must have been set with C, since the default of -1 is not
            // a valid row index.
            int arrayIndex = this.m.E();
            object[] items = null;
            if ((row[arrayIndex] is Csu))
            {
                items = ((Csu)(row[arrayIndex])).V;
            }
            else if ((row[arrayIndex] is Cba))
            {
                // A map becomes one two-element {key, value} item for each key.
                Cba map = ((Cba)(row[arrayIndex]));
                items = new object[map.T()];
                int position = 0;
                CbC keys = map.k();
                while (keys.Nx())
                {
                    object key = keys.yZ();
                    object entry = map.E(key);
                    items[position++] = new object[] { key, entry };
                }
            }
            else
            {
                items = ((object[])(row[arrayIndex]));
            }
            // A null collection adds no rows.
            for (int i = 0; ((null != items) && (i < items.Length)); i++)
            {
                object[] values = new object[this.m.q()];
                object item = items[i];
                for (int column = 0; (column < values.Length); column++)
                {
                    int sourceIndex = this.m.P(column);
                    object[] path = this.m.X(column);
                    Object cell = null;
                    // A column marked Csa.m receives the 1-based element position. For example,
                    // three items give positions 1, 2 and 3.
                    if ((Csa.m == sourceIndex))
                    {
                        cell = (i + 1);
                    }
                    else if ((0 == path.Length))
                    {
                        cell = row[sourceIndex];
                    }
                    else
                    {
                        cell = COH.u(path, item);
                    }
                    values[column] = cell;
                }
                rows.Add(values);
            }
        }
    }
    /// <summary>
    /// Produces exactly one output row per source row. Paths are applied to the whole array cell
    /// instead of to its elements.
    /// </summary>
    internal sealed class CsV : CsC, wq
    {
        /// <summary>
        /// A running counter across every row and page. Nothing in CsC, including lt, resets it.
        /// </summary>
        private int rowNumber = 0;
        public CsV(CXb connection, Csa layout, string query, COd metadata) : base(connection, layout, query, metadata) { }
        protected internal override void mm(KJV<object[]> rows, object[] row)
        {
            int arrayIndex = this.m.E();
            object[] values = new object[this.m.q()];
            object item = row[arrayIndex];
            for (int column = 0; (column < values.Length); column++)
            {
                int sourceIndex = this.m.P(column);
                object[] path = this.m.X(column);
                Object cell = null;
                if ((Csa.m == sourceIndex))
                {
                    cell = ++this.rowNumber;
                }
                else if ((0 == path.Length))
                {
                    cell = row[sourceIndex];
                }
                else
                {
                    cell = COH.u(path, item);
                }
                values[column] = cell;
            }
            rows.Add(values);
        }
    }
    /// <summary>
    /// Base for builders that fill the statement, setting and layout fields. The fluent setters
    /// return the same instance, so calls can be chained before tA runs.
    /// </summary>
    internal abstract class Cse
    {
        protected internal Ksq m;
        protected internal CXd dgn;
        protected internal Csa g;
        public abstract void tA();
        public Cse Nx(Ksq statement)
        {
            this.m = statement;
            Cse result = this;
            return result;
        }
        public Cse ND(CXd setting)
        {
            this.dgn = setting;
            Cse result = this;
            return result;
        }
        public Csa tf()
        {
            Csa result = this.g;
            return result;
        }
        /// <summary>
        /// Returns the text accumulated in the X buffer.
        /// </summary>
        public string tm()
        {
            string result = this.X.ToString();
            return result;
        }
        protected internal CbO X = new CbO();
    }
    /// <summary>
    /// Describes each output column by a Csb entry: its source index, its data type and an optional
    /// path. It also names the source column that holds the array to expand.
    /// </summary>
    internal sealed class Csa
    {
        /// <summary>
        /// Marks an output column that receives a row or element position instead of a source
        /// value.
        /// </summary>
        public static readonly int m = System.Int32.MinValue;
        /// <summary>
        /// Means "no source". It is returned for missing entries and is the default array column.
        /// </summary>
        public static readonly int dgo = -1;
        private Csb[] entries;
        private int arrayColumn = Csa.dgo;
        public Csa(int count)
        {
            this.entries = new Csb[count];
        }
        public void P(int index, int sourceIndex, int dataType)
        {
            this.entries[index] = new CsH(sourceIndex, dataType);
        }
        public void R(int index, int sourceIndex, string path, int dataType)
        {
            this.entries[index] = new CsJ(sourceIndex, dataType, path);
        }
        /// <summary>
        /// The position must be an integer string, because Int32.Parse throws on anything else.
        /// </summary>
        public void O(int index, int sourceIndex, string position, int dataType)
        {
            this.entries[index] = new CsJ(sourceIndex, dataType, Int32.Parse(position));
        }
        /// <summary>
        /// k gives a fixed path step of 0, and M gives a step of 1.
        /// </summary>
        public void k(int index, int sourceIndex, int dataType)
        {
            this.entries[index] = new CsJ(sourceIndex, dataType, 0);
        }
        public void M(int index, int sourceIndex, int dataType)
        {
            this.entries[index] = new CsJ(sourceIndex, dataType, 1);
        }
        /// <summary>
        /// Missing entries report dgo, an empty path and type 13, which the readers above rely on.
        /// </summary>
        public int P(int index)
        {
            Csb entry = this.entries[index];
            if ((null != entry))
            {
                return entry.T();
            }
            else
            {
                return Csa.dgo;
            }
        }
        public int E()
        {
            int result = this.arrayColumn;
            return result;
        }
        public void C(int index)
        {
            this.arrayColumn = index;
        }
        public object[] X(int index)
        {
            Csb entry = this.entries[index];
            if ((null != entry))
            {
                return entry.k();
            }
            else
            {
                return new object[0];
            }
        }
        public int a(int index)
        {
            Csb entry = this.entries[index];
            if ((null != entry))
            {
                return entry.b();
            }
            else
            {
                return 13;
            }
        }
        public int q()
        {
            int count = (this.entries.Length);
            return count;
        }
    }
    /// <summary>
    /// Source index and data type of one output column. q holds the path steps and is empty when
    /// there is no path.
    /// </summary>
    internal abstract class Csb
    {
        protected internal readonly int c;
        private readonly int dataType;
        protected internal object[] E = new object[0];
        protected internal object[] q = new object[0];
        protected internal Csb(int sourceIndex, int dataType)
        {
            this.c = sourceIndex;
            this.dataType = dataType;
        }
        public int T()
        {
            int result = this.c;
            return result;
        }
        public object[] k()
        {
            object[] result = this.q;
            return result;
        }
        public int b()
        {
            int result = this.dataType;
            return result;
        }
    }
    /// <summary>
    /// Entry whose path has exactly one step: a name or an index.
    /// </summary>
    internal sealed class CsJ : Csb
    {
        public CsJ(int sourceIndex, int dataType, object path) : base(sourceIndex, dataType)
        {
            this.q = new object[] {
                    path};
        }
    }
    /// <summary>
    /// Entry with no path, so its value is copied directly from the source cell.
    /// </summary>
    internal sealed class CsH : Csb
    {
        public CsH(int sourceIndex, int dataType) : base(sourceIndex, dataType) { }
    }
}

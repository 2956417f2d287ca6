/*
 * Gathers the connection-side pieces of a report connector. One piece exchanges a sign-in result
 * through an OAuth grant. A family of LP dispatchers picks a handler by the kind WiR.f returns,
 * and Wii holds checks on the filter nodes of a query. WkY.Ug finds a report row, downloads its
 * schema through a Wiz request ending in "?xsd", and emits column rows, plus RowNumber/RowIndex
 * and "_Prompt" columns. Wiz pages rows through its N field and keeps N in a state store under an
 * iterator id so later pages resume it, while Wik and Wij stamp row numbers and fan multi-value
 * columns out into one row per value combination.
 */
using System;

namespace alviNor
{
    internal class Wie : WLt
    {
        /// <summary>
        /// Set by Ug before ExchangeSamlToken runs; the exchange reads settings from it and writes
        /// its results back to it.
        /// </summary>
        private WWY connection;
        /// <summary>
        /// Turns the assertion into an OAuth request with grant type "SAML_2" and hands it to
        /// WNW.V. It then stores the access token, the refresh token passed in and an expiry on
        /// connection before calling XU.
        /// </summary>
        private void ExchangeSamlToken(string samlAssertion, string refreshToken)
        {
            string clientId = connection.dd("WorkdayClientID");
            // A missing client id stops the exchange before any request is built.
            if (sR.TV(clientId))
            {
                throw new Mu("Workday", "WorkdayClientID must be provided in SSOProperties.");
            }
            // Maps the standard base64 characters '+' and '/' to the URL-safe '-' and '_', so
            // "ab+/cd==" becomes "ab-_cd==".
            string assertion = samlAssertion.Replace("+", "-").Replace("/", "_");
            // Only the first '=' matters: in "ab-_cd==" it sits at index 6, and that index goes to
            // WeA.Y with start 0; with no '=' the text is kept whole.
            int paddingIndex = assertion.IndexOf('=');
            if (paddingIndex != -1)
            {
                assertion = WeA.Y(assertion, 0, paddingIndex);
            }
            WNe oauth = WNe.Yw(connection);
            WiM.a(connection, oauth, false);
            oauth.ec(clientId);
            oauth.ee(null);
            oauth.e(Wit.Y(connection));
            oauth.eT("SAML_2");
            oauth.T(assertion);
            WNW.V(oauth, connection, true);
            long expiresIn = Wit.L(oauth.PH());
            // A zero or negative expiry from Wit.L falls back to 1800, so ExpiresIn is always
            // stored as a positive number.
            if (expiresIn <= 0L)
            {
                expiresIn = 1800L;
            }
            // These three values and the XU call form the output of the exchange; ExpiresIn is
            // written as text, for example "1800".
            connection.tN("OAuthAccessToken", oauth.PH());
            connection.tN("OAuthRefreshToken", refreshToken);
            connection.tN("ExpiresIn", string.Concat(expiresIn));
            connection.XU();
        }

        /// <summary>
        /// Factory shared by WiC and WiQ: each passes a fresh Wis to its base call.
        /// </summary>
        public static WLM j()
        {
            WLM result = new Wis();
            return result;
        }
        /// <summary>
        /// Gets rows from connection.ty using a WiC, whose handler is a Wis, together with
        /// connection.XA(); at least one row is required and only the first is used.
        /// </summary>
        public override void Ug(WWY connection)
        {
            this.connection = connection;
            WFQ[] rows = connection.ty(new WiC(), connection.XA());
            if (rows.Length == 0)
            {
                // An empty result means no token came back, so the exchange is never attempted.
                throw new Mu("Workday", "AzureAD login process did not respond with a SAML token");
            }
            // The first row's "oauthaccesstoken" value is passed as the assertion, and its
            // "oauthrefreshtoken" value is stored unchanged as the refresh token.
            ExchangeSamlToken(rows[0].Wy("oauthaccesstoken"), rows[0].Wy("oauthrefreshtoken"));
        }
    }
    internal sealed class WiC : WLt
    {
        public override void Ug(WWY connection)
        {
            G(connection, Wie.j());
        }
    }
    internal sealed class Wis : WLe
    {
        /// <summary>
        /// Takes the row built by the base class and sets its WLP.W entry to "false" before
        /// returning it.
        /// </summary>
        public override WFQ iX(WWY connection, WFQ source)
        {
            WFQ row = base.iX(connection, source);
            row.tH(WLP.W, "false");
            WFQ result = row;
            return result;
        }
    }
    internal class WiQ : WLs
    {
        public override void Ug(WWY connection)
        {
            k(connection, Wie.j());
        }
    }
    internal class Wiu : LP
    {
        public string Uy()
        {
            string text = "";
            return text;
        }
        public void Ug(WWY connection)
        {
            // The dispatchers here share one pattern: WiR.e gives the table for the connection,
            // and WiR.f gives its kind. Only listed kinds get a handler; here that is kind 2
            // alone, and any other kind returns without doing anything.
            DW table = WiR.e(connection);
            LP handler = null;
            int kind = WiR.f(table);
            if (kind == 2)
            {
                handler = new WkD();
            }
            if (handler != null)
            {
                handler.Ug(connection);
            }
        }
    }
    internal class WiO : LP
    {
        public string Uy()
        {
            string text = "";
            return text;
        }
        public void Ug(WWY connection)
        {
            DW table = WiR.e(connection);
            LP handler = null;
            int kind = WiR.f(table);
            // Kinds 0 to 3 each map to their own handler; any other value leaves handler null and
            // the call does nothing.
            switch (kind)
            {
                case 0:
                    handler = new AYv();
                    break;
                case 1:
                    handler = new WkY();
                    break;
                case 2:
                    handler = new WkN();
                    break;
                case 3:
                    handler = new WzQ();
                    break;
            }
            if (handler != null)
            {
                handler.Ug(connection);
            }
        }
    }
    internal class Wiv : LP
    {
        public string Uy()
        {
            string text = "";
            return text;
        }
        public void Ug(WWY connection)
        {
            DW table = WiR.e(connection);
            string schema = WiR.s(table);
            // When sR.TV holds for the schema, only a kind-3 table goes on to WzO; otherwise the
            // table's catalog and schema names are written as one row.
            if (sR.TV(schema))
            {
                if (WiR.f(table) != 3)
                {
                    return;
                }
                LP handler = new WzO();
                handler.Ug(connection);
                return;
            }
            // The catalog comes from table.yz() and the schema from WiR.s; XU ends the row.
            connection.tN("BaseCatalogName", table.yz());
            connection.tN("BaseSchemaName", schema);
            connection.XU();
        }
    }
    internal class WiP : LP
    {
        public string Uy()
        {
            string text = "";
            return text;
        }
        public void Ug(WWY connection)
        {
            DW table = WiR.e(connection);
            LP handler = null;
            int kind = WiR.f(table);
            switch (kind)
            {
                case 0:
                    handler = new AYg();
                    break;
                case 1:
                    handler = new WkA();
                    break;
                case 2:
                    handler = new Wki();
                    break;
                case 3:
                    handler = new Wzv();
                    break;
            }
            if (handler != null)
            {
                handler.Ug(connection);
            }
        }
    }

    internal class WiD : WHx
    {
        /// <summary>
        /// Fills the OAuth request from the connection settings "client_id", "client_secret" and
        /// "refresh_token", with version "2.0"; id then hands the same request to Wit.L.
        /// </summary>
        public override void il(WWY connection, WNe oauth)
        {
            oauth.x("2.0");
            oauth.ex(false);
            oauth.ec(connection.dd("client_id"));
            oauth.ee(connection.dd("client_secret"));
            oauth.ST(connection.dd("refresh_token"));
            oauth.e(Wit.Y(connection));
        }
        public override void id(WWY connection, WNe oauth)
        {
            Wit.L(connection, oauth);
        }
    }
    /// <summary>
    /// Expands a row whose columns hold several values into one output row per combination of
    /// positions across named groups of columns. Input rows are numbered with rowNumber, and the
    /// rows made from one input carry a running index.
    /// </summary>
    internal class Wij
    {
        /// <summary>
        /// Group names in the order L first saw them; this order decides which group varies slowest
        /// during expansion.
        /// </summary>
        private RCR<string> arrayNames = new RCR<string>();
        /// <summary>
        /// Column names per group, filled by L; a column may be added to a group more than once.
        /// </summary>
        private xjF<string, RCR<string>> columnsByArray = new xjF<string, RCR<string>>();
        /// <summary>
        /// Upper bound on the rows one input row may produce; a product equal to it already throws.
        /// </summary>
        private int expandLimit;
        private int rowNumber;
        /// <summary>
        /// Current value position per group, like the digits of a counter; allocated on the first
        /// multi-group call with one slot per group.
        /// </summary>
        private int[] positions;
        /// <summary>
        /// Number of positions per group for the current input row, at least 1 each.
        /// </summary>
        private int[] counts;
        private string rowNumberColumn;
        private string rowIndexColumn;
        public Wij(string rowNumberColumn, string rowIndexColumn, int expandLimit)
        {
            // Numbering starts at 1 and rises by one per call to Y, however many rows that call
            // emits.
            rowNumber = 1;
            this.rowNumberColumn = rowNumberColumn;
            this.rowIndexColumn = rowIndexColumn;
            this.expandLimit = expandLimit;
        }
        /// <summary>
        /// Adds descriptors for RowNumber and RowIndex, both integer key columns, in that order;
        /// WkY adds them before the report columns.
        /// </summary>
        public static void s(WWY connection, RCR<WFQ> columns)
        {
            WFQ column = connection.Xb();
            column.tH("ColumnName", "RowNumber");
            column.tH("DataTypeName", "integer");
            column.tH("IsKey", "true");
            columns.Add(column);
            column = connection.Xb();
            column.tH("ColumnName", "RowIndex");
            column.tH("DataTypeName", "integer");
            column.tH("IsKey", "true");
            columns.Add(column);
        }
        /// <summary>
        /// Registers a column under a group; the first column for a new name also appends that name
        /// to arrayNames.
        /// </summary>
        public void L(string column, string arrayName)
        {
            if (!columnsByArray.ContainsKey(arrayName))
            {
                arrayNames.Add(arrayName);
                columnsByArray.j(arrayName, new RCR<string>());
            }
            columnsByArray.Y(arrayName).Add(column);
        }
        /// <summary>
        /// With datarows null, each output row is ended with row.XU(); otherwise row.Xy() is given
        /// to datarows.pA. A row with no groups gets rowIndex "1" and is emitted once.
        /// </summary>
        public void Y(WWY row, zL datarows)
        {
            if (arrayNames.iU() == 0)
            {
                if (rowNumberColumn != null)
                {
                    row.tN(rowNumberColumn, string.Concat(rowNumber));
                }
                if (rowIndexColumn != null)
                {
                    row.tN(rowIndexColumn, "1");
                }
                if (datarows == null)
                {
                    row.XU();
                }
                else
                {
                    datarows.pA(row.Xy());
                }
                rowNumber++;
                return;
            }
            // original is filled from row.Xy() before any column changes, and every output row is
            // refilled from it, so values written for one combination never carry into the next.
            WFQ original = row.Xb();
            original.Wt(row.Xy().Xr());
            sR.KX(row.Xy(), original, false);
            if (positions == null)
            {
                positions = new int[arrayNames.iU()];
                counts = new int[arrayNames.iU()];
            }
            // total is the product of the group sizes: groups of sizes 3 and 2 give 6 rows. A long
            // holds products beyond int range for the limit check.
            long total = 1L;
            for (int i = 0; i < positions.Length; i++)
            {
                positions[i] = 0;
                string arrayName = arrayNames.tX(i);
                // A group's size is the largest WJ result among its columns, with 1 as the floor,
                // so a group where WJ gives 0 for every column still yields one row.
                int maxCount = 1;
                WMi<string> columns = columnsByArray.Y(arrayName).T();
                try
                {
                    while (columns.MoveNext())
                    {
                        string column = columns.get_Current();
                        maxCount = Math.Max(maxCount, original.WJ(column));
                    }
                }
                finally
                {
                    if (columns != null)
                    {
                        ((IDisposable)columns).Dispose();
                    }
                }
                total *= (long)maxCount;
                counts[i] = maxCount;
            }
            // With a limit of 5 and sizes 3 and 2, total 6 throws through WiL.n before any row is
            // emitted.
            if (total >= expandLimit)
            {
                string text = "ExpandMultiValues would generate {0} rows, exceeding the ExpandMultiValueLimit of {1}. Review the documentation for these properties and simplify the query if possible.";
                string[] args = new string[2];
                args[0] = string.Concat(total);
                args[1] = string.Concat((object)expandLimit);
                throw WiL.n(text, args);
            }
            // Each pass writes one combination; positions start at 0 because the size loop reset
            // them.
            bool done = false;
            int rowIndex = 1;
            while (!done)
            {
                row.Xy().Wt(original.Xr());
                sR.KX(original, row.Xy(), false);
                for (int i = 0; i < positions.Length; i++)
                {
                    string arrayName = arrayNames.tX(i);
                    int position = positions[i];
                    WMi<string> columns = columnsByArray.Y(arrayName).T();
                    try
                    {
                        while (columns.MoveNext())
                        {
                            string column = columns.get_Current();
                            // Columns in one group can hold different numbers of values; when a
                            // column has no value at the current position it is set to null
                            // instead of a value.
                            if (original.WJ(column) > position)
                            {
                                row.tN(column, original.tF(column, position));
                            }
                            else
                            {
                                row.tN(column, null);
                            }
                        }
                    }
                    finally
                    {
                        if (columns != null)
                        {
                            ((IDisposable)columns).Dispose();
                        }
                    }
                }
                // All rows from one input share rowNumber, while rowIndex counts 1, 2, 3 and so on
                // within it.
                if (rowNumberColumn != null)
                {
                    row.tN(rowNumberColumn, string.Concat(rowNumber));
                }
                if (rowIndexColumn != null)
                {
                    row.tN(rowIndexColumn, string.Concat(rowIndex));
                    rowIndex++;
                }
                if (datarows == null)
                {
                    row.XU();
                }
                else
                {
                    datarows.pA(row.Xy());
                }
                // Advances positions like an odometer, with the last group fastest. With sizes [3,
                // 2] the order is (0,0), (0,1), (1,0), (1,1), (2,0), (2,1). After that, slot 1
                // wraps to 0 and slot 0 cannot reach 3, so done stops the loop after exactly 6
                // rows.
                int index = positions.Length - 1;
                while (index >= 0)
                {
                    int next = positions[index] + 1;
                    if (next < counts[index])
                    {
                        positions[index] = next;
                        break;
                    }
                    // Overflow of the first slot ends the expansion; its leftover value is reset
                    // at the start of the next call.
                    if (index == 0)
                    {
                        done = true;
                    }
                    else
                    {
                        positions[index] = 0;
                    }
                    index--;
                }
            }
            // Incremented once after all combinations, so the next input row gets the next number.
            rowNumber++;
        }
    }
    internal class WiB : LP
    {
        public string Uy()
        {
            string text = "";
            return text;
        }
        public void Ug(WWY connection)
        {
            DW table = WiR.e(connection);
            LP handler = null;
            int kind = WiR.f(table);
            switch (kind)
            {
                case 0:
                    handler = new AYi();
                    break;
                case 1:
                    handler = new WkC();
                    break;
                case 2:
                    handler = new Wzt();
                    break;
                case 3:
                    handler = new WzD();
                    break;
            }
            if (handler != null)
            {
                handler.Ug(connection);
            }
        }
    }
    internal class Wig : LP
    {
        public string Uy()
        {
            string text = "";
            return text;
        }
        public void Ug(WWY connection)
        {
            DW table = WiR.e(connection);
            LP handler = null;
            int kind = WiR.f(table);
            switch (kind)
            {
                case 0:
                    handler = new AYk();
                    break;
                case 1:
                    handler = new WkQ();
                    break;
                case 2:
                    handler = new WzM();
                    break;
                case 3:
                    handler = new Wzk();
                    break;
            }
            if (handler != null)
            {
                handler.Ug(connection);
            }
        }
    }
    internal class WiH : LP
    {
        public string Uy()
        {
            string text = "";
            return text;
        }
        public void Ug(WWY connection)
        {
            DW table = WiR.e(connection);
            LP handler = null;
            int kind = WiR.f(table);
            if (kind == 2)
            {
                handler = new Wze();
            }
            if (handler != null)
            {
                handler.Ug(connection);
            }
        }
    }
    internal class WiN
    {
        public static bool t = false;
        public static bool b = false;
        public static bool D = false;
        public static bool V = true;
        public static bool E = true;
        public static bool M = false;
        public static bool n = false;
    }
    internal class WiL
    {
        /// <summary>
        /// Builds a Mu with the same source tag as the other errors here: with no args the message
        /// is used as is, otherwise message and args are passed to sR.kk.
        /// </summary>
        public static Mu n(string message, params string[] args)
        {
            Mu result;
            if (args.Length == 0)
            {
                result = new Mu("Workday", message);
            }
            else
            {
                result = new Mu("Workday", sR.kk(message, args));
            }
            return result;
        }
        /// <summary>
        /// Wraps an exception in a Mu, keeping it as the inner exception and taking the text from
        /// sR.lY.
        /// </summary>
        public static Mu V(Exception exception)
        {
            Mu result = new Mu("Workday", sR.lY(exception), exception);
            return result;
        }
    }
    /// <summary>
    /// Base for classes that check the filter nodes of a query against one table. Subclasses supply
    /// Md, which gates every filter on a column, and Ml, whose result Ap turns into an xij.
    /// </summary>
    internal abstract class Wii : RxY
    {
        /// <summary>
        /// Schema used when the query's table reference names none.
        /// </summary>
        private string defaultSchema;
        private xWP tableInfo;
        private iF columnInfo;
        /// <summary>
        /// S, T and J are set by pt at the start of each query and read by subclasses.
        /// </summary>
        protected internal RzP S;
        protected internal Rzk T;
        protected internal bool J;
        protected internal abstract int Ml(xxY column);
        protected internal abstract bool Md(xxY column);
        public Wii(string defaultSchema)
        {
            this.defaultSchema = defaultSchema;
        }

        /// <summary>
        /// Stores the query and its table before asking qS, so an override of qS can read S, T and
        /// J; a non-null result from qS replaces the base result.
        /// </summary>
        protected internal override RxR pt(RzP query)
        {
            S = query;
            T = query.cp();
            J = WiR.h(bqv);
            RxR custom = qS();
            RxR result;
            if (custom != null)
            {
                result = custom;
            }
            else
            {
                result = base.pt(query);
            }
            return result;
        }
        /// <summary>
        /// Maps the column's Ml result to an xij: 1 gives kind eP with 1, and a larger count gives
        /// kind KU with that count. A result of 0, a negative value or any exception gives null.
        /// </summary>
        protected internal override object Ap(Rij condition, Rzk table, string columnName)
        {
            object result;
            try
            {
                iF columns = e();
                int count = Ml(columns.Y(columnName));
                if (count == 1)
                {
                    result = new xij(xij.Bv.eP, 1);
                    return result;
                }
                if (count > 1)
                {
                    result = new xij(xij.Bv.KU, count);
                    return result;
                }
            }
            catch (Exception)
            {
            }
            result = null;
            return result;
        }
        /// <summary>
        /// The default hook returns null, which makes pt fall back to the base class.
        /// </summary>
        protected internal virtual RxR qS()
        {
            RxR result = null;
            return result;
        }
        /// <summary>
        /// Returns false for nodes it marks through P with (xWR)2 and true for nodes it leaves
        /// alone; lookups that throw count as true rather than failing the call.
        /// </summary>
        protected internal override bool pr(RLN node)
        {
            bool result;
            if (node is RiP)
            {
                RiP logical = (RiP)node;
                bool supported = true;
                // Only operator value 1 passes; any other value is marked, but the base check
                // still runs on the node.
                if (logical.k() != (RkB)1)
                {
                    P(logical, (xWR)2);
                    supported = false;
                }
                result = (base.pr(node) && supported);
            }
            else
            {
                // The node is rejected, but its inner node from G() is still walked so comparisons
                // inside it get marked too; that walk's result is ignored.
                if (node is Rig)
                {
                    P(node, (xWR)2);
                    pr(((Rig)node).G());
                    result = false;
                }
                else
                {
                    if (node is RiD)
                    {
                        P(node, (xWR)2);
                        result = false;
                    }
                    else
                    {
                        // A predicate with a column on the left never returns true unless the
                        // column lookup throws. If Md refuses the column the whole node is marked;
                        // otherwise only the right side from n() is marked, and either way the
                        // result is false.
                        if (node is RiB)
                        {
                            RiB predicate = (RiB)node;
                            if (!(predicate.f() is Rkt))
                            {
                                P(node, (xWR)2);
                                result = false;
                            }
                            else
                            {
                                Rkt column = (Rkt)predicate.f();
                                try
                                {
                                    xxY info = e().Y(column.T());
                                    if (!Md(info))
                                    {
                                        P(node, (xWR)2);
                                        result = false;
                                        return result;
                                    }
                                }
                                catch (Exception)
                                {
                                    result = true;
                                    return result;
                                }
                                P(predicate.n(), (xWR)2);
                                result = false;
                            }
                        }
                        else
                        {
                            if (node is Rij)
                            {
                                try
                                {
                                    result = P((Rij)node);
                                }
                                catch (Exception)
                                {
                                    result = true;
                                }
                            }
                            else
                            {
                                result = true;
                            }
                        }
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Accepts a comparison with a column on either side and, on the other side, an xYQ or an
        /// RkA. A column against an xYQ passes only for operator values 1 or 8. A column against an
        /// RkA passes only for operator 12 and only if every item is an xYQ. Each refusal marks the
        /// comparison and returns false.
        /// </summary>
        protected internal bool P(Rij comparison)
        {
            Rkt column;
            RLN value;
            if (comparison.f() is Rkt)
            {
                column = (Rkt)comparison.f();
                value = comparison.n();
            }
            else if (comparison.n() is Rkt)
            {
                column = (Rkt)comparison.n();
                value = comparison.f();
            }
            else
            {
                P(comparison, (xWR)2);
                return false;
            }
            // Md decides for the column before the value side is looked at.
            xxY info = e().Y(column.T());
            if (!Md(info))
            {
                P(comparison, (xWR)2);
                return false;
            }
            if (value is RkA)
            {
                if (comparison.k() != (RNN)12)
                {
                    P(comparison, (xWR)2);
                    return false;
                }
                RLN[] items = ((RkA)value).P();
                for (int i = 0; i < items.Length; i++)
                {
                    RLN item = items[i];
                    if (!(item is xYQ))
                    {
                        P(comparison, (xWR)2);
                        return false;
                    }
                }
            }
            else
            {
                if (value is xYQ)
                {
                    RNN op = comparison.k();
                    bool supported = op == (RNN)1 || op == (RNN)8;
                    if (!supported)
                    {
                        P(comparison, (xWR)2);
                        return false;
                    }
                }
                else
                {
                    P(comparison, (xWR)2);
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Returns null when no table is set. Otherwise it looks the table up once via Hk.M and
        /// caches it, with catalog and schema chosen through sR.RL from the query's values and from
        /// bqv.yz() or defaultSchema.
        /// </summary>
        protected internal xWP k()
        {
            xWP result;
            if (T == null)
            {
                result = null;
                return result;
            }
            if (tableInfo == null)
            {
                string catalog = sR.RL(T.I(), bqv.yz());
                string schema = sR.RL(T.k(), defaultSchema);
                tableInfo = Hk.M(bqv, catalog, schema, T.G(), true, true);
            }
            result = tableInfo;
            return result;
        }
        /// <summary>
        /// Column details are fetched once from bqv.gc and cached in columnInfo; this needs pt to
        /// have set T first.
        /// </summary>
        protected internal iF e()
        {
            if (columnInfo == null)
            {
                string catalog = sR.RL(T.I(), bqv.yz());
                string schema = sR.RL(T.k(), defaultSchema);
                columnInfo = new iF(bqv.gc(catalog, schema, T.G()));
            }
            return columnInfo;
        }
    }
    /// <summary>
    /// Row sink for report entries: the constructor passes itself to V, U sees element starts, and
    /// vX writes each row with its numbering and fixed values.
    /// </summary>
    internal class Wik : tv, FY
    {
        private int rowNumber;
        private int rowIndex;
        /// <summary>
        /// When false, neither counter changes and no RowNumber or RowIndex values are written.
        /// </summary>
        private bool numberRows;
        /// <summary>
        /// Alternating names and values written into every row.
        /// </summary>
        private string[] fixedValues;
        public Wik(WWY connection, bool numberRows, string[] fixedValues) : base(connection)
        {
            this.numberRows = numberRows;
            this.fixedValues = fixedValues;
            V(this);
        }
        public override void U(string localName, string prefix, string namespaceUri, bool isEmpty)
        {
            // Each element start matching "/Report_Data/Report_Entry" raises the number and resets
            // the index, so rows from one entry share RowNumber and count RowIndex from 1.
            if (numberRows && base.N.L("/Report_Data/Report_Entry"))
            {
                rowNumber++;
                rowIndex = 0;
            }
            base.U(localName, prefix, namespaceUri, isEmpty);
        }
        public void vX(WWY row)
        {
            if (numberRows)
            {
                rowIndex++;
                row.tN("RowNumber", string.Concat(rowNumber));
                row.tN("RowIndex", string.Concat(rowIndex));
            }
            // Pairs are read two at a time, so ["A","1","B","2"] writes A=1 and B=2; a lone
            // trailing name is skipped.
            for (int i = 0; i + 1 < fixedValues.Length; i += 2)
            {
                row.tN(fixedValues[i], fixedValues[i + 1]);
            }
            row.XU();
        }
    }
    /// <summary>
    /// Shared base for report handlers: builds bearer requests and pages rows through N, whose
    /// state is kept in a store so later pages reuse it.
    /// </summary>
    internal class Wiz : WBC
    {
        protected internal WFO N;
        /// <summary>
        /// Fails before building anything if sR.TV holds for the "token" value. With schemaOnly the
        /// URL gets "?xsd"; otherwise parameters are joined after "?" with "&amp;", so url R and
        /// ["a=1","b=2"] give "R?a=1&amp;b=2", and no parameters leave url unchanged.
        /// </summary>
        protected internal WL k(string url, bool schemaOnly, RCR<string> parameters)
        {
            string token = dmz.Wy("token");
            if (sR.TV(token))
            {
                throw WiL.n("AuthScheme=OAuth but no OAuth credentials found. Please set InitiateOAuth=GETANDREFRESH or provide an OAuthAccessToken.");
            }
            WL request = new WL(dmz, o.JA());
            request.B("Bearer " + token);
            if (schemaOnly)
            {
                request.yO(url + "?xsd");
                return request;
            }
            if (parameters != null && parameters.iU() != 0)
            {
                Wee query = new Wee(url);
                query.WF("?");
                int count = 0;
                WMi<string> enumerator = parameters.T();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        string parameter = enumerator.get_Current();
                        if (count > 0)
                        {
                            query.WF("&");
                        }
                        count++;
                        query.WF(parameter);
                    }
                }
                finally
                {
                    if (enumerator != null)
                    {
                        ((IDisposable)enumerator).Dispose();
                    }
                }
                request.yO(query.ToString());
                return request;
            }
            request.yO(url);
            return request;
        }
        /// <summary>
        /// The report endpoint is the i value, the fixed path "/ccx/service/customreport2/" and
        /// dne, joined in that order.
        /// </summary>
        protected internal string Y()
        {
            string text = i + "/ccx/service/customreport2/" + dne;
            return text;
        }
        /// <summary>
        /// Puts the iterator id from Hk.It into dmz under "iteratorid", and takes N from the state
        /// store when it already holds a state for that id. Call this before V(LP), which reads
        /// that key.
        /// </summary>
        protected internal void V()
        {
            RCA stateStore = (RCA)dmy.dH("statestore");
            string iteratorId = Hk.It(dmy, dmz);
            dmz.tH("iteratorid", iteratorId);
            Res state = (Res)stateStore.tv(iteratorId);
            if (state != null)
            {
                N = state.r;
            }
        }
        protected internal void V(LP handler)
        {
            // With pageSize 500, N.Wl receives 2500; Timeout is read through sR.Rm with 60 as its
            // second argument.
            int pageSize = o.Av("PageSize", 500);
            int timeout = sR.Rm(dmz.Wy("Timeout"), 60);
            N = dmy.tb(handler, dmz);
            N.Wd(1);
            N.WW(timeout);
            N.Wl(pageSize * 5);
            // The new N is saved under the same iterator id so a later call through V() picks it
            // up.
            RCA stateStore = (RCA)dmy.dH("statestore");
            Res state = new Res();
            state.r = N;
            stateStore.yM(dmz.Wy("iteratorid"), state);
        }
        /// <summary>
        /// Pulls at most pageSize rows through N.WO while N.Xl() holds. It reports page + 1 to the
        /// page provider only when a row was pushed, so page 0 announces "1".
        /// </summary>
        protected internal void C(int page)
        {
            RxH pageProvider = (RxH)dmy.dH("pageprovider");
            int pageSize = o.Av("PageSize", 500);
            int pushed = 0;
            while (pushed < pageSize && N.Xl())
            {
                try
                {
                    N.WO(dmy);
                }
                catch (Exception ex)
                {
                    // A CC or eg error on page 0 calls w() and rethrows unchanged; on later pages
                    // it becomes a Mu saying rows were already pushed.
                    if ((ex is CC || ex is eg))
                    {
                        if (page == 0)
                        {
                            w();
                            throw;
                        }
                        throw WiL.n("Received error and cannot retry since rows have been pushed: {0}", new string[]
                        {
                                sR.lY(ex)
                        });
                    }
                    throw;
                }
                pushed++;
            }
            if (pushed > 0)
            {
                pageProvider.gl(string.Concat(page + 1));
            }
        }
        /// <summary>
        /// Passes straight on to N.XX(); C calls it when page 0 fails.
        /// </summary>
        protected internal void w()
        {
            N.XX();
        }
    }
    /// <summary>
    /// Describes a report as columns: finds the report row named by TableName, fetches its schema,
    /// and writes one uniquely named column row per collected column.
    /// </summary>
    internal class WkY : Wiz, LP
    {
        private bool expandValues;
        private bool addRowColumns;
        private RCR<WFQ> columns;
        private xjF<string, ARt> types;
        public void Ug(WWY connection)
        {
            // dmy must be set here because AddPromptColumns and WkW use it.
            XW(connection);
            dmy = connection;
            string tableName = connection.dd("TableName");
            expandValues = WiR.B(o);
            addRowColumns = WiR.L(o);
            xWP[] reports;
            try
            {
                reports = o.gK(null, "Reports", tableName);
            }
            catch (Exception ex)
            {
                throw WiL.V(ex);
            }
            // An unknown name stops with an error that includes the name; with several matches
            // only the first is used.
            if (reports.Length == 0)
            {
                throw WiL.n("No report found with the name: {0}.", new string[]
                {
                    tableName
                });
            }
            string reportUrl = reports[0].KO("other:ReportURL");
            if (sR.TV(reportUrl))
            {
                throw WiL.n("Report view [{0}] did not set a report URL.", new string[]
                {
                    tableName
                });
            }
            string prefix = reports[0].KO("other:ReportURN");
            // The schema request comes from k with schemaOnly true, so the URL ends in "?xsd";
            // fetch.s() runs in finally whatever the outcome.
            WL request = k(reportUrl, true, null);
            WF fetch = new WF(request);
            WH reader = new WH();
            string schema;
            try
            {
                try
                {
                    schema = reader.a(fetch);
                }
                catch (Exception ex)
                {
                    string message = sR.RL(reader.I(), sR.lY(ex));
                    // A "not found" message is logged as a report that exists but cannot be read.
                    // Instead of failing, one placeholder column "error_reading_report" is written
                    // for it and the method returns, while other errors are rethrown as Mu.
                    if (message.Contains("not found"))
                    {
                        MC logger = o.JA();
                        if (logger != null)
                        {
                            logger.i(2, eu.ea, sR.kk("Error reading report [{0}] with namespace {1}. Workday says this report exists but it is inaccessible.", new string[]
                            {
                                tableName,
                                prefix
                            }), new object[0]);
                        }
                        connection.tN("ColumnName", "error_reading_report");
                        connection.tN("DataTypeName", "string");
                        connection.tN("TableName", reports[0].Q());
                        connection.tN("BaseSchemaName", reports[0].n());
                        connection.tN("BaseCatalogName", reports[0].f());
                        connection.XU();
                        return;
                    }
                    throw new Mu("Workday", message, ex);
                }
            }
            finally
            {
                fetch.s();
            }
            // The schema is parsed with a Wkx resolver that answers every namespace with the
            // report's prefix, so types are looked up as that prefix plus ":Report_EntryType" and
            // ":Report_ParametersType".
            ARP parsedTypes = new ARP();
            Wkx resolver = new Wkx(prefix);
            ARs schemaReader = new ARs(o.JA(), resolver, parsedTypes);
            schemaReader.e(schema, prefix);
            columns = new RCR<WFQ>();
            if (addRowColumns)
            {
                Wij.s(connection, columns);
            }
            types = parsedTypes.k(prefix).s();
            ARM entryType = (ARM)types.Y(prefix + ":Report_EntryType");
            // columns is shared with WkW, so anything added there lands after RowNumber and
            // RowIndex when those are on.
            WkW entryReader = new WkW(dmy, types, columns);
            entryReader.e(expandValues);
            entryReader.f(addRowColumns);
            entryReader.T(entryType);
            ARM parametersType = (ARM)types.Y(prefix + ":Report_ParametersType");
            AddPromptColumns(parametersType);
            // WBC.I with usedNames gives each column a name unused so far in this report; each
            // column's fields go to connection.Xy() through sR.KX before table, schema and catalog
            // are set.
            xjF<string, string> usedNames = new xjF<string, string>();
            WMi<WFQ> enumerator = columns.T();
            try
            {
                while (enumerator.MoveNext())
                {
                    WFQ column = enumerator.get_Current();
                    string columnName = WBC.I(usedNames, column.Wy("ColumnName"));
                    sR.KX(column, connection.Xy(), false);
                    connection.tN("ColumnName", columnName);
                    connection.tN("TableName", reports[0].Q());
                    connection.tN("BaseSchemaName", reports[0].n());
                    connection.tN("BaseCatalogName", reports[0].f());
                    connection.XU();
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    ((IDisposable)enumerator).Dispose();
                }
            }
        }
        /// <summary>
        /// Adds one "&lt;name&gt;_Prompt" column per report parameter. For W "Start_Date" and y
        /// "date", the column is "Start_Date_Prompt" with type and PromptType "date". A y ending in
        /// "ObjectType" instead gives a string column, whose PromptType is "multipleid" when sR.Rj
        /// holds for parameter.a and "unbounded", and "singleid" otherwise. PromptOptional is
        /// "true" when sR.Rj holds for parameter.h and "0".
        /// </summary>
        private void AddPromptColumns(ARM parametersType)
        {
            foreach (ARt parameter in parametersType.k)
            {
                bool isObject = !sR.TV(parameter.y) && parameter.y.EndsWith("ObjectType");
                bool isMultiple = sR.Rj(parameter.a, "unbounded");
                bool isOptional = sR.Rj(parameter.h, "0");
                WFQ column = dmy.Xb();
                column.tH("ColumnName", parameter.W + "_Prompt");
                column.tH("Description", "Pseudo-column used to provide values to the " + parameter.W + " prompt");
                column.tH("other:PromptName", parameter.W);
                column.tH("other:PromptOptional", isOptional ? "true" : "false");
                if (isObject)
                {
                    column.tH("DataTypeName", "string");
                    column.tH("other:PromptType", isMultiple ? "multipleid" : "singleid");
                }
                else
                {
                    column.tH("DataTypeName", parameter.y);
                    column.tH("other:PromptType", parameter.y);
                }
                columns.Add(column);
            }
        }
        public string Uy()
        {
            string result = null;
            return result;
        }
    }
    /// <summary>
    /// Namespace resolver that answers every namespace with the report prefix and gives fixed
    /// answers elsewhere: 0, null, false, and an MX that ignores the exception.
    /// </summary>
    internal sealed class Wkx : WkR
    {
        private readonly string prefix;
        public Wkx(string prefix)
        {
            this.prefix = prefix;
        }
        public string MW(string namespaceUri)
        {
            string result = prefix;
            return result;
        }
        public string FN()
        {
            string result = prefix;
            return result;
        }
        public int qz()
        {
            int result = 0;
            return result;
        }
        public string Fv()
        {
            string result = null;
            return result;
        }
        public string Fg()
        {
            string result = null;
            return result;
        }
        public WL FA()
        {
            WL result = null;
            return result;
        }
        public void MX(Exception exception)
        {
        }
        public bool Fy()
        {
            bool result = false;
            return result;
        }
    }
}

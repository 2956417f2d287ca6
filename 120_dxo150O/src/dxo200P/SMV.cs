/*
 * Turns a parsed WHERE tree into filter expression text and records whether rows still need
 * filtering on the client. Some comparisons are handed to an Rcx through xI as keyed values
 * instead of text. Y is the entry point: BuildFilter walks the tree and tries the
 * ApplyModifiedFilter, ApplyPaymentsOnlyFilter and ApplyOffsetFilter helpers before writing text,
 * with BuildStringComparison and FormatDateTime formatting literals. The needsClientFilter, hasOr
 * and skipServerFilter flags are shared by the walk and are only ever set to true. The static o
 * and FindColumnValue separately pull a single equality value for one column out of a statement.
 */
namespace dxo200P
{
    using System;

    internal class SMv : wy
    {
        private bool supportEnhancedSql = true;
        private bool serverSideOnly = true;
        /// <summary>
        /// Table:column pairs that always raise needsClientFilter; BuildFilter passes an Equal on
        /// one of them to the Rcx as &lt;path&gt;Value rather than writing text.
        /// </summary>
        private static readonly string[] clientFilteredKeys = new string[] { "Invoices:InvoiceNumber", "Invoices:ContactId", "Invoices:Status", "Invoices:InvoiceId", "Contacts:ContactId", "PurchaseOrders:Status", "PurchaseOrders:Date", "Assets:AssetStatus", "Quotes:ContactId", "Quotes:Status" };
        private bool needsClientFilter = false;
        private bool hasOr = false;
        private bool skipServerFilter = false;
        private bool convertToGmt = false;

        /// <summary>
        /// True after Y only when the last walk raised neither needsClientFilter nor
        /// skipServerFilter.
        /// </summary>
        public bool B() =>
            this.serverSideOnly;

        public bool J() =>
            this.hasOr;

        public void X(bool a)
        {
            this.supportEnhancedSql = a;
        }

        public void o(bool a)
        {
            this.convertToGmt = a;
        }

        /// <summary>
        /// Returns the value for column c: from the matching entry of a's column-value list when a
        /// is an OaD, otherwise from the WHERE tree via FindColumnValue. A null literal, no match
        /// and an ambiguous result all come back as null.
        /// </summary>
        public static string o(OxS a, string c)
        {
            string str = null;
            if (a is OaD)
            {
                Oxl<OxP> enumerator = a.ye().X();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        OxP current = enumerator.get_Current();
                        if (Fe.hW(current.s(), c))
                        {
                            OGc value = current.GS().GO();
                            str = (value.f() == OGl.Null) ? null : value.Y("");
                            break;
                        }
                    }
                }
                finally
                {
                    if (enumerator != null)
                    {
                        enumerator.Dispose();
                    }
                }
            }
            else
            {
                str = FindColumnValue(a.yb(), c);
            }
            // FindColumnValue returns "" when the column is used without a single equality, so ""
            // is folded into null here, together with empty literal text.
            if ((str == null) || str.Equals(""))
            {
                return null;
            }
            return str;
        }

        /// <summary>
        /// Returns the literal from an equality on column c, "" when c appears in any other form,
        /// and null when c is absent. Under AND, one side's value wins if the other is null, and
        /// two hits give "", even Status = 'A' AND Status = 'A'. Under OR, any hit gives "".
        /// </summary>
        private static string FindColumnValue(OxU a, string c)
        {
            if (a == null)
            {
                return null;
            }
            if (a is OxT)
            {
                OxT logical = (OxT) a;
                string left = FindColumnValue(logical.X(), c);
                string right = FindColumnValue(logical.L(), c);
                if (logical.V() == Oak.And)
                {
                    if (left == null)
                    {
                        return right;
                    }
                    if (right == null)
                    {
                        return left;
                    }
                    return "";
                }
                if ((left == null) && (right == null))
                {
                    return null;
                }
                return "";
            }
            if (!(a is OxZ))
            {
                return null;
            }
            OxZ comparison = (OxZ) a;
            OxU leftOperand = comparison.C();
            OxU rightOperand = comparison.g();
            Oac column = null;
            OxU operand = null;
            if (leftOperand is Oac)
            {
                column = (Oac) leftOperand;
                operand = rightOperand;
            }
            else
            {
                if (!(rightOperand is Oac))
                {
                    return null;
                }
                column = (Oac) rightOperand;
                operand = leftOperand;
            }
            string str2 = column.s();
            bool flag2 = Fe.hW(str2, c);
            bool isLiteral = operand.Gj();
            // c = 5 returns the operand's GO().Y("") text; c > 5, or an operand whose Gj() is
            // false, returns "".
            if (flag2 && isLiteral && (comparison.i() == OFF.Equal))
            {
                return operand.GO().Y("");
            }
            if (flag2)
            {
                return "";
            }
            return null;
        }

        /// <summary>
        /// Walks a's WHERE tree with a.L() as the table name, writing text into one RDM and keyed
        /// values into d. If an OR is present and any part needed the client, the result is ""
        /// rather than partial text, or vx without supportEnhancedSql. An OR together with a
        /// skipped comparison also gives "". Otherwise the built text is returned even when some
        /// comparisons were left for the client.
        /// </summary>
        public string Y(OxS a, DN c, Rcx d)
        {
            this.serverSideOnly = true;
            RDM rdm = new RDM();
            this.BuildFilter(a.yb(), rdm, c, a.L(), d);
            this.serverSideOnly = !this.needsClientFilter && !this.skipServerFilter;
            if (this.needsClientFilter && this.hasOr)
            {
                if (this.supportEnhancedSql)
                {
                    return "";
                }
                throw new vx("XeroQueryItemImpl", "The Xero API does not support this filter. To perform client side filtering, enable the SupportEnhancedSQL property");
            }
            if (this.skipServerFilter && this.hasOr)
            {
                return "";
            }
            return rdm.ToString();
        }

        /// <summary>
        /// Consumes a comparison on UpdatedDateUTC, ModifiedAfter or CreatedDateUTC as a keyed
        /// value and returns true, so BuildFilter writes no text for it. &gt; and &gt;= qualify for
        /// all three, and Equal only for ModifiedAfter; &lt; returns false and becomes ordinary
        /// text. The key is modifiedafter for Journals and updateddateutc otherwise. CreatedDateUTC
        /// &gt; X on Invoices therefore passes X as updateddateutc and also raises
        /// needsClientFilter, since the key names a different column.
        /// </summary>
        private bool ApplyModifiedFilter(Oac a, OxU c, OFF d, string e, Rcx f)
        {
            string str = a.s();
            bool flag = (Fe.hW(str, "UpdatedDateUTC") || Fe.hW(str, "ModifiedAfter")) || Fe.hW(str, "CreatedDateUTC");
            bool flag2 = ((Fe.hW(str, "ModifiedAfter") && (d == OFF.Equal)) || (d == OFF.GreaterThan)) || (d == OFF.GreaterThanOrEqual);
            OGc gO = c.GO();
            string str2 = (gO.f() == OGl.Null) ? null : gO.Y("");
            // Under an OR, hasOr is already raised, so the comparison is not consumed and stays in
            // the filter text.
            if (flag && !this.hasOr && flag2)
            {
                if (Fe.hW(str, "CreatedDateUTC"))
                {
                    this.needsClientFilter = true;
                }
                if (Fe.hW(e, "Journals"))
                {
                    f.xI("modifiedafter", str2);
                }
                else
                {
                    f.xI("updateddateutc", str2);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Consumes PaymentsOnly = value on Journals as "true" or "false". A null literal, an OR or
        /// any other operator returns false, and BuildFilter then handles the comparison as usual.
        /// </summary>
        private bool ApplyPaymentsOnlyFilter(Oac a, OxU c, OFF d, string e, Rcx f)
        {
            string attributeId = a.s();
            if (!Fe.hW(e, "Journals") || !Fe.hW(attributeId, "PaymentsOnly"))
            {
                return false;
            }
            bool flag = d == OFF.Equal;
            OGc gO = c.GO();
            if (gO.f() == OGl.Null)
            {
                return false;
            }
            string data;
            // This runs before the OR and operator checks, so a value for which gO.J(false) throws
            // raises vx even when the comparison would not be consumed.
            try
            {
                data = gO.J(false) ? "true" : "false";
            }
            catch (Exception exception)
            {
                throw new vx("Xero", "Could not convert PaymentsOnly filter to boolean: " + Fe.aY(exception), exception);
            }
            if (this.hasOr || !flag)
            {
                return false;
            }
            f.xI("PaymentsOnly", data);
            return true;
        }

        /// <summary>
        /// Consumes offset =, &gt; or &gt;= on Journals outside any OR. The value reaches f.xI only
        /// when Fe.Dq(f.lS("offset")) holds, but every qualifying comparison returns true and
        /// writes no text.
        /// </summary>
        private bool ApplyOffsetFilter(Oac a, OxU c, OFF d, string e, Rcx f)
        {
            string attributeId = a.s();
            bool isJournalOffset = Fe.hW(e, "Journals") && Fe.hW(attributeId, "offset");
            bool flag = ((d == OFF.Equal) || (d == OFF.GreaterThan)) || (d == OFF.GreaterThanOrEqual);
            OGc gO = c.GO();
            string data = (gO.f() == OGl.Null) ? null : gO.Y("");
            if (isJournalOffset && !this.hasOr && flag)
            {
                if (Fe.Dq(f.lS("offset")))
                {
                    f.xI("offset", data);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// a is the node, c receives its text, d gives column metadata, e is the table name and f
        /// collects keyed values. Each side of a logical node is built in its own RDM, so a side
        /// that writes nothing drops out along with its connector. For (A = 1) AND (Id = 2), only
        /// the A part is written, inside two pairs of parentheses.
        /// </summary>
        private void BuildFilter(OxU a, RDM c, DN d, string e, Rcx f)
        {
            if (a == null)
            {
                return;
            }
            if (a is OxT)
            {
                OxT logical = (OxT) a;
                // hasOr is raised before the children are visited, so every comparison under an
                // OR, and any visited later, sees it set.
                this.hasOr = this.hasOr || (logical.V() == Oak.Or);
                RDM rdm = new RDM();
                this.BuildFilter(logical.X(), rdm, d, e, f);
                RDM rdm2 = new RDM();
                this.BuildFilter(logical.L(), rdm2, d, e, f);
                if (rdm.C() > 0)
                {
                    c.lb("(").lb(rdm.ToString()).lb(")");
                }
                if ((rdm.C() > 0) && (rdm2.C() > 0))
                {
                    switch (logical.V())
                    {
                        case Oak.And:
                            c.lb(" AND ");
                            break;

                        case Oak.Or:
                            c.lb(" OR ");
                            break;
                    }
                }
                if (rdm2.C() > 0)
                {
                    c.lb("(").lb(rdm2.ToString()).lb(")");
                }
            }
            else if (a is OxZ)
            {
                OxZ comparison = (OxZ) a;
                OxU co = comparison.C();
                OxU g = comparison.g();
                Oac column = null;
                OxU operand = null;
                if (co is Oac)
                {
                    column = (Oac) co;
                    operand = g;
                }
                else
                {
                    if (!(g is Oac))
                    {
                        return;
                    }
                    column = (Oac) g;
                    operand = co;
                }
                // Column-to-column comparisons and non-literal operands are left out of the server
                // filter and set the client flag.
                if ((operand is Oac) || !operand.Gj())
                {
                    this.needsClientFilter = true;
                    return;
                }
                string str = column.s();
                bool flag = false;
                // num is the column's index in d. num2 from d.vl(num) picks how the literal is
                // written below: 0x10 goes through BuildStringComparison, 6 and 5 through
                // FormatDateTime, 3 becomes true/false, and other codes use gO.g().
                int num = d.vG(str);
                int num2 = d.vl(num);
                // A column whose info:Required reads false gets a (path!=null) AND (...) guard
                // around its comparison.
                bool flag3 = Fe.hn(d.RP(num, "info:Required"), false);
                bool flag2 = Fe.hn(d.RP(num, "other:xeroId"), false);
                // The path defaults to the column name. Slashes in other:xPath become dots, so
                // Contact/Name becomes Contact.Name and later takes the dotted-path branch.
                string str2 = Fe.hD(d.RP(num, "other:xPath"), str).Replace("/", ".");
                // Comparisons on Id or on xeroId-flagged columns write no text and are left to the
                // client.
                if (Fe.hW(str, "Id"))
                {
                    this.needsClientFilter = true;
                }
                else if (flag2)
                {
                    this.needsClientFilter = true;
                }
                else
                {
                    if (Fe.hR(clientFilteredKeys, e + ":" + str) >= 0)
                    {
                        this.needsClientFilter = true;
                        flag = true;
                    }
                    if (str2.Contains("LineItems") || str2.Contains("JournalLines"))
                    {
                        this.needsClientFilter = true;
                    }
                    else
                    {
                        OFF op = comparison.i();
                        // The helpers are tried in order, and the first one that returns true ends
                        // handling of this comparison.
                        if ((this.ApplyModifiedFilter(column, operand, op, e, f) || this.ApplyPaymentsOnlyFilter(column, operand, op, e, f)) || this.ApplyOffsetFilter(column, operand, op, e, f))
                        {
                            return;
                        }
                        OGc gO = operand.GO();
                        string str4 = (gO.f() == OGl.Null) ? null : gO.Y("");
                        RDM rdm3 = new RDM();
                        if (!flag3)
                        {
                            rdm3.lb("(").lb(str2).lb("!=null) AND (");
                        }
                        rdm3.lb(str2);
                        bool flag4 = false;
                        switch (op)
                        {
                            case OFF.Equal:
                            case OFF.Is:
                                rdm3.lb("==");
                                break;

                            case OFF.NotEqual:
                            case OFF.IsNot:
                                rdm3.lb("!=");
                                break;

                            case OFF.GreaterThan:
                                rdm3.lb(">");
                                break;

                            case OFF.LessThan:
                                rdm3.lb("<");
                                break;

                            case OFF.GreaterThanOrEqual:
                                rdm3.lb(">=");
                                break;

                            case OFF.LessThanOrEqual:
                                rdm3.lb("<=");
                                break;

                            // Unmapped operators, Like among them, raise needsClientFilter and
                            // write no operator. Only Like gets past the check below, and
                            // BuildStringComparison supplies its operator text.
                            default:
                                this.needsClientFilter = true;
                                flag4 = true;
                                break;
                        }
                        // For clientFilteredKeys columns, an OR or an unmapped operator drops the
                        // comparison, or throws without supportEnhancedSql. Equal is never written
                        // as text: on a 0x10- or 6-coded column it goes to f.xI as <path>Value,
                        // with 6-coded values passed through Fe.BO with yyyy-MM-dd. Invoices
                        // Status = 'X' gives StatusValue. Other mapped operators fall through to
                        // normal text.
                        if (flag)
                        {
                            if (this.hasOr || flag4)
                            {
                                if (!this.supportEnhancedSql)
                                {
                                    throw new vx("XeroQueryItemImpl", "The Xero API does support not this filter. To perform client side filtering, enable the SupportEnhancedSQL property");
                                }
                                return;
                            }
                            if (op == OFF.Equal)
                            {
                                if (num2 == 0x10)
                                {
                                    f.xI(str2 + "Value", str4);
                                }
                                else if (num2 == 6)
                                {
                                    f.xI(str2 + "Value", Fe.BO(str4, "yyyy-MM-dd"));
                                }
                                return;
                            }
                        }
                        if (flag4 && (op != OFF.Like))
                        {
                            return;
                        }
                        // A dotted path writes nothing. It raises skipServerFilter, or throws
                        // without supportEnhancedSql.
                        if (str2.Contains("."))
                        {
                            if (!this.supportEnhancedSql)
                            {
                                throw new vx("XeroQueryItemImpl", "The Xero API does not this filter. To perform client side filtering, enable the SupportEnhancedSQL property");
                            }
                            this.skipServerFilter = true;
                        }
                        else
                        {
                            if (num2 == 0x10)
                            {
                                // Null comes back for a null value, a double-quoted value or a
                                // rejected Like pattern, and then the comparison is skipped on the
                                // server.
                                string str5 = BuildStringComparison(str4, op);
                                if (str5 == null)
                                {
                                    if (!this.supportEnhancedSql)
                                    {
                                        throw new vx("XeroQueryItemImpl", "The Xero API does not this filter. To perform client side filtering, enable the SupportEnhancedSQL property");
                                    }
                                    this.skipServerFilter = true;
                                    return;
                                }
                                rdm3.lb(str5);
                            }
                            else if ((num2 == 6) || (num2 == 5))
                            {
                                rdm3.lb(this.FormatDateTime(str4));
                            }
                            else if (num2 == 3)
                            {
                                bool flag5 = Fe.hn(str4, false);
                                rdm3.lb(flag5 ? "true" : "false");
                            }
                            else
                            {
                                rdm3.lb(gO.g());
                            }
                            if (!flag3)
                            {
                                rdm3.lb(")");
                            }
                            // Only here does a comparison reach c; every earlier return leaves c
                            // unchanged.
                            c.lb("(").lb(rdm3.ToString()).lb(")");
                        }
                    }
                }
            }
            else
            {
                // Node kinds other than OxT and OxZ are left to the client.
                this.needsClientFilter = true;
            }
        }

        /// <summary>
        /// Returns null for a null input, any double quote, or a Like pattern with _, [ or an inner
        /// %. For Like, a leading and trailing % choose .contains, a leading one .endsWith and a
        /// trailing one .startsWith around the text from Fe.fL(a, "%", ""). A pattern with no %
        /// gives =="...", because no operator was written for Like. Other operators just get the
        /// quoted value.
        /// </summary>
        private static string BuildStringComparison(string a, OFF c)
        {
            if ((a == null) || a.Contains("\""))
            {
                return null;
            }
            if (c == OFF.Like)
            {
                bool flag = a.StartsWith("%");
                bool flag2 = a.EndsWith("%");
                // The search starts at index 1, so a leading % is skipped, and the range test
                // excludes a trailing one. In a%c the % sits at index 1, which sets flag3; for a
                // lone % the search finds nothing.
                int num = a.IndexOf("%", 1);
                bool flag3 = (num >= 1) && (num < (a.Length - 1));
                bool flag4 = a.Contains("_") || a.Contains("[");
                a = Fe.fL(a, "%", "");
                if (flag3 || flag4)
                {
                    return null;
                }
                if (flag && flag2)
                {
                    a = ".contains(\"" + a + "\")";
                }
                else if (flag)
                {
                    a = ".endsWith(\"" + a + "\")";
                }
                else if (flag2)
                {
                    a = ".startsWith(\"" + a + "\")";
                }
                else
                {
                    a = "==\"" + a + "\"";
                }
            }
            else
            {
                a = "\"" + a + "\"";
            }
            return a;
        }

        /// <summary>
        /// Parses the literal with vy.T, passing convertToGmt as its second argument, and writes
        /// DateTime.Parse("...") using the yyyy-MM-dd'T'HH:mm:ss.fff'Z' pattern. A vx from parsing
        /// is rethrown naming the literal.
        /// </summary>
        private string FormatDateTime(string a)
        {
            vy vy = null;
            try
            {
                vy = vy.T(a, this.convertToGmt, true);
            }
            catch (vx)
            {
                throw new vx("XeroQueryItemImpl", "Invalid Datetime format specified in WHERE clause (" + a + ")");
            }
            return ("DateTime.Parse(\"" + vy.OG("yyyy-MM-dd'T'HH:mm:ss.fff'Z'", true) + "\")");
        }
    }
}

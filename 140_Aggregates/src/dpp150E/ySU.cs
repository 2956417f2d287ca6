/*
 * Turns parsed SQL-style statements into the values and XML fragments that a templating layer asks
 * for by name: record and sub-record keys, search criteria, update maps and full record bodies. dI
 * is the entry point. It passes the name to ResolveValue, which picks a branch and reads either
 * the statement's condition tree or its assigned items from the WL context. Condition walkers fill
 * the recordId, subId and criteria fields. S then reads recordId and subId to choose between
 * insert and update output, so update_record collects both keys before calling S, while
 * insert_record clears them first.
 */
namespace dpp150E
{
    using System;
    using System.Security;

    /// <summary>
    /// ySU extends SW and overrides only dI; everything else is helper logic. recordId, subId and
    /// the criteria lists live in fields rather than locals, so each dI call overwrites what the
    /// previous call left. Correct results depend on each ResolveValue branch resetting the fields
    /// it uses before reading them.
    /// </summary>
    internal class ySU : SW
    {
        /// <summary>
        /// Column descriptions are read through GetAttr: columnname, datatype, iskey, isreadonly,
        /// and the other: attributes gptype, gpindex, gpitem, issubkey and criterion. A column's
        /// index in this list becomes its sort position in S and the index element in
        /// BuildUpdateMap, so list order decides output order.
        /// </summary>
        private ytE<ycq> columns;
        /// <summary>
        /// Holds the criteria the caller accepts, derived from the requested name in the criteria_
        /// branch. CollectCriteria rejects any criterion type not found here. A criterion's index
        /// in this array, not its place in the WHERE clause, decides where it lands in the final
        /// criteria XML.
        /// </summary>
        private string[] searchableCriteria;
        /// <summary>
        /// {0} receives the concatenated criterion elements. The columns,
        /// convertToUpperCaseRestriction and restrictions children are always emitted as nil.
        /// </summary>
        private static string CriteriaTemplate = "<criteria xmlns:a=\"http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.GP\" xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\">\n  <columns i:nil=\"true\" xmlns=\"http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.Common\" xmlns:b=\"http://schemas.microsoft.com/2003/10/Serialization/Arrays\"/>\n  <convertToUpperCaseRestriction i:nil=\"true\" xmlns=\"http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.Common\"/>\n  <restrictions i:nil=\"true\" xmlns=\"http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.Common\"/>\n{0}</criteria>";
        /// <summary>
        /// Typed item used by the MoneyPercentChoice, CustomerCreditLimit and MaximumWriteoff
        /// branches. {0} is the choice type, such as MoneyAmount or Percent; {1} holds extra
        /// children, such as a Currency or DecimalDigits element; {2} is the value.
        /// </summary>
        private static string ItemTemplate = "<a:Item i:type=\"b:{0}\" xmlns:b=\"http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.Common\">{1}<b:Value>{2}</b:Value></a:Item>";
        /// <summary>
        /// {0} is an ExpirationDate element or empty, {1} a Number element or empty, and {2} an Id
        /// element that ends up nested in PaymentCardTypeKey inside Key, after the expiration.
        /// </summary>
        private static string PaymentCardKeyTemplate = "{0}<a:Key>{1}<a:PaymentCardTypeKey>{2}</a:PaymentCardTypeKey></a:Key>";
        /// <summary>
        /// {0} serves as both the opening and closing element name (To, CC or BCC). {1} fills a
        /// single string entry, so each recipient list built with this holds exactly one string.
        /// </summary>
        private static string StringArrayTemplate = "<a:{0} xmlns:b=\"http://schemas.microsoft.com/2003/10/Serialization/Arrays\"><b:string>{1}</b:string></a:{0}>";
        /// <summary>
        /// Worked example: subKeyColumn AddressKey, sub id MAIN and record id C100 give an
        /// AddressKey element holding Id MAIN, followed by a sibling Id element holding C100. The
        /// sub key therefore always precedes the main Id.
        /// </summary>
        private static string SubKeyTemplate = "<a:{0}>\n<a:Id>{1}</a:Id>\n</a:{0}>\n<a:Id>{2}</a:Id>";
        /// <summary>
        /// DecimalDigits is fixed at 0, whatever the quantity text holds.
        /// </summary>
        private static string QuantityTemplate = "<b:DecimalDigits>0</b:DecimalDigits><b:Value>{0}</b:Value>";
        /// <summary>
        /// {0} is the line sequence number and {1} the purchase transaction Id. The branch using
        /// this passes GetItemValue results, which arrive already escaped.
        /// </summary>
        private static string PurchaseLineKeyTemplate = "<a:LineSequenceNumber>{0}</a:LineSequenceNumber><a:PurchaseTransactionKey><a:Id>{1}</a:Id></a:PurchaseTransactionKey>";
        /// <summary>
        /// {0} is the escaped column value used as the line sequence; {1} is the SalesDocumentKey
        /// item's value.
        /// </summary>
        private static string SalesLineKeyTemplate = "<a:LineSequenceNumber>{0}</a:LineSequenceNumber><a:SalesDocumentKey><a:Id>{1}</a:Id></a:SalesDocumentKey>";
        /// <summary>
        /// Used by BuildUpdateMap: {0} is the lowercased element name, followed by value, column
        /// index and gptype children.
        /// </summary>
        private static string MapEntryTemplate = "<{0}><value>{1}</value><index>{2}</index><type>{3}</type></{0}>";
        /// <summary>
        /// The order of this array is the order of child elements inside the Address element.
        /// Phone1 and Phone2 are the only entries wrapped in a namespaced Value child.
        /// </summary>
        private static string[] AddressFields = new string[] { "City", "Line1", "Line2", "PostalCode", "State", "CountryRegion", "Phone1", "Phone2" };
        /// <summary>
        /// Array order sets child order in the applicant application output. The four Id entries
        /// become Key elements, and the Color and Reference pairs are each merged into one block.
        /// </summary>
        private static string[] ApplicationFields = new string[] { "ColorCode", "ColorName", "DateApplied", "DepartmentId", "DivisionId", "IsReplyLetterSent", "IsWillRelocate", "Location", "PositionId", "ReferenceSource", "ReferenceDescription", "RequisitionId", "Status" };
        /// <summary>
        /// Parallel to criteriaIndexes: entry i here is the criterion XML for searchableCriteria
        /// index criteriaIndexes[i]. Both lists are recreated on every criteria_ request.
        /// </summary>
        private ytg criteriaXml;
        private ytg criteriaIndexes;
        /// <summary>
        /// Set by SetRecordId or by ResolveValue branches and read by S. When yUq.gq holds for it,
        /// a non-line call to S builds insert output.
        /// </summary>
        private string recordId;
        /// <summary>
        /// Written by CollectSubId or by the insert path of S. S requires it when the columns
        /// include a sub-key column.
        /// </summary>
        private string subId;
        /// <summary>
        /// Kept in a field so the recursive CollectCriteria can resolve parameter placeholders
        /// without passing the list down each call.
        /// </summary>
        private ytE<PH> criteriaParameters;

        /// <summary>
        /// ResolveValue reassigns columns from context.A on every call, so a list set here holds
        /// only until the next dI. It matters for callers that invoke S directly.
        /// </summary>
        public void N(ytE<ycq> columnList)
        {
            this.columns = columnList;
        }

        /// <summary>
        /// When yUq.gq holds for what ResolveValue produced, the base SW.dI resolves the name
        /// instead. Names handled by no branch reach ResolveValue's final empty-string return, so
        /// they take that path too.
        /// </summary>
        public override string dI(string name, WL context)
        {
            string value = this.ResolveValue(name, context);
            if (yUq.gq(value))
            {
                value = base.dI(name, context);
            }
            return value;
        }

        /// <summary>
        /// Dispatches on name. criteria_ and two delete_ names match by StartsWith, a few by
        /// Equals, and the rest by ygv.P. Branches whose statement part is null fall through to the
        /// empty return at the end. Every exception raised inside, including the yUc errors thrown
        /// on purpose, is caught and rethrown as a new yUc built from yUq.Sq(exception).
        /// </summary>
        private string ResolveValue(string name, WL context)
        {
            try
            {
                oM statement = context.l;
                // Replaced before any branch runs, so every helper below works on this context's
                // columns rather than a list left by an earlier call or by N.
                this.columns = context.A;
                if (name.StartsWith("criteria_"))
                {
                    if ((statement != null) && (statement.C() != null))
                    {
                        // The part of name after the underscore passes through yUq.JJ twice to
                        // give the accepted criteria list.
                        this.searchableCriteria = yUq.JJ(yUq.JJ(name, "_")[1], ",");
                        DU where = ((Da) statement.C()).B;
                        // Fresh lists on each request keep criteria from an earlier call out of
                        // this result. criteriaParameters must be assigned before CollectCriteria
                        // runs, because that method resolves operands through it.
                        this.criteriaXml = new ytg();
                        this.criteriaIndexes = new ytg();
                        this.criteriaParameters = context.b;
                        this.CollectCriteria(where);
                        string s = "";
                        // Worked example: with three accepted criteria and a WHERE clause that
                        // produced index 2 and then index 0, criteriaIndexes is [2, 0]. At i=0 the
                        // loop finds list position 1, and at i=2 it finds position 0, so the XML
                        // for index 0 is written before the XML for index 2. Indexes with no
                        // condition are skipped.
                        for (int i = 0; i < this.searchableCriteria.Length; i++)
                        {
                            if (this.criteriaIndexes.Contains(i))
                            {
                                int position = this.criteriaIndexes.IndexOf(i);
                                s = s + this.criteriaXml.C(position).ToString();
                            }
                        }
                        return string.Format(CriteriaTemplate, s);
                    }
                }
                else if (ygv.P(name, "select_summary"))
                {
                    // Only a single top-level comparison using "=" is accepted; a logic tree or
                    // any other operator yields an empty result. recordId is cleared first so that
                    // a stale value cannot be returned when SetRecordId finds no qualifying
                    // column.
                    if ((statement != null) && (statement.C() != null))
                    {
                        DU where = ((Da) statement.C()).B;
                        if (!(where is Dr))
                        {
                            return "";
                        }
                        Dr condition = (Dr) where;
                        if (!condition.f.Equals("="))
                        {
                            return "";
                        }
                        this.recordId = "";
                        this.SetRecordId(condition, context.b);
                        return this.recordId;
                    }
                }
                else if (ygv.P(name, "select_summary_subid"))
                {
                    // Needs exactly one AND joining two comparisons. Each side goes through both
                    // SetRecordId and CollectSubId, so the key and sub-key conditions may appear
                    // in either order. Example: Id = 'C1' AND AddressId = 'MAIN', with Id flagged
                    // iskey and AddressId flagged issubkey, sets recordId to C1 and subId to MAIN,
                    // and MAIN is returned. If either value stays empty, the result is empty.
                    // SetRecordId throws for any side not using "=".
                    if ((statement == null) || (statement.C() == null))
                    {
                        return "";
                    }
                    DU where = ((Da) statement.C()).B;
                    if (!(where is Dx))
                    {
                        return "";
                    }
                    Dx logic = (Dx) where;
                    if (logic.A == DZ._And)
                    {
                        DU left = logic.f;
                        DU right = logic.J;
                        if ((left is Dr) && (right is Dr))
                        {
                            this.recordId = "";
                            this.SetRecordId((Dr) left, context.b);
                            this.SetRecordId((Dr) right, context.b);
                            this.subId = "";
                            this.CollectSubId((Dr) left, context.b);
                            this.CollectSubId((Dr) right, context.b);
                            if (!yUq.gq(this.subId) && !yUq.gq(this.recordId))
                            {
                                return this.subId;
                            }
                        }
                    }
                    return "";
                }
                else if (ygv.P(name, "select_id"))
                {
                    // CollectRecordId walks the whole condition. The yUc thrown when no key is
                    // found is rewrapped by the catch below, like any other error.
                    if ((statement != null) && (statement.C() != null))
                    {
                        this.recordId = "";
                        this.CollectRecordId(((Da) statement.C()).B, context.b);
                        if (!yUq.gq(this.recordId))
                        {
                            return this.recordId;
                        }
                        throw new yUc("The key must be specified in the WHERE clause.");
                    }
                }
                else if (ygv.P(name, "select_subid"))
                {
                    // Unlike select_id, a missing sub-key condition is not an error here; the
                    // result is simply empty.
                    if ((statement != null) && (statement.C() != null))
                    {
                        this.subId = "";
                        this.CollectSubId(((Da) statement.C()).B, context.b);
                        return this.subId;
                    }
                }
                else if (ygv.P(name, "insert_record"))
                {
                    // Clearing recordId makes S take the insert path. Clearing subId lets S fill
                    // it from the inserted items when the table has a sub-key column.
                    if ((statement != null) && (statement.t() != null))
                    {
                        this.recordId = "";
                        this.subId = "";
                        return this.S(statement.t().T, context.b, false);
                    }
                }
                else if (ygv.P(name, "update_id"))
                {
                    // Any comparison on a qualifying key column supplies the id. CollectRecordId
                    // visits left before right and each match overwrites recordId, so when several
                    // match, the last one visited wins.
                    if ((statement != null) && (statement.kH() != null))
                    {
                        this.recordId = "";
                        this.CollectRecordId(statement.kH().B, context.b);
                        if (!yUq.gq(this.recordId))
                        {
                            return this.recordId;
                        }
                        throw new yUc("The Id must be specified to update records in Dynamics GP.");
                    }
                }
                else if (ygv.P(name, "update_subid"))
                {
                    // Same as select_subid, but reads the update statement's condition.
                    if ((statement != null) && (statement.kH() != null))
                    {
                        this.subId = "";
                        this.CollectSubId(statement.kH().B, context.b);
                        return this.subId;
                    }
                }
                else if (ygv.P(name, "update_map"))
                {
                    // Produces the name/value/index/type map of the assigned items through
                    // BuildUpdateMap instead of a record body.
                    if ((statement == null) || (statement.kH() == null))
                    {
                        return "";
                    }
                    return this.BuildUpdateMap(statement.kH().T, context.b);
                }
                else if (name.Equals("update_record"))
                {
                    // Matched with Equals, so the name must match exactly. Both keys are collected
                    // before S runs. S needs recordId set to emit the update form with the Id
                    // element, and needs subId for tables with a sub-key column. The two
                    // collectors write different fields, so their order does not matter.
                    if ((statement != null) && (statement.kH() != null))
                    {
                        this.subId = "";
                        this.recordId = "";
                        this.CollectSubId(statement.kH().B, context.b);
                        this.CollectRecordId(statement.kH().B, context.b);
                        if (!yUq.gq(this.recordId))
                        {
                            return this.S(statement.kH().T, context.b, false);
                        }
                        throw new yUc("The Id must be specified to update records in Dynamics GP.");
                    }
                }
                else if (name.Equals("delete_subid"))
                {
                    if ((statement != null) && (statement.P() != null))
                    {
                        this.subId = "";
                        this.CollectSubId(statement.P().B, context.b);
                        return this.subId;
                    }
                }
                else if (name.Equals("insert_lineskey"))
                {
                    // Takes the value of the first assigned item named SalesOrderId,
                    // SalesInvoiceId, PurchaseOrderId or PurchaseInvoiceId, resolved through the
                    // parameters. The break means any later match is ignored. A missing or empty
                    // value raises yUc.
                    if ((statement != null) && (statement.t() != null))
                    {
                        ytE<Dt> items = statement.t().T;
                        bool found = false;
                        string linesKey = "";
                        yto<Dt> enumerator = items.i();
                        try
                        {
                            while (enumerator.MoveNext())
                            {
                                Dt item = enumerator.Current;
                                string itemName = item.bbg;
                                if (ygv.P(itemName, "SalesOrderId") || ygv.P(itemName, "SalesInvoiceId") || ygv.P(itemName, "PurchaseOrderId") || ygv.P(itemName, "PurchaseInvoiceId"))
                                {
                                    found = true;
                                    linesKey = ResolveParameter(item.v.a, context.b);
                                    break;
                                }
                            }
                        }
                        finally
                        {
                            // The enumerator is disposed even when the loop exits early through
                            // break or an exception.
                            if (enumerator != null)
                            {
                                ((IDisposable) enumerator).Dispose();
                            }
                        }
                        if (found && !yUq.gq(linesKey))
                        {
                            return linesKey;
                        }
                        throw new yUc("LinesKey (SalesOrderId, SalesInvoiceId, PurchaseInvoiceId, PurchaseOrderId) must be specified to insert/update/delete line tables.");
                    }
                }
                else if (ygv.P(name, "insert_linerecord"))
                {
                    // Passing isLine true makes S skip the id column lookup, force the insert
                    // form, skip SalesDocumentKey items and allow read-only columns.
                    if ((statement != null) && (statement.t() != null))
                    {
                        return this.S(statement.t().T, context.b, true);
                    }
                }
                else if (ygv.P(name, "update_lineskey"))
                {
                    // FindKeyValue returns the raw operand of the first matching comparison,
                    // preferring the left side, and only then is the operand resolved against the
                    // parameters.
                    if ((statement != null) && (statement.kH() != null))
                    {
                        string[] keys = new string[] { "SalesOrderId", "SalesInvoiceId", "PurchaseInvoiceId", "PurchaseOrderId" };
                        string linesKey = ResolveParameter(this.FindKeyValue(statement.kH().B, keys), context.b);
                        if (!yUq.gq(linesKey))
                        {
                            return linesKey;
                        }
                        throw new yUc("LinesKey (SalesOrderId, SalesInvoiceId, PurchaseInvoiceId, PurchaseOrderId) must be specified to insert/update/delete line tables.");
                    }
                }
                else if (ygv.P(name, "update_lineid"))
                {
                    // Only a comparison on the Id column supplies the line id. FindKeyValue
                    // ignores the operator, so any comparison on Id counts.
                    if ((statement != null) && (statement.kH() != null))
                    {
                        string[] keys = new string[] { "Id" };
                        string lineId = ResolveParameter(this.FindKeyValue(statement.kH().B, keys), context.b);
                        if (!yUq.gq(lineId))
                        {
                            return lineId;
                        }
                        throw new yUc("Updating multiple line-items at the same time is not supported in the current version. Please use a separate update statement for each line.");
                    }
                }
                else if (ygv.P(name, "update_linerecord"))
                {
                    // Like insert_linerecord, but uses the update statement's items. Because
                    // isLine forces S into insert form, no leading Id element is added.
                    if ((statement != null) && (statement.kH() != null))
                    {
                        return this.S(statement.kH().T, context.b, true);
                    }
                }
                else if (name.StartsWith("delete_lineskey"))
                {
                    // Same lookup as update_lineskey, applied to the delete statement's condition
                    // and matched by prefix.
                    if ((statement != null) && (statement.P() != null))
                    {
                        string[] keys = new string[] { "SalesOrderId", "SalesInvoiceId", "PurchaseInvoiceId", "PurchaseOrderId" };
                        string linesKey = ResolveParameter(this.FindKeyValue(statement.P().B, keys), context.b);
                        if (!yUq.gq(linesKey))
                        {
                            return linesKey;
                        }
                        throw new yUc("The LinesKey (SalesOrderId, SalesInvoiceId, PurchaseInvoiceId, or PurchaseOrderId) must be specified to insert/update/delete line tables.");
                    }
                }
                else if (name.StartsWith("delete_lineid"))
                {
                    if ((statement != null) && (statement.P() != null))
                    {
                        string[] keys = new string[] { "Id" };
                        string lineId = ResolveParameter(this.FindKeyValue(statement.P().B, keys), context.b);
                        if (!yUq.gq(lineId))
                        {
                            return lineId;
                        }
                        throw new yUc("The Id must be specified to insert/update/delete line tables.");
                    }
                }
                else if (name.Equals("lines_inputxml"))
                {
                    // Items come from statement.t(), then from statement.kH() when that is
                    // non-null, so the latter wins if both exist. The first item whose column has
                    // other:gptype Lines is returned, resolved through the parameters. If no item
                    // qualifies, the result is empty.
                    ytE<Dt> items = null;
                    if (statement != null)
                    {
                        if (statement.t() != null)
                        {
                            items = statement.t().T;
                        }
                        if (statement.kH() != null)
                        {
                            items = statement.kH().T;
                        }
                        ytE<PH> parameters = context.b;
                        for (int i = 0; i < items.q(); i++)
                        {
                            Dt item = items.t(i);
                            string itemName = item.bbg;
                            string itemValue = item.v.a;
                            for (int k = 0; k < this.columns.q(); k++)
                            {
                                ycq column = this.columns.t(k);
                                if (ygv.P(itemName, column.GetAttr("columnname")))
                                {
                                    string gpType = column.GetAttr("other:gptype");
                                    if ((gpType != null) && gpType.Equals("Lines"))
                                    {
                                        if (parameters != null)
                                        {
                                            PH parameter = WZ.u(parameters, itemValue);
                                            if (parameter != null)
                                            {
                                                itemValue = parameter.Q.ToString();
                                            }
                                        }
                                        return itemValue;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                throw new yUc(yUq.Sq(exception));
            }
            // Reached by unmatched names and by branches whose statement part is null.
            return "";
        }

        /// <summary>
        /// For each assigned item, the first column with a matching name supplies the element name
        /// (other:gpitem, falling back to the item name), the datatype and the gptype. Items with
        /// no matching column are skipped without error, unlike in S. k is the raw column index,
        /// not shifted as in S. Example: item Name = 'Acme' matching column 3 with no gpitem and no
        /// gptype gives a "name" entry with index 3 and an empty type, since string.Format writes
        /// null as empty.
        /// </summary>
        private string BuildUpdateMap(ytE<Dt> items, ytE<PH> parameters)
        {
            ygt builder = new ygt();
            for (int i = 0; i < items.q(); i++)
            {
                Dt item = items.t(i);
                string itemName = item.bbg;
                for (int k = 0; k < this.columns.q(); k++)
                {
                    ycq column = this.columns.t(k);
                    if (ygv.P(itemName, column.GetAttr("columnname")))
                    {
                        string value = item.v.a;
                        string gpItem = column.GetAttr("other:gpitem");
                        if (yUq.gq(gpItem))
                        {
                            gpItem = itemName;
                        }
                        if (parameters != null)
                        {
                            PH parameter = WZ.u(parameters, value);
                            if (parameter != null)
                            {
                                value = parameter.Q.ToString();
                            }
                        }
                        string dataType = column.GetAttr("datatype");
                        value = this.FormatValue(dataType, value);
                        string gpType = column.GetAttr("other:gptype");
                        builder.IT(string.Format(MapEntryTemplate, gpItem.ToLower(), yUq.gi(value), k, gpType));
                        break;
                    }
                }
            }
            return builder.ToString();
        }

        /// <summary>
        /// Builds a record body. Four parallel lists collect, for each element, its name, attribute
        /// text, sort position and inner XML; once every item is handled, the elements are written
        /// out sorted by position. Several branches read sibling items with GetItemValue and delete
        /// them with RemoveItems, so this call changes the caller's item list.
        /// </summary>
        public string S(ytE<Dt> items, ytE<PH> parameters, bool isLine)
        {
            int idIndex = 0;
            int k;
            string columnName;
            if (!isLine)
            {
                for (k = 0; k < this.columns.q(); k++)
                {
                    ycq column = this.columns.t(k);
                    columnName = column.GetAttr("columnname").ToString();
                    if (ygv.P(columnName, "id"))
                    {
                        // idIndex is one past the id column's other:gpindex as read through yUq.o;
                        // if that yields 2, idIndex is 3. A missing gpindex throws. For line
                        // records this loop is skipped and idIndex stays 0.
                        string gpIndex = yUq.N(column.GetAttr("other:gpindex"), "");
                        if (yUq.gq(gpIndex))
                        {
                            throw new yUc("Could not find the Id index in the Id columns.");
                        }
                        idIndex = yUq.o(gpIndex, 0) + 1;
                        break;
                    }
                }
            }
            // For headers, the recordId field decides between insert and update; line records are
            // always treated as inserts.
            bool isInsert = yUq.gq(this.recordId);
            if (isLine)
            {
                isInsert = isLine;
            }
            bool hasSubKey = false;
            string subKeyColumn = "";
            yto<ycq> enumerator = this.columns.i();
            try
            {
                while (enumerator.MoveNext())
                {
                    ycq current = enumerator.Current;
                    // The flag is reassigned on every column, so it ends true only when the loop
                    // broke on a column flagged other:issubkey. That column's name is kept for the
                    // sub-key lookups below.
                    hasSubKey = yUq.h(current.GetAttr("other:issubkey"), false);
                    if (hasSubKey)
                    {
                        subKeyColumn = current.GetAttr("columnname");
                        break;
                    }
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    ((IDisposable) enumerator).Dispose();
                }
            }
            ytg names = new ytg();
            ytg attributes = new ytg();
            ytg order = new ytg();
            ytg values = new ytg();
            ygt builder = new ygt();
            int position = 0;
            string gpType = "";
            // Update form: the key element is added first, with sort position idIndex, named after
            // the id column's gptype or else Key. On a sub-key table subId must already be set. A
            // sub-key column name ending in Id is rebuilt through ygv.h with Key appended before
            // SubKeyTemplate builds the value.
            if (!isInsert)
            {
                for (k = 0; k < this.columns.q(); k++)
                {
                    ycq column = this.columns.t(k);
                    columnName = column.GetAttr("columnname").ToString();
                    if (ygv.P(columnName, "id"))
                    {
                        gpType = column.GetAttr("other:gptype");
                        break;
                    }
                }
                if (yUq.gq(gpType))
                {
                    names.Add("Key");
                }
                else
                {
                    names.Add(gpType);
                }
                attributes.Add("");
                order.Add(idIndex);
                if (hasSubKey)
                {
                    if (yUq.gq(this.subId))
                    {
                        throw new yUc("The column " + subKeyColumn + " must be specified in an update.");
                    }
                    if (subKeyColumn.EndsWith("Id"))
                    {
                        subKeyColumn = ygv.h(subKeyColumn, 0, subKeyColumn.Length - 2) + "Key";
                    }
                    values.Add(string.Format(SubKeyTemplate, subKeyColumn, EscapeXml(this.subId), EscapeXml(this.recordId)));
                }
                else
                {
                    values.Add("<a:Id>" + EscapeXml(this.recordId) + "</a:Id>");
                }
            }
            // Composite branches below delete the items they consume and step index back by one,
            // so the item that moves into the current slot is processed next instead of being
            // skipped.
            for (int index = 0; index < items.q(); index++)
            {
                Dt item = items.t(index);
                columnName = item.bbg;
                string value = item.v.a;
                // A parameter placeholder is swapped for the parameter's Q value before
                // formatting. When no parameter matches, the literal text is used.
                if (parameters != null)
                {
                    PH parameter = WZ.u(parameters, value);
                    if (parameter != null)
                    {
                        value = parameter.Q.ToString();
                    }
                }
                string dataType = "";
                gpType = "";
                // Line records skip SalesDocumentKey as an element of its own; the SalesLineKey
                // branch reads its value through GetItemValue instead.
                if (isLine && ygv.P(columnName, "SalesDocumentKey"))
                {
                    continue;
                }
                bool isKey = false;
                bool found = false;
                bool isSubKey = false;
                position = 0;
                for (k = 0; k < this.columns.q(); k++)
                {
                    ycq column = this.columns.t(k);
                    if (ygv.P(columnName, column.GetAttr("columnname")))
                    {
                        // Read-only columns may be written only in line records.
                        if (yUq.h(column.GetAttr("isreadonly"), false) && !isLine)
                        {
                            throw new yUc("The column " + columnName + " is read-only.");
                        }
                        dataType = column.GetAttr("datatype");
                        gpType = column.GetAttr("other:gptype");
                        columnName = column.GetAttr("columnname");
                        // A key column may appear only when inserting. In update form the key
                        // comes from recordId instead, and an attempt to change it throws.
                        if (yUq.h(column.GetAttr("iskey"), false))
                        {
                            if (!isInsert)
                            {
                                throw new yUc("The column " + columnName + " cannot be modified.");
                            }
                            isKey = true;
                        }
                        // Sub-key columns other than gptype SalesLineKey are also insert-only. On
                        // insert they are skipped at the continue below, because the key branch
                        // folds their value into SubKeyTemplate.
                        if (yUq.h(column.GetAttr("other:issubkey"), false))
                        {
                            if ((gpType == null) || !gpType.Equals("SalesLineKey"))
                            {
                                if (!isInsert)
                                {
                                    throw new yUc("The column " + columnName + " cannot be modified.");
                                }
                                isSubKey = true;
                            }
                        }
                        found = true;
                        // position is the matched column's index, moved up by one at or after
                        // idIndex so that the key element alone owns slot idIndex. Example: with
                        // idIndex 3, a column at index 2 keeps 2 and a column at index 3 gets 4,
                        // so the key sorts between them. For lines idIndex is 0, so every position
                        // rises by one.
                        position = k;
                        if (k >= idIndex)
                        {
                            position++;
                        }
                        break;
                    }
                }
                if (isSubKey)
                {
                    continue;
                }
                // Checked after the sub-key skip, and that skip applies only when a column
                // matched, so an item name matching no column always ends here with yUc.
                if (!found)
                {
                    throw new yUc("The column " + columnName + " does not exist in this table.");
                }
                // Escaped once here for the simple branches. Composite branches use the
                // already-escaped output of GetItemValue instead.
                string formatted = EscapeXml(this.FormatValue(dataType, value));
                // Insert form of the key: the key column's own value becomes the main Id. On a
                // sub-key table, subId is found among the items by the sub-key column name and
                // resolved but not formatted; it is escaped inside the SubKeyTemplate call.
                if (isKey && isInsert)
                {
                    if (yUq.gq(gpType))
                    {
                        names.Add("Key");
                    }
                    else
                    {
                        names.Add(gpType);
                    }
                    attributes.Add("");
                    order.Add(idIndex);
                    if (hasSubKey)
                    {
                        this.subId = "";
                        for (k = 0; k < items.q(); k++)
                        {
                            Dt other = items.t(k);
                            if (ygv.P(other.bbg, subKeyColumn))
                            {
                                this.subId = ResolveParameter(other.v.a, parameters);
                                break;
                            }
                        }
                        if (yUq.gq(this.subId))
                        {
                            throw new yUc("The column " + subKeyColumn + " must be specified.");
                        }
                        if (subKeyColumn.EndsWith("Id"))
                        {
                            subKeyColumn = ygv.h(subKeyColumn, 0, subKeyColumn.Length - 2) + "Key";
                        }
                        values.Add(string.Format(SubKeyTemplate, subKeyColumn, EscapeXml(this.subId), formatted));
                    }
                    else
                    {
                        values.Add("<a:Id>" + formatted + "</a:Id>");
                    }
                }
                else if (yUq.gq(gpType))
                {
                    // A column with no gptype becomes a plain element named after the column, with
                    // the escaped value as its text.
                    names.Add(columnName);
                    attributes.Add("");
                    order.Add(position);
                    values.Add(formatted);
                }
                else if (gpType.Equals("GLAccountNumberKey") || gpType.Equals("CustomerClassKey") || gpType.Equals("CustomerAddressKey") || gpType.Equals("VendorAddressKey") || gpType.Equals("AddressKey") || gpType.Equals("BuyerKey") || gpType.Equals("CostCategoryKey") || gpType.Equals("LandedCostGroupKey") || gpType.Equals("ProjectKey") || gpType.Equals("VendorKey") || gpType.Equals("PaymentTermsKey") || gpType.Equals("PurchaseOrderKey") || gpType.Equals("PriceLevelKey") || gpType.Equals("LanguageKey") || gpType.Equals("CountryRegionCodeKey") || gpType.Equals("ShippingMethodKey") || gpType.Equals("TaxScheduleKey") || gpType.Equals("SalespersonKey") || gpType.Equals("SalesTerritoryKey") || gpType.Equals("BankAccountKey") || gpType.Equals("WarehouseKey") || gpType.Equals("CustomerKey") || gpType.Equals("CommentKey") || gpType.Equals("ItemKey") || gpType.Equals("ClassKey") || gpType.Equals("PurchaseOrderKey") || gpType.Equals("RateTypeKey"))
                {
                    // Reference-type columns become one element holding a single Id child. A
                    // column name ending in Id is rebuilt through ygv.h with Key appended; any
                    // other name is used as it is. AddressKey is listed here, so it is handled
                    // before the StartsWith("Address") branch further down.
                    attributes.Add("");
                    if (columnName.EndsWith("Id"))
                    {
                        string keyName = ygv.h(columnName, 0, columnName.Length - 2) + "Key";
                        names.Add(keyName);
                    }
                    else
                    {
                        names.Add(columnName);
                    }
                    order.Add(position);
                    values.Add("<a:Id>" + formatted + "</a:Id>");
                }
                else if (gpType.Equals("Percent"))
                {
                    // The value goes into a Value child that carries its own namespace
                    // declaration.
                    names.Add(columnName);
                    attributes.Add("");
                    order.Add(position);
                    values.Add("<b:Value xmlns:b=\"http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.Common\">" + formatted + "</b:Value>");
                }
                else if (gpType.Equals("MoneyPercentChoice"))
                {
                    // The triggering column may be the base, baseType or baseCurrency; the suffix
                    // is cut through ygv.h to recover the base. Type must be MoneyAmount or
                    // Percent, and the amount is required. MoneyAmount also needs baseCurrency,
                    // while Percent gets a fixed DecimalDigits of 0. Example: type MoneyAmount,
                    // amount 5 and currency USD give an Item of type MoneyAmount holding Currency
                    // USD and Value 5 under the base element.
                    string baseName = columnName;
                    if (columnName.EndsWith("Type"))
                    {
                        baseName = ygv.h(columnName, 0, columnName.Length - 4);
                    }
                    if (columnName.EndsWith("Currency"))
                    {
                        baseName = ygv.h(columnName, 0, columnName.Length - 8);
                    }
                    string choiceType = this.GetItemValue(items, baseName + "Type", parameters);
                    this.RemoveItems(items, baseName + "Type");
                    string amount = this.GetItemValue(items, baseName, parameters);
                    this.RemoveItems(items, baseName);
                    if (!yUq.gq(choiceType) && (choiceType.Equals("MoneyAmount") || choiceType.Equals("Percent")))
                    {
                        if (yUq.gq(amount))
                        {
                            throw new yUc(baseName + " must be specified.");
                        }
                        string detail = "";
                        if (choiceType.Equals("MoneyAmount"))
                        {
                            detail = this.GetItemValue(items, baseName + "Currency", parameters);
                            this.RemoveItems(items, baseName + "Currency");
                            if (yUq.gq(detail))
                            {
                                throw new yUc(baseName + "Currency should be specified when the type is MoneyAmount.");
                            }
                            detail = "<b:Currency>" + detail + "</b:Currency>";
                        }
                        else if (choiceType.Equals("Percent"))
                        {
                            detail = "<b:DecimalDigits>0</b:DecimalDigits>";
                        }
                        names.Add(baseName);
                        attributes.Add("");
                        values.Add(string.Format(ItemTemplate, choiceType, detail, amount));
                        order.Add(position);
                        index--;
                    }
                    else
                    {
                        throw new yUc(baseName + "Type must be specified. Accepted values are MoneyAmount and Percent.");
                    }
                }
                else if (gpType.Equals("CustomerCreditLimit"))
                {
                    // Suffixes are tested in this order, each on the result of the previous step.
                    // Worked examples: XPeriodAmountCurrency loses Currency to give XPeriodAmount,
                    // and the PeriodAmount test then yields X; XPeriod yields X at the Period
                    // step; XType yields X at once. All six related items are read before any is
                    // removed.
                    string baseName = columnName;
                    if (baseName.EndsWith("Type"))
                    {
                        baseName = ygv.h(baseName, 0, baseName.Length - 4);
                    }
                    if (baseName.EndsWith("Currency"))
                    {
                        baseName = ygv.h(baseName, 0, baseName.Length - 8);
                    }
                    if (baseName.EndsWith("Period"))
                    {
                        baseName = ygv.h(baseName, 0, baseName.Length - 6);
                    }
                    if (baseName.EndsWith("PeriodAmount"))
                    {
                        baseName = ygv.h(baseName, 0, baseName.Length - 12);
                    }
                    if (baseName.EndsWith("PeriodAmountCurrency"))
                    {
                        baseName = ygv.h(baseName, 0, baseName.Length - 20);
                    }
                    string limitType = this.GetItemValue(items, baseName + "Type", parameters);
                    string periodCurrency = this.GetItemValue(items, baseName + "PeriodAmountCurrency", parameters);
                    string periodAmount = this.GetItemValue(items, baseName + "PeriodAmount", parameters);
                    string currency = this.GetItemValue(items, baseName + "Currency", parameters);
                    string amount = this.GetItemValue(items, baseName, parameters);
                    string period = this.GetItemValue(items, baseName + "Period", parameters);
                    this.RemoveItems(items, baseName + "Period");
                    this.RemoveItems(items, baseName);
                    this.RemoveItems(items, baseName + "Type");
                    this.RemoveItems(items, baseName + "Currency");
                    this.RemoveItems(items, baseName + "PeriodAmountCurrency");
                    this.RemoveItems(items, baseName + "PeriodAmount");
                    // The name and order entries are added before the type is checked. If
                    // limitType is something other than the listed values, an error is raised.
                    names.Add(baseName);
                    attributes.Add("");
                    order.Add(position);
                    index--;
                    if (yUq.gq(limitType))
                    {
                        throw new yUc(baseName + "Type must be specified.");
                    }
                    // No Credit and Unlimited Credit are written as a special-amount item whose
                    // text is the type itself.
                    if (limitType.Equals("No Credit") || limitType.Equals("Unlimited Credit"))
                    {
                        values.Add("<a:Item i:type=\"a:CreditLimitSpecialAmount\">" + limitType + "</a:Item>");
                    }
                    else if (limitType.Equals("MoneyAmount"))
                    {
                        // MoneyAmount needs both currency and amount. Period is added when given,
                        // and PeriodAmount only when both its currency and its amount are present.
                        ygt limit = new ygt();
                        if (yUq.gq(currency) || yUq.gq(amount))
                        {
                            throw new yUc(baseName + "Currency or " + baseName + " must be specified.");
                        }
                        currency = "<b:Currency>" + currency + "</b:Currency>";
                        limit.IT(string.Format(ItemTemplate, limitType, currency, amount));
                        if (!yUq.gq(period))
                        {
                            limit.IT("<a:Period>" + period + "</a:Period>");
                        }
                        if (!yUq.gq(periodCurrency) && !yUq.gq(periodAmount))
                        {
                            limit.IT("<a:PeriodAmount xmlns:b=\"http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.Common\">");
                            limit.IT("<b:Currency>" + periodCurrency + "</b:Currency>");
                            limit.IT("<b:Value>" + periodAmount + "</b:Value>");
                            limit.IT("</a:PeriodAmount>");
                        }
                        values.Add(limit.ToString());
                    }
                    else
                    {
                        throw new yUc(baseName + "Type must be No Credit, Unlimited Credit or MoneyAmount.");
                    }
                }
                else if (gpType.Equals("MaximumWriteoff"))
                {
                    // Currency is tested before Type here, the reverse of the credit-limit branch.
                    // Any non-empty type other than MoneyAmount is written as given, as the text
                    // of a MaximumWriteoffSpecialAmount item. MoneyAmount needs both currency and
                    // amount.
                    string baseName = columnName;
                    if (baseName.EndsWith("Currency"))
                    {
                        baseName = ygv.h(baseName, 0, baseName.Length - 8);
                    }
                    if (baseName.EndsWith("Type"))
                    {
                        baseName = ygv.h(baseName, 0, baseName.Length - 4);
                    }
                    names.Add(baseName);
                    attributes.Add("");
                    order.Add(position);
                    index--;
                    string writeoffType = this.GetItemValue(items, baseName + "Type", parameters);
                    string currency = this.GetItemValue(items, baseName + "Currency", parameters);
                    string amount = this.GetItemValue(items, baseName, parameters);
                    this.RemoveItems(items, baseName + "Type");
                    this.RemoveItems(items, baseName + "Currency");
                    this.RemoveItems(items, baseName);
                    if (yUq.gq(writeoffType))
                    {
                        throw new yUc(baseName + "Type must be specified. Accepted children are Not Allowed, Unlimited, and MoneyAmount.");
                    }
                    if (writeoffType.Equals("MoneyAmount"))
                    {
                        if (yUq.gq(amount) || yUq.gq(currency))
                        {
                            throw new yUc(baseName + "Currency and " + baseName + " must be specified.");
                        }
                        currency = "<b:Currency>" + currency + "</b:Currency>";
                        values.Add(string.Format(ItemTemplate, writeoffType, currency, amount));
                    }
                    else
                    {
                        values.Add("<a:Item i:type=\"a:MaximumWriteoffSpecialAmount\">" + writeoffType + "</a:Item>");
                    }
                }
                else if (gpType.Equals("PaymentCardAccount"))
                {
                    // The column's own value becomes the PaymentCardTypeKey Id. Number and
                    // ExpirationDate come from items named after the column with those suffixes,
                    // and each is left out when empty. The expiration text is reformatted through
                    // yUv.L and j with the same pattern FormatValue uses for datetime columns.
                    // These sibling items are not removed here.
                    names.Add(columnName);
                    attributes.Add("");
                    order.Add(position);
                    string number = this.GetItemValue(items, columnName + "Number", parameters);
                    if (!yUq.gq(number))
                    {
                        number = "<a:Number>" + number + "</a:Number>";
                    }
                    else
                    {
                        number = "";
                    }
                    string expiration = this.GetItemValue(items, columnName + "ExpirationDate", parameters);
                    if (!yUq.gq(expiration))
                    {
                        expiration = yUv.L(expiration).j("yyyy-MM-dd'T'HH:mm:ss");
                        expiration = "<a:ExpirationDate>" + expiration + "</a:ExpirationDate>";
                    }
                    else
                    {
                        expiration = "";
                    }
                    formatted = "<a:Id>" + formatted + "</a:Id>";
                    values.Add(string.Format(PaymentCardKeyTemplate, expiration, number, formatted));
                }
                else if (gpType.Equals("PaymentCardAccount_Sub"))
                {
                    // Items of this type are skipped. Their values reach the output only where
                    // another branch reads them, as the PaymentCardAccount branch does for its
                    // Number and ExpirationDate items.
                    continue;
                }
                else if (gpType.Equals("HistoryOptions"))
                {
                    // The four history flags are read by fixed names, lowercased, and each wrapped
                    // only when present. The removal loop steps k back after each Remove so the
                    // next item is not skipped. The element is always named HistoryOptions,
                    // whatever the triggering column is called.
                    string calendar = this.GetItemValue(items, "KeepCalendarHistory", parameters).ToLower();
                    if (!yUq.gq(calendar))
                    {
                        calendar = "<a:KeepCalendarHistory>" + calendar + "</a:KeepCalendarHistory>";
                    }
                    string fiscal = this.GetItemValue(items, "KeepFiscalHistory", parameters).ToLower();
                    if (!yUq.gq(fiscal))
                    {
                        fiscal = "<a:KeepFiscalHistory>" + fiscal + "</a:KeepFiscalHistory>";
                    }
                    string transaction = this.GetItemValue(items, "KeepTransactionHistory", parameters).ToLower();
                    if (!yUq.gq(transaction))
                    {
                        transaction = "<a:KeepTransactionHistory>" + transaction + "</a:KeepTransactionHistory>";
                    }
                    string distribution = this.GetItemValue(items, "KeepDistributionHistory", parameters).ToLower();
                    if (!yUq.gq(distribution))
                    {
                        distribution = "<a:KeepDistributionHistory>" + distribution + "</a:KeepDistributionHistory>";
                    }
                    for (k = 0; k < items.q(); k++)
                    {
                        Dt other = items.t(k);
                        string otherName = other.bbg;
                        if (ygv.P(otherName, "KeepCalendarHistory") || ygv.P(otherName, "KeepFiscalHistory") || ygv.P(otherName, "KeepTransactionHistory") || ygv.P(otherName, "KeepDistributionHistory"))
                        {
                            items.Remove(other);
                            k--;
                        }
                    }
                    index--;
                    names.Add("HistoryOptions");
                    attributes.Add("");
                    order.Add(position);
                    values.Add(calendar + fiscal + transaction + distribution);
                }
                else if (gpType.Equals("EmailRecipients"))
                {
                    // Recipient items are read under the fixed base StatementRecipients,
                    // regardless of the column name, and the lists are written in BCC, CC, To
                    // order.
                    string baseName = "StatementRecipients";
                    string to = this.GetItemValue(items, baseName + "To", parameters);
                    if (!yUq.gq(to))
                    {
                        to = string.Format(StringArrayTemplate, "To", to);
                    }
                    string cc = this.GetItemValue(items, baseName + "CC", parameters);
                    if (!yUq.gq(cc))
                    {
                        cc = string.Format(StringArrayTemplate, "CC", cc);
                    }
                    string bcc = this.GetItemValue(items, baseName + "BCC", parameters);
                    if (!yUq.gq(bcc))
                    {
                        bcc = string.Format(StringArrayTemplate, "BCC", bcc);
                    }
                    for (k = 0; k < items.q(); k++)
                    {
                        Dt other = items.t(k);
                        string otherName = other.bbg;
                        if (ygv.P(otherName, baseName + "To") || ygv.P(otherName, baseName + "CC") || ygv.P(otherName, baseName + "BCC"))
                        {
                            items.Remove(other);
                            k--;
                        }
                    }
                    index--;
                    names.Add(baseName);
                    attributes.Add("");
                    values.Add(bcc + cc + to);
                    order.Add(position);
                }
                else if (gpType.Equals("TaxExemptNumbers"))
                {
                    // TaxExemptNumbers1 is required and TaxExemptNumbers2 is optional. Both are
                    // removed before the check, and the element carries the arrays namespace that
                    // its string children need.
                    string first = this.GetItemValue(items, "TaxExemptNumbers1", parameters);
                    string second = this.GetItemValue(items, "TaxExemptNumbers2", parameters);
                    this.RemoveItems(items, "TaxExemptNumbers1");
                    this.RemoveItems(items, "TaxExemptNumbers2");
                    if (yUq.gq(first))
                    {
                        throw new yUc("TaxExemptNumbers1 must be specified.");
                    }
                    ygt numbers = new ygt();
                    numbers.IT("<b:string>");
                    numbers.IT(first);
                    numbers.IT("</b:string>");
                    if (!yUq.gq(second))
                    {
                        numbers.IT("<b:string>");
                        numbers.IT(second);
                        numbers.IT("</b:string>");
                    }
                    index--;
                    names.Add("TaxExemptNumbers");
                    attributes.Add("xmlns:b=\"http://schemas.microsoft.com/2003/10/Serialization/Arrays\"");
                    values.Add(numbers.ToString());
                    order.Add(position);
                }
                else if (gpType.Equals("PhoneNumber"))
                {
                    // Wraps the escaped number in a namespaced Value child.
                    names.Add(columnName);
                    attributes.Add("xmlns:b=\"http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.Common\"");
                    values.Add("<b:Value>" + formatted + "</b:Value>");
                    order.Add(position);
                }
                else if (gpType.StartsWith("Address"))
                {
                    // Every AddressFields item is read and removed, whichever address column
                    // triggered this branch, and only non-empty fields are written. The element is
                    // always named Address.
                    ygt address = new ygt();
                    for (k = 0; k < AddressFields.Length; k++)
                    {
                        string fieldValue = this.GetItemValue(items, AddressFields[k], parameters);
                        if (!yUq.gq(fieldValue))
                        {
                            address.IT("<a:");
                            address.IT(AddressFields[k]);
                            if (AddressFields[k].Equals("Phone1") || AddressFields[k].Equals("Phone2"))
                            {
                                address.IT(" xmlns:b=\"http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.Common\">\n<b:Value>");
                                address.IT(fieldValue);
                                address.IT("</b:Value>");
                            }
                            else
                            {
                                address.IT(">");
                                address.IT(fieldValue);
                            }
                            address.IT("</a:");
                            address.IT(AddressFields[k]);
                            address.IT(">");
                        }
                        this.RemoveItems(items, AddressFields[k]);
                    }
                    index--;
                    names.Add("Address");
                    attributes.Add("");
                    values.Add(address.ToString());
                    order.Add(position);
                }
                else if (gpType.Equals("ApplicantApplication"))
                {
                    // DepartmentId, DivisionId, PositionId and RequisitionId lose Id and gain Key;
                    // for example, DepartmentId D1 becomes a DepartmentKey element holding Id D1.
                    // ColorCode and ReferenceSource leave a placeholder at their place in field
                    // order, and ColorName and ReferenceDescription are only stored. The pairs
                    // therefore reach the output only through those placeholders. index is stepped
                    // back, and Applications is added, only when some field produced output.
                    ygt application = new ygt();
                    string colorCode = "";
                    string colorName = "";
                    string referenceSource = "";
                    string referenceDescription = "";
                    for (k = 0; k < ApplicationFields.Length; k++)
                    {
                        string fieldValue = this.GetItemValue(items, ApplicationFields[k], parameters);
                        if (!yUq.gq(fieldValue))
                        {
                            if (ApplicationFields[k].Equals("DepartmentId") || ApplicationFields[k].Equals("DivisionId") || ApplicationFields[k].Equals("PositionId") || ApplicationFields[k].Equals("RequisitionId"))
                            {
                                string keyName = ApplicationFields[k].Substring(0, ApplicationFields[k].Length - 2) + "Key";
                                application.IT("<a:" + keyName + "><a:Id>");
                                application.IT(fieldValue);
                                application.IT("</a:Id></a:" + keyName + ">");
                            }
                            else if (ApplicationFields[k].Equals("ColorCode"))
                            {
                                application.IT("<Color/>");
                                colorCode = fieldValue;
                            }
                            else if (ApplicationFields[k].Equals("ColorName"))
                            {
                                colorName = fieldValue;
                            }
                            else if (ApplicationFields[k].Equals("ReferenceSource"))
                            {
                                application.IT("<ReferenceInformation/>");
                                referenceSource = fieldValue;
                            }
                            else if (ApplicationFields[k].Equals("ReferenceDescription"))
                            {
                                referenceDescription = fieldValue;
                            }
                            else
                            {
                                application.IT("<a:" + ApplicationFields[k] + ">" + fieldValue + "</a:" + ApplicationFields[k] + ">");
                            }
                            this.RemoveItems(items, ApplicationFields[k]);
                        }
                    }
                    string applicationXml = application.ToString();
                    string colorXml = "<a:Color><a:ColorCode>" + colorCode + "</a:ColorCode><a:ColorName>" + colorName + "</a:ColorName></a:Color>";
                    string referenceXml = "<a:ReferenceInformation><a:Source>" + referenceSource + "</a:Source><a:SourceDescription>" + referenceDescription + "</a:SourceDescription></a:ReferenceInformation>";
                    // Each placeholder is swapped for the full block that combines the two stored
                    // values of its pair.
                    applicationXml = applicationXml.Replace("<Color/>", colorXml);
                    applicationXml = applicationXml.Replace("<ReferenceInformation/>", referenceXml);
                    if (!yUq.gq(applicationXml))
                    {
                        index--;
                        applicationXml = "<a:ApplicantApplication>" + applicationXml + "</a:ApplicantApplication>";
                        names.Add("Applications");
                        attributes.Add("");
                        values.Add(applicationXml);
                        order.Add(position);
                    }
                }
                else if (gpType.Equals("MoneyAmount"))
                {
                    // The triggering column may be the base or baseCurrency. Both items are read
                    // and removed, and the Currency and Value children are each written only when
                    // present, under an element named after the base.
                    ygt money = new ygt();
                    string baseName = columnName;
                    if (columnName.EndsWith("Currency"))
                    {
                        baseName = ygv.h(columnName, 0, columnName.Length - 8);
                    }
                    string currency = this.GetItemValue(items, baseName + "Currency", parameters);
                    this.RemoveItems(items, baseName + "Currency");
                    if (!yUq.gq(currency))
                    {
                        money.IT("<b:Currency>" + currency + "</b:Currency>");
                    }
                    string amount = this.GetItemValue(items, baseName, parameters);
                    this.RemoveItems(items, baseName);
                    if (!yUq.gq(amount))
                    {
                        money.IT("<b:Value>" + amount + "</b:Value>");
                    }
                    names.Add(baseName);
                    attributes.Add("xmlns:b=\"http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.Common\"");
                    values.Add(money.ToString());
                    order.Add(position);
                    index--;
                }
                else if (gpType.Equals("BatchKey"))
                {
                    // BatchId and BatchSource are read by fixed names and removed; each is written
                    // inside BatchKey only when present.
                    ygt batch = new ygt();
                    string batchId = this.GetItemValue(items, "BatchId", parameters);
                    this.RemoveItems(items, "BatchId");
                    if (!yUq.gq(batchId))
                    {
                        batch.IT("<a:Id>" + batchId + "</a:Id>");
                    }
                    string batchSource = this.GetItemValue(items, "BatchSource", parameters);
                    this.RemoveItems(items, "BatchSource");
                    if (!yUq.gq(batchSource))
                    {
                        batch.IT("<a:Source>" + batchSource + "</a:Source>");
                    }
                    names.Add("BatchKey");
                    attributes.Add("");
                    values.Add(batch.ToString());
                    order.Add(position);
                    index--;
                }
                else if (gpType.Equals("CurrencyKeyISOCode"))
                {
                    // The value is written as an ISOCode child under CurrencyKey, whatever the
                    // column is named.
                    names.Add("CurrencyKey");
                    attributes.Add("");
                    values.Add("<a:ISOCode>" + formatted + "</a:ISOCode>");
                    order.Add(position);
                }
                else if (gpType.Equals("DocumentTypeKey"))
                {
                    // DocumentTypeId becomes the Id child and DocumentType the Type child, each
                    // only when present.
                    ygt documentType = new ygt();
                    string documentTypeId = this.GetItemValue(items, "DocumentTypeId", parameters);
                    this.RemoveItems(items, "DocumentTypeId");
                    if (!yUq.gq(documentTypeId))
                    {
                        documentType.IT("<a:Id>" + documentTypeId + "</a:Id>");
                    }
                    string documentTypeName = this.GetItemValue(items, "DocumentType", parameters);
                    this.RemoveItems(items, "DocumentType");
                    if (!yUq.gq(documentTypeName))
                    {
                        documentType.IT("<a:Type>" + documentTypeName + "</a:Type>");
                    }
                    names.Add("DocumentTypeKey");
                    attributes.Add("");
                    values.Add(documentType.ToString());
                    order.Add(position);
                    index--;
                }
                else if (gpType.Equals("Quantity"))
                {
                    // Adds the namespace needed by the b: children in QuantityTemplate.
                    names.Add(columnName);
                    attributes.Add("xmlns:b=\"http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.Common\"");
                    values.Add(string.Format(QuantityTemplate, formatted));
                    order.Add(position);
                }
                else if (gpType.Equals("Lines"))
                {
                    // Writes the literal LinesRecord empty element as content; nothing in this
                    // class replaces it.
                    names.Add("Lines");
                    attributes.Add("");
                    values.Add("<LinesRecord/>");
                    order.Add(position);
                }
                else if (gpType.Equals("PurchaseTransactionLineKey"))
                {
                    // Reads PurchaseOrderLineKey_LineSequenceNumber and PurchaseOrderLineKey_Id by
                    // fixed names without removing them. Empty strings are inserted when they are
                    // absent.
                    names.Add("PurchaseTransactionLineKey");
                    string lineSequence = this.GetItemValue(items, "PurchaseOrderLineKey_LineSequenceNumber", parameters);
                    string purchaseId = this.GetItemValue(items, "PurchaseOrderLineKey_Id", parameters);
                    attributes.Add("");
                    values.Add(string.Format(PurchaseLineKeyTemplate, lineSequence, purchaseId));
                    order.Add(position);
                }
                else if (gpType.Equals("SalesLineKey"))
                {
                    // The escaped column value serves as the line sequence and the
                    // SalesDocumentKey item as the document Id. A gptype that matches none of
                    // these branches adds nothing, so that item is left out of the output.
                    string salesDocument = this.GetItemValue(items, "SalesDocumentKey", parameters);
                    names.Add("Key");
                    attributes.Add("");
                    values.Add(string.Format(SalesLineKeyTemplate, formatted, salesDocument));
                    order.Add(position);
                }
            }
            // Repeatedly picks the smallest remaining position, writes its element and removes
            // that entry from all four lists. IndexOf finds the first entry equal to the minimum,
            // so equal positions keep the order in which they were added. Example: positions [3,
            // 1, 4] are written as 1, then 3, then 4.
            while (order.q() > 0)
            {
                int lowest = int.Parse(order.C(0).ToString());
                for (int index = 1; index < order.q(); index++)
                {
                    int candidate = int.Parse(order.C(index).ToString());
                    if (lowest > candidate)
                    {
                        lowest = candidate;
                    }
                }
                int at = order.IndexOf(lowest);
                string elementName = (string) names.C(at);
                string elementAttributes = (string) attributes.C(at);
                string elementValue = (string) values.C(at);
                // Each element is written as an a:-prefixed start tag with its optional attribute
                // text, followed by the inner XML and the matching end tag.
                builder.IT("<a:" + elementName);
                if (!yUq.gq(elementAttributes))
                {
                    builder.IT(" " + elementAttributes);
                }
                builder.IT(">");
                builder.IT(elementValue);
                builder.IT("</a:" + elementName + ">");
                names.h(at);
                values.h(at);
                attributes.h(at);
                order.h(at);
            }
            return builder.ToString();
        }

        /// <summary>
        /// Finds the first item with the given name, formats its value using the matching column's
        /// datatype, and escapes the result. Returns an empty string when no item matches. An item
        /// whose name matches no column keeps an empty datatype, which FormatValue passes through
        /// unchanged.
        /// </summary>
        private string GetItemValue(ytE<Dt> items, string name, ytE<PH> parameters)
        {
            for (int i = 0; i < items.q(); i++)
            {
                Dt item = items.t(i);
                if (ygv.P(item.bbg, name))
                {
                    string dataType = "";
                    for (int k = 0; k < this.columns.q(); k++)
                    {
                        ycq column = this.columns.t(k);
                        if (ygv.P(item.bbg, column.GetAttr("columnname")))
                        {
                            dataType = column.GetAttr("datatype");
                            break;
                        }
                    }
                    string value = item.v.a;
                    if (parameters != null)
                    {
                        PH parameter = WZ.u(parameters, value);
                        if (parameter != null)
                        {
                            value = parameter.Q.ToString();
                        }
                    }
                    return EscapeXml(this.FormatValue(dataType, value));
                }
            }
            return "";
        }

        /// <summary>
        /// SecurityElement.Escape turns &lt;, &gt;, &amp;, double quotes and apostrophes into
        /// entities; for example, A&amp;B becomes A&amp;amp;B. Null passes through as null.
        /// </summary>
        private static string EscapeXml(string value)
        {
            return (value == null) ? null : SecurityElement.Escape(value);
        }

        /// <summary>
        /// Returns the matched parameter's Q text, or the value itself when there are no parameters
        /// or WZ.u finds none. The result is not escaped.
        /// </summary>
        private static string ResolveParameter(string value, ytE<PH> parameters)
        {
            if (parameters != null)
            {
                PH parameter = WZ.u(parameters, value);
                if (parameter != null)
                {
                    return parameter.Q.ToString();
                }
            }
            return value;
        }

        /// <summary>
        /// Removes every item with the given name. i is stepped back after each Remove so the item
        /// shifted into that slot is checked too.
        /// </summary>
        private void RemoveItems(ytE<Dt> items, string name)
        {
            for (int i = 0; i < items.q(); i++)
            {
                Dt item = items.t(i);
                if (ygv.P(item.bbg, name))
                {
                    items.Remove(item);
                    i--;
                }
            }
        }

        /// <summary>
        /// Only string, boolean and datetime are handled; any other datatype returns the value
        /// unchanged. A boolean becomes "true" only when yUq.h with default false holds, and
        /// "false" otherwise. A datetime is rewritten through yUv.L and j into the
        /// yyyy-MM-dd'T'HH:mm:ss pattern.
        /// </summary>
        private string FormatValue(string dataType, string value)
        {
            if (dataType.Equals("string"))
            {
                return value;
            }
            if (dataType.Equals("boolean"))
            {
                if (yUq.h(value, false))
                {
                    return "true";
                }
                return "false";
            }
            if (dataType.Equals("datetime"))
            {
                return yUv.L(value).j("yyyy-MM-dd'T'HH:mm:ss");
            }
            return value;
        }

        /// <summary>
        /// Walks the tree under any logic operator, unlike CollectSubId, and sends every leaf
        /// comparison to SetRecordId; a leaf that is not a Dr fails the cast. Left is visited
        /// before right, so the last qualifying comparison decides recordId.
        /// </summary>
        private void CollectRecordId(DU condition, ytE<PH> parameters)
        {
            if (condition != null)
            {
                if (condition is Dx)
                {
                    Dx logic = (Dx) condition;
                    DU left = logic.f;
                    if (left != null)
                    {
                        this.CollectRecordId(left, parameters);
                    }
                    DU right = logic.J;
                    if (right != null)
                    {
                        this.CollectRecordId(right, parameters);
                    }
                }
                else
                {
                    this.SetRecordId((Dr) condition, parameters);
                }
            }
        }

        /// <summary>
        /// Only AND trees are accepted. A leaf matching a sub-key column sets subId, with its
        /// operand resolved through the parameters. The operator is checked only for sub-key
        /// columns, so conditions on other columns pass whatever operator they use. The column loop
        /// does not stop at the first match.
        /// </summary>
        private void CollectSubId(DU condition, ytE<PH> parameters)
        {
            if (condition != null)
            {
                if (condition is Dx)
                {
                    Dx logic = (Dx) condition;
                    if (!logic.A.Equals(DZ._And))
                    {
                        throw new yUc("Logic operator '" + logic.A + "' is not supported for Dynamics GP.");
                    }
                    DU left = logic.f;
                    if (left != null)
                    {
                        this.CollectSubId(left, parameters);
                    }
                    DU right = logic.J;
                    if (right != null)
                    {
                        this.CollectSubId(right, parameters);
                    }
                }
                else
                {
                    Dr comparison = (Dr) condition;
                    string columnName = comparison.W.a;
                    yto<ycq> enumerator = this.columns.i();
                    try
                    {
                        while (enumerator.MoveNext())
                        {
                            ycq current = enumerator.Current;
                            if (ygv.P(columnName, current.GetAttr("columnname")))
                            {
                                bool isSubKey = yUq.h(current.GetAttr("other:issubkey"), false);
                                if (isSubKey)
                                {
                                    if (!comparison.f.Equals("="))
                                    {
                                        throw new yUc("Operator '" + comparison.f + "' is not supported in this query.");
                                    }
                                    string value = comparison.bbl.a;
                                    PH parameter = WZ.u(parameters, value);
                                    if (parameter != null)
                                    {
                                        value = parameter.Q.ToString();
                                    }
                                    this.subId = value;
                                }
                            }
                        }
                    }
                    finally
                    {
                        if (enumerator != null)
                        {
                            ((IDisposable) enumerator).Dispose();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only AND trees are accepted. Each leaf maps to a criterion type: the first matching
        /// column's other:criterion, or else its column name. Types not listed in
        /// searchableCriteria throw, and a type already collected throws as well, so each criterion
        /// appears at most once.
        /// </summary>
        private void CollectCriteria(DU condition)
        {
            if (condition != null)
            {
                if (condition is Dx)
                {
                    Dx logic = (Dx) condition;
                    if (!logic.A.Equals(DZ._And))
                    {
                        throw new yUc("Logic operator '" + logic.A + "' is not supported for Dynamics GP.");
                    }
                    DU left = logic.f;
                    if (left != null)
                    {
                        this.CollectCriteria(left);
                    }
                    DU right = logic.J;
                    if (right != null)
                    {
                        this.CollectCriteria(right);
                    }
                }
                else
                {
                    Dr comparison = (Dr) condition;
                    string columnName = comparison.W.a;
                    string type = "";
                    yto<ycq> enumerator = this.columns.i();
                    try
                    {
                        while (enumerator.MoveNext())
                        {
                            ycq current = enumerator.Current;
                            if (ygv.P(columnName, current.GetAttr("columnname")))
                            {
                                type = current.GetAttr("other:criterion");
                                if (yUq.gq(type))
                                {
                                    type = current.GetAttr("columnname");
                                }
                                break;
                            }
                        }
                    }
                    finally
                    {
                        if (enumerator != null)
                        {
                            ((IDisposable) enumerator).Dispose();
                        }
                    }
                    // The operand is resolved here but escaped only inside BuildCriterion.
                    string value = ResolveParameter(comparison.bbl.a, this.criteriaParameters);
                    string comparisonOperator = comparison.f;
                    string criterion = "<a:" + type + " xmlns:b=\"http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.Common\">\n" + this.BuildCriterion(comparisonOperator, value) + "</a:" + type + ">\n";
                    int index = -1;
                    for (int i = 0; i < this.searchableCriteria.Length; i++)
                    {
                        if (this.searchableCriteria[i].Equals(type))
                        {
                            index = i;
                            break;
                        }
                    }
                    if (index == -1)
                    {
                        throw new yUc("The column " + type + " is not searchable.");
                    }
                    if (this.criteriaIndexes.Contains(index))
                    {
                        throw new yUc("Dynamics GP accepts the criterion " + type + " only once in the WHERE clause.");
                    }
                    this.criteriaXml.Add(criterion);
                    this.criteriaIndexes.Add(index);
                }
            }
        }

        /// <summary>
        /// Maps the comparison operator to the criterion child element. &gt;= becomes From, &lt;=
        /// becomes To, and both != and &lt;&gt; become NotEqualValue. IS and IS NOT reuse
        /// EqualValue and NotEqualValue, and a NULL operand becomes an empty value. Example: &gt;=
        /// with 100 gives a From element holding 100, indented by two spaces and ending in a
        /// newline.
        /// </summary>
        private string BuildCriterion(string comparisonOperator, string value)
        {
            string element = "";
            if (comparisonOperator.Equals("="))
            {
                element = "EqualValue";
            }
            else if (comparisonOperator.Equals("!="))
            {
                element = "NotEqualValue";
            }
            else if (comparisonOperator.Equals("<>"))
            {
                element = "NotEqualValue";
            }
            else if (comparisonOperator.Equals(">"))
            {
                element = "GreaterThan";
            }
            else if (comparisonOperator.Equals("<"))
            {
                element = "LessThan";
            }
            else if (comparisonOperator.Equals(">="))
            {
                element = "From";
            }
            else if (comparisonOperator.Equals("<="))
            {
                element = "To";
            }
            else if (comparisonOperator.Equals("LIKE"))
            {
                element = "Like";
            }
            else if (ygv.P(comparisonOperator, "IS"))
            {
                element = "EqualValue";
                if (ygv.P(value, "NULL"))
                {
                    value = "";
                }
            }
            else if (ygv.P(comparisonOperator, "IS NOT"))
            {
                element = "NotEqualValue";
                if (ygv.P(value, "NULL"))
                {
                    value = "";
                }
            }
            return "  <b:" + element + ">" + EscapeXml(value) + "</b:" + element + ">\n";
        }

        /// <summary>
        /// Only AND trees are accepted. Returns the raw operand of the first comparison whose
        /// column is in keys, preferring the left branch's result over the right. The operator is
        /// not examined and the operand is not resolved; callers resolve it with ResolveParameter.
        /// Returns an empty string when nothing matches.
        /// </summary>
        private string FindKeyValue(DU condition, string[] keys)
        {
            if (condition is Dx)
            {
                Dx logic = (Dx) condition;
                if (!logic.A.Equals(DZ._And))
                {
                    throw new yUc("Logic operator '" + logic.A + "' is not supported for Dynamics GP.");
                }
                string leftValue = "";
                string rightValue = "";
                DU left = logic.f;
                if (left != null)
                {
                    leftValue = this.FindKeyValue(left, keys);
                }
                DU right = logic.J;
                if (right != null)
                {
                    rightValue = this.FindKeyValue(right, keys);
                }
                if (!yUq.gq(leftValue))
                {
                    return leftValue;
                }
                return rightValue;
            }
            Dr comparison = (Dr) condition;
            string columnName = comparison.W.a;
            for (int i = 0; i < keys.Length; i++)
            {
                if (ygv.P(columnName, keys[i]))
                {
                    return comparison.bbl.a;
                }
            }
            return "";
        }

        /// <summary>
        /// The operator is checked before any column lookup, so every comparison passed here must
        /// use "=". Only columns flagged iskey, or named as one of the four line-key ids, can set
        /// recordId, and sub-key columns are skipped. The first qualifying column sets recordId and
        /// returns. When no column qualifies, recordId keeps its earlier value.
        /// </summary>
        private void SetRecordId(Dr comparison, ytE<PH> parameters)
        {
            string columnName = comparison.W.a;
            if (!comparison.f.Equals("="))
            {
                throw new yUc("Operator '" + comparison.f + "' is not supported in this query.");
            }
            yto<ycq> enumerator = this.columns.i();
            try
            {
                while (enumerator.MoveNext())
                {
                    ycq current = enumerator.Current;
                    string name = current.GetAttr("columnname");
                    if (ygv.P(columnName, name))
                    {
                        bool isKey = yUq.h(current.GetAttr("iskey"), false);
                        bool isSubKey = yUq.h(current.GetAttr("other:issubkey"), false);
                        if (!isKey && !ygv.P(columnName, "PurchaseOrderId") && !ygv.P(columnName, "PurchaseInvoiceId") && !ygv.P(columnName, "SalesOrderId") && !ygv.P(columnName, "SalesInvoiceId"))
                        {
                            continue;
                        }
                        if (!isSubKey)
                        {
                            string value = comparison.bbl.a;
                            PH parameter = WZ.u(parameters, value);
                            if (parameter != null)
                            {
                                value = parameter.Q.ToString();
                            }
                            this.recordId = value;
                            return;
                        }
                    }
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    ((IDisposable) enumerator).Dispose();
                }
            }
        }
    }
}

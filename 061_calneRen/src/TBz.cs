/*
 * Converts a parsed query operation into the strings a data-contract XML service call needs, and
 * the query name passed to eH picks the task. eH first asks TransformKeyQuery, which reads the
 * operation and the column definitions from the context, and falls back to the base class's eH
 * when that answer passes TSm.Pn. A name selects one job: a criteria document built from the WHERE
 * clause, a key, sub-key, lines key or line id taken from a condition, a value map, or a record
 * body serialized by t. keyValue and subKeyValue are shared between steps: the key-finding helpers
 * fill them, and t reads them to choose between a new and an existing record. BuildCriteria,
 * FindSubKeyValue and FindValueForColumns throw on any logical operator other than AND.
 */
using System;
using System.Security;

namespace calneRen {

    /// <summary>
    /// Subclass of BL that overrides eH. Its private fields carry state from one step to the next.
    /// t is public and reads columns, keyValue and subKeyValue directly, so a caller that uses it
    /// outside TransformKeyQuery must set those first, through y and the key-finding steps.
    /// </summary>
    internal class TBz : BL
        {
            
            #region Private fields
            
            /// <summary>
            /// Outer criteria document. String.Format fills {0} with the restriction elements that
            /// BuildCriteria produced, after the three fixed nil elements, and those restrictions
            /// use the a prefix declared on the root.
            /// </summary>
            private static string criteriaTemplate = "<criteria xmlns:a=\"http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.GP\" xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\">\n  <columns i:nil=\"true\" xmlns=\"http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.Common\" xmlns:b=\"http://schemas.microsoft.com/2003/10/Serialization/Arrays\"/>\n  <convertToUpperCaseRestriction i:nil=\"true\" xmlns=\"http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.Common\"/>\n  <restrictions i:nil=\"true\" xmlns=\"http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.Common\"/>\n{0}</criteria>";
            /// <summary>
            /// Typed amount item used by the MoneyPercentChoice, CustomerCreditLimit and
            /// MaximumWriteoff branches of t. {0} becomes the type name after the b: prefix, {1} is
            /// either a b:Currency or a b:DecimalDigits element, and {2} is the amount text.
            /// </summary>
            private static string itemTemplate = "<a:Item i:type=\"b:{0}\" xmlns:b=\"http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.Common\">{1}<b:Value>{2}</b:Value></a:Item>";
            /// <summary>
            /// {0} is the optional ExpirationDate element and {1} the optional Number element, both
            /// already wrapped by the PaymentCardAccount branch of t. {2} is the card type id
            /// already wrapped in a:Id, so the number and the type key both end up inside a:Key.
            /// </summary>
            private static string paymentCardTemplate = "{0}<a:Key>{1}<a:PaymentCardTypeKey>{2}</a:PaymentCardTypeKey></a:Key>";
            /// <summary>
            /// {0} serves as both the opening and the closing element name (To, CC or BCC), and {1}
            /// is the recipient text placed in a single b:string.
            /// </summary>
            private static string recipientTemplate = "<a:{0} xmlns:b=\"http://schemas.microsoft.com/2003/10/Serialization/Arrays\"><b:string>{1}</b:string></a:{0}>";
            /// <summary>
            /// Key content for tables with a sub-key. {0} names the wrapper element (the sub-key
            /// column, with a trailing Id already turned into Key), {1} is the sub-key id inside
            /// it, and {2} is the main key id, which follows as a sibling a:Id.
            /// </summary>
            private static string subKeyTemplate = "<a:{0}>\n<a:Id>{1}</a:Id>\n</a:{0}>\n<a:Id>{2}</a:Id>";
            /// <summary>
            /// Quantity content, with DecimalDigits fixed at 0 and {0} as the formatted value.
            /// </summary>
            private static string quantityTemplate = "<b:DecimalDigits>0</b:DecimalDigits><b:Value>{0}</b:Value>";
            /// <summary>
            /// {0} is the line sequence number and {1} the parent purchase transaction id. The
            /// PurchaseTransactionLineKey branch of t fills both from fixed column names.
            /// </summary>
            private static string purchaseLineKeyTemplate = "<a:LineSequenceNumber>{0}</a:LineSequenceNumber><a:PurchaseTransactionKey><a:Id>{1}</a:Id></a:PurchaseTransactionKey>";
            /// <summary>
            /// {0} is the line sequence number (the formatted value of the SalesLineKey column) and
            /// {1} the SalesDocumentKey value.
            /// </summary>
            private static string salesLineKeyTemplate = "<a:LineSequenceNumber>{0}</a:LineSequenceNumber><a:SalesDocumentKey><a:Id>{1}</a:Id></a:SalesDocumentKey>";
            /// <summary>
            /// One entry of the update map. {0} is the lowercased element name, {1} the value, {2}
            /// the index of the column definition in columns, and {3} the gptype. Unlike the other
            /// templates it has no namespace prefixes.
            /// </summary>
            private static string mapTemplate = "<{0}><value>{1}</value><index>{2}</index><type>{3}</type></{0}>";

            
            /// <summary>
            /// Columns that the Address branch of t reads and removes, in this order. The written
            /// Address element keeps this order however the values were supplied, and Phone1 and
            /// Phone2 get a wrapped b:Value.
            /// </summary>
            private static string[] addressFields = new[] { "City", "Line1", "Line2", "PostalCode", "State", "CountryRegion", "Phone1", "Phone2" };        
            /// <summary>
            /// Columns folded into one ApplicantApplication element. The four ending in Id become
            /// ...Key elements holding a:Id, ColorCode with ColorName and ReferenceSource with
            /// ReferenceDescription become paired sub-elements, and the rest are written as plain
            /// a: elements.
            /// </summary>
            private static string[] applicationFields = new[] { "ColorCode", "ColorName", "DateApplied", "DepartmentId", "DivisionId", "IsReplyLetterSent", "IsWillRelocate", "Location", "PositionId", "ReferenceSource", "ReferenceDescription", "RequisitionId", "Status" };
            /// <summary>
            /// Column definitions for the current operation. Every lookup matches a column name
            /// against a definition's columnname entry with TNN.B, and a definition's index in this
            /// list also sets element order in t and the map index in BuildUpdateMap.
            /// </summary>
            private TNF<TyG> columns;
            /// <summary>
            /// Searchable names for the current criteria query, in the order their restrictions
            /// must appear in the output. BuildCriteria compares criterion names against them with
            /// exact, case-sensitive string equality.
            /// </summary>
            private string[] criteriaColumns;
            /// <summary>
            /// Parallel to criteriaIndexes. Entry n here is a restriction fragment, and entry n
            /// there is the index of that fragment's criterion in criteriaColumns. Both lists are
            /// rebuilt for each criteria query.
            /// </summary>
            private TcS criteriaXml;
            private TcS criteriaIndexes;
            /// <summary>
            /// Main key found by SetKeyValue. Each query type that fills it first resets it to "",
            /// and t treats a value that passes TSm.Pn as a new record.
            /// </summary>
            private string keyValue;
            /// <summary>
            /// Sub-key found by FindSubKeyValue, or read from the inserted values in t. The later
            /// of several matches wins, because each match overwrites it.
            /// </summary>
            private string subKeyValue;
            /// <summary>
            /// Parameters for the current criteria query. They are held in a field because
            /// BuildCriteria recurses without a parameter argument.
            /// </summary>
            private TNF<Wd> criteriaParameters;
            
            
            #endregion Private fields
            
            #region Public methods

            /// <summary>
            /// Sets the list of columns defined for the current resource (operation)
            /// </summary>
            /// <param name="columnList"></param>
            public void y(TNF<TyG> columnList)
            {
                // TransformKeyQuery overwrites this from context.B on every call, so the list set
                // here matters only to code that calls t directly.
                columns = columnList;
            }

            /// <summary>
            /// 	<para>
            ///  Method transforms the query into the
            /// application's native set of instructions. Conditions specified in the
            /// WHERE clause of select queries are extracted.
            /// </para>
            /// 	<para></para>
            /// </summary>
            /// <param name="query">
            /// <para>Query to transform; single command.</para>
            ///  </param>
            public override string eH(string query, WX context)
            {
                string result;

                // TransformKeyQuery returns "" when the name matches no branch, when the operation
                // part the branch needs is null, or when a branch finishes without returning.
                // Because it is tried first, a name it handles never reaches the base class.
                result = TransformKeyQuery(query, context);
                if (TSm.Pn(result))
                {
                    // The base class gets the original query text unchanged, not anything
                    // TransformKeyQuery computed.
                    result = base.eH(query, context);
                }

                return result;
            }

            #endregion Public methods

            #region Protected methods

            /// <summary>
            /// Dispatches on the query name. The criteria and select branches read operation.B(),
            /// the insert branches operation.x(), the update branches operation.m() and the delete
            /// branches operation.g(), and each does nothing when its part is null. Names are
            /// matched in different ways (TNN.B, exact Equals or StartsWith), and the first
            /// matching branch in this order is the only one tried, even if it ends up returning
            /// nothing.
            /// </summary>
            private string TransformKeyQuery(string query, WX context)
            {
                PI operation;
                
                // Every exception raised inside, including the TSG errors thrown here and in the
                // helpers, is caught below and rethrown as a new TSG built from TSm.wy, so callers
                // only ever see TSG.
                try
                {
                    operation = context.L;
                    // columns is replaced here so every helper below sees this operation's
                    // definitions, whatever y set before.
                    columns = context.B;


                    // The criteria name carries its searchable column list after the prefix. The
                    // second element TSm.yn returns for the name and "_" becomes the list, which
                    // is then split on "," into criteriaColumns. If there is no second element,
                    // the indexer throws, and the catch turns that into a TSG.
                    if (query.StartsWith("criteria_"))
                    {
                        if ((operation != null) && (operation.B() != null))
                        {
                            string keyList = TSm.yn(query, "_")[1];
                            criteriaColumns = TSm.yn(keyList, ",");

                            Lm whereClause = operation.B().H;
                            // Fresh lists for each call keep restrictions from an earlier criteria
                            // query out of this one.
                            criteriaXml = new TcS();
                            criteriaIndexes = new TcS();
                            criteriaParameters = context.s;

                            // BuildCriteria throws if a field is not searchable, appears twice, or
                            // is joined by anything but AND. Nothing is returned in that case.
                            BuildCriteria(whereClause);

                            string restrictions = "";
                            // Output follows criteriaColumns order, not WHERE order. Example: with
                            // criteriaColumns [Name, Class] and WHERE Class = 'x' AND Name = 'y',
                            // criteriaIndexes is [1, 0]. At k = 0, IndexOf(0) is 1, so the Name
                            // fragment comes first. At k = 1 the Class fragment follows. Columns
                            // that are not restricted are skipped.
                            for (int k = 0; k < criteriaColumns.Length; k++)
                            {
                                if (criteriaIndexes.Contains(k))
                                {
                                    int position = criteriaIndexes.IndexOf(k);
                                    restrictions += criteriaXml.K(position);
                                }
                            }

                            // With no restrictions at all the template gets "", leaving only the
                            // three nil elements.
                            return String.Format(criteriaTemplate, restrictions);
                        }
                    }
                    else if (TNN.B(query, "select_summary"))
                    {
                        if ((operation != null) && (operation.B() != null))
                        {
                            Lm expression = operation.B().H;
                            // Only a single comparison qualifies. A WHERE clause joined by AND or
                            // OR falls through to the final "", so eH passes the query to the base
                            // class.
                            if (expression is LW)
                            {
                                LW simple = (LW)expression;
                                // A single comparison with any operator other than "=" also falls
                                // through, so SetKeyValue never sees it here and cannot throw.
                                if (simple.L.Equals("="))
                                {
                                    // If the compared column is not a key, or is a sub-key,
                                    // keyValue stays "" and that "" is returned. Because it passes
                                    // TSm.Pn, eH then uses the base class.
                                    keyValue = "";
                                    SetKeyValue(simple, context.s);
                                    return keyValue;
                                }
                            }
                        }
                    }
                    else if (TNN.B(query, "select_summary_subid"))
                    {
                        if ((operation != null) && (operation.B() != null))
                        {
                            Lm expression = operation.B().H;
                            if (expression is LE)
                            {
                                LE logical = (LE)expression;
                                // Only two plain comparisons joined directly by AND are handled. A
                                // nested condition on either side falls through to "".
                                if (logical.y == PJ.PG_AND)
                                {
                                    Lm left = logical.U;
                                    Lm right = logical.h;
                                    if (left is LW && right is LW)
                                    {
                                        // Both sides go through both helpers because either side
                                        // may hold the key or the sub-key. SetKeyValue throws if
                                        // either side uses an operator other than "=", even a side
                                        // that names neither key.
                                        keyValue = "";
                                        SetKeyValue((LW)left, context.s);
                                        SetKeyValue((LW)right, context.s);
                                        subKeyValue = "";
                                        FindSubKeyValue((LW)left, context.s);
                                        FindSubKeyValue((LW)right, context.s);
                                        // The sub-key is returned only when both values were
                                        // found. Otherwise control reaches the final "" and the
                                        // base class handles the query.
                                        if (!(TSm.Pn(subKeyValue) || TSm.Pn(keyValue)))
                                        {
                                            return subKeyValue;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else if (TNN.B(query, "select_id"))
                    {
                        if ((operation != null) && (operation.B() != null))
                        {
                            keyValue = "";
                            // CollectKeyValue visits every comparison from left to right. When
                            // several name key columns, the last one visited decides keyValue.
                            CollectKeyValue(operation.B().H, context.s);
                            if (TSm.Pn(keyValue))
                            {
                                // Unlike select_summary, a missing key here is an error rather
                                // than a fallback to the base class.
                                throw new TSG("The key must be specified in the WHERE clause.");
                            }
                            return keyValue;
                        }
                    }
                    else if (TNN.B(query, "select_subid"))
                    {
                        if ((operation != null) && (operation.B() != null))
                        {
                            subKeyValue = "";
                            // A missing sub-key returns "" without an error, which sends the query
                            // to the base class in eH.
                            FindSubKeyValue(operation.B().H, context.s);
                            return subKeyValue;
                        }
                    }
                    else if (TNN.B(query, "insert_record"))
                    {
                        if ((operation != null) && (operation.x() != null))
                        {
                            // Both keys are cleared so t sees a new record and takes the key and
                            // any sub-key from the inserted values, not from an earlier query on
                            // this instance.
                            keyValue = "";
                            subKeyValue = "";
                            return t(operation.x().bgh, context.s, false);
                        }
                    }
                    else if (TNN.B(query, "update_id"))
                    {
                        if ((operation != null) && (operation.m() != null))
                        {
                            keyValue = "";
                            // Key columns are looked up in the update's WHERE clause, which must
                            // hold a key comparison.
                            CollectKeyValue(operation.m().H, context.s);
                            if (TSm.Pn(keyValue))
                            {
                                throw new TSG("The Id must be specified to update records in Dynamics GP.");
                            }
                            return keyValue;
                        }
                    }
                    else if (TNN.B(query, "update_subid"))
                    {
                        if ((operation != null) && (operation.m() != null))
                        {
                            subKeyValue = "";
                            FindSubKeyValue(operation.m().H, context.s);
                            return subKeyValue;
                        }
                    }
                    else if (TNN.B(query, "update_map"))
                    {
                        if ((operation != null) && (operation.m() != null))
                        {
                            // Builds the value map from the SET values. No key lookup happens, so
                            // keyValue and subKeyValue keep whatever earlier calls left.
                            return BuildUpdateMap(operation.m().bgh, context.s);
                        }
                    }
                    else if (query.Equals("update_record"))
                    {
                        if ((operation != null) && (operation.m() != null))
                        {
                            // Both fields are reset and refilled from the WHERE clause before t
                            // runs. Because keyValue then fails TSm.Pn, t writes an
                            // existing-record body, prepending the key element and rejecting
                            // changes to key and sub-key columns.
                            subKeyValue = "";
                            keyValue = "";
                            // The sub-key search runs first. It throws on a non-AND logical
                            // operator before CollectKeyValue, which accepts any logical operator,
                            // gets to walk the tree.
                            FindSubKeyValue(operation.m().H, context.s);
                            CollectKeyValue(operation.m().H, context.s);
                            if (TSm.Pn(keyValue))
                            {
                                throw new TSG("The Id must be specified to update records in Dynamics GP.");
                            }
                            return t(operation.m().bgh, context.s, false);
                        }
                    }
                    else if (query.Equals("delete_subid"))
                    {
                        if ((operation != null) && (operation.g() != null))
                        {
                            subKeyValue = "";
                            // As in select_subid, a missing sub-key returns "", and eH then defers
                            // to the base class.
                            FindSubKeyValue(operation.g().H, context.s);
                            return subKeyValue;
                        }
                    }
                    else if (query.Equals("insert_lineskey"))
                    {
                        if ((operation != null) && (operation.x() != null))
                        {
                            TNF<LS> values = operation.x().bgh;
                            bool found = false;
                            string linesKey = "";
                            // Takes the first inserted value whose column matches one of the four
                            // order or invoice id names. Any later such value is ignored.
                            for (int k = 0; k < values.J(); k++)
                            {
                                LS input = values.v(k);
                                var column = input.w;
                                if (TNN.B(column, "SalesOrderId") || TNN.B(column, "SalesInvoiceId") || TNN.B(column, "PurchaseOrderId") || TNN.B(column, "PurchaseInvoiceId"))
                                {
                                    found = true;
                                    linesKey = ResolveParameter(input.i.l, context.s);
                                    break;
                                }
                            }

                            // Throws when none of the four columns was supplied, or when the value
                            // found, after parameter resolution, passes TSm.Pn.
                            if (!(found && !TSm.Pn(linesKey)))
                            {
                                throw new TSG("LinesKey (SalesOrderId, SalesInvoiceId, PurchaseInvoiceId, PurchaseOrderId) must be specified to insert/update/delete line tables.");
                            }
                            return linesKey;
                        }
                    }
                    else if (TNN.B(query, "insert_linerecord"))
                    {
                        if ((operation != null) && (operation.x() != null))
                        {
                            // With isLineRecord true, t treats the values as a new record no
                            // matter what keyValue holds, skips the Id index lookup and lets
                            // read-only columns through.
                            return t(operation.x().bgh, context.s, true);
                        }
                    }
                    else if (TNN.B(query, "update_lineskey"))
                    {
                        if ((operation != null) && (operation.m() != null))
                        {
                            // FindValueForColumns returns the raw right-hand text of the first
                            // matching comparison, preferring the left branch, and
                            // ResolveParameter then substitutes a parameter value when one
                            // matches.
                            string[] keyColumns = new[] { "SalesOrderId", "SalesInvoiceId", "PurchaseInvoiceId", "PurchaseOrderId" };
                            string linesKey = ResolveParameter(FindValueForColumns(operation.m().H, keyColumns), context.s);
                            if (TSm.Pn(linesKey))
                            {
                                throw new TSG("LinesKey (SalesOrderId, SalesInvoiceId, PurchaseInvoiceId, PurchaseOrderId) must be specified to insert/update/delete line tables.");
                            }
                            return linesKey;
                        }
                    }
                    else if (TNN.B(query, "update_lineid"))
                    {
                        if ((operation != null) && (operation.m() != null))
                        {
                            string[] keyColumns = new[] { "Id" };
                            // Throws unless the WHERE clause has an Id comparison whose resolved
                            // value fails TSm.Pn.
                            string lineId = ResolveParameter(FindValueForColumns(operation.m().H, keyColumns), context.s);
                            if (TSm.Pn(lineId))
                            {
                                throw new TSG("Updating multiple line-items at the same time is not supported in the current version. Please use a separate update statement for each line.");
                            }
                            return lineId;
                        }
                    }
                    else if (TNN.B(query, "update_linerecord"))
                    {
                        if ((operation != null) && (operation.m() != null))
                        {
                            // Same serialization as insert_linerecord, applied to the update's SET
                            // values.
                            return t(operation.m().bgh, context.s, true);
                        }
                    }
                    else if (query.StartsWith("delete_lineskey"))
                    {
                        if ((operation != null) && (operation.g() != null))
                        {
                            // Unlike the update branches, this name and delete_lineid are matched
                            // with StartsWith, so longer names with these prefixes also land here.
                            string[] keyColumns = new[] { "SalesOrderId", "SalesInvoiceId", "PurchaseInvoiceId", "PurchaseOrderId" };
                            string linesKey = ResolveParameter(FindValueForColumns(operation.g().H, keyColumns), context.s);
                            if (TSm.Pn(linesKey))
                            {
                                throw new TSG("The LinesKey (SalesOrderId, SalesInvoiceId, PurchaseInvoiceId, or PurchaseOrderId) must be specified to insert/update/delete line tables.");
                            }
                            return linesKey;
                        }
                    }
                    else if (query.StartsWith("delete_lineid"))
                    {
                        if ((operation != null) && (operation.g() != null))
                        {
                            string[] keyColumns = new[] { "Id" };
                            string lineId = ResolveParameter(FindValueForColumns(operation.g().H, keyColumns), context.s);
                            if (TSm.Pn(lineId))
                            {
                                throw new TSG("The Id must be specified to insert/update/delete line tables.");
                            }
                            return lineId;
                        }
                    }
                    else if (query.Equals("lines_inputxml"))
                    {
                        // When both operation.x() and operation.m() are non-null, the values from
                        // operation.m() replace the ones from operation.x().
                        TNF<LS> values = null;
                        if (operation != null)
                        {
                            if (operation.x() != null)
                            {
                                values = operation.x().bgh;
                            }
                            if (operation.m() != null)
                            {
                                values = operation.m().bgh;
                            }
                            TNF<Wd> parameters = context.s;
                            // Returns the first supplied value whose column definition has gptype
                            // Lines, with a parameter substituted when one matches. The outer loop
                            // runs over values, so the order of the values decides which one wins
                            // when several qualify.
                            for (int k = 0; k < values.J(); k++)
                            {
                                LS input = values.v(k);
                                string column = input.w;
                                string text = input.i.l;

                                for (int n = 0; n < columns.J(); n++)
                                {
                                    TyG definition = columns.v(n);
                                    if (TNN.B(column, definition.HN("columnname")))
                                    {
                                        string gpType = definition.HN("other:gptype");
                                        if (gpType != null && gpType.Equals("Lines"))
                                        {
                                            if (parameters != null)
                                            {
                                                Wd parameter = WJ.x(parameters, text);
                                                if (parameter != null)
                                                {
                                                    text = Convert.ToString(parameter.w);
                                                }
                                            }
                                            return text;
                                        }
                                    }
                                }
                            }
                        }
                    }

                }
                catch (Exception ex)
                {
                    // The new TSG carries only what TSm.wy produces from the caught exception.
                    throw new TSG(TSm.wy(ex));
                }

                // Reached by every path that does not return earlier, including a name that
                // matched a branch whose preconditions failed.
                return ("");
            }
            
            /// <summary>
            /// Writes one mapTemplate element per supplied value that has a column definition, in
            /// the order of the values. Values with no definition are dropped without an error.
            /// Example: a value for column Amount, defined at index 3 with no other:gpitem, yields
            /// an element named amount with index 3 and that column's gptype.
            /// </summary>
            private string BuildUpdateMap(TNF<LS> values, TNF<Wd> parameters)
            {
                TNG buffer;
                string result;

                buffer = new TNG();

                for (int f = 0; f < values.J(); f++)
                {
                    LS input = values.v(f);
                    string column = input.w;
                    for (int k = 0; k < columns.J(); k++)
                    {
                        TyG definition = columns.v(k);
                        if (TNN.B(column, definition.HN("columnname")))
                        {
                            // The raw expression text is used, and a matching parameter replaces
                            // it.
                            string text = input.i.l;
                            // other:gpitem renames the element. When it is missing, the column
                            // name as supplied in the query is used, lowercased below.
                            string item = definition.HN("other:gpitem");
                            if (TSm.Pn(item))
                            {
                                item = column;
                            }
                            if (parameters != null)
                            {
                                Wd parameter = WJ.x(parameters, text);
                                if (parameter != null)
                                {
                                    text = Convert.ToString(parameter.w);
                                }
                            }

                            string dataType = definition.HN("datatype");
                            text = FormatValue(dataType, text);
                            string gpType = definition.HN("other:gptype");
                            // Unlike t, this path does not XML-escape; the formatted text goes
                            // through TSm.PU instead.
                            buffer.Hi(String.Format(mapTemplate, item.ToLower(), TSm.PU(text), k, gpType));
                            break;
                        }
                    }
                }

                result = buffer.ToString();
                return result;
            }

            /// <summary>
            /// Serializes inserted or updated values into a run of a: elements ordered by column
            /// position. Each element is an entry in four parallel lists (name, optional namespace
            /// declaration, position and inner content), and the lists are emitted lowest position
            /// first at the end. For an existing record the key element comes from keyValue and
            /// subKeyValue. For a new record it comes from the iskey column among the values.
            /// Compound types read partner columns with GetColumnValue and remove them from values.
            /// </summary>
            public string t(TNF<LS> values, TNF<Wd> parameters, bool isLineRecord)
            {
                // The position reserved for the key element is the id column's other:gpindex plus
                // one. Line records skip the lookup and keep 0.
                int idIndex = 0;
                if (!isLineRecord)
                {
                    for (int g = 0; g < columns.J(); g++)
                    {
                        TyG definition = columns.v(g);
                        string columnName = Convert.ToString(definition.HN("columnname"));
                        if (TNN.B(columnName, "id"))
                        {
                            // TSm.yb with "" gives the text the TSm.Pn check below runs on.
                            string gpIndex = TSm.yb(definition.HN("other:gpindex"), "");
                            if (TSm.Pn(gpIndex))
                            {
                                throw new TSG("Could not find the Id index in the Id columns.");
                            }
                            // Example: if TSm.D yields 2 for the gpindex, idIndex is 3, and the
                            // position shift further down leaves slot 3 free for the key element.
                            idIndex = TSm.D(gpIndex, 0) + 1;
                            break;
                        }
                    }
                }

                // A record counts as new when keyValue passes TSm.Pn. Line records always count as
                // new.
                bool isNewRecord = TSm.Pn(keyValue);
                if (isLineRecord)
                {
                    isNewRecord = isLineRecord;
                }
                bool hasSubKey = false;
                string subKeyColumn = "";
                // hasSubKey ends true only when some definition has other:issubkey, and
                // subKeyColumn then holds the first such column name. The flag is reassigned on
                // every pass, but the break stops at the first true.
                for (int g = 0; g < columns.J(); g++)
                {
                    TyG definition = columns.v(g);
                    hasSubKey = TSm.E(definition.HN("other:issubkey"), false);
                    if (hasSubKey)
                    {
                        subKeyColumn = definition.HN("columnname");
                        break;
                    }
                }
                // The four lists must stay the same length and aligned by index. Every branch
                // below adds exactly one entry to each, or none, and the output loop removes from
                // all four at the same index.
                TcS elementNames = new TcS();
                TcS namespaces = new TcS();
                TcS positions = new TcS();
                TcS contents = new TcS();
                TNG output = new TNG();
                // For an existing record the key element is added before any value, using keyValue
                // and subKeyValue taken from the WHERE clause earlier.
                if (!isNewRecord)
                {
                    string keyType = "";
                    for (int g = 0; g < columns.J(); g++)
                    {
                        TyG definition = columns.v(g);
                        string columnName = Convert.ToString(definition.HN("columnname"));
                        if (TNN.B(columnName, "id"))
                        {

                            keyType = Convert.ToString(definition.HN("other:gptype"));
                            break;
                        }
                    }

                    // The id column's gptype names the key element. When it has none, the element
                    // is called Key.
                    if (!TSm.Pn(keyType))
                    {
                        elementNames.Add(keyType);
                    }
                    else
                    {
                        elementNames.Add("Key");
                    }
                    namespaces.Add("");
                    positions.Add(idIndex);

                    if (hasSubKey)
                    {
                        // On update a table with a sub-key needs the sub-key in the WHERE clause,
                        // because sub-key columns cannot be set through the values.
                        if (TSm.Pn(subKeyValue))
                        {
                            throw new TSG("The column " + subKeyColumn + " must be specified in an update.");
                        }
                        // A trailing Id becomes Key for the wrapper element. For example, ParentId
                        // gives ParentKey.
                        if (subKeyColumn.EndsWith("Id"))
                        {
                            subKeyColumn = TNN.U(subKeyColumn, 0, (subKeyColumn.Length - 2)) + "Key";
                        }
                        contents.Add(String.Format(subKeyTemplate, subKeyColumn, EscapeXml(subKeyValue), EscapeXml(keyValue)));
                    }
                    else
                    {
                        contents.Add("<a:Id>" + EscapeXml(keyValue) + "</a:Id>");
                    }
                }

                // index is changed inside the loop. Branches that remove entries from values step
                // it back by one so that the entry moving into the current slot is still read
                // after the increment.
                for (int index = 0; index < values.J(); index++)
                {
                    LS input = values.v(index);
                    string columnName = input.w;
                    string text = input.i.l;
                    // A matching parameter replaces the raw expression text before any type
                    // handling.
                    if (parameters != null)
                    {
                        Wd parameter = WJ.x(parameters, text);
                        if (parameter != null)
                        {
                            text = Convert.ToString(parameter.w);
                        }
                    }

                    string dataType = "";
                    string gpType = "";
                    // For line records the SalesDocumentKey value is not emitted on its own. The
                    // SalesLineKey branch reads it with GetColumnValue.
                    if (isLineRecord && TNN.B(columnName, "SalesDocumentKey"))
                    {
                        continue;
                    }
                    else
                    {
                        bool isKey = false;
                        bool isKnown = false;
                        bool isSkipped = false;
                        int position = 0;
                        // The first definition matching the column decides everything. isKnown
                        // stays false when none matches, which ends in the does-not-exist error
                        // below.
                        for (int g = 0; g < columns.J(); g++)
                        {
                            TyG definition = columns.v(g);
                            if (TNN.B(columnName, definition.HN("columnname")))
                            {
                                // Read-only columns are rejected only for record bodies. In line
                                // records they pass and are serialized like any other column.
                                if (TSm.E(definition.HN("isreadonly"), false))
                                {
                                    if (!isLineRecord)
                                    {
                                        throw new TSG("The column " + columnName + " is read-only.");
                                    }
                                }

                                dataType = Convert.ToString(definition.HN("datatype"));
                                gpType = Convert.ToString(definition.HN("other:gptype"));
                                // columnName takes the definition's spelling, so element names
                                // follow the definition rather than the query text.
                                columnName = Convert.ToString(definition.HN("columnname"));
                                // A key column on an existing record cannot be changed, so it
                                // throws. On a new record it becomes the key element.
                                if (TSm.E(definition.HN("iskey"), false))
                                {
                                    if (isNewRecord)
                                    {
                                        isKey = true;
                                    }
                                    else
                                    {

                                        throw new TSG("The column " + columnName + " cannot be modified.");
                                    }
                                }
                                // A sub-key column is not written on its own: on insert it is read
                                // into the key element, and on update it throws. The one exception
                                // is a sub-key with gptype SalesLineKey, which continues to its
                                // own branch.
                                if (TSm.E(definition.HN("other:issubkey"), false))
                                {
                                    if (!((gpType != null) && gpType.Equals("SalesLineKey")))
                                    {
                                        if (isNewRecord)
                                        {
                                            isSkipped = true;
                                        }
                                        else
                                        {

                                            throw new TSG("The column " + columnName + " cannot be modified.");
                                        }
                                    }
                                }
                                // Example: with idIndex 3, definitions at g = 0, 1 and 2 keep
                                // positions 0, 1 and 2, while g = 3 moves to 4, leaving 3 for the
                                // key. With a line record, idIndex is 0 and every column shifts up
                                // by one.
                                isKnown = true;
                                position = g;
                                if (g >= idIndex)
                                {
                                    position += 1;
                                }
                                break;
                            }
                        }

                        // Skipped sub-key columns produce no entry. Their value is used only when
                        // the key element is built.
                        if (isSkipped)
                        {
                            continue;
                        }
                        if (isKnown)
                        {
                            // Formatting by datatype happens before escaping, so date parsing and
                            // the boolean check see unescaped text.
                            string formatted = EscapeXml(FormatValue(dataType, text));
                            // The new record's key element takes the reserved idIndex position,
                            // the same slot that an existing record's key would use.
                            if (isKey && isNewRecord)
                            {
                                if (!TSm.Pn(gpType))
                                {
                                    elementNames.Add(gpType);
                                }
                                else
                                {
                                    elementNames.Add("Key");
                                }
                                namespaces.Add("");
                                positions.Add(idIndex);
                                if (hasSubKey)
                                {
                                    // On insert the sub-key value is read from the supplied
                                    // values, with any parameter replaced by its value, and it
                                    // must be present.
                                    subKeyValue = "";
                                    for (int g = 0; g < values.J(); g++)
                                    {
                                        LS other = values.v(g);
                                        string otherName = other.w;
                                        if (TNN.B(otherName, subKeyColumn))
                                        {
                                            subKeyValue = ResolveParameter(other.i.l, parameters);
                                            break;
                                        }
                                    }

                                    // Inserting into a table with a sub-key requires the sub-key
                                    // column among the values, even though that column is
                                    // otherwise skipped.
                                    if (TSm.Pn(subKeyValue))
                                    {
                                        throw new TSG("The column " + subKeyColumn + " must be specified.");
                                    }
                                    if (subKeyColumn.EndsWith("Id"))
                                    {
                                        subKeyColumn = TNN.U(subKeyColumn, 0, (subKeyColumn.Length - 2)) + "Key";
                                    }
                                    // The key wrapper holds the escaped sub-key and is followed by
                                    // the formatted key value as the main a:Id.
                                    contents.Add(String.Format(subKeyTemplate, subKeyColumn, EscapeXml(subKeyValue), formatted));
                                }
                                else
                                {

                                    // Without a sub-key the key element contains just the
                                    // formatted value in a:Id.
                                    contents.Add("<a:Id>" + formatted + "</a:Id>");
                                }
                            }
                            else if (TSm.Pn(gpType))
                            {
                                // A column with no gptype is written as a plain element whose
                                // content is the formatted, escaped value.
                                elementNames.Add(columnName);
                                namespaces.Add("");
                                positions.Add(position);
                                contents.Add(formatted);
                            }
                            else if (gpType.Equals("GLAccountNumberKey") || gpType.Equals("CustomerClassKey") || gpType.Equals("CustomerAddressKey") ||
                                gpType.Equals("VendorAddressKey") || gpType.Equals("AddressKey") || gpType.Equals("BuyerKey") || gpType.Equals("CostCategoryKey") ||
                                gpType.Equals("LandedCostGroupKey") || gpType.Equals("ProjectKey") || gpType.Equals("VendorKey") || gpType.Equals("PaymentTermsKey") ||
                           gpType.Equals("PurchaseOrderKey") || gpType.Equals("PriceLevelKey") || gpType.Equals("LanguageKey") || gpType.Equals("CountryRegionCodeKey") ||
                           gpType.Equals("ShippingMethodKey") || gpType.Equals("TaxScheduleKey") || gpType.Equals("SalespersonKey") ||
                           gpType.Equals("SalesTerritoryKey") || gpType.Equals("BankAccountKey") || gpType.Equals("WarehouseKey") ||
                           gpType.Equals("CustomerKey") || gpType.Equals("CommentKey") || gpType.Equals("ItemKey") || gpType.Equals("ClassKey") ||
                           gpType.Equals("PurchaseOrderKey") || gpType.Equals("RateTypeKey"))
                            {
                                // Reference keys put the value in a:Id and name the element by
                                // swapping a trailing Id for Key, so CustomerId gives CustomerKey.
                                // AddressKey matches here, so it never reaches the Address branch
                                // below, whose test is StartsWith("Address").
                                namespaces.Add("");
                                if (columnName.EndsWith("Id"))
                                {
                                    string keyName = TNN.U(columnName, 0, (columnName.Length - 2)) + "Key";
                                    elementNames.Add(keyName);
                                }
                                else
                                {
                                    elementNames.Add(columnName);
                                }
                                positions.Add(position);
                                contents.Add("<a:Id>" + formatted + "</a:Id>");
                            }
                            else if (gpType.Equals("Percent"))
                            {
                                // A Percent column gets its value in a b:Value element and
                                // declares the b prefix on that element itself.
                                elementNames.Add(columnName);
                                namespaces.Add("");
                                positions.Add(position);
                                contents.Add("<b:Value xmlns:b=\"http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.Common\">" + formatted + "</b:Value>");
                            }
                            else if (gpType.Equals("MoneyPercentChoice"))
                            {
                                // Each column of the type, amount or currency trio leads to the
                                // same base name. For example, DiscountType and DiscountCurrency
                                // both give Discount. The first column of the trio that the loop
                                // reaches builds the element and removes the others.
                                var column = columnName;
                                if (columnName.EndsWith("Type"))
                                {
                                    column = TNN.U(columnName, 0, columnName.Length - 4);
                                }
                                if (columnName.EndsWith("Currency"))
                                {
                                    column = TNN.U(columnName, 0, columnName.Length - 8);
                                }
                                // Type and amount are read, then removed. Currency is handled only
                                // for MoneyAmount, so a currency column supplied with Percent
                                // stays in values and gets processed later.
                                var typeAmount = GetColumnValue(values, column + "Type", parameters);
                                RemoveColumn(values, column + "Type");
                                var strMoney = GetColumnValue(values, column, parameters);
                                RemoveColumn(values, column);

                                // Only MoneyAmount and Percent are accepted. Any other type, or a
                                // missing one, throws.
                                if (!TSm.Pn(typeAmount) && (typeAmount.Equals("MoneyAmount") || typeAmount.Equals("Percent")))
                                {
                                    if (TSm.Pn(strMoney))
                                    {
                                        throw new TSG(column + " must be specified.");
                                    }
                                    string currency = "";
                                    // MoneyAmount puts the currency into the item. Percent puts a
                                    // fixed DecimalDigits of 0 in the same slot of itemTemplate.
                                    if (typeAmount.Equals("MoneyAmount"))
                                    {
                                        currency = GetColumnValue(values, column + "Currency", parameters);
                                        RemoveColumn(values, column + "Currency");
                                        if (TSm.Pn(currency))
                                        {
                                            throw new TSG(column + "Currency should be specified when the type is MoneyAmount.");
                                        }
                                        currency = "<b:Currency>" + currency + "</b:Currency>";
                                    }
                                    else if (typeAmount.Equals("Percent"))
                                    {
                                        currency = "<b:DecimalDigits>0</b:DecimalDigits>";
                                    }
                                    elementNames.Add(column);
                                    namespaces.Add("");
                                    contents.Add(String.Format(itemTemplate, typeAmount, currency, strMoney));
                                    positions.Add(position);
                                    // The current entry was removed along with its partners, so
                                    // the index steps back.
                                    index -= 1;
                                }
                                else
                                {
                                    throw new TSG(column + "Type must be specified. Accepted values are MoneyAmount and Percent.");
                                }
                            }
                            else if (gpType.Equals("CustomerCreditLimit"))
                            {
                                // Any column of the credit-limit group maps to the base name by
                                // stripping suffixes in this order. Example:
                                // CreditLimitPeriodAmountCurrency loses Currency, giving
                                // CreditLimitPeriodAmount, then loses PeriodAmount, giving
                                // CreditLimit. CreditLimitPeriod loses Period directly.
                                var column = columnName;
                                if (column.EndsWith("Type"))
                                {
                                    column = TNN.U(column, 0, column.Length - 4);
                                }
                                if (column.EndsWith("Currency"))
                                {
                                    column = TNN.U(column, 0, column.Length - 8);
                                }
                                if (column.EndsWith("Period"))
                                {
                                    column = TNN.U(column, 0, column.Length - 6);
                                }
                                if (column.EndsWith("PeriodAmount"))
                                {
                                    column = TNN.U(column, 0, column.Length - 12);
                                }
                                if (column.EndsWith("PeriodAmountCurrency"))
                                {
                                    column = TNN.U(column, 0, column.Length - 20);
                                }

                                // All six related values are read before any of them is removed,
                                // because GetColumnValue finds nothing once a column is gone.
                                var creditType = GetColumnValue(values, column + "Type", parameters);
                                var pacCurrency = GetColumnValue(values, column + "PeriodAmountCurrency", parameters);
                                var pacPeriodAmt = GetColumnValue(values, column + "PeriodAmount", parameters);
                                var currency = GetColumnValue(values, column + "Currency", parameters);
                                var strMoney = GetColumnValue(values, column, parameters);
                                var periodText = GetColumnValue(values, column + "Period", parameters);
                                RemoveColumn(values, column + "Period");
                                RemoveColumn(values, column);
                                RemoveColumn(values, column + "Type");
                                RemoveColumn(values, column + "Currency");
                                RemoveColumn(values, column + "PeriodAmountCurrency");
                                RemoveColumn(values, column + "PeriodAmount");

                                // The element is registered before the type is checked. An invalid
                                // type throws afterwards, and the whole call fails anyway.
                                elementNames.Add(column);
                                namespaces.Add("");
                                positions.Add(position);
                                index -= 1;
                                // A missing credit type throws, and so does a type other than the
                                // special values or MoneyAmount.
                                if (!TSm.Pn(creditType))
                                {
                                    if (creditType.Equals("No Credit") || creditType.Equals("Unlimited Credit"))
                                    {
                                        // The two special types are written as the item text, with
                                        // no amount.
                                        contents.Add("<a:Item i:type=\"a:CreditLimitSpecialAmount\">" + creditType + "</a:Item>");
                                    }
                                    else if (creditType.Equals("MoneyAmount"))
                                    {
                                        // MoneyAmount needs both currency and amount. Period is
                                        // optional, and PeriodAmount is written only when both its
                                        // currency and its amount are present.
                                        TNG cltcustomer = new TNG();
                                        if (TSm.Pn(currency) || TSm.Pn(strMoney))
                                        {
                                            throw new TSG(column + "Currency or " + column + " must be specified.");
                                        }
                                        currency = "<b:Currency>" + currency + "</b:Currency>";
                                        cltcustomer.Hi(String.Format(itemTemplate, creditType, currency, strMoney));
                                        if (!TSm.Pn(periodText))
                                        {
                                            cltcustomer.Hi("<a:Period>" + periodText + "</a:Period>");
                                        }
                                        if (!TSm.Pn(pacCurrency) && !TSm.Pn(pacPeriodAmt))
                                        {
                                            cltcustomer.Hi("<a:PeriodAmount xmlns:b=\"http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.Common\">");
                                            cltcustomer.Hi("<b:Currency>" + pacCurrency + "</b:Currency>");
                                            cltcustomer.Hi("<b:Value>" + pacPeriodAmt + "</b:Value>");
                                            cltcustomer.Hi("</a:PeriodAmount>");
                                        }
                                        contents.Add(cltcustomer.ToString());
                                    }
                                    else
                                    {
                                        throw new TSG(column + "Type must be No Credit, Unlimited Credit or MoneyAmount.");
                                    }
                                }
                                else // Not Specified. Credit type must be specified.
                                {
                                    throw new TSG(column + "Type must be specified.");
                                }
                            }
                            else if (gpType.Equals("MaximumWriteoff"))
                            {
                                // Currency is stripped before Type, the reverse of the
                                // MoneyPercentChoice branch. Each column name here has at most one
                                // of the two suffixes, so the order does not change the base name.
                                var column = columnName;
                                if (column.EndsWith("Currency"))
                                {
                                    column = TNN.U(column, 0, column.Length - 8);
                                }
                                if (column.EndsWith("Type"))
                                {
                                    column = TNN.U(column, 0, column.Length - 4);
                                }
                                elementNames.Add(column);
                                namespaces.Add("");
                                positions.Add(position);
                                index -= 1;
                                var writeoffType = GetColumnValue(values, column + "Type", parameters);
                                var currency = GetColumnValue(values, column + "Currency", parameters);
                                var strMoney = GetColumnValue(values, column, parameters);
                                RemoveColumn(values, column + "Type");
                                RemoveColumn(values, column + "Currency");
                                RemoveColumn(values, column);
                                if (!TSm.Pn(writeoffType))
                                {
                                    // Only MoneyAmount is checked for content. Any other non-empty
                                    // type text is written as a special-amount item as it stands.
                                    if (writeoffType == "MoneyAmount")
                                    {
                                        if (TSm.Pn(strMoney) || TSm.Pn(currency))
                                        {
                                            throw new TSG(column + "Currency and " + column + " must be specified.");
                                        }
                                        currency = "<b:Currency>" + currency + "</b:Currency>";
                                        contents.Add(String.Format(itemTemplate, writeoffType, currency, strMoney));
                                    }
                                    else
                                    {
                                        contents.Add("<a:Item i:type=\"a:MaximumWriteoffSpecialAmount\">" + writeoffType + "</a:Item>");
                                    }
                                }
                                else // Not Specified
                                {
                                    throw new TSG(column + "Type must be specified. Accepted children are Not Allowed, Unlimited, and MoneyAmount.");
                                }
                            }
                            else if (gpType.Equals("PaymentCardAccount"))
                            {
                                // The card element reads columnName plus Number and columnName
                                // plus ExpirationDate without removing them. Those columns then
                                // come back through this loop under their own definitions.
                                elementNames.Add(columnName);
                                namespaces.Add("");
                                positions.Add(position);
                                string cardNumber = GetColumnValue(values, columnName + "Number", parameters);
                                if (!TSm.Pn(cardNumber))
                                {
                                    cardNumber = "<a:Number>" + cardNumber + "</a:Number>";
                                }
                                else
                                {
                                    cardNumber = "";
                                }
                                string expireDate = GetColumnValue(values, columnName + "ExpirationDate", parameters);
                                if (!TSm.Pn(expireDate))
                                {
                                    //takes the original format and converts it to the very specific one desired.
                                    var exDtObj = TSA.B(expireDate);
                                    expireDate = exDtObj.TH("yyyy-MM-dd'T'HH:mm:ss");    //"2012-10-09T04:00:00";
                                    expireDate = "<a:ExpirationDate>" + expireDate + "</a:ExpirationDate>";
                                }
                                else
                                {
                                    expireDate = "";
                                }

                                // The card type id is wrapped in a:Id before it goes into the
                                // template's PaymentCardTypeKey slot.
                                formatted = "<a:Id>" + formatted + "</a:Id>";

                                contents.Add(String.Format(paymentCardTemplate, expireDate, cardNumber, formatted));
                            }
                            else if (gpType.Equals("PaymentCardAccount_Sub"))
                            {
                                // Columns typed PaymentCardAccount_Sub produce no element of their
                                // own.
                                continue;
                            }
                            else if (gpType.Equals("HistoryOptions"))
                            {
                                // The four history flags are lowercased, and only those present
                                // are written. The column names are fixed, whichever of the four
                                // columns triggered the branch.
                                var cal = GetColumnValue(values, "KeepCalendarHistory", parameters).ToLower();
                                if (!TSm.Pn(cal))
                                {
                                    cal = "<a:KeepCalendarHistory>" + cal + "</a:KeepCalendarHistory>";
                                }
                                var fis = GetColumnValue(values, "KeepFiscalHistory", parameters).ToLower();
                                if (!TSm.Pn(fis))
                                {
                                    fis = "<a:KeepFiscalHistory>" + fis + "</a:KeepFiscalHistory>";
                                }
                                var trx = GetColumnValue(values, "KeepTransactionHistory", parameters).ToLower();
                                if (!TSm.Pn(trx))
                                {
                                    trx = "<a:KeepTransactionHistory>" + trx + "</a:KeepTransactionHistory>";
                                }
                                var dist = GetColumnValue(values, "KeepDistributionHistory", parameters).ToLower();
                                if (!TSm.Pn(dist))
                                {
                                    dist = "<a:KeepDistributionHistory>" + dist + "</a:KeepDistributionHistory>";
                                }
                                // All four flag columns are removed, stepping g back after each
                                // removal so the shifted entry is still checked.
                                for (int g = 0; g < values.J(); g++)
                                {
                                    LS other = values.v(g);
                                    string otherName = Convert.ToString(other.w);
                                    if (TNN.B(otherName, "KeepCalendarHistory") || TNN.B(otherName, "KeepFiscalHistory")
                                        || TNN.B(otherName, "KeepTransactionHistory") || TNN.B(otherName, "KeepDistributionHistory"))
                                    {
                                        values.Remove(other);
                                        g -= 1;
                                    }
                                }
                                index -= 1;
                                elementNames.Add("HistoryOptions");
                                namespaces.Add("");
                                contents.Add(cal + fis + trx + dist);
                                positions.Add(position);
                            }
                            else if (gpType.Equals("EmailRecipients"))
                            {
                                // The recipient columns always use the StatementRecipients base
                                // name, whatever column triggered this branch.
                                string column = "StatementRecipients";
                                string tov = GetColumnValue(values, column + "To", parameters);
                                if (!TSm.Pn(tov))
                                {
                                    tov = String.Format(recipientTemplate, "To", tov);
                                }
                                string ccv = GetColumnValue(values, column + "CC", parameters);
                                if (!TSm.Pn(ccv))
                                {
                                    ccv = String.Format(recipientTemplate, "CC", ccv);
                                }
                                string bccv = GetColumnValue(values, column + "BCC", parameters);
                                if (!TSm.Pn(bccv))
                                {
                                    bccv = String.Format(recipientTemplate, "BCC", bccv);
                                }
                                for (int g = 0; g < values.J(); g++)
                                {
                                    LS other = values.v(g);
                                    string otherName = Convert.ToString(other.w);
                                    if (TNN.B(otherName, (column + "To")) || TNN.B(otherName, (column + "CC")) || TNN.B(otherName, (column + "BCC")))
                                    {
                                        values.Remove(other);
                                        g -= 1;
                                    }
                                }
                                index -= 1;
                                elementNames.Add(column);
                                namespaces.Add("");
                                // Recipients are written in the order BCC, CC, To. Any part not
                                // supplied contributes "".
                                contents.Add(bccv + ccv + tov);
                                positions.Add(position);
                            }
                            else if (gpType.Equals("TaxExemptNumbers"))
                            {
                                // Only two exempt numbers are read, from fixed column names. The
                                // first is required and the second is optional.
                                string no1 = GetColumnValue(values, "TaxExemptNumbers1", parameters);
                                string no2 = GetColumnValue(values, "TaxExemptNumbers2", parameters);
                                RemoveColumn(values, "TaxExemptNumbers1");
                                RemoveColumn(values, "TaxExemptNumbers2");
                                if (TSm.Pn(no1))
                                {
                                    throw new TSG("TaxExemptNumbers1 must be specified.");
                                }
                                TNG no = new TNG();
                                no.Hi("<b:string>");
                                no.Hi(no1);
                                no.Hi("</b:string>");
                                if (!TSm.Pn(no2))
                                {
                                    no.Hi("<b:string>");
                                    no.Hi(no2);
                                    no.Hi("</b:string>");
                                }
                                index -= 1;
                                elementNames.Add("TaxExemptNumbers");
                                // The b prefix used by the b:string children is declared on the
                                // TaxExemptNumbers element itself.
                                namespaces.Add("xmlns:b=\"http://schemas.microsoft.com/2003/10/Serialization/Arrays\"");
                                contents.Add(no.ToString());
                                positions.Add(position);
                            }
                            else if (gpType.Equals("PhoneNumber"))
                            {
                                elementNames.Add(columnName);
                                // A phone number wraps its value in b:Value and declares the b
                                // prefix on its own element.
                                namespaces.Add("xmlns:b=\"http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.Common\"");
                                contents.Add("<b:Value>" + formatted + "</b:Value>");
                                positions.Add(position);
                            }
                            else if (gpType.StartsWith("Address"))
                            {
                                // Gathers every address field into one Address element, reading
                                // each by name from values regardless of which address column
                                // triggered the branch.
                                var buff = new TNG();
                                for (int g = 0; g < addressFields.Length; g++)
                                {
                                    var val = GetColumnValue(values, addressFields[g], parameters);
                                    if (!TSm.Pn(val))
                                    {
                                        buff.Hi("<a:");
                                        buff.Hi(addressFields[g]);
                                        // Phone fields need the b:Value wrapper and their own b
                                        // declaration. The other fields hold the text directly.
                                        if (addressFields[g].Equals("Phone1") || addressFields[g].Equals("Phone2"))
                                        {
                                            buff.Hi(" xmlns:b=\"http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.Common\">\n<b:Value>");
                                            buff.Hi(val);
                                            buff.Hi("</b:Value>");
                                        }
                                        else
                                        {
                                            buff.Hi(">");
                                            buff.Hi(val);
                                        }
                                        buff.Hi("</a:");
                                        buff.Hi(addressFields[g]);
                                        buff.Hi(">");
                                    }

                                    // Each field is removed even when it was empty or absent, so
                                    // no address column is left for the loop to handle separately.
                                    RemoveColumn(values, addressFields[g]);
                                }
                                index -= 1;
                                elementNames.Add("Address");
                                namespaces.Add("");
                                contents.Add(buff.ToString());
                                positions.Add(position);
                            }
                            else if (gpType.Equals("ApplicantApplication"))
                            {

                                // Builds one ApplicantApplication body in applicationFields order.
                                // The color and reference pairs are first written as placeholders
                                // and filled in after all fields are read.
                                var app = new TNG();
                                var color1 = "";
                                var color2 = "";
                                var refSource = "";
                                var refDesc = "";

                                for (int g = 0; g < applicationFields.Length; g++)
                                {
                                    var val = GetColumnValue(values, applicationFields[g], parameters);
                                    if (!TSm.Pn(val))
                                    {
                                        if (applicationFields[g].Equals("DepartmentId") || applicationFields[g].Equals("DivisionId") || applicationFields[g].Equals("PositionId") || applicationFields[g].Equals("RequisitionId"))
                                        {
                                            // Example: DepartmentId becomes a DepartmentKey
                                            // element holding the value in a:Id.
                                            string keyName = applicationFields[g].Substring(0, (applicationFields[g].Length - 2)) + "Key";
                                            app.Hi("<a:" + keyName + "><a:Id>");
                                            app.Hi(val);
                                            app.Hi("</a:Id></a:" + keyName + ">");
                                        }
                                        else if (applicationFields[g].Equals("ColorCode"))
                                        {
                                            // The placeholder fixes where the Color element goes.
                                            // ColorName is written only through it, so a ColorName
                                            // with no ColorCode produces nothing.
                                            app.Hi("<Color/>");
                                            color1 = val;
                                        }
                                        else if (applicationFields[g].Equals("ColorName"))
                                        {
                                            color2 = val;
                                        }
                                        else if (applicationFields[g].Equals("ReferenceSource"))
                                        {
                                            // Same placeholder scheme for the reference pair.
                                            // ReferenceDescription appears only when
                                            // ReferenceSource is present.
                                            app.Hi("<ReferenceInformation/>");
                                            refSource = val;
                                        }
                                        else if (applicationFields[g].Equals("ReferenceDescription"))
                                        {
                                            refDesc = val;
                                        }
                                        else
                                        {
                                            app.Hi("<a:" + applicationFields[g] + ">" + val + "</a:" + applicationFields[g] + ">");
                                        }

                                        // Only fields that had a value are removed. Empty ones
                                        // stay in values.
                                        RemoveColumn(values, applicationFields[g]);
                                    }
                                }

                                var buff = app.ToString();
                                var color = "<a:Color><a:ColorCode>" + color1 + "</a:ColorCode><a:ColorName>" + color2 + "</a:ColorName></a:Color>";
                                var reference = "<a:ReferenceInformation><a:Source>" + refSource + "</a:Source><a:SourceDescription>" + refDesc + "</a:SourceDescription></a:ReferenceInformation>";

                                // Each placeholder is replaced by the full element. One side of a
                                // pair that was not supplied is written as an empty child.
                                buff = buff.Replace("<Color/>", color);
                                buff = buff.Replace("<ReferenceInformation/>", reference);

                                // The element and the index step-back happen only when at least
                                // one application field produced output.
                                if (!TSm.Pn(buff))
                                {
                                    index -= 1;
                                    buff = "<a:ApplicantApplication>" + buff + "</a:ApplicantApplication>";
                                    elementNames.Add("Applications");
                                    namespaces.Add("");
                                    contents.Add(buff);
                                    positions.Add(position);
                                }
                            }
                            else if (gpType.Equals("MoneyAmount"))
                            {
                                //<b:Currency>BHD</b:Currency><b:Value>0</b:Value>

                                var cur = new TNG();
                                // The currency and value columns share the base name, so a column
                                // ending in Currency maps back to its base. For example,
                                // PriceCurrency gives Price.
                                var column = columnName;
                                if (columnName.EndsWith("Currency"))
                                {
                                    column = TNN.U(columnName, 0, columnName.Length - 8);
                                }
                                // Currency and value are each optional, and each is written only
                                // when present. With neither, the element is empty.
                                string currency = GetColumnValue(values, column + "Currency", parameters);
                                RemoveColumn(values, column + "Currency");
                                if (!TSm.Pn(currency))
                                {
                                    cur.Hi("<b:Currency>" + currency + "</b:Currency>");
                                }
                                string value = GetColumnValue(values, column, parameters);
                                RemoveColumn(values, column);
                                if (!TSm.Pn(value))
                                {
                                    cur.Hi("<b:Value>" + value + "</b:Value>");
                                }

                                elementNames.Add(column);
                                namespaces.Add("xmlns:b=\"http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.Common\"");
                                contents.Add(cur.ToString());
                                positions.Add(position);
                                index -= 1;
                            }
                            else if (gpType.Equals("BatchKey"))
                            {
                                // Batch id and source come from the fixed columns BatchId and
                                // BatchSource and are removed. Either may be missing.
                                var buf = new TNG();
                                string val = GetColumnValue(values, "BatchId", parameters);
                                RemoveColumn(values, "BatchId");
                                if (!TSm.Pn(val))
                                {
                                    buf.Hi("<a:Id>" + val + "</a:Id>");
                                }
                                string val2 = GetColumnValue(values, "BatchSource", parameters);
                                RemoveColumn(values, "BatchSource");
                                if (!TSm.Pn(val2))
                                {
                                    buf.Hi("<a:Source>" + val2 + "</a:Source>");
                                }
                                elementNames.Add("BatchKey");
                                namespaces.Add("");
                                contents.Add(buf.ToString());
                                positions.Add(position);
                                index -= 1;
                            }
                            else if (gpType.Equals("CurrencyKeyISOCode"))
                            {
                                //<a:CurrencyKey><a:ISOCode>BHD</a:ISOCode></a:CurrencyKey>
                                elementNames.Add("CurrencyKey");
                                namespaces.Add("");
                                // The value becomes the ISO code inside a CurrencyKey element.
                                contents.Add("<a:ISOCode>" + formatted + "</a:ISOCode>");
                                positions.Add(position);
                            }
                            else if (gpType.Equals("DocumentTypeKey"))
                            {
                                //<a:DocumentTypeKey><a:Id>1</a:Id><a:Type>Invoice</a:Type></a:DocumentTypeKey>
                                var idtype = new TNG();
                                // Id and type come from the fixed columns DocumentTypeId and
                                // DocumentType and are removed. Each is written only when present.
                                string val = GetColumnValue(values, "DocumentTypeId", parameters);
                                RemoveColumn(values, "DocumentTypeId");
                                if (!TSm.Pn(val))
                                {
                                    idtype.Hi("<a:Id>" + val + "</a:Id>");
                                }
                                string val2 = GetColumnValue(values, "DocumentType", parameters);
                                RemoveColumn(values, "DocumentType");
                                if (!TSm.Pn(val2))
                                {
                                    idtype.Hi("<a:Type>" + val2 + "</a:Type>");
                                }
                                elementNames.Add("DocumentTypeKey");
                                namespaces.Add("");
                                contents.Add(idtype.ToString());
                                positions.Add(position);
                                index -= 1;
                            }
                            else if (gpType.Equals("Quantity"))
                            {
                                //<b:DecimalDigits>0</b:DecimalDigits><b:Value>1</b:Value>
                                elementNames.Add(columnName);
                                // The formatted value fills quantityTemplate, which fixes
                                // DecimalDigits at 0.
                                namespaces.Add("xmlns:b=\"http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.Common\"");
                                contents.Add(String.Format(quantityTemplate, formatted));
                                positions.Add(position);
                            }
                            else if (gpType.Equals("Lines"))
                            {
                                elementNames.Add("Lines");
                                namespaces.Add("");
                                // The value is not written here. The Lines element gets the fixed
                                // content <LinesRecord/>.
                                contents.Add("<LinesRecord/>");
                                positions.Add(position);
                            }
                            else if (gpType.Equals("PurchaseTransactionLineKey"))
                            {
                                elementNames.Add("PurchaseTransactionLineKey");
                                // Both parts are read from fixed columns and not removed. A
                                // missing part leaves its template slot empty.
                                string t_pNo = GetColumnValue(values, "PurchaseOrderLineKey_LineSequenceNumber", parameters);
                                string po = GetColumnValue(values, "PurchaseOrderLineKey_Id", parameters);

                                namespaces.Add("");
                                contents.Add(String.Format(purchaseLineKeyTemplate, t_pNo, po));
                                positions.Add(position);
                            }
                            else if (gpType.Equals("SalesLineKey"))
                            {
                                // The SalesDocumentKey value, which line records otherwise skip,
                                // becomes the document id, and the formatted value of this column
                                // becomes the line sequence number.
                                string so = GetColumnValue(values, "SalesDocumentKey", parameters);

                                elementNames.Add("Key");
                                namespaces.Add("");
                                contents.Add(String.Format(salesLineKeyTemplate, formatted, so));
                                positions.Add(position);
                            }
                        }
                        else
                        {
                            // Every supplied column must have a definition. Unlike BuildUpdateMap,
                            // an unknown column throws here.
                            throw new TSG("The column " + columnName + " does not exist in this table.");
                        }
                    }
                }

                // Emits entries by ascending position using repeated minimum search. Ties go in
                // insertion order, because IndexOf returns the first match. Example: positions [3,
                // 1, 4, 1] are emitted as the first 1, the second 1, then 3, then 4.
                while (positions.g() > 0)
                {
                    // Positions are stored as objects, so each one is turned back into an int
                    // through its string form before comparing.
                    int lowest = int.Parse(Convert.ToString(positions.K(0)));
                    for (int n = 1; n < positions.g(); n++)
                    {
                        int current = int.Parse(Convert.ToString(positions.K(n)));
                        if (lowest > current)
                        {
                            lowest = current;
                        }
                    }

                    int found = positions.IndexOf(lowest);
                    string element = Convert.ToString(elementNames.K(found));
                    string ns = Convert.ToString(namespaces.K(found));
                    string content = Convert.ToString(contents.K(found));
                    output.Hi("<a:" + element);
                    // A namespace declaration, when present, goes inside the opening tag after a
                    // space.
                    if (!TSm.Pn(ns))
                    {
                        output.Hi(" " + ns);
                    }
                    output.Hi(">");
                    output.Hi(content);
                    output.Hi("</a:" + element + ">");
                    // The same index is removed from all four lists, so they stay aligned for the
                    // next pass.
                    elementNames.O(found);
                    contents.O(found);
                    namespaces.O(found);
                    positions.O(found);
                }

                string result = output.ToString();
                return result;
            }

            /// <summary>
            /// Returns the first value for the column, with a matching parameter substituted,
            /// formatted by the column's datatype and XML-escaped. When the column has no
            /// definition, datatype stays "" and FormatValue returns the text as it is. When the
            /// column was not supplied, the result is "", so callers treat an absent column and an
            /// empty one alike.
            /// </summary>
            private string GetColumnValue(TNF<LS> values, string columnName, TNF<Wd> parameters)
            {
                for (int f = 0; f < values.J(); f++)
                {
                    LS input = values.v(f);
                    string column = input.w;
                    if (TNN.B(column, columnName))
                    {
                        string dataType = "";
                        for (int l = 0; l < columns.J(); l++)
                        {
                            TyG definition = columns.v(l);
                            if (TNN.B(column, definition.HN("columnname")))
                            {
                                dataType = Convert.ToString(definition.HN("datatype"));
                                break;
                            }
                        }

                        string text = input.i.l;
                        if (parameters != null)
                        {
                            Wd parameter = WJ.x(parameters, text);
                            if (parameter != null)
                            {
                                text = Convert.ToString(parameter.w);
                            }
                        }

                        string result = EscapeXml(FormatValue(dataType, text));
                        return result;
                    }
                }

                return ("");
            }

            /// <summary>
            /// Removes every entry with the name, not only the first. After each removal the index
            /// steps back so the entry that moved down is checked too.
            /// </summary>
            private void RemoveColumn(TNF<LS> values, string columnName)
            {
                //Remove the processed column from the input

                for (int e = 0; e < values.J(); e++)
                {
                    LS input = values.v(e);
                    string name = input.w;
                    if (TNN.B(name, columnName))
                    {
                        values.Remove(input);
                        e -= 1;
                    }
                }
            }

            /// <summary>
            /// string values and unknown datatypes pass through unchanged. boolean becomes "true"
            /// when TSm.E(text, false) holds and "false" otherwise. datetime is parsed by TSA.B and
            /// written with the pattern yyyy-MM-dd'T'HH:mm:ss.
            /// </summary>
            private string FormatValue(string dataType, string text)
            {
                if (dataType.Equals("string"))
                {
                    return text;
                }
                else if (dataType.Equals("boolean"))
                {
                    if (TSm.E(text, false))
                    {
                        return "true";
                    }
                    else
                    {
                        return "false";
                    }
                }
                else if (dataType.Equals("datetime"))
                {
                    TSA date = TSA.B(text);
                    return date.TH("yyyy-MM-dd'T'HH:mm:ss");
                }
                else
                {
                    return text;
                }
            }

            /// <summary>
            /// Walks the whole condition tree, left branch first, and hands each comparison to
            /// SetKeyValue. Unlike the other walkers it accepts any logical operator. Every
            /// comparison must use "=", because SetKeyValue checks the operator before looking at
            /// the column.
            /// </summary>
            private void CollectKeyValue(Lm expression, TNF<Wd> parameters)
            {
                if ((expression == null))
                {
                }
                else if (expression is LE)
                {
                    LE logical = (LE)expression;
                    Lm left = logical.U;
                    if (left != null)
                    {
                        CollectKeyValue(left, parameters);
                    }
                    Lm right = logical.h;
                    if (right != null)
                    {
                        CollectKeyValue(right, parameters);
                    }
                }
                else
                {
                    // Any node that is not a logical node is cast to a comparison.
                    LW simple = (LW)expression;
                    SetKeyValue(simple, parameters);
                }
            }

            /// <summary>
            /// Walks an AND-only condition tree and records in subKeyValue the value of each
            /// comparison on a sub-key column, substituting a parameter when one matches. A later
            /// match overwrites an earlier one, and comparisons on other columns are ignored
            /// whatever their operator.
            /// </summary>
            private void FindSubKeyValue(Lm expression, TNF<Wd> parameters)
            {
                if ((expression == null))
                {
                }
                else if (expression is LE)
                {

                    LE logical = (LE)expression;
                    if (!logical.y.Equals(PJ.PG_AND))
                    {
                        throw new TSG("Logic operator '" + logical.y + "' is not supported for Dynamics GP.");
                    }
                    Lm left = logical.U;
                    if (left != null)
                    {
                        FindSubKeyValue(left, parameters);
                    }
                    Lm right = logical.h;
                    if (right != null)
                    {
                        FindSubKeyValue(right, parameters);
                    }
                }
                else
                {
                    LW simple = (LW)expression;         
                    string field = simple.X.l;
                    for (int k = 0; k < columns.J(); k++)
                    {
                        TyG definition = columns.v(k);
                        string name = definition.HN("columnname");
                        if (TNN.B(field, name))
                        {
                            bool isSubKey = TSm.E(definition.HN("other:issubkey"), false);
                            if (isSubKey)
                            {
                                // Only the sub-key comparison must use "="; a non-"=" comparison
                                // on another column passes here.
                                if (!simple.L.Equals("="))
                                {
                                    throw new TSG("Operator '" + simple.L + "' is not supported in this query.");
                                }
                                string text = simple.w.l;
                                Wd parameter = WJ.x(parameters, text);
                                if (parameter != null)
                                {
                                    text = Convert.ToString(parameter.w);
                                }
                                subKeyValue = text;
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Walks an AND-only condition tree and turns each comparison into a restriction
            /// element, recording it in criteriaXml together with its index in criteriaColumns. The
            /// criterion name is the column's other:criterion, or its columnname when that is
            /// missing. A field with no definition leaves the name "", which is then looked up like
            /// any other name.
            /// </summary>
            private void BuildCriteria(Lm expression)
            {
                if ((expression == null))
                {
                }
                else if (expression is LE)
                {
                    LE logical = (LE)expression;
                    if (!logical.y.Equals(PJ.PG_AND))
                    {
                        throw new TSG("Logic operator '" + logical.y + "' is not supported for Dynamics GP.");
                    }
                    Lm left = logical.U;
                    if (left != null)
                    {
                        BuildCriteria(left);
                    }
                    Lm right = logical.h;
                    if (right != null)
                    {
                        BuildCriteria(right);
                    }
                }
                else
                {
                    LW simple = (LW)expression;   
                    string field = simple.X.l;
                    string criterion = "";
                    for (int k = 0; k < columns.J(); k++)
                    {
                        TyG definition = columns.v(k);
                        if (TNN.B(field, definition.HN("columnname")))
                        {
                            criterion = Convert.ToString(definition.HN("other:criterion"));
                            if (TSm.Pn(criterion))
                            {
                                criterion = Convert.ToString(definition.HN("columnname"));
                            }
                            break;
                        }
                    }

                    // The compared value is resolved through criteriaParameters, so
                    // TransformKeyQuery must set that field before the walk.
                    string value = ResolveParameter(simple.w.l, criteriaParameters);
                    string oper = simple.L;
                    // Example: Amount >= 100 gives an a:Amount element declaring b, with a b:From
                    // element holding 100 inside it.
                    string restriction = "<a:" + criterion + " xmlns:b=\"http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.Common\">\n"
                                + BuildOperator(oper, value) + "</a:" + criterion + ">\n";

                    int position = -1;
                    for (int w = 0; w < criteriaColumns.Length; w++)
                    {
                        if (criteriaColumns[w].Equals(criterion))
                        {
                            position = w;
                            break;
                        }
                    }

                    // A criterion missing from the list in the query name cannot be searched on.
                    if (position == -1)
                    {
                        throw new TSG("The column " + criterion + " is not searchable.");
                    }
                    // Each criterion may appear once. A second comparison on the same field, such
                    // as a range written as >= and <=, throws here.
                    if (criteriaIndexes.Contains(position))
                    {
                        throw new TSG("Dynamics GP accepts the criterion " + criterion + " only once in the WHERE clause.");
                    }
                    criteriaXml.Add(restriction);
                    criteriaIndexes.Add(position);
                }
            }

            
            /// <summary>
            /// Maps a comparison operator to the restriction element name and returns that element
            /// with the escaped value. "&gt;=" becomes From, "&lt;=" becomes To, and both "!=" and
            /// "&lt;&gt;" become NotEqualValue. IS and IS NOT turn a NULL operand into "", so IS
            /// NULL becomes an EqualValue element with no text.
            /// </summary>
            private string BuildOperator(string oper, string value)
            {

                string operatorType = "";
                if (oper.Equals("="))
                {
                    operatorType = "EqualValue";
                }
                else if (oper.Equals("!="))
                {
                    operatorType = "NotEqualValue";
                }
                else if (oper.Equals("<>"))
                {
                    operatorType = "NotEqualValue";
                }
                else if (oper.Equals(">"))
                {
                    operatorType = "GreaterThan";
                }
                else if (oper.Equals("<"))
                {
                    operatorType = "LessThan";
                }
                else if (oper.Equals(">="))
                {
                    operatorType = "From";
                }
                else if (oper.Equals("<="))
                {
                    operatorType = "To";
                }
                else if (oper.Equals("LIKE"))
                {
                    operatorType = "Like";
                }
                else if (TNN.B(oper, "IS"))
                {
                    operatorType = "EqualValue";
                    if (TNN.B(value, "NULL"))
                    {
                        value = "";
                    }
                }
                else if (TNN.B(oper, "IS NOT"))
                {
                    operatorType = "NotEqualValue";
                    if (TNN.B(value, "NULL"))
                    {
                        value = "";
                    }
                }
              
                // Example: LIKE with value A&B gives a b:Like element holding A&amp;B, indented by
                // two spaces and followed by a newline.
                string result = "  <b:" + operatorType + ">" + EscapeXml(value) + "</b:" + operatorType + ">\n";
                return result;
            }

            /// <summary>
            /// A null input comes back as null. Otherwise SecurityElement.Escape replaces &lt;,
            /// &gt;, &amp;, " and ' with their XML entities.
            /// </summary>
            private static string EscapeXml(string text)
            {
                if (text == null)
                {
                    return text;
                }
                return SecurityElement.Escape(text);
            }

            /// <summary>
            /// Returns the value of the parameter that WJ.x finds for the text, converted to a
            /// string, or the text unchanged when parameters is null or nothing matches.
            /// </summary>
            private static string ResolveParameter(string text, TNF<Wd> parameters)
            {
                if (parameters != null)
                {
                    Wd parameter = WJ.x(parameters, text);
                    if (parameter != null)
                    {
                        return Convert.ToString(parameter.w);
                    }
                }
                return text;
            }


            /// <summary>
            /// Returns the raw right-hand text of a comparison whose field matches one of
            /// columnNames under TNN.B, or "". For a logical node it searches both branches and
            /// prefers a left result that fails TSm.Pn. It throws on any logical operator other
            /// than AND, and it never checks which comparison operator was used.
            /// </summary>
            private string FindValueForColumns(Lm expression, string[] columnNames)
            {
                string result;
                if (expression is LE)
                {
                    LE logical = (LE)expression;
                    if (!logical.y.Equals(PJ.PG_AND))
                    {
                        throw new TSG("Logic operator '" + logical.y + "' is not supported for Dynamics GP.");
                    }
                    string leftValue = "";
                    string rightValue = "";

                    Lm left = logical.U;
                    if (left != null)
                    {
                        leftValue = FindValueForColumns(left, columnNames);
                    }
                    Lm right = logical.h;
                    if (right != null)
                    {
                        rightValue = FindValueForColumns(right, columnNames);
                    }

                    if (!TSm.Pn(leftValue))
                    {
                        result = leftValue;
                    }
                    else
                    {
                        result = rightValue;
                    }
                }
                else
                {
                    LW simple = (LW)expression;   
                    string field = simple.X.l;
                    result = "";
                    for (int o = 0; o < columnNames.Length; o++)
                    {
                        if (TNN.B(field, columnNames[o]))
                        {
                            result = simple.w.l;
                            break;
                        }
                    }
                }

                return result;
            }

           

            /// <summary>
            /// Stores in keyValue the value of a comparison on a key column, where key means iskey
            /// or one of the four order or invoice id names, unless that column is also a sub-key.
            /// A matching parameter replaces the raw text. The operator must be "=" even when the
            /// column is not a key, so this throws before the column lookup. A non-key column
            /// leaves keyValue unchanged.
            /// </summary>
            private void SetKeyValue(LW expression, TNF<Wd> parameters)
            {
                string field = expression.X.l;
                if (!expression.L.Equals("="))
                {
                    throw new TSG("Operator '" + expression.L + "' is not supported in this query.");
                }
                for (int k = 0; k < columns.J(); k++)
                {
                    TyG definition = columns.v(k);
                    string name = definition.HN("columnname");
                    if (TNN.B(field, name))
                    {
                        bool isKey = TSm.E(definition.HN("iskey"), false);
                        bool isSubKey = TSm.E(definition.HN("other:issubkey"), false);
                        if (isKey || (TNN.B(field, "PurchaseOrderId") || TNN.B(field, "PurchaseInvoiceId") || TNN.B(field, "SalesOrderId") || TNN.B(field, "SalesInvoiceId")))
                        {
                            if (!isSubKey)
                            {
                                string text = expression.w.l;
                                Wd parameter = WJ.x(parameters, text);
                                if (parameter != null)
                                {
                                    text = Convert.ToString(parameter.w);
                                }
                                keyValue = text;
                                return;
                            }
                        }
                    }
                }
            }

            #endregion Protected methods

        }
    }

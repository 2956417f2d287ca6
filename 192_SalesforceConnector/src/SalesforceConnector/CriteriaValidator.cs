/*
 * Decides whether each piece of a parsed filter can be sent to Salesforce as SOQL. Every Validate
 * method returns null when the piece is acceptable and otherwise returns a message saying why not;
 * the first failing check decides the message. The instance holds only readonly values from the
 * constructor: the connection, the main table name, the API flag and a reference table name. Calls
 * therefore share no changing state and may come in any order. Metadata lookups cast the
 * connection to SalesforceConnection2, so any other ConnectionInfo makes those casts throw
 * InvalidCastException. ValidateSubqueryCriteria also executes a BatchQueryCall through the
 * connection before it compares reference fields.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;

namespace SalesforceConnector
{
    /// <summary>
    /// A validation helper to do server-side checking.
    /// </summary>
    internal sealed class CriteriaValidator
    {
        /// <summary>
        /// List of Objects that are currently not supported in a subquery in Salesforce
        /// </summary>
        public readonly string[] UnsupportedSubqueryObjects = {
            "ActivityHistory", "EventAttendee", "OpenActivity", "Attachments", "Event", "Note", "Task"
        };

        private readonly ConnectionInfo connection;
        private readonly string tableName;
        /// <summary>
        /// Only ValidateSubqueryCriteria reads this, comparing it with the referenceto metadata of
        /// the field the subquery selects.
        /// </summary>
        private readonly string referenceTableName;
        private readonly bool isApi3;

        /// <summary>
        /// Inits this <see cref="CriteriaValidator"/> with the specified <paramref name="connection"/>, <paramref name="tableName"/> and <paramref name="allowSupportedValues"/>.
        /// </summary>
        /// <param name="connection">Given HiBaseConnection.</param>
        /// <param name="tableName">Give table name.</param>
        /// <param name="isApi3">The API stat of salesforce.</param>
        /// <param name="allowSupportedValues">Allow supported values. </param>
        public CriteriaValidator(ConnectionInfo connection, string tableName, bool isApi3, string allowSupportedValues)
        {
            this.connection = connection;
            this.isApi3 = isApi3;
            this.tableName = tableName;
            // The allowSupportedValues argument is stored here under the name referenceTableName.
            referenceTableName = allowSupportedValues;
        }

        /// <summary>
        /// Checks whether the filter can be supported or not.
        /// </summary>
        /// <param name="criterion">The given criterion.</param>
        /// <returns>If can be support server side evaluation , return null; otherwise, return the error message.</returns>
        public string ValidateCriteria(ComparisonCondition criterion)
        {
            Expression valueNode = criterion.n();
            Expression leftChild;
            ComparisonOperator cmpOp;

            // A FieldExpression on the value side is rejected before anything else. From here on,
            // the left side is assumed to hold the field.
            if (valueNode is FieldExpression)
            {
                return "Cannot compare two columns in SOQL";
            }

            leftChild = criterion.q();
            cmpOp = criterion.U();

            // This cast requires q() to return a FieldExpression. Any other left operand throws
            // InvalidCastException rather than producing a message.
            string fieldName = StringUtil.AL(((FieldExpression)leftChild).G(), this.tableName);

            // Supplemental names pass only when valueNode is non-null and the operator is EQUALS.
            // For example, a LIKE or a missing value on such a name returns the static-view
            // message.
            if (QueryHelpers.IsSupplementalName(fieldName) && !(valueNode != null && cmpOp == ComparisonOperator.EQUALS))
            {
                return "Unsupported filter in static view.";
            }

            // Table metadata is found by fieldName, which is AL applied to the field's qualifier
            // and this.tableName. The column is then found by the field's own name.
            ChildRelationshipList table = ContextStore2.z((SalesforceConnection2)connection, fieldName);
            string columnName = ((FieldExpression)leftChild).n();
            FieldDescribe column = table.p(columnName);

            bool isSupported = SalesforceDataLoader.IsFilterable(column);
            // When the connection's AggregateCompoundFields property passes Ar, isSupported is
            // overwritten rather than combined with the earlier result. A filterable column can
            // become unsupported here depending on its compound field type.
            if (isSupported && StringUtil.Ar(connection.wP("AggregateCompoundFields"), false))
            {
                isSupported = StringUtil.sg(SalesforceDataLoader.GetCompoundFieldType(column));
            }

            // A column whose IsPseudoColumn metadata passes Ar is let through even when it is not
            // filterable.
            if (!isSupported && !StringUtil.Ar(column.Il("IsPseudoColumn"), false))
            {
                return "Column not supported in SOQL.";
            }

            // We need to be careful .. case insensitivity might be relevant in these results.
            if (StringUtil.Ar(column.Il("caseSensitive"), false) &&
                !(column.bR() && StringUtil.FN(new[]
                    {
                        "=", "!=", "IN", "NOT IN", "IS", "IS NOT"
                    }, ComparisonCondition.G(criterion.U()), false)))
            {
                // A caseSensitive column passes only when bR() holds and FN finds the operator's
                // text among =, !=, IN, NOT IN, IS and IS NOT. Any other combination ends here.
                return "This column cannot be used for server-side operations because it is case-sensitive.";
            }

            // The type checks below are skipped when the value is a ParentReferenceCriteria. Those
            // values are left to the subquery rules.
            if (!(valueNode is ParentReferenceCriteria))
            {
                int targetDataType = column.H();
                bool isString = SalesforceDataLoader.IsIdOrReference(column);
                var stringValue = criterion.n()
                    .hR()
                    .H(string.Empty);
                // Data-type code 3 is refused with IS or IS_NOT when the value text passes sg.
                if (targetDataType == 3 && (StringUtil.sg(stringValue)) && (cmpOp == ComparisonOperator.IS ||
                                                                     cmpOp == ComparisonOperator.IS_NOT))
                {
                    return "Filtering boolean column with IS NULL / IS NOT NULL is not supported.";
                }

                // LIKE needs three things: type code 16, a column that is not an id or reference,
                // and a pattern without a bracketed range. For example, a pattern such as
                // "A[0-9]%" is refused by HasCharacterRange even on a code-16 column.
                if (cmpOp == ComparisonOperator.LIKE &&
                    (targetDataType != 16 || isString || HasCharacterRange(stringValue)))
                {
                    return "Unsupported";
                }
            }

            // Null is the success value that callers receive for a supported criterion.
            return null;
        }

        /// <summary>
        /// Checks whether the function value expression can be supported or not.
        /// </summary>
        /// <param name="criterion">The given criterion.</param>
        /// <returns>If can be support server side evaluation , return null; otherwise, return the error message.</returns>
        public string ValidateFunctionCriteria(ComparisonCondition criterion)
        {
            // The left side must be a FunctionExpression, or this cast throws.
            FunctionExpression functionNode = (FunctionExpression)criterion.q();
            if (!QueryHelpers.IsReservedField(functionNode))
            {
                return "The specified criteria cannot be supported by SOQL.";
            }

            // Only a reserved function compared with a ConstantExpression passes. Every other
            // shape gets the same generic message.
            Expression valueNode = criterion.n();
            if (!(valueNode is ConstantExpression))
            {
                return "The specified criteria cannot be supported by SOQL.";
            }

            return null;
        }

        /// <summary>
        /// Allows the function side value.
        /// </summary>
        /// <param name="valueNode">The given value node.</param>
        /// <param name="cmpOp">Comparision Operator.</param>
        /// <param name="column">Column that will get compared.</param>
        /// <returns>Null or the error message.</returns>
        public string ValidateValueForField(Expression valueNode, ComparisonOperator cmpOp, FieldDescribe column)
        {
            // The value text is computed before the constant check, so it is produced for
            // non-constant nodes as well.
            string value = valueNode.hR()
                .q(string.Empty, CultureInfo.InvariantCulture);
            // A null column gives -1. That is never 16, so an sg-passing constant on an unknown
            // column fails the check further down.
            int targetDataType = column == null ? -1 : column.H();

            // Only constants are checked. Any other expression returns null at once.
            if (valueNode is ConstantExpression)
            {
                if (valueNode.hR().m() == NullHandling.NULL)
                {
                    // Null constants are refused only with the six relational operators. IS and IS
                    // NOT with NULL fall through to success.
                    if (IsRelationalOperator(cmpOp))
                    {
                        return "Filtering using operators `=, !=, <, >, <=, >=` with NULL is not supported properly in SOQL query.";
                    }
                }
                else
                {
                    // A constant that AM matches to the fixed id literal is refused on id or
                    // reference columns. TT formats the value into the message.
                    if (SalesforceDataLoader.IsIdOrReference(column) && StringUtil.AM(value, "000000000000000AAA"))
                    {
                        return StringUtil.TT("Invalid Salesforce ID: {0}", value);
                    }

                    // The message appends DataTypeNames.U of the target type code.
                    if (StringUtil.sg(value) && targetDataType != 16)
                    {
                        return "Cannot convert empty string to dataType: " + DataTypeNames.U(targetDataType);
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Checks whether the function equation can be supported or not.
        /// </summary>
        /// <param name="criterion">The given criterion.</param>
        /// <param name="condition">The filter condition.</param>
        /// <returns>If can be support server side evaluation , return null; otherwise, return the error message.</returns>
        public string ValidateComparison(ComparisonCondition criterion, FilterSpec condition)
        {
            // At least one operand must be a FieldReference. For example, comparing a constant to
            // a constant returns here.
            if (!(criterion.q() is FieldReference) && !(criterion.n() is FieldReference))
            {
                return "In SOQL criteria, you cannot compare two fixed values.";
            }

            if (criterion.q() is FieldReference)
            {
                FieldReference leftChild = (FieldReference)criterion.q();
                // Refused when the left field's hx() is non-null and KU() holds for it.
                if (leftChild.hx() != null &&
                    leftChild.hx()
                        .KU())
                {
                    // do not allow FieldList leftchain, which cannot be supported by SOQL
                    return "Nested query tables are not allowed in SOQL.";
                }
            }

            // A ParentReferenceCriteria value is allowed only on a NestedQueryCriteria. That is
            // the type ValidateSubqueryCriteria accepts.
            if (!(criterion is NestedQueryCriteria) && criterion.n() is ParentReferenceCriteria)
            {
                return "SubQueries aren't supported in SOQL";
            }

            // GetValue returns the table name stored in the FilterSpec.
            string fieldName = condition.GetValue();
            if (!StringUtil.sg(fieldName) && !QueryHelpers.ContainsFieldRef(fieldName, criterion))
            {
                // This branch returns the literal "NoError", which is non-null, unlike the null
                // success value used everywhere else in this class.
                return "NoError";
            }
            else if (ComparesWithEmptyId(criterion) && condition.AllowsEmpty())
            {
                return "Filtering with an empty value is not allowed in SOQL.";
            }

            // RequiresIdField reports the whereContainsFieldRef flag. When it is set, a left-side
            // column must be an id or reference field.
            if (condition.RequiresIdField() && criterion.q() is FieldExpression)
            {
                var columnRef = (FieldExpression)criterion.q();
                var fieldRef = columnRef.G();
                if (StringUtil.sg(fieldRef))
                {
                    // When the column's own qualifier passes sg, the table falls back to AL of the
                    // FilterSpec table name and this.tableName.
                    fieldRef = StringUtil.AL(fieldName, tableName);
                }

                FieldDescribe col = ContextStore2.z((SalesforceConnection2)connection, fieldRef).p(columnRef.n());
                if (!SalesforceDataLoader.IsIdOrReference(col))
                {
                    return "This case does not allow filtering with non-id fields!";
                }
            }

            return null;
        }

        /// <summary>
        /// Allows the specified specialized where function.
        /// </summary>
        /// <param name="whereFunction">The specialized where function.</param>
        /// <param name="condition">The filter condition.</param>
        /// <returns>Null if supported; otherwise the error message.</returns>
        public string ValidateHavingClause(FunctionExpression whereFunction, FilterSpec condition)
        {
            // More than one argument to the aggregate is refused before the first argument is
            // inspected.
            if (whereFunction.C().L() > 1)
            {
                return "The HAVING clause can only have aggregate funtions with one parameter in criteria.";
            }

            Expression valueNode = whereFunction.C().O(0);
            // Column references and constants are tested before the FieldExpression rule so they
            // get their own message.
            if (valueNode is ColumnRefExpression || valueNode is ConstantExpression)
            {
                return "The HAVING clause cannot aggregate functions with values/wildcards.";
            }

            if (!(valueNode is FieldExpression))
            {
                return "The aggregate function  in the HAVING clause must take a column as the parameter.";
            }

            return null;
        }

        /// <summary>
        /// Allows the specified unsupported criterion subquery.
        /// </summary>
        /// <param name="criterion">A single criterion node in the where clause.</param>
        /// <param name="condition">The filter condition.</param>
        /// <returns>Null if supported; otherwise the error message.</returns>
        public string ValidateSubqueryCriteria(NestedQueryCriteria criterion, FilterSpec condition)
        {
            // The value side must be a ParentReferenceCriteria, or this cast throws.
            ParentReferenceCriteria subqueryNode = (ParentReferenceCriteria)criterion.n();
            ICommand subquery = subqueryNode.A();
            // IsNegated reports the FilterSpec's notFiltered flag.
            if (condition.IsNegated())
            {
                return "Criteria nodes with NOT IN operator and subquery are currently not supported.";
            }

            // The main object is resolved from AL(GetValue(), tableName) through ResolveObjectName
            // before being compared with ContentDocumentLink.
            if (StringUtil.AM(SalesforceDataLoader.ResolveObjectName(isApi3, (SalesforceConnection2)connection, StringUtil.AL(condition.GetValue(), tableName)), "ContentDocumentLink"))
            {
                return "ContentDocumentLink does not support criteria nodes with IN operator and subquery.";
            }

            // IsAndLogic reports the add2ndDeletionThreshold flag, and the criterion is refused
            // when that flag is set.
            if (condition.IsAndLogic())
            {
                return "Only AND logic operator is supported with subqueries.";
            }

            // GetIndex is the IN-condition count carried by the FilterSpec. This test compares it
            // for equality with 2.
            if (condition.GetIndex() == 2)
            {
                return "No more than two IN or NOT IN statements per WHERE clause with subqueries.";
            }

            // This check guards the later cast of the left operand to FieldExpression.
            if (!(criterion.q() is FieldExpression))
            {
                return "The left operand is not a reference or primary key column.";
            }

            if (subquery.hY())
            {
                return "Cannot use relationships in criteria subquery.";
            }

            if (subquery.hh()
                .KU())
            {
                return "Nested semi-joins or anti-joins are not supported in SOQL.";
            }

            // A non-empty ME() or MP() list, or a non-null q(), refuses the subquery.
            if ((subquery.ME() != null && subquery.ME().L() > 0) ||
                (subquery.MP() != null && subquery.MP().L() > 0) || subquery.q() != null)
            {
                return "GROUP BY, ORDER BY, and LIMIT aren’t supported in subqueries.";
            }

            // The subquery's object, from B(), must differ from the main table.
            if (StringUtil.AM(((IFunctionNode)subquery).B(), this.tableName))
            {
                return "You can’t query on the same object in a subquery as in the main query.";
            }

            // The subquery must select exactly one item. Together with the next test, this
            // guarantees the O(0) lookup further down finds a FieldExpression.
            if (subquery.hM()
                    .L() != 1)
            {
                return "More than one reference in IN condition.";
            }

            if (!(subquery.hM()
                .O(0) is FieldExpression))
            {
                return "The selected column in a subquery must be a reference field.";
            }

            FieldExpression leftColumn = (FieldExpression)criterion.q();
            // The left column's qualifier must pass sg or name the main table.
            if (!StringUtil.sg(leftColumn.G()) && !StringUtil.AM(leftColumn.G(), this.tableName))
            {
                return "The left operand can't use relationships and it should be a column of the main table.";
            }

            string objectType = SalesforceDataLoader.ResolveObjectName(isApi3, (SalesforceConnection2)connection, ((IFunctionNode)subquery).B());
            // FN tests the resolved object against the fixed list with true as the flag. FO
            // separately tests it against "Tag".
            if (StringUtil.FN(UnsupportedSubqueryObjects, objectType, true) || StringUtil.FO(objectType, "Tag", false))
            {
                return "This object " + objectType + " is not currently supported in subqueries";
            }

            // hc() is examined for currency references only when it is non-null.
            if (subquery.hc() != null && QueryHelpers.ContainsCurrencyRef(subquery.hc()))
            {
                return "You can’t use subqueries with IN, NOT IN.";
            }

            try
            {
                // The subquery runs as its own BatchQueryCall with a CommandInfo of count 1. Any
                // result other than OK counts as unsupported.
                var queryDefinition = new QueryDefinition((IFunctionNode)subquery);
                CommandInfo commandInfo = new CommandInfo(queryDefinition, 1, null, null);
                if (connection.wM()
                        .oo(new BatchQueryCall(connection, commandInfo))
                        .ox() != QueryResultCode.OK)
                {
                    return "Subquery contains unsupported elements";
                }
            }
            catch (Exception ex)
            {
                // Exceptions from building or running the call are turned into a message with
                // vg(ex) appended, so this block never throws to the caller.
                return "An error occurred while evaluating the subquery. " + StringUtil.vg(ex);
            }

            // leftRef is the field selected inside the subquery. rightRef is the main query's left
            // column, found in this.tableName.
            FieldDescribe leftRef = ContextStore2.z((SalesforceConnection2)connection, ((IFunctionNode)subquery).B()).p(subquery.hM().O(0).n());
            FieldDescribe rightRef = ContextStore2.z((SalesforceConnection2)connection, this.tableName).p(leftColumn.n());

            string leftRefTo = leftRef.Il("referenceto");
            string rightRefTo = rightRef.Il("referenceto");
            // The criterion is refused only when both referenceto values pass sg.
            if (StringUtil.sg(leftRefTo) && StringUtil.sg(rightRefTo))
            {
                return "The left and right operand must query a reference field.";
            }

            // Three matches accept the reference directly: leftRefTo equals referenceTableName, or
            // rightRefTo equals the resolved object of leftRef.y(), or the two referenceto values
            // are equal. Only when none holds are polymorphic lists tried.
            if (!(StringUtil.AM(leftRefTo, this.referenceTableName) || StringUtil.AM(rightRefTo, SalesforceDataLoader.ResolveObjectName(isApi3, (SalesforceConnection2)connection, leftRef.y())) ||
                  StringUtil.AM(leftRefTo, rightRefTo)))
            {
                // check polymonymous support
                bool isValid = false;
                if (StringUtil.Ar(leftRef.Il("isPolymorphic"), false))
                {
                    // A polymorphic left field has its referenceto split by Sc on ",", and any
                    // entry matching referenceTableName validates it.
                    String[] leftTables = StringUtil.Sc(leftRefTo, ",");
                    foreach (String leftReference in leftTables)
                    {
                        if (StringUtil.AM(leftReference, this.referenceTableName))
                        {
                            isValid = true;
                            break;
                        }
                    }
                }

                // The right field's list is tried only if the left side did not already validate.
                // Each entry is compared with the resolved object of leftRef.y().
                if (!isValid && StringUtil.Ar(rightRef.Il("isPolymorphic"), false))
                {
                    String[] rightTables = StringUtil.Sc(rightRefTo, ",");
                    foreach (String rightReference in rightTables)
                    {
                        if (StringUtil.AM(rightReference, SalesforceDataLoader.ResolveObjectName(isApi3, (SalesforceConnection2)connection, leftRef.y())))
                        {
                            isValid = true;
                            break;
                        }
                    }
                }

                if (!isValid)
                {
                    return "The left operand must query a primary key or foreign key field. The selected field in a subquery can be a reference field (can’t traverse relationships) and it should reference the same object type as the main query.";
                }
            }

            return null;
        }

        /// <summary>
        /// Determines whether the specified value contains a character range.
        /// </summary>
        /// <param name="fieldName">The given value.</param>
        /// <returns><c>true</c> if the specified value contains a character range; otherwise, <c>false</c>.</returns>
        private bool HasCharacterRange(string fieldName)
        {
            // The pattern matches a bracketed range of digits with a hyphen, such as "[0-9]" or
            // "[10-20]", or a single letter to a single letter, such as "[A-Z]". Thanks to
            // IgnoreCase, "[a-z]" matches as well, while "[abc]" or "[A-Za]" do not. The parameter
            // receives the LIKE value text, not a field name.
            String condition = @"^.*\[(\d+-\d+|[A-Z]-[A-Z])\].*$";
            Regex r = new Regex(condition, RegexOptions.IgnoreCase);
            return r.IsMatch(fieldName);
        }

        /// <summary>
        /// Determines whether the specified comparison operator is one of =, !=, &lt;, &gt;, &lt;= or &gt;=.
        /// </summary>
        /// <param name="cmpOp">The comparison operator.</param>
        /// <returns><c>true</c> if the specified comparison operator is a relational operator; otherwise, <c>false</c>.</returns>
        private static bool IsRelationalOperator(ComparisonOperator cmpOp)
        {
            return cmpOp == ComparisonOperator.EQUALS || cmpOp == ComparisonOperator.NOT_EQUALS ||
                   cmpOp == ComparisonOperator.GT || cmpOp == ComparisonOperator.LT || cmpOp == ComparisonOperator.GT_EQ || cmpOp == ComparisonOperator.LT_EQ;
        }

        /// <summary>
        /// Determines whether the specified criterion compares with an empty identifier.
        /// </summary>
        /// <param name="criterion">The given criterion.</param>
        /// <returns><c>true</c> if the specified criterion compares with an empty identifier; otherwise, <c>false</c>.</returns>
        private static bool ComparesWithEmptyId(ComparisonCondition criterion)
        {
            // isDeletedExtractor is passed to F as the third argument. A fresh FieldValueCollector
            // fills the second argument and is not kept.
            FieldValueCollector isDeletedExtractor = new FieldValueCollector();
            if (ContextStore2.F(criterion, new FieldValueCollector(), isDeletedExtractor, null, criterion.U(), "other:internalname"))
            {
                // When av() holds entries, any entry equal to the fixed id literal returns true.
                // Otherwise the single aT() value is compared instead.
                if (isDeletedExtractor.av() != null && isDeletedExtractor.av().NF() > 0)
                {
                    foreach (string value in isDeletedExtractor.av())
                    {
                        // The literal is the receiver of Equals, so a null entry gives false
                        // instead of throwing. The comparison is ordinal and case-sensitive.
                        if ("000000000000000AAA".Equals(value))
                        {
                            return true;
                        }
                    }
                }
                else
                {
                    return "000000000000000AAA".Equals(isDeletedExtractor.aT());
                }
            }

            return false;
        }
    }
}

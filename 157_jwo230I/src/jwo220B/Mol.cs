/*
 * Turns equality and IN filters on key columns of a statement into "column|value" strings, then
 * into a Request_References XML fragment. T walks the statement's CE() with CollectKeys. p finds
 * the table's input message in messages and the request element in elements, then writes one
 * reference per key, taking the type for each from keyTypes. Both return null when there is
 * nothing to build.
 */
namespace jwo220B
{
    using System;

    class Mol
    {
        /// <summary>
        /// Returns null when keyColumns is empty. Otherwise it returns the list that CollectKeys
        /// fills, which may be empty.
        /// </summary>
        public static qCC<string> T(qaW statement, qxN table, JSY<string, string> keyColumns)
        {
            qCC<string> keys;
            qCC<string> result;

            if (keyColumns.PC() == 0)
            {
                result = null;
            }
            else
            {
                keys = new qCC<string>();
                Mol.CollectKeys(statement.CE(), keys, keyColumns);
                result = keys;
            }

            return result;
        }

        /// <summary>
        /// Adds one key for each Equals comparison between a key column and a literal, and one for
        /// each literal item of an IN list on a key column. It recurses through logical nodes that
        /// are not OR. Column names are lowered before the lookup, so keyColumns must hold
        /// lower-case names. The result is false when any part could not become keys.
        /// </summary>
        private static bool CollectKeys(qfo expression, qCC<string> keys, JSY<string, string> keyColumns)
        {
            bool result = true;
            qfb logical;
            qPI logicalOperator;
            bool leftResult;
            bool rightResult;
            qfI comparison;
            string listColumn;
            qPD list;
            qfo[] items;
            string itemValue;
            qPS column;
            qNf literal;
            string columnName;

            if (expression is qfb)
            {
                logical = (qfb)expression;
                logicalOperator = logical.Q();

                // An OR drops every key gathered so far. In a = 1 AND (b = 2 OR b = 3), the key
                // from a = 1 is cleared, but comparisons walked after the OR still add keys.
                if (logicalOperator == qPI.Or)
                {
                    keys.Clear();
                    result = false;
                }
                else
                {
                    leftResult = Mol.CollectKeys(logical.T(), keys, keyColumns);
                    rightResult = Mol.CollectKeys(logical.F(), keys, keyColumns);

                    result = leftResult ? rightResult : false;
                }
            }
            else if (expression is qfI)
            {
                comparison = (qfI)expression;

                // Operators other than Equals and In mark the result false. The checks below still
                // run, but only In lists and Equals comparisons add keys.
                if ((comparison.u() != qoq.Equals) && (comparison.u() != qoq.In))
                {
                    result = false;
                }

                if ((comparison.L() is qPS) && (comparison.O() is qPD))
                {
                    // An IN list on a column outside keyColumns ends this node at once with false.
                    // On a key column, each literal item adds a key, and any other item only marks
                    // the result false.
                    if (comparison.u() == qoq.In)
                    {
                        listColumn = ((qPS)comparison.L()).d();
                        listColumn = listColumn.ToLower();

                        if (!keyColumns.ContainsKey(listColumn))
                        {
                            return false;
                        }

                        list = (qPD)comparison.O();
                        items = list.R();

                        foreach (qfo item in items)
                        {
                            if (item is qNf)
                            {
                                itemValue = ((qNf)item).rK().X(null);
                                keys.Add(listColumn + "|" + itemValue);
                            }
                            else
                            {
                                result = false;
                            }
                        }
                    }
                }
                else
                {
                    column = null;
                    literal = null;

                    if ((comparison.O() is qPS) && (comparison.L() is qNf))
                    {
                        column = (qPS)comparison.O();
                        literal = (qNf)comparison.L();
                    }
                    else if ((comparison.L() is qPS) && (comparison.O() is qNf))
                    {
                        column = (qPS)comparison.L();
                        literal = (qNf)comparison.O();
                    }
                    else
                    {
                        result = false;
                    }

                    if (((column != null) && (literal != null)) && (comparison.u() == qoq.Equals))
                    {
                        columnName = column.d();
                        columnName = columnName.ToLower();

                        if (keyColumns.ContainsKey(columnName))
                        {
                            // The key text is the lowered column name, then '|', then rK().X(null)
                            // of the literal. This is the form p splits at the first '|'.
                            keys.Add(columnName + "|" + literal.rK().X(null));
                        }
                        else
                        {
                            result = false;
                        }
                    }
                }
            }
            else
            {
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Returns null unless keys exist and an entry in messages has q equal to the table's
        /// "other:tableinputmsg" property and exactly one part. The request element it names must
        /// also have a Request_References child whose first element's type begins with an ID
        /// element.
        /// </summary>
        public static string p(qxN table, JSY<string, MfC> elements, JhS<Mff> messages, qCC<string> keys, JSY<string, string> keyTypes)
        {
            string inputMessage;
            string requestName;
            JEM builder;
            MfC requestElement;
            bool hasReferences;
            Mfr referencesType;
            MfC referenceElement;
            Mfr referenceType;
            string column;
            string value;
            string result;

            if ((keys == null) || (keys.CW() == 0))
            {
                result = null;
            }
            else
            {
                inputMessage = table.SE("other:tableinputmsg");
                requestName = null;

                foreach (Mff message in messages)
                {
                    if ((message.q.Equals(inputMessage) && (message.S.c() == 1)))
                    {
                        requestName = message.S.v(0).a.e("element");

                        // A "wd:" prefix is removed so that the name can be joined to the service
                        // namespace for the elements lookup.
                        if (requestName.StartsWith("wd:"))
                        {
                            requestName = requestName.Substring(3);
                        }

                        break;
                    }
                }

                if (requestName == null)
                {
                    result = null;
                }
                else
                {
                    builder = new JEM();
                    requestElement = elements.e("urn:com.workday/bsvc:" + requestName);
                    hasReferences = false;

                    // Only the first child named Request_References is used. The wrapper text is
                    // appended even when no ID structure follows, but hasReferences then stays
                    // false and null is returned.
                    if (requestElement.g is Mfr)
                    {
                        foreach (MfC child in ((Mfr)requestElement.g).d)
                        {
                            if (child.R.Equals("Request_References") && (child.g is Mfr))
                            {
                                builder.NY("    <bsvc:Request_References>\r\n");
                                referencesType = (Mfr)child.g;

                                if (referencesType.d.c() > 0)
                                {
                                    referenceElement = referencesType.d.v(0);

                                    if (referenceElement.g is Mfr)
                                    {
                                        referenceType = (Mfr)referenceElement.g;

                                        if ((referenceType != null) && "ID".Equals(referenceType.d.v(0).R))
                                        {
                                            hasReferences = true;

                                            JhG<string> keyEnumerator = keys.p();

                                            try
                                            {
                                                while (keyEnumerator.MoveNext())
                                                {
                                                    string key = keyEnumerator.Current;
                                                    // Each key is split at its first '|', so
                                                    // "emp_id|12|A" gives column "emp_id" and value
                                                    // "12|A". The column then selects its type from
                                                    // keyTypes.
                                                    column = key.Substring(0, key.IndexOf('|'));
                                                    value = key.Substring(key.IndexOf('|') + 1);
                                                    string type = keyTypes.e(column);
                                                    builder.NY("<").NY(referenceElement.R).NY(">\r\n");
                                                    builder.NY("<").NY(type).NY("\">").NY(value).NY("");
                                                    builder.NY("</").NY(referenceElement.R).NY(">\r\n");
                                                }
                                            }
                                            finally
                                            {
                                                // The enumerator from keys.p() is disposed even when
                                                // building an entry throws.
                                                if (keyEnumerator != null)
                                                {
                                                    ((IDisposable)keyEnumerator).Dispose();
                                                }
                                            }
                                        }
                                    }
                                }

                                builder.NY("    </bsvc:Request_References>\r\n");
                                break;
                            }
                        }
                    }

                    if (!hasReferences)
                    {
                        result = null;
                    }
                    else
                    {
                        result = builder.ToString();
                    }
                }
            }

            return result;
        }
    }
}

using System;
using System.Collections;
using System.Collections.Generic;
using DataProvider;

namespace DataProvider {
    /// <summary>
    ///  This class contains Util methods used by the query processing classes.
    /// </summary>
    internal sealed class SqlTypeMapper {
        /// <summary>
        /// Given a type code, get the SQL type name for that type.
        /// </summary>
        /// <param name="sType">Type code.</param>
        /// <returns>The corresponding type name.</returns>
        public static string TypeNameFromCode(int sType) {
            // Codes 14 and 10 both map to SMALLINT. Every code not tested here, including 21
            // (which TypeCodeFromName returns for NUMERIC), falls through to VARCHAR, so the
            // NUMERIC name does not survive a round trip.
            string typeName;
            bool notMatched = !(sType == 1);

            if (!notMatched) {
                typeName = "BINARY";
            } else {
                notMatched = !(sType == 3);

                if (!notMatched) {
                    typeName = "BIT";
                } else {
                    notMatched = !(sType == 5);

                    if (!notMatched) {
                        typeName = "DATE";
                    } else {
                        notMatched = !(sType == 6);

                        if (!notMatched) {
                            typeName = "TIMESTAMP";
                        } else {
                            notMatched = !(sType == 17);

                            if (!notMatched) {
                                typeName = "TIME";
                            } else {
                                notMatched = !(sType == 7);

                                if (!notMatched) {
                                    typeName = "DECIMAL";
                                } else {
                                    notMatched = !(sType == 8);

                                    if (!notMatched) {
                                        typeName = "DOUBLE";
                                    } else {
                                        notMatched = !(sType == 14);

                                        if (!notMatched) {
                                            typeName = "SMALLINT";
                                        } else {
                                            notMatched = !(sType == 10);

                                            if (!notMatched) {
                                                typeName = "SMALLINT";
                                            } else {
                                                notMatched = !(sType == 11);

                                                if (!notMatched) {
                                                    typeName = "INTEGER";
                                                } else {
                                                    notMatched = !(sType == 12);

                                                    if (!notMatched) {
                                                        typeName = "BIGINT";
                                                    } else {
                                                        notMatched = !(sType == 15);

                                                        if (!notMatched) {
                                                            typeName = "FLOAT";
                                                        } else {
                                                            notMatched = !(sType == 16);

                                                            if (!notMatched) {
                                                                typeName = "VARCHAR";
                                                            } else {
                                                                notMatched = !(sType == 9);

                                                                if (!notMatched) {
                                                                    typeName = "UUID";
                                                                } else {
                                                                    typeName = "VARCHAR";
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return typeName;
        }

        /// <summary>
        /// Given a SQL type name, get the corresponding type code.
        /// </summary>
        /// <param name="stype">Type name.</param>
        /// <returns>The corresponding type code.</returns>
        public static int TypeCodeFromName(string stype) {
            int typeCode;
            // Names are tested in this order, and the first match wins. BINARY and VARBINARY both
            // give 1. Any name that matches nothing gives 16, the same code as VARCHAR.
            bool notMatched = !StringUtil.tA(stype, "VARCHAR");

            if (!notMatched) {
                typeCode = 16;
            } else {
                notMatched = !StringUtil.tA(stype, "BIT");

                if (!notMatched) {
                    typeCode = 3;
                } else {
                    notMatched = !StringUtil.tA(stype, "BINARY");

                    if (!notMatched) {
                        typeCode = 1;
                    } else {
                        notMatched = !StringUtil.tA(stype, "VARBINARY");

                        if (!notMatched) {
                            typeCode = 1;
                        } else {
                            notMatched = !StringUtil.tA(stype, "BIGINT");

                            if (!notMatched) {
                                // BIGINT is 12, which SqlValue also uses for values that parse to
                                // a long.
                                typeCode = 12;
                            } else {
                                notMatched = !StringUtil.tA(stype, "INTEGER");

                                if (!notMatched) {
                                    typeCode = 11;
                                } else {
                                    notMatched = !StringUtil.tA(stype, "SMALLINT");

                                    if (!notMatched) {
                                        typeCode = 10;
                                    } else {
                                        notMatched = !StringUtil.tA(stype, "FLOAT");

                                        if (!notMatched) {
                                            typeCode = 15;
                                        } else {
                                            notMatched = !StringUtil.tA(stype, "DOUBLE");

                                            if (!notMatched) {
                                                typeCode = 8;
                                            } else {
                                                notMatched = !StringUtil.tA(stype, "DECIMAL");

                                                if (!notMatched) {
                                                    typeCode = 7;
                                                } else {
                                                    notMatched = !StringUtil.tA(stype, "NUMERIC");

                                                    if (!notMatched) {
                                                        // NUMERIC has its own code, 21. IsNumericCode treats
                                                        // 21 as numeric, but TypeNameFromCode has no case
                                                        // for it.
                                                        typeCode = 21;
                                                    } else {
                                                        notMatched = !StringUtil.tA(stype, "DATE");

                                                        if (!notMatched) {
                                                            typeCode = 5;
                                                        } else {
                                                            notMatched = !StringUtil.tA(stype, "TIME");

                                                            if (!notMatched) {
                                                                typeCode = 17;
                                                            } else {
                                                                notMatched = !StringUtil.tA(stype, "TIMESTAMP");

                                                                if (!notMatched) {
                                                                    typeCode = 6;
                                                                } else {
                                                                    notMatched = !StringUtil.tA(stype, "UUID");

                                                                    if (!notMatched) {
                                                                        typeCode = 9;
                                                                    } else {
                                                                        // The VARCHAR code doubles as the fallback for every
                                                                        // unknown type name.
                                                                        typeCode = 16;
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return typeCode;
        }

        /// <summary>
        /// IsCurrentKeyword checks names against this list. These keywords are written without
        /// parentheses and count as constant references.
        /// </summary>
        public static string[] NiladicFunctionNames = new string[] { "CURRENT_TIME", "CURRENT_TIMESTAMP", "CURRENT_DATE", "LOCALTIME", "LOCALTIMESTAMP" };
        /// <summary>
        ///  Determine if the given type is numeric.
        /// </summary>
        /// <param name="type">Type to test.</param>
        /// <returns>True if it is numeric and false otherwise.</returns>
        public static bool IsNumericName(string type) {
            // Names that match nothing map to 16 and so are not numeric.
            bool numeric = IsNumericCode(TypeCodeFromName(type));
            return numeric;
        }

        /// <summary>
        /// Determine if the given type is numeric.
        /// </summary>
        /// <param name="type">Type to test.</param>
        /// <returns>True if it is numeric and false otherwise.</returns>
        public static bool IsNumericCode(int type) {
            // Only FLOAT, DOUBLE, DECIMAL and NUMERIC count as numeric. The integer codes 10, 11
            // and 12 return false here.
            bool numeric = type == 15 || type == 8 || type == 7 || type == 21;
            return numeric;
        }

        /// <summary>
        /// Determine if the given table name is a cache file or not.
        /// </summary>
        /// <param name="tableName">The name of the table as seen by the user.</param>
        /// <returns>True if it is a cache and false otherwise.</returns>
        public static bool IsCacheTable(string tableName) {
            // The lower-cased name must end with the suffix, so "Orders#CACHE" matches. A null
            // name throws.
            bool isCache = tableName.ToLower().EndsWith("#cache");
            return isCache;
        }

        /// <summary>
        /// Determine if the given table name is a temporary file or not.
        /// </summary>
        /// <param name="tableName">The name of the table as seen by the user.</param>
        /// <returns>True if it is a temp file of false otherwise.</returns>
        public static bool IsTempTable(string tableName) {
            // Names built by MakeTempColumn end in "#Temp" and match here because the check
            // lower-cases first.
            bool isTemp = tableName.ToLower().EndsWith("#temp");
            return isTemp;
        }

        /// <summary>
        /// Determine if the given table name is a deleted table or not.
        /// </summary>
        /// <param name="tableName">The name of the table as seen by the user.</param>
        /// <returns>True if it is a deleted table or false otherwise.</returns>
        public static bool IsDeletedTable(string tableName) {
            // A null name throws here, as it does in the other suffix checks.
            bool isDeleted = tableName.ToLower().EndsWith("#deleted");
            return isDeleted;
        }

        /// <summary>
        /// Determine if the given table name is empty or a dummy table.
        /// </summary>
        /// <param name="tableName">The name of the table as seen by the user.</param>
        /// <returns>True if it is empty or a dummy table and false otherwise.</returns>
        public static bool IsEmptyOrDummy(string tableName) {
            bool result;
            // When StringUtil.vO reports the name, the result is true without the "#dummy" test.
            // Otherwise the result is whatever IsHashPrefixed returns.
            bool notEmpty = !StringUtil.vO(tableName);

            if (!notEmpty) {
                result = true;
            } else {
                result = IsHashPrefixed(tableName);
            }

            return result;
        }

        /// <summary>
        /// Determine if the given table name starts with "#dummy".
        /// </summary>
        /// <param name="tableName">The name of the table as seen by the user.</param>
        /// <returns>True if it is a dummy table and false otherwise.</returns>
        public static bool IsHashPrefixed(string tableName) {
            int index;
            bool result;
            bool notEmpty = !StringUtil.vO(tableName);

            if (!notEmpty) {
                result = false;
            } else {
                // Only a '#' in the first position qualifies, so "t#dummy" returns false even
                // though it contains the marker.
                index = tableName.IndexOf('#');
                result = index == 0 && StringUtil.r("#dummy", 0, tableName, index);
            }

            return result;
        }

        /// <summary>
        /// Returns true if the given function name is an aggregate function.
        /// </summary>
        /// <param name="functionName">Function name to test.</param>
        /// <returns>True if it is an aggregate and false otherwise.</returns>
        public static bool IsAggregateName(string functionName) {
            bool isAggregate = false;
            string[] aggregates;
            bool result;
            // The list is rebuilt on every call. COUNT_BIG and _ROW_NUMBER_ are treated as
            // aggregates here, while ROW_NUMBER is a window function.
            string[] list = new string[11];
            list[0] = "AVG";
            list[1] = "SUM";
            list[2] = "MIN";
            list[3] = "MAX";
            list[4] = "COUNT";
            list[5] = "STDEV";
            list[6] = "STDEVP";
            list[7] = "VAR";
            list[8] = "VARP";
            list[9] = "COUNT_BIG";
            list[10] = "_ROW_NUMBER_";
            aggregates = list;
            // A null name returns false without any comparison.
            bool notMatched = functionName == null;

            if (!notMatched) {
                foreach (string aggregate in aggregates) {
                    // The first match ends the loop. The comparison is StringSlicer.I, so its
                    // rules decide matching, case included.
                    notMatched = !StringSlicer.I(aggregate, functionName);

                    if (!notMatched) {
                        isAggregate = true;
                        break;
                    }
                }
            }

            result = isAggregate;
            return result;
        }

        /// <summary>
        /// Given a function name, returns true if it is an analytic function otherwise false.
        /// </summary>
        /// <param name="functionName">Function name to test.</param>
        /// <returns>True if it is an analytic function and false otherwise.</returns>
        public static bool IsWindowFunctionName(string functionName) {
            bool isWindowFunction = false;
            string[] functions;
            bool result;
            string[] list = new string[6];
            list[0] = "RANK";
            list[1] = "DENSE_RANK";
            list[2] = "ROW_NUMBER";
            list[3] = "NTILE";
            list[4] = "PERCENT_RANK";
            list[5] = "LAG";
            functions = list;
            // A null name returns false. LAG is the only offset function listed, so LEAD is not
            // recognised.
            bool notMatched = functionName == null;

            if (!notMatched) {
                foreach (string function in functions) {
                    notMatched = !StringSlicer.I(function, functionName);

                    if (!notMatched) {
                        isWindowFunction = true;
                        break;
                    }
                }
            }

            result = isWindowFunction;
            return result;
        }

        /// <summary>
        /// Returns true if the given name has no condition, source, parent or options.
        /// </summary>
        /// <returns>True if it is a plain name and false otherwise.</returns>
        public static bool IsPlainColumn(QualifiedName table) {
            // All four checks must be absent. A name with a parent, source, condition or options
            // is not plain.
            bool plain = !table.HasCondition() && !table.HasSource() && !table.HasParent() && !table.HasOptions();
            return plain;
        }

        /// <summary>
        /// Returns the names collected from the specified statement.
        /// </summary>
        /// <param name="statement">Statement to analyze.</param>
        /// <returns>List of the names collected from <c>statement</c>.</returns>
        public static ItemList2<QualifiedName> CollectAllColumns(ColumnSchemaRow statement) {
            ItemList2<QualifiedName> names = new ItemList2<QualifiedName>();
            // ReservedNameCopyRule drops aliases from the copies, trims reserved column names, and
            // keeps only table and subquery names intact.
            TableCollector collector = new TableCollector(names, new ReservedNameCopyRule());
            // The collector fills names as the visitor walks the statement, so names is complete
            // only after Accept returns.
            statement.Accept(collector);
            ItemList2<QualifiedName> result = names;
            return result;
        }

        /// <summary>
        /// Returns the names collected from the specified statement using the given rule.
        /// </summary>
        /// <param name="statement">Statement to analyze.</param>
        /// <param name="rule">Rule that decides which names are collected and how.</param>
        /// <returns>List of the names collected from <c>statement</c>.</returns>
        public static ItemList2<QualifiedName> CollectColumnsByRule(ColumnSchemaRow statement, IRowComparer rule) {
            ItemList2<QualifiedName> names = new ItemList2<QualifiedName>();
            // The rule decides which names the collector keeps and how it copies them.
            TableCollector collector = new TableCollector(names, rule);
            statement.Accept(collector);
            ItemList2<QualifiedName> result = names;
            return result;
        }

        /// <summary>
        /// Copies each item of source that the validator accepts into target.
        /// </summary>
        /// <param name="validator">decides which items are copied</param>
        public static void CopyMatching<S>(ItemList2<S> source, ItemList2<S> target, IValidator<S> validator) where S : IAcceptor {
            S item;
            ItemListEnumerator<S> enumerator = source.GetEnumerator();
            bool skip;

            try {
                while (enumerator.MoveNext()) {
                    item = enumerator.Current;
                    // An item is copied only when CompareKeys222222 returns exactly 0. Copied
                    // items keep the order they have in source, and source is left unchanged.
                    skip = !(0 == validator.CompareKeys222222(item));

                    if (!skip) {
                        target.Add(item);
                    }
                }
            }

            finally {
                // The enumerator is disposed even when the validator or Add throws.
                skip = enumerator == null;

                if (!skip) {
                    ((System.IDisposable)enumerator).Dispose();
                }
            }
        }

        /// <summary>
        /// Collects the columns of the select, descending into both sides of compound selects.
        /// </summary>
        /// <param name="select">the last node of a union</param>
        public static void CollectTreeColumns(SelectStatement select) {
            ItemList2<QualifiedName> names;
            TableCollector collector;
            // A select without a source table is skipped entirely, compound or not.
            bool hasSource = !(select.GetSourceTable() == null);

            if (hasSource) {
                bool notCompound = !(select is CompoundSource);

                if (!notCompound) {
                    // The left branch is processed fully before the right one. Recursion continues
                    // until it reaches the non-compound leaves.
                    SelectStatement left = ((CompoundSource)select).GetLeft();
                    CollectTreeColumns(left);
                    SelectStatement right = ((CompoundSource)select).GetRight();
                    CollectTreeColumns(right);
                } else {
                    names = new ItemList2<QualifiedName>();
                    // Every column is copied with its alias, because AllColumnsCopyRule accepts
                    // every name.
                    collector = new TableCollector(names, new AllColumnsCopyRule());
                    select.Accept(collector);
                    // ResultCollector reads the names that the previous Accept filled, so this
                    // call must come after it.
                    select.Accept(new ResultCollector(names));
                    // The source check runs last, after the names and result columns are
                    // collected.
                    select.Accept(new ColumnSourceChecker());
                }
            }
        }

        /// <summary>
        /// Creates a temp name for the given name.
        /// </summary>
        /// <param name="table">name to represent</param>
        public static QualifiedName MakeTempColumn(QualifiedName table) {
            // For example, "Orders" becomes "Orders#Temp", which IsTempTable recognises. Catalog
            // and schema are kept.
            string name = table.GetName() + "#Temp";
            QualifiedName result = QualifiedName.BeginWithParts(table.GetCatalog(), table.GetSchema(), name).U();
            return result;
        }

        /// <summary>
        /// Adds the named columns of from, and those of its condition, to fields.
        /// </summary>
        /// <param name="from"></param>
        /// <param name="fields"></param>
        public static void CollectNamedColumns(ColumnSchemaRow from, System.Collections.Generic.IList<TypedValue> fields) {
            ItemList2<SqlNode> columns;
            int index;
            SqlNode column;

            // A null from or a null fields list leaves fields unchanged.
            bool valid = from != null && fields != null;

            if (valid) {
                columns = from.GetColumns();
                index = 0;

                while (index < columns.GetCount()) {
                    column = columns.GetAt(index);
                    // Only columns for which GN() is true are added. Their GL() result is cast to
                    // ValueExpression, and any other type throws.
                    bool skip = !column.GN();

                    if (!skip) {
                        // Each entry carries just the column name with a null value.
                        fields.Add(new TypedValue(((ValueExpression)column.GL()).GetName(), (object)null));
                    }

                    index++;
                }

                // Names from the condition are appended after the column names, so duplicates are
                // possible.
                CollectJoinNames(from.Gy(), fields);
            }
        }

        /// <summary>
        /// Take an expression from the where clause and add it's columns to column vector.
        /// </summary>
        /// <param name="clause">Partial where clause containing references to tables.</param>
        /// <param name="columns">List of columns.</param>
        public static void CollectJoinNames(Predicate clause, System.Collections.Generic.IList<TypedValue> columns) {
            ComparePredicate comparison;
            Expression leftColumn, rightColumn;
            BinaryPredicate binary;
            Expression inner;

            // Null arguments end the walk without adding anything.
            bool notMatched = clause != null && columns != null;

            if (notMatched) {
                notMatched = !(clause is ComparePredicate);

                if (!notMatched) {
                    comparison = (ComparePredicate)clause;
                    // The left side is searched first. If it holds a named expression, the right
                    // side is never searched, even when nothing gets added.
                    leftColumn = FindNamedExpression(comparison.C());
                    notMatched = leftColumn == null;

                    if (!notMatched) {
                        // A name is added only when the opposite side is a plain ColumnExpression,
                        // so a comparison with a literal contributes nothing.
                        notMatched = !(comparison.r() is ColumnExpression);

                        if (!notMatched) {
                            columns.Add(new TypedValue(((ValueExpression)leftColumn).GetName(), (object)null));
                        }
                    } else {
                        rightColumn = FindNamedExpression(comparison.r());
                        notMatched = rightColumn == null;

                        if (!notMatched) {
                            notMatched = !(comparison.C() is ColumnExpression);

                            if (!notMatched) {
                                columns.Add(new TypedValue(((ValueExpression)rightColumn).GetName(), (object)null));
                            }
                        }
                    }
                } else {
                    notMatched = !(clause is BinaryPredicate);

                    if (!notMatched) {
                        binary = (BinaryPredicate)clause;
                        // Both operands of AND/OR-style nodes are walked, left before right.
                        // Operands that are not predicates are ignored.
                        notMatched = !(binary.GetLeft() is Predicate);

                        if (!notMatched) {
                            CollectJoinNames((Predicate)binary.GetLeft(), columns);
                        }

                        notMatched = !(binary.GetRight() is Predicate);

                        if (!notMatched) {
                            CollectJoinNames((Predicate)binary.GetRight(), columns);
                        }
                    } else {
                        notMatched = !(clause is PredicateWrapper2);

                        if (!notMatched) {
                            // Wrapped predicates are unwrapped and walked recursively.
                            inner = ((PredicateWrapper2)clause).d();
                            notMatched = !(inner is Predicate);

                            if (!notMatched) {
                                CollectJoinNames((Predicate)inner, columns);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Take an expression from the where clause and add it to column.
        /// </summary>
        /// <param name="clause">where clause containing references to tables.</param>
        /// <param name="columns">list of columns</param>
        public static void CollectLeaves(Expression clause, System.Collections.Generic.IList<SqlNode> columns) {
            ComparePredicate comparison;
            Expression right, left, first, second;

            // Null arguments end the walk.
            bool notMatched = clause != null && columns != null;

            if (notMatched) {
                notMatched = !(clause is ComparePredicate);

                if (!notMatched) {
                    comparison = (ComparePredicate)clause;
                    right = comparison.r();
                    left = comparison.C();
                    // The right operand is added before the left one, and only operands that are
                    // SqlNode instances count.
                    notMatched = !(right is SqlNode);

                    if (!notMatched) {
                        columns.Add((SqlNode)right);
                    }

                    notMatched = !(left is SqlNode);

                    if (!notMatched) {
                        columns.Add((SqlNode)left);
                    }
                } else {
                    notMatched = !(clause is BinaryPredicate);

                    if (!notMatched) {
                        // Both sides are walked recursively whatever their type, because the
                        // recursive call filters them.
                        first = ((BinaryPredicate)clause).GetLeft();
                        second = ((BinaryPredicate)clause).GetRight();
                        CollectLeaves(first, columns);
                        CollectLeaves(second, columns);
                    } else {
                        notMatched = !(clause is PredicateWrapper2);

                        if (!notMatched) {
                            CollectLeaves(((PredicateWrapper2)clause).d(), columns);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Given a SqlValue object, convert it to a native type.
        /// </summary>
        /// <param name="value">SqlValue object to convert.</param>
        /// <returns>Native representation of the value.
        ///  Null for a null object, the null SqlValue for NULL, String for STRING, Boolean for BOOL, Date for DATE, Number for INTEGER,
        ///  else the raw value.</returns>
        public static object ValueToObject(SqlValue value) {
            LiteralKind kind;
            object result;
            // A null SqlValue gives null, while a NULL-kind SqlValue gives the shared NULL
            // instance.
            bool notMatched = value == null;

            if (!notMatched) {
                kind = value.GetKind();

                notMatched = !(kind == LiteralKind.STRING);

                if (!notMatched) {
                    // A STRING whose text is null comes back as "".
                    result = value.FormatOrDefault("");
                } else {
                    notMatched = !(kind == LiteralKind.INTEGER);

                    if (!notMatched) {
                        // Depending on the value's type code, the result is an int, a long or a
                        // decimal; 0 is returned when there is no text.
                        result = value.ToNumberObject(0);
                    } else {
                        notMatched = !(kind == LiteralKind.BOOL);

                        if (!notMatched) {
                            // Text the parser cannot read as a boolean gives true.
                            result = value.ToBool(true);
                        } else {
                            notMatched = !(kind == LiteralKind.DATE);

                            if (!notMatched) {
                                // An empty string gives null here.
                                result = value.GetDateValue(null);
                            } else {
                                notMatched = !(kind == LiteralKind.NULL);

                                if (!notMatched) {
                                    result = SqlValue.GetNullValue();
                                } else {
                                    result = value.GetRawValue();
                                }
                            }
                        }
                    }
                }
            } else {
                result = null;
            }

            return result;
        }

        public static SqlValue ObjectToValue(object value) {
            SqlValue result;
            // Null becomes a NULL-kind value with empty text.
            bool notMatched = !(value == null);

            if (!notMatched) {
                result = new SqlValue(LiteralKind.NULL, "");
            } else {
                notMatched = !(value is string);

                if (!notMatched) {
                    result = new SqlValue(LiteralKind.STRING, (string)value);
                } else {
                    // Every numeric CLR type, decimal and floating point included, becomes the
                    // INTEGER kind. The SqlValue constructor then derives the type code from the
                    // text, so 1.5 gets code 7 and 42 gets code 11.
                    notMatched = !(value is short) && !(value is int) && !(value is long) && !(value is decimal) && !(value is float) && !(value is double);

                    if (!notMatched) {
                        // string.Concat uses the value's ToString, so the text follows the current
                        // culture.
                        result = new SqlValue(LiteralKind.INTEGER, string.Concat(value));
                    } else {
                        notMatched = !(value is bool);

                        if (!notMatched) {
                            result = new SqlValue(LiteralKind.BOOL, (bool)value ? "true" : "false");
                        } else {
                            notMatched = !(value is DateTimeParser);

                            if (!notMatched) {
                                result = new SqlValue(LiteralKind.DATE, string.Concat(value));
                            } else {
                                notMatched = !(value is byte[]);

                                if (!notMatched) {
                                    result = new SqlValue(LiteralKind.BINARY, string.Concat(value));
                                } else {
                                    // Types that are not recognised are stored as text with kind
                                    // UNKNOWN.
                                    result = new SqlValue(LiteralKind.UNKNOWN, string.Concat(value));
                                }
                            }
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Drop the additional naming metadata added to reference column name.
        /// </summary>
        /// <param name="id">The reference column name to drop formatting.</param>
        public static string StripAliasSuffix(string id) {
            string name = StringUtil.rt(id, '@');
            // Everything from the first '#' onward is removed, and a name without '#' is returned
            // as StringUtil.rt left it.
            int index = name.IndexOf("#");
            bool notFound = index <= -1;

            if (!notFound) {
                name = StringSlicer.g(name, 0, index);
            }

            return name;
        }

        /// <summary>
        /// Returns an expression comparing column to value.
        /// </summary>
        /// <param name="id">column to reference.</param>
        /// <param name="op">operator to use.</param>
        /// <param name="value">value to look for.</param>
        /// <returns>Condition for: id op value.</returns>
        public static ComparePredicate MakeCondition(string id, ComparisonKind op, string value) {
            ValueExpression literal;
            ComparePredicate condition;
            // isNull is true when a value is present. A null value becomes a NULL literal;
            // otherwise the value becomes a STRING literal.
            bool isNull = !(value == null);

            if (!isNull) {
                literal = new ValueExpression(LiteralKind.NULL, null);
            } else {
                literal = new ValueExpression(LiteralKind.STRING, value);
            }

            // The column is always the left operand and the literal the right.
            condition = new ComparePredicate(new ColumnExpression(id), op, literal);
            return condition;
        }

        /// <summary>
        /// Returns an expression using the in operator to test value.
        /// </summary>
        /// <param name="id">column to reference.</param>
        /// <param name="values">values to look for.</param>
        /// <returns>Condition for: id in values.</returns>
        public static ComparePredicate MakeInCondition(string id, string[] values) {
            // A null array throws. An empty array gives an IN over an empty group.
            Expression[] literals = new Expression[values.Length];
            int index = 0;

            while (index < values.Length) {
                string value = values[index];
                bool notNull = !(value == null);

                // Null entries become NULL literals, not empty strings.
                if (!notNull) {
                    literals[index] = new ValueExpression(LiteralKind.NULL, null);
                } else {
                    literals[index] = new ValueExpression(LiteralKind.STRING, value);
                }

                index++;
            }

            ComparePredicate condition = new ComparePredicate(new ColumnExpression(id), ComparisonKind.IN, new ExpressionGroup(literals));
            return condition;
        }

        /// <summary>
        /// Returns an expression using the in operator to test value and the char to trim.
        /// </summary>
        /// <param name="id">column to reference.</param>
        /// <param name="values">values to look for.</param>
        /// <param name="trimChar">char to trim from each value.</param>
        /// <returns>Condition for: id in trim(values).</returns>
        public static ComparePredicate MakeTrimmedCondition(string id, string[] values, char trimChar) {
            Expression[] literals = new Expression[values.Length];
            int index = 0;

            while (index < values.Length) {
                string value = values[index];
                string trimmed;

                bool notNull = !(value == null);

                if (!notNull) {
                    literals[index] = new ValueExpression(LiteralKind.NULL, null);
                } else {
                    string source = value;
                    char[] trimChars = new char[1];
                    trimChars[0] = trimChar;
                    // Trim removes trimChar from both ends only, so "'a'b'" becomes "a'b".
                    trimmed = source.Trim(trimChars);
                    literals[index] = new ValueExpression(LiteralKind.STRING, trimmed);
                }

                index++;
            }

            ComparePredicate condition = new ComparePredicate(new ColumnExpression(id), ComparisonKind.IN, new ExpressionGroup(literals));
            return condition;
        }

        /// <summary>
        /// Combine the given list of conditions with the given operator.
        /// </summary>
        /// <param name="conditions">List of conditions.</param>
        /// <param name="op">Operator joining the conditions.</param>
        /// <returns>Condition for cond1 op cond2....</returns>
        public static Predicate JoinAll(System.Collections.Generic.IList<Predicate> conditions, CompareOperator op) {
            Predicate combined = null;
            int index;
            Predicate condition, result;
            // A null or empty list returns null, and a single condition is returned unchanged.
            bool isNull = conditions == null;

            if (!isNull) {
                index = 0;

                while (index < conditions.Count) {
                    condition = conditions[index];
                    isNull = !(combined == null);

                    if (!isNull) {
                        combined = condition;
                    } else {
                        // Each new condition is placed on the left of the existing chain. For [a,
                        // b, c] the result is c op (b op a).
                        combined = new BinaryPredicate(condition, op, combined);
                    }

                    index++;
                }
            }

            result = combined;
            return result;
        }

        /// <summary>
        /// Returns whether reference is a constant reference.
        /// </summary>
        /// <param name="reference">reference to check.</param>
        /// <returns>true if it is a constant reference and false otherwise.</returns>
        public static bool IsCurrentKeyword(string reference) {
            // Only the niladic keywords in NiladicFunctionNames count as constant references.
            bool isConstant = StringUtil.tm(NiladicFunctionNames, reference);
            return isConstant;
        }

        /// <summary>
        /// Used to determine if an expression is constant.
        /// </summary>
        /// <param name="expr">Subtree to check for constants.</param>
        /// <returns>True if expression is constant.</returns>
        public static bool IsConstantTree(SqlNode expr) {
            FunctionCall call;
            Expression argument;
            ExpressionWrapper wrapper;
            Expression left, right;

            // A ConstantWrapper is always constant, whatever it wraps.
            bool isConstant, notMatched = !(expr is ConstantWrapper);

            if (!notMatched) {
                isConstant = true;
            } else {
                notMatched = !(expr is FunctionCall);

                if (!notMatched) {
                    call = (FunctionCall)expr;
                    // A function call is constant when all its arguments are constant, so a call
                    // with no arguments counts as constant.
                    isConstant = true;
                    ItemListEnumerator<Expression> arguments = call.GP().GetEnumerator();

                    try {
                        while (arguments.MoveNext()) {
                            argument = arguments.Current;
                            bool constantArgument = IsConstantOperand(argument);

                            if (!constantArgument) {
                                isConstant = false;
                                break;
                            }
                        }
                    } finally {
                        notMatched = arguments == null;

                        if (!notMatched) {
                            ((System.IDisposable)arguments).Dispose();
                        }
                    }
                } else {
                    // Any other node type counts as not constant.
                    isConstant = false;
                    notMatched = !(expr is ExpressionWrapper);

                    if (!notMatched) {
                        wrapper = (ExpressionWrapper)expr;
                        // Every ExpressionWrapper is assumed to wrap a BinaryExpression, and
                        // anything else throws on the cast. The wrapper is constant only when both
                        // operands are.
                        left = ((BinaryExpression)wrapper.GetExpression()).GetLeft();
                        right = ((BinaryExpression)wrapper.GetExpression()).GetRight();
                        notMatched = !IsConstantOperand(left) || !IsConstantOperand(right);

                        if (!notMatched) {
                            isConstant = true;
                        }
                    }
                }
            }

            return isConstant;
        }

        /// <summary>
        /// Used to determine if an expression is constant.
        /// </summary>
        /// <param name="expr">Subtree to check for constants.</param>
        /// <returns>True if expression is constant.</returns>
        public static bool IsConstantOperand(Expression expr) {
            bool isConstant;
            // An operand that is not a SqlNode counts as constant, and a SqlNode is checked with
            // IsConstantTree.
            bool constant = !(expr is SqlNode) || IsConstantTree((SqlNode)expr);

            if (!constant) {
                isConstant = false;
            } else {
                isConstant = true;
            }

            return isConstant;
        }

        /// <summary>
        /// Searches the input expression, including function arguments, for a named column.
        /// </summary>
        /// <param name="expr">expression to search</param>
        /// <returns>the first named column found, or null</returns>
        public static Expression FindNamedExpression(Expression expr) {
            ValueExpression column;
            FunctionCall call;
            ItemList2<Expression> arguments;
            int index;
            Expression found, result;

            bool notMatched = !(expr is ValueExpression);

            if (!notMatched) {
                column = (ValueExpression)expr;
                // Only a value expression with a non-empty name qualifies, so a literal gives
                // null.
                result = column.HasName() ? column : null;
            } else {
                result = null;
                notMatched = !(expr is FunctionCall);

                if (!notMatched) {
                    call = (FunctionCall)expr;
                    arguments = call.GP();
                    index = 0;

                    // Function arguments are searched in order, recursing into nested calls. The
                    // first named column wins.
                    while (index < arguments.GetCount()) {
                        found = FindNamedExpression(arguments.GetAt(index));

                        notMatched = found == null;

                        if (!notMatched) {
                            result = found;
                            break;
                        }

                        index++;
                    }
                }
            }

            return result;
        }
    }

    /// <summary>
    /// This rule is used by CollectAllColumns.
    /// </summary>
    internal sealed class ReservedNameCopyRule : IRowComparer {
        /// <summary>
        /// Copies the name without its alias.
        /// </summary>
        /// <param name="table">name to copy.</param>
        /// <returns>the copy.</returns>
        public QualifiedName TransformForKind(QualifiedName table, CollectKind kind) {
            // The alias is left out, so two aliases of one table produce equal copies.
            string name = table.GetName();
            QualifiedName result = QualifiedName.BeginWithParts(table.GetCatalog(), table.GetSchema(), name).U();
            return result;
        }

        /// <summary>
        /// Returns true if the name is a column with a reserved name.
        /// </summary>
        /// <param name="table">name to test.</param>
        /// <param name="kind">kind of the name.</param>
        public bool IsTrimmable(QualifiedName table, CollectKind kind) {
            // Only columns are trimmed, and only when NameRules.o accepts their name.
            bool trimmable = CollectKind.COLUMN == kind && NameRules.o(table.GetName());
            return trimmable;
        }

        /// <summary>
        /// Returns true for the first two kinds only.
        /// </summary>
        /// <param name="table">not used.</param>
        /// <param name="kind">kind of the name.</param>
        public bool IsPreserved(QualifiedName table, CollectKind kind) {
            // The table argument is ignored, and only subquery and table names are preserved.
            bool preserved = CollectKind.SUBQUERY == kind || CollectKind.TABLE == kind;
            return preserved;
        }
    }

    /// <summary>
    /// This rule is used by CollectTreeColumns and keeps every name with its alias.
    /// </summary>
    internal sealed class AllColumnsCopyRule : IRowComparer {
        /// <summary>
        /// Copies the name with its alias.
        /// </summary>
        /// <param name="table">name to copy.</param>
        /// <returns>the copy.</returns>
        public QualifiedName TransformForKind(QualifiedName table, CollectKind kind) {
            QualifiedName result = QualifiedName.BeginWithParts(table.GetCatalog(), table.GetSchema(), table.GetName()).U(table.GetAlias()).U();
            return result;
        }

        /// <summary>
        /// Always true.
        /// </summary>
        public bool IsTrimmable(QualifiedName table, CollectKind kind) {
            bool trimmable = true;
            return trimmable;
        }

        /// <summary>
        /// Always true.
        /// </summary>
        public bool IsPreserved(QualifiedName table, CollectKind kind) {
            bool preserved = true;
            return preserved;
        }
    }

    /// <summary>
    /// This rule is the same as AllColumnsCopyRule except that function names are not trimmed.
    /// </summary>
    internal sealed class AliasPreservingCopyRule : IRowComparer {
        /// <summary>
        /// Copies the name with its alias.
        /// </summary>
        /// <param name="table">name to copy.</param>
        /// <returns>the copy.</returns>
        public QualifiedName TransformForKind(QualifiedName table, CollectKind kind) {
            QualifiedName result = QualifiedName.BeginWithParts(table.GetCatalog(), table.GetSchema(), table.GetName()).U(table.GetAlias()).U();
            return result;
        }

        /// <summary>
        /// Returns true for every kind but functions.
        /// </summary>
        /// <param name="table">not used.</param>
        /// <param name="kind">kind of the name.</param>
        public bool IsTrimmable(QualifiedName table, CollectKind kind) {
            // The table argument is ignored.
            bool trimmable = !(kind == CollectKind.FUNCTION);
            return trimmable;
        }

        /// <summary>
        /// Always true.
        /// </summary>
        public bool IsPreserved(QualifiedName table, CollectKind kind) {
            bool preserved = true;
            return preserved;
        }
    }
}

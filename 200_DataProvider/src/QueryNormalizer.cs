/*
 * Runs the normalization pass over a parsed statement and gathers its errors into a single
 * exception, which GetError returns until the next Normalize call. Static helpers support the
 * pass. RenameDuplicateColumns gives an unaliased function column its function name as alias when
 * that name is unique. ReplaceReferences and ReplacePredicateReferences rewrite column references
 * against a select list. IsKnownError picks out the error codes that make the combined error
 * fatal.
 */
using System;

namespace DataProvider {
	internal sealed class QueryNormalizer {
		private DetailedException error;

		public ColumnSchemaRow Normalize(ColumnNames columns, ColumnSchemaRow node, IDatabase database) {
			RecordList2<System.Exception> errors = new RecordList2<System.Exception>();
			CachedMetadataProvider metadata = null;

			if (database != null) {
				// Metadata lookups go through a cache that lives for this call only and is cleared
				// after the run.
				metadata = new CachedMetadataProvider(database);
			}

			NormalizationRunner runner = new NormalizationRunner(columns, metadata, errors);
			runner.Normalize(node);

			if (metadata != null) {
				metadata.ClearCache();
			}

			// The node passed in is returned; any return value of the runner is not used.
			ColumnSchemaRow result = node;

			// A clean run clears any error from an earlier call.
			error = null;
			if (errors.Length() > 0) {
				error = BuildError(errors);
			}

			return result;
		}

		public System.Exception GetError() {
			System.Exception current = error;

			return current;
		}

		public static bool IsEnabled = false;

		/// <summary>
		/// Counts, ignoring case, how many function columns share each unaliased function's name.
		/// The count includes the function itself, so 1 means unique. Example: for SUM(a),
		/// COUNT(b), SUM(c), only COUNT(b) gets an alias, COUNT, because the two SUM columns would
		/// clash. Aliased columns count toward the totals but are left as they are.
		/// </summary>
		public static void RenameDuplicateColumns(ItemList2<SqlNode> columns) {
			RecordList2<FunctionCall> functions = new RecordList2<FunctionCall>();

			for (int index = 0; index < columns.GetCount(); index++) {
				SqlNode column = columns.GetAt(index);

				if (column is FunctionCall) {
					functions.Add((FunctionCall)column);
				}
			}

			for (int index = 0; index < columns.GetCount(); index++) {
				SqlNode column = columns.GetAt(index);

				if (column is FunctionCall) {
					FunctionCall function = (FunctionCall)column;

					if (!function.HasAlias()) {
						int matches = 0;

						for (int other = 0; other < functions.Length(); other++) {
							FunctionCall candidate = functions.GetAt(other);

							if (StringUtil.EqualsIgnoreCase(candidate.GetName(), function.GetName())) {
								matches++;
							}
						}

						if (1 == matches) {
							// A function whose category is UDF keeps its current alias instead of
							// taking its name.
							bool isUserFunction = function.GetCategory() != null && StringUtil.EqualsIgnoreCase("UDF", function.GetCategory());
							string alias = isUserFunction ? function.GetAlias() : function.GetName();
							FunctionCall renamed = null;

							if (function is NamedColumn) {
								renamed = new NamedColumn(function.GetName(), alias, function.GetArguments(), true, function.GetQualifier(), ((NamedColumn)function).GetOwner());
							} else {
								renamed = new FunctionCall(function.GetName(), alias, function.GetArguments(), function.GetQualifier());
							}

							columns.SetAt(index, renamed);
						}
					}
				}
			}
		}

		/// <summary>
		/// Rewrites a select item against a column list. Function calls are rebuilt only when an
		/// argument changed, and arguments that are neither nodes nor predicates are kept. Wrapped
		/// binary expressions are always rebuilt with both sides processed. Wildcards stay as they
		/// are, and column references are resolved as below.
		/// </summary>
		public static SqlNode ReplaceReferences(SqlNode node, ItemList2<SqlNode> columns) {
			SqlNode result = node;

			if (node is FunctionCall) {
				FunctionCall function = (FunctionCall)node;
				ItemList2<Expression> arguments = new ItemList2<Expression>();
				bool changed = false;

				foreach (Expression argument in function.GetArguments()) {
					if (argument is SqlNode) {
						SqlNode replaced = ReplaceReferences((SqlNode)argument, columns);
						arguments.Add(replaced);

						if (replaced != argument) {
							changed = true;
						}
					} else if (argument is Predicate) {
						Predicate replaced = ReplacePredicateReferences((Predicate)argument, columns);
						arguments.Add(replaced);

						if (replaced != argument) {
							changed = true;
						}
					} else {
						arguments.Add(argument);
					}
				}

				if (changed) {
					if (function is NamedColumn) {
						result = new NamedColumn(function.GetName(), function.GetAlias(), arguments, true, function.GetQualifier(), ((NamedColumn)function).GetOwner());
					} else {
						result = new FunctionCall(function.GetName(), function.GetAlias(), arguments, function.GetQualifier());
					}
				} else {
					return function;
				}
			} else if (node is ExpressionWrapper) {
				ExpressionWrapper wrapper = (ExpressionWrapper)node;
				BinaryExpression binary = (BinaryExpression)wrapper.GetExpression();
				Expression left = binary.GetLeft();
				Expression right = binary.GetRight();

				if (left is SqlNode) {
					left = ReplaceReferences((SqlNode)left, columns);
				}

				if (right is SqlNode) {
					right = ReplaceReferences((SqlNode)right, columns);
				}

				result = new ExpressionWrapper(wrapper.GetAlias(), new BinaryExpression(binary.GetOperatorKind(), left, right), wrapper.HasAlias());
			} else if (node is WildcardSource) {
			} else if (node is ColumnExpression) {
				ColumnExpression column = (ColumnExpression)node;

				// An aliased column reference loses its alias and keeps its table and name.
				if (column.HasAlias()) {
					result = new ColumnExpression(column.GetTableName(), column.GetName());
				} else {
					JoinConditionMatcher matcher = new JoinConditionMatcher();
					SqlNode match = null;

					// The first candidate that JoinConditionMatcher accepts is used; without a
					// match the reference is returned unchanged.
					foreach (SqlNode candidate in columns) {
						if (matcher.MatchesJoinPair(column, candidate)) {
							match = candidate;

							break;
						}
					}

					if (match is ColumnExpression) {
						// A matched plain column gives its name, but the reference keeps its own
						// table name when it has one.
						if (column.GetTableName() != null) {
							result = new ColumnExpression(column.GetTableName(), match.GetName());
						} else {
							result = new ColumnExpression(match.GetTableName(), match.GetName());
						}
					} else if (match is FunctionCall && match.HasAlias()) {
						if (match is NamedColumn) {
							result = new NamedColumn(match.GetName(), match.GetAlias(), ((NamedColumn)match).GetArguments(), false, ((NamedColumn)match).GetQualifier(), ((NamedColumn)match).GetOwner());
						} else {
							result = new FunctionCall(match.GetName(), match.GetAlias(), ((FunctionCall)match).GetArguments(), false, ((FunctionCall)match).GetQualifier());
						}
					} else if (match != null) {
						result = match;
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Binary and compare predicates are always rebuilt with their parts processed. A NOT-style
		/// wrapper is rebuilt only when its operand is a predicate. Other predicates come back
		/// unchanged.
		/// </summary>
		private static Predicate ReplacePredicateReferences(Predicate predicate, ItemList2<SqlNode> columns) {
			Predicate result = predicate;

			if (predicate is BinaryPredicate) {
				BinaryPredicate binary = (BinaryPredicate)predicate;
				Expression left = binary.GetLeft();
				Expression right = binary.GetRight();

				if (left is Predicate) {
					left = ReplacePredicateReferences((Predicate)left, columns);
				}

				if (right is Predicate) {
					right = ReplacePredicateReferences((Predicate)right, columns);
				}

				result = new BinaryPredicate(left, binary.GetOperator(), right);
			} else if (predicate is PredicateWrapper2) {
				PredicateWrapper2 wrapper = (PredicateWrapper2)predicate;
				Expression inner = wrapper.GetInner();

				if (inner is Predicate) {
					Predicate replaced = ReplacePredicateReferences((Predicate)inner, columns);
					result = new PredicateWrapper2(replaced);
				}
			} else if (predicate is ComparePredicate) {
				ComparePredicate compare = (ComparePredicate)predicate;
				Expression left = compare.GetLeft();
				Expression right = compare.GetRight();

				if (left is SqlNode) {
					left = ReplaceReferences((SqlNode)left, columns);
				}

				if (right is SqlNode) {
					right = ReplaceReferences((SqlNode)right, columns);
				}

				result = new ComparePredicate(left, compare.GetOperator(), compare.GetOperatorText(), right);
			}

			return result;
		}

		/// <summary>
		/// Joins each error's description with line separators. The result is marked fatal when an
		/// error, or its inner exception, has one of the codes IsKnownError knows. Example: an
		/// ambiguous-column error plus one other error give a "Fatal error on normalization"
		/// exception with two lines of text.
		/// </summary>
		private static DetailedException BuildError(RecordList2<System.Exception> errors) {
			SqlBuilder text = new SqlBuilder();
			bool fatal = false;

			ItemEnumerator<System.Exception> iterator = errors.CreateEnumerator();

			try {
				while (iterator.MoveNext()) {
					System.Exception current = iterator.Current;

					if (text.Length() > 0) {
						text.Append(StringUtil.LineSeparator);
					}

					text.Append(StringUtil.Describe(current));

					if (IsKnownError(current)) {
						fatal = true;
					} else if (IsKnownError(current.InnerException)) {
						fatal = true;
					}
				}
			} finally {
				if (iterator != null) {
					((IDisposable)iterator).Dispose();
				}
			}

			DetailedException result;

			if (fatal) {
				result = ErrorFormatter.CreateException("Fatal error on normalization", text.ToString(), new object[0]);
			} else {
				result = ErrorFormatter.CreateException("Common error on normalization", text.ToString(), new object[0]);
			}

			return result;
		}

		/// <summary>
		/// A null exception, such as a missing inner exception, fails every type test and yields
		/// false. Codes are compared ignoring case.
		/// </summary>
		public static bool IsKnownError(System.Exception exception) {
			if (exception is DetailedException && StringUtil.EqualsIgnoreCase("Column Ambiguous Exception", ((DetailedException)exception).GetCode())) {
				return true;
			} else if (exception is DetailedException && StringUtil.EqualsIgnoreCase("Table Ambiguous Exception", ((DetailedException)exception).GetCode())) {
				return true;
			} else if (exception is DetailedException && StringUtil.EqualsIgnoreCase("Normalization No Support Exception", ((DetailedException)exception).GetCode())) {
				return true;
			} else {
				return false;
			}
		}
	}
}

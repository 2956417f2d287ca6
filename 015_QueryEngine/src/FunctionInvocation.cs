/*
 * Evaluates a parsed query term against a row, where the row is either an IEntry or an IResultSet.
 * Each term is held as a tree of FunctionInvocation nodes. Create builds a root for a function
 * term: it resolves a converter through FunctionRegistry and checks the argument count.
 * CopyWithValue builds child nodes that share the parent's context, column spec, table and scope.
 * Invoke evaluates each stored argument through EvaluateNode, which dispatches on the term's type
 * and recurses into child nodes, and then hands the filled array to the converter. Column reads go
 * through ReadValue, and per-node result-set column indexes are cached in columnIndexes.
 */
using QueryEngine;
using System;
using System.Text;

namespace QueryEngine {
	internal class FunctionInvocation : IValueProvider {
		/// <summary>
		/// The two boxed booleans are handed out by Box, so comparison results do not allocate a
		/// new object on each row.
		/// </summary>
		private static object boxedTrue = (object) true;
		private static object boxedFalse = (object) false;
		private IProviderContext context;
		private ColumnSpec columnSpec;
		/// <summary>
		/// The parsed node this instance evaluates, such as a function term, column reference,
		/// comparison or logical term. EvaluateNode chooses its branch from this node's type.
		/// </summary>
		private object term;
		/// <summary>
		/// Child values in argument order, either nested FunctionInvocation instances or plain
		/// constants. They are created lazily by AddArgument.
		/// </summary>
		private ValueList<object> arguments;
		private IQueryProvider provider;
		private IValueConverter converter;
		private string sourceTable;
		/// <summary>
		/// Allocated on the first Invoke and then reused, so every later call fills and passes the
		/// same array to the converter.
		/// </summary>
		private object[] argumentBuffer;
		private ColumnSet scope = null;
		/// <summary>
		/// Caches result-set column indexes per node, including -1 for columns that were not found,
		/// so each node is looked up only once.
		/// </summary>
		private AliasMap<INode, int> columnIndexes = new AliasMap<INode, int>();
		private ValueFormatter primaryFormatter;
		private ValueFormatter secondaryFormatter;
		private string tableName;
		/// <summary>
		/// Shared by all instances and used for the span and wrap comparisons.
		/// </summary>
		private static OperatorTable operators = new OperatorTable();
		private FunctionInvocation() {
		}

		public void AddArgument(object a) {
			var d = arguments == null;
			if (d) {
				arguments = new ValueList < object > ();
			}
			arguments.Add (a);
		}

		/// <summary>
		/// Builds a child node for term d that shares a's context, column spec, table name, source
		/// table and scope, and gets its own provider. A converter is resolved and validated only
		/// when d is a function term. Every other node keeps a null converter and is evaluated only
		/// through EvaluateNode's type branches.
		/// </summary>
		public static FunctionInvocation CopyWithValue(FunctionInvocation a, object d) {
			var g = new FunctionInvocation();
			g.context = a.context;
			g.primaryFormatter = a.context.GetPrimaryCommand();
			g.secondaryFormatter = a.context.GetSecondaryCommand();
			g.provider = a.context.CreateProvider(a.columnSpec);
			g.columnSpec = a.columnSpec;
			g.term = d;
			g.tableName = a.tableName;
			if (g.term is IGroupTerm) {
				g.converter = FunctionRegistry.Resolve (g.provider, a.context.GetSchemaOptions (), (a.columnSpec == null) ? "Dummy" : a.columnSpec.GetName (), a.columnSpec, (IGroupTerm) g.term, a.tableName);
				g.Validate ((IGroupTerm) g.term);
			}
			g.sourceTable = a.sourceTable;
			g.scope = a.scope;
			return g;
		}

		/// <summary>
		/// Builds the root invocation for function term g. If no converter resolves, or the
		/// argument count is out of range, Validate throws before the instance is returned.
		/// </summary>
		public static FunctionInvocation Create(IProviderContext a, ColumnSpec d, IGroupTerm g, string i, ColumnSet j, string o) {
			var s = new FunctionInvocation();
			s.context = a;
			s.primaryFormatter = a.GetPrimaryCommand();
			s.secondaryFormatter = a.GetSecondaryCommand();
			s.provider = a.CreateProvider(d);
			s.columnSpec = d;
			s.term = g;
			s.tableName = o;
			s.converter = FunctionRegistry.Resolve (s.provider, a.GetSchemaOptions (), (d == null) ? "Dummy" : d.GetName (), d, g, o);
			s.sourceTable = i;
			s.Validate (g);
			s.scope = j;
			return s;
		}

		/// <summary>
		/// A count of -1 from GetElementCount means there is no upper bound, and the value from
		/// GetMaxLength serves as the lower bound. Example: with an element count of 2, three
		/// arguments throw the "at most 2" error.
		/// </summary>
		private void Validate(IGroupTerm a) {
			if (this.converter == null) {
				throw ErrorFactory.Create ("sql:function", "Unknown function: {0}", new object[]{ a.GetName () });
			}
			if (this.converter.GetElementCount () != -1 && a.GetArguments ().GetCount () > this.converter.GetElementCount ()) {
				throw ErrorFactory.Create ("sql:function", "Function '{0}' accepts at most {1} arguments", new object[]{ a.GetName (), this.converter.GetElementCount () });
			}
			if (a.GetArguments ().GetCount () < this.converter.GetMaxLength ()) {
				throw ErrorFactory.Create ("sql:function", "Function '{0}' accepts at least {1} arguments", new object[]{ a.GetName (), this.converter.GetMaxLength () });
			}
		}

		public IProviderContext GetProvider() {
			return this.context;
		}

		public ColumnSet GetScope() {
			return this.scope;
		}

		public ColumnSpec GetExpression() {
			return this.columnSpec;
		}

		public IGroupTerm GetFunction() {
			return (this.term is IGroupTerm) ? (IGroupTerm) this.term : null;
		}

		public IValueConverter GetValueBox() {
			return this.converter;
		}

		/// <summary>
		/// This is the IValueProvider entry point, and it evaluates this invocation against row a.
		/// </summary>
		public object ConvertObject(object a) {
			return FunctionInvocation.Invoke (this, a);
		}

		/// <summary>
		/// Returns -1 unless the row is an IResultSet. The table alias narrows the search only when
		/// the column spec is a join. A column label is passed for a ColumnExpr only when
		/// QualifyColumnNames is enabled.
		/// </summary>
		private static int ResolveColumnIndex(AliasMap<INode, int> a, object d, ColumnSpec g, INode i) {
			var j = -1;
			if (d is IResultSet) {
				if (!a.ContainsKey (i)) {
					string t , y;
					var o = g != null && g.IsJoin ();
					var s = new ColumnSet (((IResultSet) d).GetColumns ());
					t = null;
					if (o) {
						var u = i.GetTable ();
						t = (u == null) ? null : u.GetAlias ();
					}
					var w = i.GetName ();
					if (i is ColumnExpr) {
						y = (ConfigurationLookup.Current.GetBoolean (SettingKey.QualifyColumnNames, false)) ? i.GetLabel () : null;
					} else {
						y = i.GetLabel ();
					}
					j = s.FindIndex (t, w, y);
					a.Put (i, j);
				} else {
					j = a.Get (i);
				}
			}
			return j;
		}

		/// <summary>
		/// An IEntry is read by key. The key is the last dotted segment of the label, mapped
		/// through MapColumnName. When a qualifier is present, it is prefixed with '.' if the entry
		/// uses dotted keys and with '_' otherwise. Example: label "T.Price" with qualifier "T"
		/// gives "t.price" for dotted keys and "T_Price" otherwise. Dotted keys are also
		/// lowercased.
		/// </summary>
		private static object ReadValue(AliasMap<INode, int> a, object d, ColumnSpec g, INode i, ColumnSet j) {
			if (d == null) {
				return null;
			} else if (d is IEntry) {
				var entry = (IEntry) d;
				string name = i.GetLabel();
				var array = name.Split('.');
				if (array.Length > 0) {
					name = FunctionInvocation.MapColumnName (array[array.Length - 1], j);
					if (i.GetQualifier () != null && !i.GetQualifier().Equals ("")) {
						if (entry.UsesDottedKeys ()) {
							name = i.GetQualifier () + '.' + name;
						} else {
							name = i.GetQualifier () + '_' + name;
						}
					}
					if (entry.UsesDottedKeys ()) {
						name = name.ToLower ();
					}
				}
				return entry.GetValue (name);
			} else {
				if (d is IResultSet) {
					var resultSet = (IResultSet) d;
					try {
						// Any failure while resolving or reading the column is rethrown as a
						// ConnectionException.
						var num = FunctionInvocation.ResolveColumnIndex (a, resultSet, g, i);
						return (num > -1) ? resultSet.GetValueAt (num) : null;
					} catch (System.Exception ex) {
						throw new ConnectionException ("", CryptoException.FormatMessage (ex), ex);
					}
				}
			}
			return null;
		}

		/// <summary>
		/// A null row throws, because a column has no value without a row.
		/// </summary>
		private static object EvaluateColumn(INode a, FunctionInvocation d, object g, ColumnSet i) {
			if (g == null) {
				throw ErrorFactory.Create ("Formula", "This function is result dependent and cannot be evaluated statically.", new object[0]);
			}
			if (a is ColumnExpr) {
				var spec = d.GetExpression ();
				if (spec != null) {
					var column = spec.FindColumn (a.GetQualifier (), a.GetName ());
					// The spec's matching column replaces a only when it resolves to an index, or
					// when the row is an IEntry that is read by name. Calling ResolveColumnIndex
					// here also fills the index cache as a side effect.
					if (column != null && !(FunctionInvocation.ResolveColumnIndex (d.columnIndexes, g, d.columnSpec, column) <= -1 && !(g is IEntry))) {
						a = column;
					}
				}
			}
			return FunctionInvocation.ReadValue (d.columnIndexes, g, d.columnSpec, a, i);
		}

		/// <summary>
		/// Values that are not invocations, such as constants collapsed at build time, are returned
		/// unchanged.
		/// </summary>
		private static object EvaluateNode(object a, object d, ColumnSet g) {
			if (!(a is FunctionInvocation)) {
				return a;
			}
			var invocation = (FunctionInvocation) a;
			var node = invocation.term;
			if (node is IGroupTerm) {
				return FunctionInvocation.Invoke (invocation, d);
			}
			if (node is INode) {
				return FunctionInvocation.EvaluateColumn ((INode) node, invocation, d, g);
			}
			if (node is ComparisonNode) {
				var comparison = (ComparisonNode) node;
				var left = comparison.GetLeft ();
				// Column and nested comparison operands are evaluated first and turned into
				// literal markers, so the comparison node can evaluate with no row. Both sides
				// keep the value's kind.
				if (left is INode || left is ComparisonNode) {
					// Argument 0 was built from the comparison's left operand and argument 1 from
					// its right.
					var leftValue = FunctionInvocation.EvaluateNode (invocation.arguments.Get (0), d, g);
					if (leftValue == null) {
						left = new ParameterMarker (ColumnSchema.CreateNull ());
					} else if (leftValue is string) {
						left = new ParameterMarker (LiteralKind.String, leftValue.ToString ());
					} else if (leftValue is bool) {
						left = new ParameterMarker (LiteralKind.Boolean, leftValue.ToString ());
					} else {
						left = new ParameterMarker (LiteralKind.Number, leftValue.ToString ());
					}
				}
				var right = comparison.GetRight ();
				if (right is INode || right is ComparisonNode) {
					var rightValue = FunctionInvocation.EvaluateNode (invocation.arguments.Get (1), d, g);
					if (rightValue == null) {
						right = new ParameterMarker (ColumnSchema.CreateNull ());
					} else if (rightValue is string) {
						right = new ParameterMarker (LiteralKind.String, rightValue.ToString ());
					} else if (rightValue is bool) {
						right = new ParameterMarker (LiteralKind.Boolean, rightValue.ToString ());
					} else {
						right = new ParameterMarker (LiteralKind.Number, rightValue.ToString ());
					}
				}
				try {
					// The result literal is unboxed by kind: Null becomes null, Number becomes a
					// number, Boolean becomes a bool, and any other kind becomes a string.
					var o = new ComparisonNode (comparison.GetOperator (), left, right).Evaluate ();
					var o2 = o.GetKind ();
					if (o2 == LiteralKind.Null) {
						return null;
					}
					if (o2 == LiteralKind.Number) {
						return o.GetNumber (0);
					}
					if (o2 == LiteralKind.Boolean) {
						return o.GetBoolean (false);
					}
					return o.GetString (null);
				} catch (System.Exception ex) {
					throw new ConnectionException ("", CryptoException.FormatMessage (ex), ex);
				}
			}

			// A constant term is evaluated directly, without a row.
			if (node is ITerm && ((ITerm) node).IsConstant ()) {
				try {
					var o = ((ITerm) node).Evaluate ();
					var o2 = o.GetKind ();
					if (o2 == LiteralKind.Null) {
						return null;
					}
					if (o2 == LiteralKind.Number) {
						return o.GetNumber (0);
					}
					if (o2 == LiteralKind.Boolean) {
						return o.GetBoolean (false);
					}
					return o.GetString (null);
				} catch (System.Exception ex) {
					throw new ConnectionException ("", CryptoException.FormatMessage (ex), ex);
				}
			}
			if (node is IPairTerm) {
				var pair = (IPairTerm) node;
				var leftValue = FunctionInvocation.EvaluateNode (invocation.arguments.Get (0), d, g);
				var rightValue = FunctionInvocation.EvaluateNode (invocation.arguments.Get (1), d, g);
				// And and Or return true only when both sides are bools that satisfy the operator,
				// so a null or non-bool operand gives false. Example: true AND null gives false.
				// Any other operator also gives false.
				if (pair.GetOperator () == FilterOperator2.And) {
					return leftValue is bool && rightValue is bool && ((bool) leftValue && (bool) rightValue);
				}
				if (pair.GetOperator () == FilterOperator2.Or) {
					return leftValue is bool && rightValue is bool && ((bool) leftValue || (bool) rightValue);
				}
				return false;
			}
			else {
				if (node is ISpanTerm) {
					var span = (ISpanTerm) node;
					var leftValue = FunctionInvocation.EvaluateNode (invocation.arguments.Get (0), d, g);
					var rightValue = FunctionInvocation.EvaluateNode (invocation.arguments.Get (1), d, g);
					var category = span.GetOperator ();
					// For the six relational operators a null operand gives null rather than a
					// bool. Other operators still go to Compare with the null.
					if (leftValue == null || rightValue == null) {
						if (category == ColumnCategory.Equal || category == ColumnCategory.NotEqual || category == ColumnCategory.LessThan || category == ColumnCategory.LessOrEqual || category == ColumnCategory.GreaterThan || category == ColumnCategory.GreaterOrEqual) {
							return null;
						}
					}
					try {
						// A comparison that throws is treated as false.
						return FunctionInvocation.Box (FunctionInvocation.operators.Compare (leftValue, rightValue, span.GetOperator ()));
					} catch (System.Exception) {
						return false;
					}
				}
				else {
					if (node is IWrapTerm) {
						// A null operand gives null. Otherwise the result is whether the operand
						// equals false, so true becomes false and false becomes true.
						var operand = FunctionInvocation.EvaluateNode (invocation.arguments.Get (0), d, g);
						if (operand == null) {
							return null;
						}
						try {
							return FunctionInvocation.Box (FunctionInvocation.operators.Compare (false, operand, ColumnCategory.Equal));
						} catch (System.Exception) {
							return false;
						}
					}
					if (node is IArrayTerm) {
						var arrayTerm = (IArrayTerm) node;
						// The length comes from the term's items. Each value is taken from the
						// argument at the same index.
						var items = arrayTerm.GetItems ();
						var values = new object[items.Length];
						for (var i = 0; i < items.Length; i++) {
							values[i] = FunctionInvocation.EvaluateNode (invocation.arguments.Get (i), d, g);
						}
						return values;
					}
				}
			}
			return null;
		}

		private static object Box(bool a) {
			return (a) ? FunctionInvocation.boxedTrue : FunctionInvocation.boxedFalse;
		}

		/// <summary>
		/// Returns null when there is no provider or converter.
		/// </summary>
		private static object Invoke(FunctionInvocation a, object d) {
			if (a == null || a.provider == null) {
				return null;
			}
			var converter = a.GetValueBox ();
			if (converter == null) {
				return null;
			}
			var scope = a.GetScope ();
			var function = a.GetFunction ();
			// When the converter reports IsNullable, the function's value is read from the row as
			// a column by its label, and the converter is not called.
			if (function != null && a.GetValueBox () != null && a.GetValueBox ().IsNullable ()) {
				return FunctionInvocation.EvaluateColumn (function, a, d, scope);
			}
			var num = (a.arguments != null) ? a.arguments.GetCount () : 0;
			var array = a.argumentBuffer;
			var i = 0;
			if (array == null) {
				// Aggregate converters get two leading slots, for this invocation and the row.
				// Example: 3 arguments give an array of length 5, with the arguments in slots 2 to
				// 4.
				if (converter is IAggregateDefinition) {
					array = new object[num + 2];
				} else {
					array = new object[num];
				}
			}
			if (converter is IAggregateDefinition) {
				array[0] = a;
				array[1] = d;
				i = 2;
			}
			a.argumentBuffer = array;
			if (a.arguments != null) {
				for (var j = 0; j < a.arguments.GetCount (); j++) {
					var argument = a.arguments.Get (j);
					array[i + j] = FunctionInvocation.EvaluateNode (argument, d, scope);
				}
			}
			return converter.ConvertArgs (array);
		}

		/// <summary>
		/// Applies only when MapInternalColumnNames is enabled and a scope exists. A name the scope
		/// knows is replaced by its "internalcolumnname" info, and a null or empty info keeps the
		/// original name. Any exception also leaves the original name.
		/// </summary>
		private static string MapColumnName(string a, ColumnSet d) {
			var result = a;
			var flag = ConfigurationLookup.Current.IsEnabled (SettingKey.MapInternalColumnNames);
			if (flag && d != null) {
				try {
					flag = d.HasColumn (null, a);
					if (flag) {
						result = d.GetColumnInfo (a, "internalcolumnname");
					}
					flag = (result != null && result.Length > 0);
					if (!flag) {
						result = a;
					}
				} catch (System.Exception) {
				}
			}
			return result;
		}
	}
}

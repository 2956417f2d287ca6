/*
 * Collects a query's select-list items into two lookups keyed by uppercased label: value providers
 * for computed items and column schemas for function columns. FindObject and FindObjectType read
 * these lookups and uppercase the key, so matching ignores case. BuildProjections clears both maps
 * before Collect walks the list. CreateInvocation and the Build helpers turn every argument term
 * into a nested FunctionInvocation or a constant, in argument order. That order is the one
 * FunctionInvocation.EvaluateNode relies on when it reads arguments by index.
 */
using QueryEngine;
using System;
using System.Text;

namespace QueryEngine {
	internal class ProjectionBuilder : IObjectLookup {
		private IProviderContext context;
		private AliasMap<string, IValueProvider> functions = new AliasMap<string, IValueProvider> ();
		private AliasMap<string, ColumnSchema> columns = new AliasMap<string, ColumnSchema> ();
		private string tableName;

		public ProjectionBuilder(IProviderContext c) {
			this.context = c;
			this.tableName = null;
		}

		public IValueProvider FindObject(string c) {
			var text = c.ToUpper ();
			return this.functions.ContainsKey (text) ? this.functions.Get (text) : null;
		}

		public ColumnSchema FindObjectType(string c) {
			var text = c.ToUpper ();
			return this.columns.ContainsKey (text) ? this.columns.Get (text) : null;
		}

		public void SetTableName(string c) {
			this.tableName = c;
		}

		public void BuildFromSource(ColumnCheck c, AliasMap<string, ColumnSet> d) {
			this.BuildProjections (c.GetColumnSpec (), d);
		}

		/// <summary>
		/// A null source-map argument is replaced with an empty map. Clearing both maps first means
		/// stale entries from an earlier build never survive.
		/// </summary>
		public void BuildProjections(ColumnSpec c, AliasMap<string, ColumnSet> d) {
			if (d == null) {
				d = new AliasMap<string, ColumnSet> ();
			}
			this.functions.Clear ();
			this.columns.Clear ();
			this.Collect (c, d);
		}

		private void Collect(ColumnSpec c, AliasMap<string, ColumnSet> d) {
			IReferenceList<INode> items = null;
			IQueryClause table = null;
			if (c is IReferenceGroup) {
				items = c.GetSelectList ();
				table = c.GetTable ();
			} else {
				if (c is IAliasedSource && ((IAliasedSource) c).GetSource () != null) {
					items = ((IAliasedSource) c).GetSource ().GetSelectList ();
					table = ((IAliasedSource) c).GetSource ().GetTable ();
				}
			}
			if (items != null) {
				// The table name, lowercased, selects the ColumnSet for computed items. If there
				// is no table name, they get a null scope.
				var text = "";
				if (table != null) {
					text = table.GetName ();
				}
				for (var i = 0; i < items.GetCount (); i++) {
					var node = items.GetItem (i);
					ColumnSet columnSet = null;
					if (node is IGroupTerm || node is IExpressionColumn) {
						if (!StringHelper.IsNullOrEmpty (text)) {
							var key = text.ToLower ();
							columnSet = (d.ContainsKey (key) ? d.Get (key) : null);
						}
						// An explicitly set table name takes precedence. Without one, the
						// context's DefaultTableName setting is used. If there is no context, the
						// value stays null.
						string text2 = (this.tableName != null || this.context == null) ? this.tableName : this.context.GetStringSetting (SettingKey.DefaultTableName, "");
						if (node is IGroupTerm) {
							var function = (IGroupTerm) node;
							ProjectionBuilder.CreateInvocation (FunctionInvocation.Create (this.context, c, function, text, columnSet, text2), function, this.functions);
						} else if (node is IExpressionColumn) {
							// An expression column is wrapped as a one-argument "EXPR" function
							// term, keeping its label if it has one, so it goes through the same
							// invocation path as a function call.
							var expressionItems = new IReferenceList<ITerm> ();
							expressionItems.Add (node.GetExpression ());
							string text3 = null;
							if (node.HasLabel ()) {
								text3 = node.GetLabel ();
							}
							IGroupTerm expression;
							if (!StringHelper.IsNullOrEmpty (text3)) {
								expression = new IGroupTerm ("EXPR", text3, expressionItems);
							} else {
								expression = new IGroupTerm ("EXPR", expressionItems);
							}
							ProjectionBuilder.CreateInvocation (FunctionInvocation.Create (this.context, c, expression, text, columnSet, text2), expression, this.functions);
						} else {
							throw ErrorFactory.Create ("Invalid column name '{0}'.", node.GetName (), new object[0]);
						}
					} else {
						if (node is IFunctionColumn) {
							this.columns.Put (node.GetLabel ().ToUpper (), node.Evaluate ());
						} else {
							// A wrapped expression is walked recursively, and its items are added
							// to the same two maps.
							if (node is WrappedExpr) {
								var s = (ExprWrapper) ((WrappedExpr) node).GetExpression ();
								if (s != null) {
									this.Collect (s.GetColumnSpec (), d);
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// A DISTINCT term returns null and is neither registered nor given arguments. Otherwise
		/// the copied invocation is stored under its uppercased label before its arguments are
		/// built, and nested function terms are registered in the same map under their own labels.
		/// </summary>
		public static FunctionInvocation CreateInvocation(FunctionInvocation c, IGroupTerm d, AliasMap<string, IValueProvider> g) {
			if (StringHelper.EqualsIgnoreCase (d.GetName (), "DISTINCT")) {
				return null;
			}
			var invocation = FunctionInvocation.CopyWithValue (c, d);
			if (g != null) {
				g.Put (d.GetLabel ().ToUpper (), invocation);
			}
			var arguments = d.GetArguments ();
			var num = arguments.GetCount ();
			for (var i = 0; i < num; i++) {
				var param = arguments.GetItem (i);
				var value = ProjectionBuilder.BuildArgument (invocation, param, g);
				invocation.AddArgument (value);
			}
			return invocation;
		}

		/// <summary>
		/// Dispatches on the argument term's type. A term that matches no branch becomes a null
		/// argument.
		/// </summary>
		private static object BuildArgument(FunctionInvocation c, object d, AliasMap<string, IValueProvider> g) {
			if (d is IGroupTerm) {
				return ProjectionBuilder.CreateInvocation (c, (IGroupTerm) d, g);
			}
			if (d is INode) {
				return ProjectionBuilder.BuildNode (c, (INode) d);
			}
			if (d is ComparisonNode) {
				ComparisonNode comparison = (ComparisonNode) d;
				return ProjectionBuilder.BuildComparison (c, comparison, g);
			}
			if (d is ISpanTerm) {
				return ProjectionBuilder.BuildSpan (c, (ISpanTerm) d, g);
			}
			if (d is ITerm && ((ITerm) d).IsConstant ()) {
				return ProjectionBuilder.EvaluateConstant ((ITerm) d);
			}
			if (d is IPairTerm) {
				return ProjectionBuilder.BuildPair (c, (IPairTerm) d, g);
			}
			if (d is IWrapTerm) {
				return ProjectionBuilder.BuildWrap (c, (IWrapTerm) d, g);
			}
			if (d is IArrayTerm) {
				return ProjectionBuilder.BuildArray (c, (IArrayTerm) d, g);
			}
			return null;
		}

		/// <summary>
		/// The left operand is added before the right because EvaluateNode reads them as arguments
		/// 0 and 1.
		/// </summary>
		private static FunctionInvocation BuildSpan(FunctionInvocation c, ISpanTerm d, AliasMap<string, IValueProvider> g) {
			var invocation = FunctionInvocation.CopyWithValue (c, d);
			ITerm left = d.GetLeft ();
			invocation.AddArgument (ProjectionBuilder.BuildArgument (invocation, left, g));
			ITerm right = d.GetRight ();
			invocation.AddArgument (ProjectionBuilder.BuildArgument (invocation, right, g));
			FunctionInvocation result = invocation;
			return result;
		}

		private static FunctionInvocation BuildPair(FunctionInvocation c, IPairTerm d, AliasMap<string, IValueProvider> g) {
			var invocation = FunctionInvocation.CopyWithValue (c, d);
			ITerm left = d.GetLeft ();
			invocation.AddArgument (ProjectionBuilder.BuildArgument (invocation, left, g));
			ITerm right = d.GetRight ();
			invocation.AddArgument (ProjectionBuilder.BuildArgument (invocation, right, g));
			FunctionInvocation result = invocation;
			return result;
		}

		/// <summary>
		/// A single operand is stored as argument 0.
		/// </summary>
		private static FunctionInvocation BuildWrap(FunctionInvocation c, IWrapTerm d, AliasMap<string, IValueProvider> g) {
			var invocation = FunctionInvocation.CopyWithValue (c, d);
			ITerm operand = d.GetOperand ();
			invocation.AddArgument (ProjectionBuilder.BuildArgument (invocation, operand, g));
			return invocation;
		}

		/// <summary>
		/// The child arguments are built from the outer invocation c rather than from the new copy.
		/// </summary>
		private static FunctionInvocation BuildComparison(FunctionInvocation c, ComparisonNode d, AliasMap<string, IValueProvider> g) {
			var invocation = FunctionInvocation.CopyWithValue (c, d);
			ITerm left = d.GetLeft ();
			invocation.AddArgument (ProjectionBuilder.BuildArgument (c, left, g));
			ITerm right = d.GetRight ();
			invocation.AddArgument (ProjectionBuilder.BuildArgument (c, right, g));
			return invocation;
		}

		private static FunctionInvocation BuildArray(FunctionInvocation c, IArrayTerm d, AliasMap<string, IValueProvider> g) {
			FunctionInvocation invocation = FunctionInvocation.CopyWithValue (c, d);
			ITerm[] array = d.GetItems ();
			int num = 0;
			while (num < array.Length) {
				invocation.AddArgument (ProjectionBuilder.BuildArgument (c, array[num], g));
				num++;
			}
			return invocation;
		}

		/// <summary>
		/// A column reference becomes an invocation with no arguments and no converter. Its value
		/// is read from the row when EvaluateColumn runs.
		/// </summary>
		private static FunctionInvocation BuildNode(FunctionInvocation c, INode d) {
			return FunctionInvocation.CopyWithValue (c, d);
		}

		/// <summary>
		/// Constants are collapsed at build time into a null, number, bool or string, which
		/// EvaluateNode later returns as is. A failure is rethrown with a formatted message.
		/// </summary>
		private static object EvaluateConstant(ITerm c) {
			try {
				var value = c.Evaluate ();
				var kind = value.GetKind ();
				if (kind == LiteralKind.Null) {
					return null;
				}
				if (kind == LiteralKind.Number) {
					return value.GetNumber (0);
				}
				if (kind == LiteralKind.Boolean) {
					return value.GetBoolean (false);
				}
				return value.GetString (null);
			} catch (System.Exception ex) {
				throw new System.Exception (CryptoException.FormatMessage (ex), ex);
			}
		}
	}
}

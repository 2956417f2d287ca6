/*
 * Turns a tree of search filter nodes into a query string of name:value terms joined by AND or OR
 * inside parentheses. Translate recurses over compound nodes and hands each comparison to
 * TranslateTerm. TranslateTerm checks the operator with IsPlainField and formats the value through
 * TranslateRange, AppendValues and FormatDate. Leaf nodes that cannot be expressed are recorded in
 * unsupported and yield null, and each parent then keeps or drops its whole clause according to
 * AND or OR rules. ToString translates the stored filter and returns null on ConnectorException2.
 */
namespace NetSuiteConnector
{
	internal class FilterTranslator
	{
		private const int TextType = 16;

		private const int DateType = 6;

		protected internal readonly ColumnCollection Context;

		private readonly SearchFilter filter;

		private ItemList<UnsupportedNode> unsupported;

		public FilterTranslator()
		{
		}

		/// <summary>
		/// Returns null when nothing can be sent for the node. For example, an AND of "a:1" with an
		/// untranslatable term gives "(a:1)", while an OR of the same two gives null.
		/// </summary>
		protected internal virtual string Translate(SearchFilter node)
		{
			PathTracker builder = new PathTracker();
			if (node is CompoundFilterNode) {
				CompoundFilterNode compound = (CompoundFilterNode)node;

				builder.FX("(");
				string left = Translate(compound.f());
				string right = Translate(compound.M());
				BoolOperator op = compound.r();

				// Under AND, one untranslatable side is dropped and the other side is kept; when
				// both sides are null, the whole AND is null.
				if (op == BoolOperator.AND) {
					if (left == null && right == null) {
						return null;
					}

					if (left == null) {
						builder.FX(right);
					} else if (right == null) {
						builder.FX(left);
					} else {
						builder.FX(left).FX(" AND ").FX(right);
					}
				} else if (op == BoolOperator.OR) {
					// Under OR, dropping one side would leave a narrower condition that loses
					// rows, so the whole OR becomes null if either side is null.
					if (left == null || right == null) {
						return null;
					}

					builder.FX(left).FX(" OR ").FX(right);
				} else {
					// Any other operator yields null, and the node is not added to unsupported.
					return null;
				}

				builder.FX(")");
			} else if (node is FilterComparison) {
				PathTracker term = this.TranslateTerm((FilterComparison)node);

				if (term != null) {
					builder.FX(term);
				} else {
					this.unsupported.Add(new UnsupportedNode(node, UnsupportedReason.PARTIAL_PREDICATE));
				}
			} else {
				this.unsupported.Add(new UnsupportedNode(node, UnsupportedReason.PARTIAL_PREDICATE));
			}

			string result = (builder.f() == 0) ? null : builder.ToString();
			return result;
		}

		/// <summary>
		/// Returns null when TypeMapper.u rejects the comparison, when other:filterableinlucine
		/// reads false, or when IsPlainField refuses the operator. Otherwise it returns a term
		/// built from other:internalname, a colon and the value from TranslateRange.
		/// </summary>
		protected internal virtual PathTracker TranslateTerm(FilterComparison comparison)
		{
			PathTracker builder = new PathTracker();
			ComparisonOperator op = comparison.J();
			QueryParts column = new QueryParts();
			QueryParts value = new QueryParts();

			if (TypeMapper.u(comparison, (IQueryTarget) column, (IQueryTarget) value, this.Context, op, "")) {
				int dataType = column.jI().s();
				bool filterable = StringUtil.yV(column.jI().go("other:filterableinlucine"), true);

				if (!(filterable && IsPlainField(op, dataType, column.jI().dk()))) {
					return null;
				}

				string name = column.jI().go("other:internalname");
				string text = TranslateRange(value, dataType, op);

				// Text values are quoted except under SEARCH_WORD. For example, EQUALS gives
				// name:"text" and SEARCH_WORD gives name:text.
				if (dataType == TextType && op != ComparisonOperator.SEARCH_WORD) {
					builder.FX(name).FX(":").FX("\"").FX(text).FX("\"");
				} else {
					builder.FX(name).FX(":").FX(text);
				}
			}

			PathTracker result = (builder.f() == 0) ? null : builder;

			return result;
		}

		/// <summary>
		/// Text and boolean columns accept SEARCH_WORD, EQUALS and IS_NULL. Date columns also
		/// accept the four range operators. All other types accept only EQUALS and IS_NULL, so a
		/// numeric GREATER_THAN returns false and the term is reported unsupported.
		/// </summary>
		protected internal bool IsPlainField(ComparisonOperator op, int dataType, bool isBoolean)
		{
			bool supported = false;

			if (dataType == TextType || isBoolean) {
				supported = op == ComparisonOperator.SEARCH_WORD || 
					op == ComparisonOperator.EQUALS || 
					op == ComparisonOperator.IS_NULL;
			} else if (dataType == DateType) {
				supported = op == ComparisonOperator.SEARCH_WORD || 
					op == ComparisonOperator.EQUALS || 
					op == ComparisonOperator.IS_NULL || 
					op == ComparisonOperator.GREATER_THAN || 
					op == ComparisonOperator.GREATER_THAN_OR_EQUAL || 
					op == ComparisonOperator.LESS_THAN || 
					op == ComparisonOperator.LESS_THAN_OR_EQUAL;
			} else {
				supported = (op == ComparisonOperator.EQUALS || op == ComparisonOperator.IS_NULL);
			}

			return supported;
		}

		/// <summary>
		/// A list value goes to AppendValues. Date ranges become [bound TO *] or [* TO bound], and
		/// IS_NULL becomes [* TO *] for any type.
		/// </summary>
		protected internal string TranslateRange(QueryParts value, int dataType, ComparisonOperator op)
		{
			PathTracker builder = new PathTracker();

			if (value.jX() != null) {
				bool isDate = (dataType == DateType);

				AppendValues(value, builder, isDate);
			} else {
				if (dataType == DateType) {
					string text = value.jP();

					// The flags passed to FormatBound are: GREATER_THAN true and true,
					// GREATER_THAN_OR_EQUAL true and false, LESS_THAN false and false,
					// LESS_THAN_OR_EQUAL false and true.
					if (op == ComparisonOperator.GREATER_THAN) {
						builder.FX("[").FX(FormatBound(text, dataType, true, true)).FX(" TO ").FX("*]");
					} else if (op == ComparisonOperator.GREATER_THAN_OR_EQUAL) {
						builder.FX("[").FX(FormatBound(text, dataType, true, false)).FX(" TO ").FX("*]");
					} else if (op == ComparisonOperator.LESS_THAN) {
						builder.FX("[*").FX(" TO ").FX(FormatBound(text, dataType, false, false)).FX("]");
					} else if (op == ComparisonOperator.LESS_THAN_OR_EQUAL) {
						builder.FX("[*").FX(" TO ").FX(FormatBound(text, dataType, false, true)).FX("]");
					} else if (op == ComparisonOperator.EQUALS) {
						builder.FX(FormatDate(text, false, false));
					} else if (op == ComparisonOperator.IS_NULL) {
						builder.FX("[* TO *]");
					}
				} else {
					if (op == ComparisonOperator.IS_NULL) {
						builder.FX("[* TO *]");
					} else {
						builder.FX(value.jP());
					}
				}
			}

			string result = builder.ToString();
			return result;
		}

		/// <summary>
		/// One entry gives "v". Two or more give ("a" OR "b"), and zero entries give "()". Date
		/// entries pass through FormatDate first.
		/// </summary>
		private static void AppendValues(QueryParts value, PathTracker builder, bool isDate)
		{
			int count = value.jX().cc();

			if (count == 1) {
				builder.FX("\"").FX(isDate ? FormatDate(value.jX().qP(0), false, false) : value.jX().qP(0)).FX("\"");
			} else {
				builder.FX("(");

				for (int index = 0; index < value.jX().cc(); ++index) {
					string item = value.jX().qP(index);

					if (index != 0) {
						builder.FX(" OR ");
					}

					builder.FX("\"").FX(isDate ? FormatDate(item, false, false) : item).FX("\"");
				}

				builder.FX(")");
			}
		}

		public override string ToString()
		{
			try {
				return Translate(filter);
			} catch (ConnectorException2) {
				return null;
			}
		}

		/// <summary>
		/// Non-date values pass through unchanged.
		/// </summary>
		private static string FormatBound(string text, int dataType, bool lowerBound, bool adjust)
		{
			string result;

			if (dataType == DateType) {
				result = FormatDate(text, lowerBound, adjust);
			} else {
				result = text;
			}

			return result;
		}

		/// <summary>
		/// Joins six parts of the converted value with no separators; every part after the first is
		/// passed through Pad.
		/// </summary>
		private static string FormatDate(string text, bool lowerBound, bool adjust)
		{
			DateTimeValue parsed = DateTimeValue.d(text, false, true);
			DateTimeValue converted = parsed.kh();

			if (adjust) {
				parsed.r(lowerBound ? 1 : -1);
			}

			PathTracker builder = new PathTracker();
			builder.FX(converted.l()).FX(Pad(converted.f())).FX(Pad(converted.K())).FX(Pad(converted.Sj())).FX(Pad(converted.Su())).FX(Pad(converted.Sw()));

			string result = builder.ToString();
			return result;
		}

		/// <summary>
		/// Pads only one-character results: 7 gives "07", while 12 and 123 stay unchanged.
		/// </summary>
		private static string Pad(int value)
		{
			string text = string.Concat(value);
			string result = ((text.Length == 1) ? ("0" + text) : text);

			return result;
		}
	}

	/// <summary>
	/// Pairs a filter node that could not be translated with the reason it was recorded.
	/// </summary>
	internal class UnsupportedNode
	{
		public object Node;
		public UnsupportedReason Reason;

		public UnsupportedNode(object node, UnsupportedReason reason)
		{
			this.Node = node;
			this.Reason = reason;
		}
	}
}

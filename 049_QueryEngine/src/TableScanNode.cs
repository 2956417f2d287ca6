/*
 * Node that evaluates a function over its children's values. CreateColumn prepares every child,
 * resolves the expression through a resolver that looks in the children's sources before the outer
 * context, and records the result type from the column's precision. For each row, the children's
 * values are gathered in child order and DateTime values are wrapped with each child's format
 * flags. The function taken from the expression then runs through an adapter over the evaluation
 * context, and its result is wrapped in a ValueNode.
 */
using System;

namespace QueryEngine
{
	internal sealed class TableScanNode : ChildrenNode
	{
		public TableScanNode(RoutineReference routine, Expression2 expression, string name, IRelation source, EvaluationContext context) : base(routine, name, source)
		{
			// The column name comes from routine.n() and falls back to name when that is empty.
			this.columnName = routine.n();
			if (IdentifierComparer.IsNullOrEmpty(this.columnName))
			{
				this.columnName = name;
			}
			this.context = context;
			this.adapter = new TableScanNode.SourceDescriptorAdapter(context);
			this.expression = expression;
		}

		protected override ColumnMetadata CreateColumn(ExecutionContext context)
		{
			using (Cursor2<ColumnRef2> cursor = this.GetChildren().CreateEnumerator())
			{
				while (cursor.MoveNext())
				{
					ColumnRef2 child = cursor.Current;
					child.ApplyOptions(context);
				}
			}
			TableScanNode.FilteredSourceResolver resolver = new TableScanNode.FilteredSourceResolver(this.context, this.GetChildren());
			ColumnMapping mapping = this.expression.oy(resolver);
			ColumnMetadata column = new ExtendedDescriptor(-1, "", "", "", "", this.GetName(), this.columnName, mapping.X, 0, mapping.P, mapping.n, mapping.k, false, false, false, true, true, false, false, null, null, null);
			// resultType stays at -99 until this runs, and both row methods pass it to every
			// ValueNode they build.
			this.resultType = column.GetPrecision();
			return column;
		}

		public override void SetPosition(int position)
		{
			// The position is stored only while the node has no parent; otherwise GetPosition
			// keeps returning int.MaxValue or the last value stored.
			if (this.GetParent() == null)
			{
				this.position = position;
			}
		}

		public override int GetPosition()
		{
			return this.position;
		}

		protected override IValue CollectValues(IRowVisitor row)
		{
			TypedList<object> arguments = new TypedList<object>();
			using (Cursor2<ColumnRef2> cursor = this.GetChildren().CreateEnumerator())
			{
				while (cursor.MoveNext())
				{
					ColumnRef2 child = cursor.Current;
					// This method uses MapChildren, while CollectValuesOrNull uses Visit and
					// passes null for a child that yields nothing.
					IValue value = child.MapChildren(row);
					object data = value.GetValue();
					if (data != null && data is DateTime)
					{
						// A raw DateTime is wrapped in a DateTimeValue with time flags taken from
						// the child's format code; other values pass through unchanged.
						data = new DateTimeValue((DateTime)data);
						ValueBase.ApplyTimeFlags((DateTimeValue)data, value.GetFormatCode());
					}
					arguments.Add(data);
				}
			}
			// The function is fetched from the expression on every row and receives the arguments
			// as an object array in child order.
			FunctionDefinition function = this.expression.oV(this.context);
			return new ValueNode(function.Go(this.adapter, arguments.ToTypedArray(typeof(object))), this.resultType, this.GetContext().em());
		}

		protected override IValue CollectValuesOrNull(IRowVisitor row)
		{
			TypedList<object> arguments = new TypedList<object>();
			using (Cursor2<ColumnRef2> cursor = this.GetChildren().CreateEnumerator())
			{
				while (cursor.MoveNext())
				{
					ColumnRef2 child = cursor.Current;
					IValue value = child.Visit(row);
					if (value != null)
					{
						object data = value.GetValue();
						if (data != null && data is DateTime)
						{
							data = new DateTimeValue((DateTime)data);
							ValueBase.ApplyTimeFlags((DateTimeValue)data, value.GetFormatCode());
						}
						arguments.Add(data);
					}
					else
					{
						// A child that yields no value still takes its slot, so argument positions
						// match child positions.
						arguments.Add(null);
					}
				}
			}
			FunctionDefinition function = this.expression.oV(this.context);
			return new ValueNode(function.Go(this.adapter, arguments.ToTypedArray(typeof(object))), this.resultType, this.GetContext().em());
		}

		private Expression2 expression;

		private string columnName;

		private EvaluationContext context;

		private EvaluationContextBase adapter;

		private int position = int.MaxValue;

		private int resultType = -99;

		/// <summary>
		/// Presents an EvaluationContext to functions as an EvaluationContextBase by forwarding
		/// each getter: GetProvider to GetHost, GetComparer to GetExpressionBuilder, and the two
		/// converters to the primary and secondary ones.
		/// </summary>
		internal sealed class SourceDescriptorAdapter : EvaluationContextBase
		{
			public SourceDescriptorAdapter(EvaluationContext context)
			{
				this.context = context;
			}

			public override AdapterOptions GetProvider()
			{
				return this.context.GetHost();
			}

			public override IValueComparer GetComparer()
			{
				return this.context.GetExpressionBuilder();
			}

			public override ValueConverterBase GetValueConverter()
			{
				return this.context.GetPrimaryConverter();
			}

			public override ValueConverterBase GetRowConverter()
			{
				return this.context.GetSecondaryConverter();
			}

			private EvaluationContext context;
		}

		private sealed class FilteredSourceResolver : EvaluationContext
		{
			public FilteredSourceResolver(EvaluationContext inner, TypedList<ColumnRef2> children)
			{
				this.inner = inner;
				this.children = children;
			}

			public override AdapterOptions GetHost()
			{
				return this.inner.GetHost();
			}

			public override ValueConverterBase GetPrimaryConverter()
			{
				return this.inner.GetPrimaryConverter();
			}

			public override ValueConverterBase GetSecondaryConverter()
			{
				return this.inner.GetSecondaryConverter();
			}

			public override IValueComparer GetExpressionBuilder()
			{
				return this.inner.GetExpressionBuilder();
			}

			public override ColumnMetadata FindFunction(ColumnBase column)
			{
				// The lookup tries the children's sources first, by name and by the column's alias
				// when it has one, and only then asks the inner context.
				ColumnMetadata found = this.FindColumn(this.children, column.n(), (column.bN() == null) ? null : column.bN().GetAlias());
				return (found != null) ? found : this.inner.FindFunction(column);
			}

			public override FunctionDefinition CreateTranslator(RoutineReference routine)
			{
				return this.inner.CreateTranslator(routine);
			}

			public override bool IsAcceptDateTimeStrings()
			{
				return this.acceptDateTimeStrings;
			}

			public override SynchronizedTable<string, object> GetDefaultValues()
			{
				return this.inner.GetDefaultValues();
			}

			private ColumnMetadata FindColumn(TypedList<ColumnRef2> children, string name, string alias)
			{
				using (Cursor2<ColumnRef2> cursor = children.CreateEnumerator())
				{
					while (cursor.MoveNext())
					{
						ColumnRef2 child = cursor.Current;
						IRelation[] array = child.GetAllSources();
						for (int i = 0; i < array.Length; i++)
						{
							IRelation source = array[i];
							TypedList<ColumnRef2> nested = source.GetChildren();
							// A source with its own children is searched recursively, depth first,
							// and the first match anywhere is returned.
							if (nested != null)
							{
								ColumnMetadata found = this.FindColumn(nested, name, alias);
								if (found != null)
								{
									return found;
								}
							}
							else if (source is Record && !source.AllSourcesValid() && IdentifierComparer.NamesEqual(source.GetText(), name))
							{
								// A leaf matches when it is a Record whose AllSourcesValid is
								// false and whose text equals the name. An empty alias accepts any
								// source alias.
								if (IdentifierComparer.IsNullOrEmpty(alias) || IdentifierComparer.NamesEqual(source.GetAlias(), alias))
								{
									return source.Describe(-1, 0);
								}
							}
						}
					}
				}
				return null;
			}

			private EvaluationContext inner;

			private TypedList<ColumnRef2> children;
		}
	}
}

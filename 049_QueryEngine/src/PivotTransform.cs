/*
 * Pivot node that spreads the dictionary held in each input row's last value across one column per
 * pivot value. The routine's arguments supply a marker that selects count aggregation, followed by
 * the pivot values. BuildPivotColumns copies the first source's column metadata for each value,
 * ApplyOptions creates the shared PivotResultSet, and GetRowSet binds each input row to it.
 */
using System;

namespace QueryEngine
{
	internal sealed class PivotTransform : PivotBase
	{
		public PivotTransform(RoutineReference routine, IRelation source, TypedList<QueryField> fields) : base(routine.n(), source)
		{
			this.ParsePivotData(routine);
		}

		private void ParsePivotData(RoutineReference routine)
		{
			// Argument 0 is the aggregation marker and arguments 1 onward are pivot values, so
			// fewer than two arguments throw.
			if (routine.GetArguments() == null || routine.GetArguments().C() < 2)
			{
				throw new Exception("Wrong pivot data.");
			}
			this.pivotValues = new TypedList<string>();
			for (int i = 1; i < routine.GetArguments().C(); i++)
			{
				ExpressionBase argument = routine.GetArguments().t(i);
				this.pivotValues.Add(((ColumnBase)argument).h());
			}
			string a = ((ColumnBase)routine.GetArguments().t(0)).h();
			// Count aggregation is on only when the first argument's name equals this fixed
			// marker. It makes missing pivot values read as 0 rather than null.
			this.countAggregation = IdentifierComparer.NamesEqual(a, "_@@@PIVOT_COUNT_AGGREGATION@@@_");
		}

		public override void ReplaceChild(ColumnRef2 oldChild, ColumnRef2 newChild)
		{
			if (newChild != null)
			{
				using (Cursor2<string> cursor = this.pivotValues.CreateEnumerator())
				{
					while (cursor.MoveNext())
					{
						string x = cursor.Current;
						// A new child named like a pivot value is not passed to the base, so it is
						// neither appended nor swapped in.
						if (IdentifierComparer.NamesEqual(newChild.GetName(), x))
						{
							return;
						}
					}
				}
			}
			base.ReplaceChild(oldChild, newChild);
		}

		public override void ApplyOptions(ExecutionContext context)
		{
			base.ApplyOptions(context);
			this.resultSet = new PivotResultSet(this.n(), this.pivotValues, this.countAggregation);
		}

		protected override void OnPrepare(ExecutionContext context)
		{
		}

		protected override ColumnMetadata[] BuildPivotColumns()
		{
			IRelation[] sources = base.q();
			if (sources == null || sources.Length < 1)
			{
				throw new Exception("Pivot column should be specified.");
			}
			ColumnMetadata pivotColumn = sources[0].Describe(sources[0].GetPosition(), 0);
			ColumnMetadata[] array = new ColumnMetadata[this.pivotValues.CountItems()];
			int num = 0;
			using (Cursor2<string> cursor = this.pivotValues.CreateEnumerator())
			{
				while (cursor.MoveNext())
				{
					string value = cursor.Current;
					// Each pivot column passes this node's name twice and the pivot value twice;
					// the remaining settings are copied from the first source's column.
					ColumnMetadata column = new ExtendedDescriptor(this.MaxOrder(), pivotColumn.GetName(), pivotColumn.GetQualifier(), this.GetName(), this.GetName(), value, value, pivotColumn.GetPrecision(), pivotColumn.GetScale(), pivotColumn.GetMaxLength(), pivotColumn.GetFieldSize(), pivotColumn.GetStoreIndex(), pivotColumn.IsAutoIncrement(), pivotColumn.IsReadOnly(), pivotColumn.IsNullable(), pivotColumn.IsUnique(), pivotColumn.IsIndexed(), pivotColumn.IsHidden(), pivotColumn.IsComputed(), null, null, null);
					array[num++] = column;
				}
			}
			return array;
		}

		protected override DbConnection2 GetRowSet(IRowVisitor row)
		{
			// Only the row's last element is bound, and the same result set is returned for every
			// row, so its values hold only until the next call.
			this.resultSet.BindRow(row.GetAt(row.Count - 1));
			return this.resultSet;
		}

		protected override IValue GetRowValue(DbConnection2 rows, int index)
		{
			return (IValue)rows.GetValue(index);
		}

		private bool countAggregation;

		private TypedList<string> pivotValues;

		private PivotResultSet resultSet;
	}
}

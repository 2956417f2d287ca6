/*
 * A one-row result set over pivot output. The constructor builds one lookup key per pivot value,
 * BindRow fills each column from a row's dictionary by that key, and MoveNextRow then yields the
 * single row once. Each BindRow overwrites the values and rewinds the position, so the same object
 * serves every input row.
 */
namespace QueryEngine
{
	internal sealed class PivotResultSet : DbConnection2
	{
		public static IRowSetView CreateIndex(IValue value)
		{
			bool useRoundBrackets = true;
			string name = "";
			int[] items = new int[]
			{
				1
			};
			int[] items_ = new int[]
			{
				1
			};
			IRowSetView aggregate = RowValueBase.Create(useRoundBrackets, name, null, items, items_);
			aggregate.bb(value);
			return aggregate;
		}

		public PivotResultSet(ColumnMetadata[] columns, TypedList<string> pivotValues, bool countAggregation)
		{
			this.columns = columns;
			this.values = new IValue[this.columns.Length];
			this.keys = new IRowSetView[this.columns.Length];
			for (int i = 0; i < this.columns.Length; i++)
			{
				// Key i comes from pivotValues[i], so pivotValues needs at least as many items as
				// there are columns.
				this.keys[i] = PivotResultSet.CreateIndex(new ValueNode(pivotValues.GetAt(i), 16, false));
			}
			this.countAggregation = countAggregation;
		}

		public void BindRow(IValue row)
		{
			RowDictionary dictionary = (RowDictionary)row.GetValue();
			for (int i = 0; i < this.columns.Length; i++)
			{
				if (dictionary.ContainsKey(this.keys[i]))
				{
					this.values[i] = dictionary.GetValue(this.keys[i]).GetAt(0);
				}
				else
				{
					// A pivot value absent from the row gives 0 when counting and null otherwise.
					// A present one takes the first entry of its list.
					this.values[i] = (this.countAggregation ? ConstantValue2.ZeroInt : ConstantValue2.Null);
				}
			}
			this.position = -1;
		}

		public bool IsEmpty()
		{
			return false;
		}

		public bool MoveNextRow()
		{
			bool result;
			// Only the first call after BindRow or ResetPosition(-1) moves the position from -1 to
			// 0 and returns true; later calls return false.
			if (this.position + 1 > 0)
			{
				result = false;
			}
			else
			{
				this.position++;
				result = true;
			}
			return result;
		}

		public bool ResetPosition(int target)
		{
			bool result;
			if (target == -1)
			{
				this.position = -1;
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}

		public void Close()
		{
		}

		public ColumnMetadata[] GetColumns()
		{
			return this.columns;
		}

		public object GetValue(int index)
		{
			object result;
			if (index < 0 || index >= this.columns.Length)
			{
				result = null;
			}
			else
			{
				result = this.values[index];
			}
			return result;
		}

		public object GetValueAt(int index, int type)
		{
			return this.GetValue(index);
		}

		public int GetColumnCount()
		{
			return this.columns.Length;
		}

		public int GetRowCount()
		{
			return 0;
		}

		public void SetOptions(IStateSink sink)
		{
		}

		private int position = -1;

		private ColumnMetadata[] columns;

		private IValue[] values;

		private IRowSetView[] keys;

		private bool countAggregation;
	}
}

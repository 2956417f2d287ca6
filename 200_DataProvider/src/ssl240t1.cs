/*
 * Holds shared helpers for a query engine: string comparisons and name checks, counters for window
 * aggregates that differ in when they advance, an accumulator that buffers earlier values to
 * produce offset values, and a result set that materializes a VALUES table constructor. The
 * counters share the Accumulator base, and each overrides CreateBlank so copies carry the subclass
 * and the state it needs.
 */
using System;
using System.Collections.Generic;

namespace DataProvider
{
	/// <summary>
	/// Case-insensitive and case-sensitive name comparison helpers.
	/// </summary>
	internal class StringHelper2
	{
		/// <summary>
		/// Uses string.Compare with ignoreCase true; a null sorts before any string and two nulls
		/// compare equal.
		/// </summary>
		public static int CompareIgnoreCase(string left, string right)
		{
			return string.Compare(left, right, true);
		}

		public static int CompareCaseSensitive(string left, string right)
		{
			return string.Compare(left, right, false);
		}

		public static bool EqualsIgnoreCase(string left, string right)
		{
			return CompareIgnoreCase(left, right) == 0;
		}

		public static bool IsNullOrEmpty(string value)
		{
			return value == null || value.Length == 0;
		}

		/// <summary>
		/// True only for a name with neither a source nor a parent qualifier.
		/// </summary>
		public static bool IsSimpleColumn(QualifiedName name)
		{
			return !name.HasSource() && !name.HasParent();
		}
	}

	/// <summary>
	/// Counter for running window aggregates.
	/// </summary>
	internal class RunningCounter : Accumulator
	{
		/// <summary>
		/// Number of zero steps not yet counted.
		/// </summary>
		private int pending = 0;

		public RunningCounter()
			: base(0L)
		{
		}

		protected override Accumulator CreateBlank()
		{
			RunningCounter counter = new RunningCounter();

			counter.pending = pending;

			return counter;
		}

		protected override void ResetInternal()
		{
			pending = 0;
		}

		/// <summary>
		/// A zero step is only remembered. A non-zero step counts itself plus every remembered
		/// step, and reset drops them first. For example, steps 0, 0, 1 raise the count by 3 on the
		/// third call.
		/// </summary>
		public virtual void Advance(int step, bool reset, ICompilationContext context)
		{
			if (reset)
			{
				pending = 0;
			}

			if (step != 0)
			{
				Increment();

				while (pending > 0)
				{
					Increment();

					pending--;
				}
			}
			else
			{
				pending++;
			}
		}

		public override void SetValue(object value)
		{
		}

		public override object GetValue()
		{
			return GetCount();
		}
	}

	/// <summary>
	/// Counter that advances on every non-zero step.
	/// </summary>
	internal class SimpleCounter : RunningCounter
	{
		protected override Accumulator CreateBlank()
		{
			SimpleCounter counter = new SimpleCounter();
			return counter;
		}

		protected override void ResetInternal()
		{
			return;
		}

		/// <summary>
		/// Counts only non-zero steps and ignores reset, so no deferred steps are kept.
		/// </summary>
		public override void Advance(int step, bool reset, ICompilationContext context)
		{
			if (step != 0)
			{
				Increment();
			}
		}
	}

	/// <summary>
	/// Counter that advances on every row.
	/// </summary>
	internal sealed class FinalCounter : SimpleCounter
	{
		protected override Accumulator CreateBlank()
		{
			Accumulator counter = new FinalCounter();
			return counter;
		}

		/// <summary>
		/// Counts every call whatever the step.
		/// </summary>
		public override void Advance(int step, bool reset, ICompilationContext context)
		{
			Increment();
		}
	}

	/// <summary>
	/// Emulates offset aggregates such as LEAD/LAG by buffering earlier values and substituting the value at the
	/// requested offset, or the default value when there is none.
	/// </summary>
	internal sealed class LagBuffer : Accumulator
	{
		private Queue<object> leadQueue = new Queue<object>();
		private RecordList2<object> history = new RecordList2<object>();

		public LagBuffer(object value)
			: base(value)
		{
		}

		/// <summary>
		/// Offset 0 yields the pushed value. Otherwise the default is returned until the queue
		/// holds offset values, and after that the oldest one. For example, with offset 2, pushing
		/// a, b, c yields the default, the default, then a.
		/// </summary>
		public void PushLead(object value, int offset, object defaultValue)
		{
			if (offset == 0)
			{
				SetValue(value);

				return;
			}

			if (leadQueue.Count == offset)
			{
				SetValue(leadQueue.Dequeue());
			}
			else
			{
				SetValue(defaultValue);
			}

			leadQueue.Enqueue(value);
		}

		/// <summary>
		/// Picks the value offset places back in the history. With history [a, b], offset 1 gives
		/// b. Offset 0, or an offset longer than the history, falls outside the range and gives the
		/// default.
		/// </summary>
		public void PushLag(object value, int offset, object defaultValue)
		{
			int index = history.Length() - offset;

			if (index < 0 || !(index < history.Length()))
			{
				SetValue(defaultValue);
			}
			else
			{
				SetValue(history.GetAt(index));
			}

			history.Add(value);
		}

		/// <summary>
		/// The copy shares the same queue and history objects with this buffer.
		/// </summary>
		protected override Accumulator CreateBlank()
		{
			LagBuffer buffer = new LagBuffer(GetValue());

			buffer.leadQueue = leadQueue;
			buffer.history = history;

			return buffer;
		}

		protected override void ResetInternal()
		{
			leadQueue.Clear();
			history.Clear();
		}
	}

	/// <summary>
	/// ResultSet implementation wrapping up a table value constructor raw data.
	/// </summary>
	internal class ValuesTableSource : ResultSet
	{
		private RecordList2<object[]> rows;
		private readonly ItemList2<Expression> columnNames;
		private ConnectionSettings5[] columns;
		private readonly ValueConverter2 converter;

		private int position = -1;

		private ValuesTableSource(ItemList2<Expression> columnNames, ItemList2<Expression> items)
		{
			converter = new ValueConverter2();

			this.columnNames = columnNames != null ? columnNames : new ItemList2<Expression>();

			LoadRows(items);
		}

		/// <summary>
		/// Extracts the body of the constructor.
		/// </summary>
		/// <param name="items">Value constructor expression.</param>
		private void LoadRows(ItemList2<Expression> items)
		{
			// The first item fixes the column count, the types (from its literal type codes) and
			// the names (given names, else Column0, Column1 and so on). Every later value is
			// converted to the first row's column types. A null item adds a null row.
			int count = items.GetCount();

			rows = new RecordList2<object[]>(count);

			for (int i = 0; i < count; i++)
			{
				Expression item = items.GetAt(i);

				object[] values = null;

				if (item is ExpressionGroup)
				{
					// VALUES sub-constructor.
					ExpressionGroup group = (ExpressionGroup)item;
					Expression[] parts = group.GetItems();

					values = new object[parts.Length];

					if (0 == i)
					{
						columns = new ConnectionSettings5[parts.Length];
					}

					for (int j = 0; j < parts.Length; j++)
					{
						if (0 == i)
						{
							int type = parts[j].GetLiteral().GetTypeCode();
							string name = "Column" + j;
							if (j < columnNames.GetCount())
							{
								name = ((ColumnExpression)columnNames.GetAt(j)).GetName();
							}

							columns[j] = ExtendedSettings.FromSettings(j, null, null, name, name, new ConnectionSettings5(name, type, j));
						}

						object value = parts[j].GetLiteral().GetValue();

						try
						{
							values[j] = converter.ConvertTo(value, columns[j].GetPort(), columns[j].GetPoolSize(), "");
						}
						catch (Exception)
						{
							throw;
						}
					}
				}
				else if (item != null)
				{
					// Just a constant.
					if (0 == i)
					{
						string name = "Column0";
						if (columnNames.GetCount() > 0)
						{
							name = ((ColumnExpression)columnNames.GetAt(0)).GetName();
						}

						columns = new ConnectionSettings5[1];
						columns[0] = ExtendedSettings.FromSettings(0, null, null, name, name, new ConnectionSettings5(name, item.GetLiteral().GetTypeCode(), 0));
					}

					values = new object[1];
					object value = item.GetLiteral().GetValue();

					try
					{
						values[0] = converter.ConvertTo(value, columns[0].GetPort(), columns[0].GetPoolSize(), "");
					}
					catch (Exception)
					{
						throw;
					}
				}

				rows.Add(values);
			}
		}

		public static bool IsValuesTable(QualifiedName name)
		{
			return name.HasOptions() && StringHelper2.EqualsIgnoreCase(name.GetName(), "VALUES_DERIVED_TABLE");
		}

		/// <summary>
		/// Returns a predefined constructor.
		/// </summary>
		/// <returns>Predefined constructor instance.</returns>
		public static ResultSet Create(AliasedItems items)
		{
			// Secondary items are the column names; primary items are the rows.
			return new ValuesTableSource(items.GetSecondaryItems(), items.GetPrimaryItems());
		}

		public bool ReachedEnd()
		{
			return false;
		}

		/// <summary>
		/// Moves to the next row and returns false once past the last one.
		/// </summary>
		public bool MoveNext()
		{
			position++;

			return position < rows.Length();
		}

		public bool Reset(int target)
		{
			if (target == -1)
			{
				position = -1;

				return true;
			}

			return false;
		}

		public void Close()
		{
		}

		public ConnectionSettings5[] GetColumns()
		{
			return columns;
		}

		public object GetValue(int index)
		{
			return index >= 0 && index < ColumnCount() ? rows.GetAt(position)[index] : null;
		}

		public object GetValueOrDefault(int index, int type)
		{
			return index >= 0 && index < ColumnCount() ? rows.GetAt(position)[index] : null;
		}

		public int ColumnCount()
		{
			return columns.Length;
		}

		public int QueueCount()
		{
			return -1;
		}

		public void Accept(IConnectionHandler handler)
		{
			return;
		}
	}
}

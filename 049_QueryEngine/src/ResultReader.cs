/*
 * Builds output rows from a source row set, stepping each source row through a list of option sets
 * held in two ItemStack fields, pending and matched. MoveNext fetches a source row when Advance
 * reports no further match, and NextSourceRow re-enables every option set for the new row. Column
 * values come from field readers and go through per-column converters. Conversion errors for
 * ignored types are logged and returned as null.
 */
using System;
using System.Data.Common;


namespace QueryEngine
{
	internal sealed class ResultReader : DataReaderBase
	{
		private DbConnection2 source;

		private IFieldReader[] fieldReaders;

		private IOptionSet[] options;

		private bool needsNextRow;

		private ItemStack<IOptionSet> pending;

		private ItemStack<IOptionSet> matched;

		private int rowIndex;

		private bool convertToGmt;

		/// <summary>
		/// rowIndex starts at -1 and becomes 0 on the first successful MoveNext.
		/// </summary>
		public ResultReader(DbConnection2 sourceConnection, IConnectionSettings settings, IFieldReader[] readers, IOptionSet[] optionSets) : base(settings, null)
		{
			this.source = sourceConnection;
			this.fieldReaders = readers;
			this.options = optionSets;
			this.needsNextRow = true;
			this.pending = new ItemStack<IOptionSet>();
			this.matched = new ItemStack<IOptionSet>();
			this.rowIndex = -1;
			base.Columns = this.BuildColumns();
			this.CreateColumnReaders();
			this.convertToGmt = settings.Vz("convertdatetimetogmt", false);
		}
		/// <summary>
		/// Forward-only: this and SeekRow always return false.
		/// </summary>
		public override bool MovePrevious()
		{
			bool flag = false;
			return flag;
		}
		/// <summary>
		/// A source row is fetched on the first call or after a failed Advance. If Advance fails on
		/// the current row, the next row is fetched and the result is whether it exists, with its
		/// own Advance result not checked.
		/// </summary>
		public override bool MoveNext()
		{
			bool result;
			if (this.needsNextRow)
			{
				bool flag = this.NextSourceRow();
				if (!flag)
				{
					result = false;
					return result;
				}
			}
			bool flag2 = this.Advance();
			this.needsNextRow = !flag2;
			if (this.needsNextRow)
			{
				flag2 = this.NextSourceRow();
				if (flag2)
				{
					this.Advance();
				}
			}
			if (flag2)
			{
				this.rowIndex++;
			}
			result = flag2;
			return result;
		}
		public override bool SeekRow(int row)
		{
			bool result = false;
			return result;
		}
		/// <summary>
		/// Disposes the source too; IsDisposed, set by the base, makes a second call do nothing.
		/// </summary>
		public override void Dispose()
		{
			if (!this.IsDisposed)
			{
				this.source.Dispose();
				base.Dispose();
			}
		}
		public override int GetPosition2()
		{
			int result = this.rowIndex;
			return result;
		}
		public override int GetAffectedRows()
		{
			int result = this.source.GetAffectedRows();
			return result;
		}
		public override void SetWarnings(IStateSink sink)
		{
			this.source.SetWarnings(sink);
		}
		public override object GetValue(int cIndex)
		{
			object result = this.GetScaledValue(cIndex, -99);
			return result;
		}
		public override object GetScaledValue(int cIndex, int cType)
		{
			object result = this.ReadValueAt(cIndex, cType);
			return result;
		}
		/// <summary>
		/// Out-of-range indexes return null. For outDvt -99 the target type is the column's
		/// precision; types 7, 8 and 15 also pass the column's GetStoreIndex as cLen, and others
		/// pass 0.
		/// </summary>
		private object ReadValueAt(int cIndex, int outDvt)
		{
			object result;
			if (cIndex < 0 || cIndex >= this.fieldReaders.Length)
			{
				result = null;
			}
			else
			{
				int num;
				if (outDvt == -99)
				{
					num = 16;
				}
				else
				{
					num = outDvt;
				}
				int cLen = 0;
				if (cIndex > -1 && base.Columns != null)
				{
					ColumnMetadata column = base.Columns[cIndex];
					if (outDvt == -99)
					{
						num = column.GetPrecision();
					}
					switch (num)
					{
						case 7:
						case 8:
						case 15:
							cLen = column.GetStoreIndex();
							break;
					}
				}
				IFieldReader reader = this.fieldReaders[cIndex];
				// A reader with IsEmpty true reads the value itself; otherwise its text goes
				// through the column's converter.
				if (reader.IsEmpty())
				{
					result = reader.ReadValue(this.source, num);
				}
				else
				{
					string text = reader.ReadText(this.source);
					if (num == -99)
					{
						num = base.Columns[cIndex].GetPrecision();
					}
					try
					{
						result = this.ColumnReaders[cIndex].Converter.v(text, num, cLen, this.convertToGmt);
					}
					catch (Exception ex)
					{
						// A failed conversion is logged and yields null only for an ignored type;
						// otherwise throw rethrows it with the original stack.
						bool flag = this.IsIgnoredType(num);
						if (flag)
						{
							bool flag2 = this.Context != null;
							if (flag2)
							{
								ILogSink log = ((AdapterOptions)this.Context).HQ();
								bool flag3 = log != null;
								if (flag3)
								{
									log.LogText(0, "", ExceptionFormatter.R(ex));
								}
							}
							result = null;
						}
						else
						{
							throw;
						}
					}
				}
			}
			return result;
		}

		
		private ColumnMetadata[] BuildColumns()
		{
			ColumnMetadata[] array = new ColumnMetadata[this.fieldReaders.Length];
			for (int i = 0; i < array.Length; i++)
			{
				array[i] = this.fieldReaders[i].GetField();
			}
			ColumnMetadata[] result = array;
			return result;
		}

		/// <summary>
		/// Takes sets from matched while matched.g() is false. The first whose IsEnabled succeeds
		/// goes back to matched and true is returned; others are rewound with SetEnabled(false) and
		/// handed to pending.
		/// </summary>
		private bool Backtrack()
		{
			while (!this.matched.g())
			{
				IOptionSet option = this.matched.v();
				bool flag = option.IsEnabled();
				if (flag)
				{
					this.matched.M(option);
					return true;
				}
				option.SetEnabled(false);
				this.pending.M(option);
			}
			return false;
		}
		
		private bool Advance()
		{
			bool result;
			if (this.pending.g())
			{
				bool flag = this.Backtrack();
				if (!flag)
				{
					result = false;
					return result;
				}
			}
			while (this.pending.t() > 0)
			{
				IOptionSet option = this.pending.v();
				bool flag2 = option.IsEnabled();
				if (!flag2)
				{
					option.SetEnabled(false);
					this.pending.M(option);
					bool flag3 = this.Backtrack();
					result = flag3;
					return result;
				}
				this.matched.M(option);
			}
			result = true;
			return result;
		}
		

		/// <summary>
		/// Clears both stacks and re-enables every option set with reload, handing them to pending
		/// from last to first, even when the source has no further row.
		/// </summary>
		private bool NextSourceRow()
		{
			this.needsNextRow = false;
			bool flag = this.source.MoveNext();
			this.pending.p();
			this.matched.p();
			for (int i = this.options.Length - 1; i >= 0; i--)
			{
				this.options[i].SetEnabled(true);
				this.pending.M(this.options[i]);
			}
			return flag;
		}
	}
}

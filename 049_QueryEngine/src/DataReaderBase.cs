/*
 * Base for readers that wrap another row source, holding column metadata, per-column value
 * converters and the type codes whose conversion errors are tolerated. Position and counter
 * queries pass to the inner source when it implements IPositioned or ICounter and otherwise return
 * zero or false. Subclasses fill Columns and then call CreateColumnReaders. IsIgnoredType reads
 * the list that ParseIgnoredTypes builds in the constructor.
 */
using System;
using System.Data.Common;



namespace QueryEngine
{
	internal abstract class DataReaderBase : RowSetDecorator, ICounter, IPositioned
	{
		protected internal bool IsDisposed;

		protected internal IConnectionSettings Context;

		protected internal ILogSink ErrorLog;

		/// <summary>
		/// Filled by subclasses; while null, GetColumnCount falls back to the base class.
		/// </summary>
		protected internal ColumnMetadata[] Columns;

		protected internal ValueConverter[] ColumnReaders;

		/// <summary>
		/// Null means no conversion errors are ignored, an empty array means all are, otherwise
		/// only the listed type codes.
		/// </summary>
		protected internal int[] IgnoredTypeCodes;

		protected internal bool HideCustomerData;

		protected internal DataReaderBase(IConnectionSettings settings, DbConnection2 innerConnection) : base(innerConnection)
		{
			this.IsDisposed = false;
			this.Context = settings;
			// The settings must be an AdapterOptions, or this cast throws.
			this.ErrorLog = ((AdapterOptions)settings).HQ();
			this.HideCustomerData = this.Context.Vz("HideCustomerDataInExceptions", false);
			// A failure while parsing ignoretypeerrors is swallowed, leaving IgnoredTypeCodes as
			// far as parsing got.
			try
			{
				this.ParseIgnoredTypes(settings.Hb("ignoretypeerrors"));
			}
			catch (Exception ex)
			{
			}
		}

		/// <summary>
		/// Clears the arrays so a disposed reader reports null columns; subclasses check IsDisposed
		/// to skip a second disposal.
		/// </summary>
		public override void Dispose()
		{
			this.IsDisposed = true;
			this.Columns = null;
			this.ColumnReaders = null;
			this.IgnoredTypeCodes = null;
			base.Dispose();
		}
		public override ColumnMetadata[] GetColumns()
		{
			ColumnMetadata[] result = this.Columns;
			return result;
		}

		public override int GetColumnCount()
		{
			int result;
			if (this.Columns != null)
			{
				result = this.Columns.Length;
			}
			else
			{
				result = base.GetColumnCount();
			}
			return result;
		}
		/// <summary>
		/// This and the counter queries below forward only when the inner source implements the
		/// interface and otherwise report 0 or false; SetLow then does nothing.
		/// </summary>
		public virtual int GetPosition()
		{
			int result;
			if (this.inner is IPositioned)
			{
				result = ((IPositioned)this.inner).GetPosition();
			}
			else
			{
				result = 0;
			}
			return result;
		}
		public override int GetPosition2()
		{
			int result = ((DataReaderBase)this.inner).GetPosition2();
			return result;
		}
        public virtual bool Contains(int dataIndex)
        {
			bool result;
			if (this.inner is ICounter)
			{
				result = ((ICounter)this.inner).Contains(dataIndex);
			}
			else
			{
				result = false;
			}
			return result;
        }
        public virtual int GetLow()
        {
			int result;
			if (this.inner is ICounter)
			{
				result = ((ICounter)this.inner).GetLow();
			}
			else
			{
				result = 0;
			}
			return result;
		}
        public virtual void SetLow(int dataIndex)
        {
            if (this.inner is ICounter)
            {
                ((ICounter)this.inner).SetLow(dataIndex);
            }
        }
        public virtual int GetHigh()
        {
			int result;
			if (this.inner is ICounter)
			{
				result = ((ICounter)this.inner).GetHigh();
			}
			else
			{
				result = 0;
			}
			return result;
		}
		public virtual bool IsActive()
		{
			bool result;
			if (this.inner is ICounter)
			{
				result = ((ICounter)this.inner).IsActive();
			}
			else
			{
				result = false;
			}
			return result;
		}
		public virtual bool IsPaused()
		{
			bool result;
			if (this.inner is ICounter)
			{
				result = ((ICounter)this.inner).IsPaused();
			}
			else
			{
				result = false;
			}
			return result;
		}
		public virtual bool IsDone()
		{
			bool result;
			if (this.inner is ICounter)
			{
				result = ((ICounter)this.inner).IsDone();
			}
			else
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// A "*" entry replaces the list with an empty array, meaning every type is ignored, and
		/// discards codes parsed before it. If StringUtil.Ag returns "int" and "*", the result is
		/// empty, while two ordinary entries give two codes from SchemaHelper.GetTypeCode.
		/// </summary>
		public void ParseIgnoredTypes(string types)
		{
			this.IgnoredTypeCodes = null;
			if (!StringUtil.yv(types))
			{
				string[] array = StringUtil.Ag(types, ',');
				this.IgnoredTypeCodes = new int[array.Length];
				for (int i = 0; i < array.Length; i++)
				{
					string text = array[i];
					if (text.Equals("*"))
					{
						this.IgnoredTypeCodes = new int[0];
						break;
					}
					this.IgnoredTypeCodes[i] = SchemaHelper.GetTypeCode(text);
				}
			}
		}
		protected internal bool IsIgnoredType(int typeCode)
		{
			bool result;
			bool flag;
			if (this.IgnoredTypeCodes == null)
			{
				result = false;
			}
			else if (this.IgnoredTypeCodes.Length == 0)
			{
				result = true;
			}
			else
			{
				int[] array = this.IgnoredTypeCodes;
                foreach (var t in array)
                {
                    int num = t;
                    flag = (num == typeCode);
                    if (flag)
                    {
                        result = true;
                        return result;
                    }
                }
				result = false;
			}
			return result;
		}
		/// <summary>
		/// Needs Columns set first. Precisions 5, 6 and 17 get a DateTimeConverter, and any other,
		/// such as 12, gets a NumericConverter.
		/// </summary>
		protected internal void CreateColumnReaders()
		{
			int num = this.Columns.Length;
			this.ColumnReaders = new ValueConverter[num];
			for (int i = 0; i < num; i++)
			{
				ColumnMetadata column = this.Columns[i];
				int num2 = column.GetPrecision();
				switch (num2)
				{
					case 5:
					case 6:
					case 17:
						this.ColumnReaders[i] = DateTimeConverter.CreateForDateTime(this.Context, column);
						break;
					default:
						this.ColumnReaders[i] = NumericConverter.CreateForNumeric(this.Context, column);
						break;
				}
			}
		}

	}
}

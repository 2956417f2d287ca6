/*
 * Base class for readers that wrap another DataReader. Every member is virtual and forwards to
 * inner, so a subclass overrides only what it changes. When inner is null, as after the
 * parameterless constructor, the members return fixed defaults: false from Read, HasRows and
 * IsNull; null from GetColumns, GetValue and GetMappedValue; 0 from FieldCount; and -1 from
 * RowCount. Close and ApplyFilter then do nothing.
 */
namespace QueryEngine
{
	internal abstract class RowSourceDecorator : DataReader
	{
		/// <summary>
		/// The chained instance
		/// </summary>
		protected DataReader inner;

		protected RowSourceDecorator(DataReader inner)
		{
			this.inner = inner;
		}

		protected RowSourceDecorator()
		{
		}

		/// <summary>
		/// Gets the upstream result set
		/// </summary>
		/// <returns>The result set</returns>
		public DataReader GetInner()
		{
			DataReader result = inner;
			return result;
		}

		public virtual int GetRowLimit()
		{
			// -1 is the base answer for the row limit; subclasses may override it.
			int result = -1;
			return result;
		}

		public virtual bool Read()
		{
			bool result;
			if (inner != null)
			{
				result = inner.Read();
			}
			else
			{
				result = false;
			}
			return result;
		}

		public virtual bool HasRows()
		{
			bool result;
			if (inner != null)
			{
				result = inner.HasRows();
			}
			else
			{
				result = false;
			}
			return result;
		}

		public virtual bool IsNull(int index)
		{
			bool result;
			if (inner != null)
			{
				result = inner.IsNull(index);
			}
			else
			{
				result = false;
			}
			return result;
		}

		public virtual void Close()
		{
			if (inner != null)
			{
				inner.Close();
			}
		}

		public virtual IColumnInfo[] GetColumns()
		{
			IColumnInfo[] result;
			if (inner != null)
			{
				result = inner.GetColumns();
			}
			else
			{
				result = null;
			}
			return result;
		}

		public virtual object GetValue(int index)
		{
			object result;
			if (inner != null)
			{
				result = inner.GetValue(index);
			}
			else
			{
				result = null;
			}
			return result;
		}

		public virtual object GetMappedValue(int index, int type)
		{
			object result;
			if (inner != null)
			{
				result = inner.GetMappedValue(index, type);
			}
			else
			{
				result = null;
			}
			return result;
		}

		public virtual int FieldCount()
		{
			int result;
			if (inner != null)
			{
				result = inner.FieldCount();
			}
			else
			{
				result = 0;
			}
			return result;
		}

		public virtual int RowCount()
		{
			int result;
			if (inner != null)
			{
				result = inner.RowCount();
			}
			else
			{
				result = -1;
			}
			return result;
		}

		public virtual void ApplyFilter(IVisitor2 visitor)
		{
			if (inner != null)
			{
				inner.ApplyFilter(visitor);
			}
		}
	}
}

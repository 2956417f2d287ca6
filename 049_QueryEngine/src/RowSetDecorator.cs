/*
 * Base class for row-set wrappers that forward every call to an inner row set, letting subclasses
 * override only what they change. When inner is null each member returns a neutral result: false
 * for moves, null for columns and values, 0 columns and -1 affected rows.
 */
namespace QueryEngine
{
	internal abstract class RowSetDecorator : DbConnection2
	{
		protected DbConnection2 inner;

		protected RowSetDecorator(DbConnection2 inner)
		{
			this.inner = inner;
		}

		/// <summary>
		/// Leaves inner null, so every call takes the null fallback until a subclass assigns it.
		/// </summary>
		protected RowSetDecorator()
		{
		}

		public DbConnection2 GetInner()
		{
			return inner;
		}

		/// <summary>
		/// -1 here; a subclass has to override it to report a position.
		/// </summary>
		public virtual int GetPosition2()
		{
			return -1;
		}

		public virtual bool MovePrevious()
		{
			return inner != null ? inner.MovePrevious() : false;
		}

		public virtual bool MoveNext()
		{
			return inner != null ? inner.MoveNext() : false;
		}

		public virtual bool SeekRow(int row)
		{
			return inner != null ? inner.SeekRow(row) : false;
		}

		public virtual void Dispose()
		{
			if (inner != null)
			{
				inner.Dispose();
			}
		}

		public virtual ColumnMetadata[] GetColumns()
		{
			return inner != null ? inner.GetColumns() : null;
		}

		public virtual object GetValue(int index)
		{
			return inner != null ? inner.GetValue(index) : null;
		}

		public virtual object GetScaledValue(int index, int dataType)
		{
			return inner != null ? inner.GetScaledValue(index, dataType) : null;
		}

		public virtual int GetColumnCount()
		{
			return inner != null ? inner.GetColumnCount() : 0;
		}

		public virtual int GetAffectedRows()
		{
			return inner != null ? inner.GetAffectedRows() : -1;
		}

		public virtual void SetWarnings(IStateSink sink)
		{
			if (inner != null)
			{
				inner.SetWarnings(sink);
			}
		}
	}
}

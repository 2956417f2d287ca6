/*
 * Chains several CommandResult instances so they can be scrolled as one result. MoveNext and
 * MovePrevious move within the current child; when that child runs out, they step to the next or
 * previous child through NextResult or PreviousResult. Two cursors are shared. currentIndex picks
 * the child that column and value reads go to. rowIndex counts rows across all children and starts
 * at -1. Children must be added before iterating, and GetValue and GetConvertedValue need at least
 * one successful move.
 */
using System;
using CacheProvider;

namespace CacheProvider
{
	internal class MultipleResultSet : CommandResult
	{
		/// <summary>
		/// Null is rejected here, so every entry in results can be called without a null check.
		/// </summary>
		public void Add(CommandResult result)
		{
			if (result == null)
			{
				throw new ConnectorException("MultipleResultSet", "The result set can be null");
			}
			this.results.Add(result);
		}

		private CommandResult NextResult()
		{
			// Steps forward only while another child exists. At the last child it returns null and
			// leaves currentIndex unchanged, which ends the loop in MoveNext.
			if (this.currentIndex + 1 < this.results.I())
			{
				this.currentIndex++;
				return this.results.h(this.currentIndex);
			}
			return null;
		}

		private CommandResult PreviousResult()
		{
			if (this.currentIndex - 1 >= 0)
			{
				this.currentIndex--;
				return this.results.h(this.currentIndex);
			}
			return null;
		}

		public bool MovePrevious()
		{
			try
			{
				bool moved = this.results.h(this.currentIndex).MovePrevious();
				// Keeps stepping to earlier children until one can move back or none is left.
				while (!moved)
				{
					CommandResult previous = this.PreviousResult();
					if (previous == null)
					{
						break;
					}
					moved = previous.MovePrevious();
				}
				if (moved)
				{
					this.rowIndex--;
				}
				return moved;
			}
			catch (Exception ex)
			{
				throw new ConnectorException("MultipleResultSet", ExceptionFormatter.g(ex));
			}
		}

		public bool MoveNext()
		{
			try
			{
				// With no children the short-circuit gives false and NextResult finds nothing, so
				// false is returned without touching a child.
				bool moved = this.results.I() > 0 && this.results.h(this.currentIndex).MoveNext();
				while (!moved)
				{
					CommandResult next = this.NextResult();
					if (next == null)
					{
						break;
					}
					moved = next.MoveNext();
				}
				if (moved)
				{
					// rowIndex counts across children: with children of 2 and 3 rows, five
					// successful MoveNext calls take it from -1 to 4.
					this.rowIndex++;
				}
				return moved;
			}
			catch (Exception ex)
			{
				throw new ConnectorException("MultipleResultSet", ExceptionFormatter.g(ex));
			}
		}

		public bool MoveToRow(int row)
		{
			try
			{
				// The row goes unchanged to the current child only, so it is a position inside
				// that child, yet rowIndex takes the same value.
				bool moved = this.results.h(this.currentIndex).MoveToRow(row);
				if (moved)
				{
					this.rowIndex = row;
				}
				return moved;
			}
			catch (Exception ex)
			{
				throw new ConnectorException("WrapperResultSet", ExceptionFormatter.g(ex));
			}
		}

		public void Reset()
		{
			try
			{
				foreach (CommandResult result in this.results)
				{
					result.Reset();
				}
				// After every child is reset, reading restarts at the first child with no current
				// row.
				this.currentIndex = 0;
				this.rowIndex = -1;
			}
			catch (Exception ex)
			{
				throw new ConnectorException("WrapperResultSet", ExceptionFormatter.g(ex));
			}
		}

		public ColumnDescriptor[] GetColumns()
		{
			try
			{
				if (this.results.I() <= 0)
				{
					return new ColumnDescriptor[0];
				}
				return this.results.h(this.currentIndex).GetColumns();
			}
			catch (Exception ex)
			{
				throw new ConnectorException("WrapperResultSet", ExceptionFormatter.g(ex));
			}
		}

		public object GetValue(int column)
		{
			// -1 means no move has succeeded since construction or Reset.
			if (this.rowIndex == -1)
			{
				throw new ConnectorException("WrapperResultSet", ExceptionFactory.Q("You must iterate through the result set and check for the next row before reading from it.", new object[0]));
			}
			try
			{
				return this.results.h(this.currentIndex).GetValue(column);
			}
			catch (Exception ex)
			{
				throw new ConnectorException("WrapperResultSet", ExceptionFormatter.g(ex));
			}
		}

		public object GetConvertedValue(int column, int type)
		{
			if (this.rowIndex == -1)
			{
				throw new ConnectorException("WrapperResultSet", ExceptionFactory.Q("You must iterate through the result set and check for the next row before reading from it.", new object[0]));
			}
			try
			{
				return this.results.h(this.currentIndex).GetConvertedValue(column, type);
			}
			catch (Exception ex)
			{
				throw new ConnectorException("WrapperResultSet", ExceptionFormatter.g(ex));
			}
		}

		public int GetColumnCount()
		{
			return this.results.h(this.currentIndex).GetColumnCount();
		}

		public int GetRowCount()
		{
			return this.results.h(this.currentIndex).GetRowCount();
		}

		/// <summary>
		/// Does nothing; the context is not passed on to the children.
		/// </summary>
		public void SetContext(ResultContext context)
		{
		}

		private ValueList<CommandResult> results = new ValueList<CommandResult>();

		private int rowIndex = -1;

		private int currentIndex = 0;
	}
}

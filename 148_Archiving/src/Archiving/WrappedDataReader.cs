/*
 * Presents a list of CacheReaders as one reader, reading them one after another: current is the
 * active reader and index its position in readers. Advance clears the current slot, steps to the
 * next entry, closes the previous reader and makes the next one current. It returns false when the
 * list is absent, the index is negative, or the end is passed. The read methods forward to current
 * and wrap exceptions with ErrorCode.ReaderFailure, and most of them return a neutral value when
 * there is no current reader.
 */
using System;

namespace Archiving
{
	internal class WrappedDataReader : CacheReader, IBufferedSource
	{
		private int index;

		private CacheReader current;

		private ItemList2<CacheReader> readers;

		/// <summary>
		/// Example: with three readers at index 0, a call clears slot 0, moves to 1, closes reader
		/// 0 and returns true. At index 2, a call clears slot 2, moves to 3 and returns false
		/// without closing reader 2, which stays current.
		/// </summary>
		public bool Advance()
		{
			bool result;
			bool flag = this.readers == null || this.index < 0;
			if (flag)
			{
				result = false;
			}
			else
			{
				// Clearing the slot drops the list's reference to the reader being left, while
				// current keeps it until it is replaced.
				this.readers.SetItem(this.index, null);
				this.index++;
				bool flag2 = this.index >= this.readers.GetLength();
				if (flag2)
				{
					result = false;
				}
				else
				{
					if (this.current != null)
					{
						this.current.Close();
					}
					this.current = this.readers.GetItem(this.index);
					result = true;
				}
			}
			return result;
		}

		public bool IsBuffered()
		{
			bool result;
			// Only a current reader that carries IBufferedMarker counts as buffered; with no
			// reader the result is false.
			bool flag = this.current != null && this.current is IBufferedMarker;
			if (flag)
			{
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}

		public bool Read()
		{
			bool result;
			try
			{
				bool flag = this.current != null;
				if (flag)
				{
					result = this.current.Read();
				}
				else
				{
					result = false;
				}
			}
			catch (Exception ex)
			{
				throw ExceptionFactory.WrapWithOption(ex, ErrorCode.ReaderFailure);
			}
			return result;
		}

		public bool ReadAhead()
		{
			bool result;
			try
			{
				bool flag = this.current != null;
				if (flag)
				{
					result = this.current.ReadAhead();
				}
				else
				{
					result = false;
				}
			}
			catch (Exception ex)
			{
				throw ExceptionFactory.WrapWithOption(ex, ErrorCode.ReaderFailure);
			}
			return result;
		}

		public bool IsNullAt(int ordinal)
		{
			bool result;
			try
			{
				bool flag = this.current != null;
				if (flag)
				{
					result = this.current.IsNullAt(ordinal);
				}
				else
				{
					result = false;
				}
			}
			catch (Exception ex)
			{
				throw ExceptionFactory.WrapWithOption(ex, ErrorCode.ReaderFailure);
			}
			return result;
		}

		/// <summary>
		/// Closes only the current reader; readers still waiting in the list are left untouched.
		/// </summary>
		public void Close()
		{
			try
			{
				bool flag = this.current != null;
				if (flag)
				{
					this.current.Close();
				}
			}
			catch (Exception ex)
			{
				throw ExceptionFactory.WrapWithOption(ex, ErrorCode.ReaderFailure);
			}
		}

		public ColumnDefinition[] GetColumns()
		{
			ColumnDefinition[] result;
			try
			{
				bool flag = this.current != null;
				if (flag)
				{
					result = this.current.GetColumns();
				}
				else
				{
					result = null;
				}
			}
			catch (Exception ex)
			{
				throw ExceptionFactory.WrapWithOption(ex, ErrorCode.ReaderFailure);
			}
			return result;
		}

		public object GetValue(int ordinal)
		{
			object result;
			try
			{
				// Unlike the reads above, there is no null check here, so with no current reader
				// the NullReferenceException is caught and wrapped with ReaderFailure.
				result = this.current.GetValue(ordinal);
			}
			catch (Exception ex)
			{
				throw ExceptionFactory.WrapWithOption(ex, ErrorCode.ReaderFailure);
			}
			return result;
		}

		public object GetBytes(int ordinal, int length)
		{
			object result;
			try
			{
				// Like GetValue, this has no null check and relies on the catch to wrap the
				// failure.
				result = this.current.GetBytes(ordinal, length);
			}
			catch (Exception ex)
			{
				throw ExceptionFactory.WrapWithOption(ex, ErrorCode.ReaderFailure);
			}
			return result;
		}

		/// <summary>
		/// Not wrapped; with no current reader it gives depth 0.
		/// </summary>
		public int GetDepth()
		{
			int result;
			bool flag = this.current != null;
			if (flag)
			{
				result = this.current.GetDepth();
			}
			else
			{
				result = 0;
			}
			return result;
		}

		/// <summary>
		/// Not wrapped; with no current reader it gives -1 rows affected.
		/// </summary>
		public int GetRowsAffected()
		{
			int result;
			bool flag = this.current != null;
			if (flag)
			{
				result = this.current.GetRowsAffected();
			}
			else
			{
				result = -1;
			}
			return result;
		}

		public void Bind(CreateProvider provider)
		{
			// Neither checked nor wrapped, so with no current reader a NullReferenceException
			// reaches the caller directly.
			this.current.Bind(provider);
		}
	}
}

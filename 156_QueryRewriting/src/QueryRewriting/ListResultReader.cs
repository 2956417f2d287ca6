/*
 * Serves rows stored in an IList as ResultRow objects through the ResultReaderBase interface.
 * Advance pre-increments position and caches the element at that index as currentRow. IsNull and
 * GetStringValue read values from currentRow. Field names and count come from fieldNames and
 * fieldCount, and name lookups go through the ordinals map. GetKeyNames returns null and GetBytes
 * throws.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace QueryRewriting
{
	internal sealed class ListResultReader<HS> : ResultReaderBase where HS : IList
	{
		private HS items;
		private ValueMap ordinals;
		private int position;
		private ResultRow currentRow;
		private int fieldCount;
		private string[] fieldNames;


		/// <summary>
		/// Tries the exact name first, then its lower-case form. It returns -1 when no ordinal map
		/// exists or neither form is a key.
		/// </summary>
		public override int GetOrdinal(string f)
		{  // access fields by name
			int q;
			if (ordinals == null)
			{
				q = -1;
			}
			else
			{
				if (ordinals.ContainsKey(f))
				{
					q = (int) ordinals.S(f);
				}
				else
				{
					f = f.ToLower();
					if (ordinals.ContainsKey(f))
					{
						q = (int) ordinals.S(f);
					}
					else
					{
						q = -1;
					}
				}
			}
			return q;
		}


		public override bool Advance()  // advance current row pointer to next row.
		{
			if (++position < fieldCount)
			{
				currentRow = RowAt(position);
				return true;
			}
			return false;
		}


		public override string[] GetFieldNames()
		{
			return fieldNames;
		} // return column headers

		public override string[] GetKeyNames()
		{
			return null;    // No need, we defined the columns upfront
		}

		public override int GetFieldCount()
		{
			return fieldCount;
		} // return column count


		// Access data

		public override bool IsNull(int i)
		{
			if (currentRow != null && currentRow.Br(i) == null)
				return false;
			return true;
		}

		public override string GetStringValue(int i)
		{
			if (currentRow != null)
			{
				string value = currentRow.Br(i);
				// The sentinel ArgumentBinder.ecz is matched by reference and reported as null; an
				// equal but distinct string is returned unchanged.
				return ReferenceEquals(ArgumentBinder.ecz, value) ? null : value;
			}
			return null;
		}

		public override int GetBytes(int i, byte[] buff, int offset, int length)
		{
			throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.General, "Not Implemented.");
		}


		private ResultRow RowAt(int i)
		{
			// The as cast gives a null row for elements that are not ResultRow, and the value
			// accessors then return their currentRow-is-null results.
			return items[i] as ResultRow;
		}

		public override void Close()
		{
			// Only the list reference is dropped; currentRow and position are kept.
			items = default(HS);
		}

	}
}

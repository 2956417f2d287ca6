/*
 * Gives typed access to one row of a flat object array whose rows lie back to back, such as the
 * 19-column typeInfo rows that SqlTypeMap.TryLoadRow binds. Bind stores the array and the row's
 * start index, and each getter reads a fixed column relative to it, so Bind must run before any
 * getter.
 */
using System;
using System.Data.Common;
using System.Data.SqlClient;

namespace DataProviderSettings
{
	class TypeInfoRow
	{
		object[] rows;
		int offset;

		public void Bind( object[] a, int d ){
			rows = a;
			offset = d;
		}

		public string GetTypeName()
		{
			string result;

			result = (String)rows[offset + 1];

			return result;
		}

		public string GetLiteralPrefix()
		{
			string result;

			result = (String)rows[offset + 3];

			return result;
		}

		public String GetLiteralSuffix()
		{
			String result;

			result = (String)rows[offset + 4];

			return result;
		}

		/// <summary>
		/// Boxed values must be int for the unboxing cast; here null reads as 2, while the other
		/// nullable getters default to 0.
		/// </summary>
		public short GetSearchability()
		{
			object temp;
			short result;

			temp = rows[offset + 8];
			result = (temp == null)
				? (short) 2
				: (short) (int) temp;
			
			return result;
		}

		public short GetMinimumScale()
		{
			object temp;
			short result;

			temp = rows[offset + 10];
			result = (temp == null) 
				? (short) 0
				: (short)(int)temp;

			return result;
		}

		public string GetLocalTypeName()
		{
			string result;

			result = (String) rows[offset + 12];

			return result;
		}

		/// <summary>
		/// Has no null fallback, so column 15 must hold a boxed int.
		/// </summary>
		public int GetIsFixedLength()
		{
			int result;

			result = (int) rows[offset + 15];

			return result;
		}

		public int GetMaximumScale()
		{
			object temp;
			int result;

			temp = rows[offset + 16];
			result = temp == null
				? 0
				: (int) temp;

			return result;
		}

		public short GetNumericPrecisionRadix()
		{
			object temp;
			short result;

			temp = rows[offset + 17];
			result = temp == null
				? (short) 0
				:(short) (int) temp;

			return result;
		}

		public int GetFixedPrecisionScale()
		{
			object temp;
			int result;

			temp	
				= rows[offset + 18];
			result	= temp == null 
				? 0
				: (int) temp;

			return result;
		}
	}
}

/*
 * Presents one 19-slot type row inside a shared object array as typed values, with each getter
 * reading slot offset + n. Bind must run before any getter. It stores the array reference and
 * offset without copying, so several instances can view rows of one array, such as the static
 * TypeRows.
 */
namespace QueryEngine
{
	internal class TypeInfo
	{
		private object[] rows;

		private int offset;

		public void Bind(object[] rows, int offset)
		{
			this.rows = rows;
			this.offset = offset;
		}

		public string GetTypeName()
		{
			return (string)this.rows[this.offset + 1];
		}

		/// <summary>
		/// In rows from CreateTypeInfos, slot 0 holds the mapped CType code, while slot 15, read by
		/// GetSqlType, holds the normalized SQL code.
		/// </summary>
		public int GetDataType()
		{
			return (int)this.rows[this.offset];
		}

		public int GetColumnSize()
		{
			return (int)this.rows[this.offset + 2];
		}

		public string GetPrefix()
		{
			return (string)this.rows[this.offset + 3];
		}

		public string GetSuffix()
		{
			return (string)this.rows[this.offset + 4];
		}

		public string GetCreateParams()
		{
			return (string)this.rows[this.offset + 5];
		}

		/// <summary>
		/// A null slot reads as 1; a non-null slot must hold a boxed int, which is then cast to
		/// short.
		/// </summary>
		public short GetMinimumScale()
		{
			object obj = this.rows[this.offset + 6];
			if (obj == null)
			{
				return 1;
			}
			return (short)((int)obj);
		}

		public short GetSearchable()
		{
			return (short)((int)this.rows[this.offset + 7]);
		}

		/// <summary>
		/// Unlike GetMinimumScale, a null slot here makes the unboxing throw
		/// NullReferenceException.
		/// </summary>
		public short GetMaximumScale()
		{
			object obj = this.rows[this.offset + 8];
			return (short)((int)obj);
		}

		/// <summary>
		/// Optional getters unbox through int?, so a null slot gives null rather than throwing.
		/// </summary>
		public short? GetOptionalScale()
		{
			object obj = this.rows[this.offset + 9];
			int? num = (int?)obj;
			short? result;
			if (num == null)
			{
				result = null;
			}
			else
			{
				result = new short?((short)num.GetValueOrDefault());
			}
			return result;
		}

		public short GetNumericRadix()
		{
			object obj = this.rows[this.offset + 10];
			return (short)((int)obj);
		}

		public short? GetOptionalPrecision()
		{
			object obj = this.rows[this.offset + 11];
			int? num = (int?)obj;
			short? result;
			if (num == null)
			{
				result = null;
			}
			else
			{
				result = new short?((short)num.GetValueOrDefault());
			}
			return result;
		}

		public string GetLocalTypeName()
		{
			return (string)this.rows[this.offset + 12];
		}

		public short? GetOptionalMinScale()
		{
			object obj = this.rows[this.offset + 13];
			int? num = (int?)obj;
			short? result;
			if (num == null)
			{
				result = null;
			}
			else
			{
				result = new short?((short)num.GetValueOrDefault());
			}
			return result;
		}

		public short? GetOptionalMaxScale()
		{
			object obj = this.rows[this.offset + 14];
			int? num = (int?)obj;
			short? result;
			if (num == null)
			{
				result = null;
			}
			else
			{
				result = new short?((short)num.GetValueOrDefault());
			}
			return result;
		}

		public int GetSqlType()
		{
			return (int)this.rows[this.offset + 15];
		}

		/// <summary>
		/// Returns the int? without narrowing to short, unlike the other optional getters.
		/// </summary>
		public int? GetOptionalDisplaySize()
		{
			object obj = this.rows[this.offset + 16];
			return (int?)obj;
		}

		public short? GetOptionalFixedScale()
		{
			object obj = this.rows[this.offset + 17];
			int? num = (int?)obj;
			short? result;
			if (num == null)
			{
				result = null;
			}
			else
			{
				result = new short?((short)num.GetValueOrDefault());
			}
			return result;
		}

		public short? GetOptionalRadix()
		{
			object obj = this.rows[this.offset + 18];
			int? num = (int?)obj;
			short? result;
			if (num == null)
			{
				result = null;
			}
			else
			{
				result = new short?((short)num.GetValueOrDefault());
			}
			return result;
		}
	}
}

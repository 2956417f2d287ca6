/*
 * Decodes each row's bytes into a string with the encoding, or marks null when the length is
 * negative. ReadValue returns the string as it is for type codes 13 and -99 and converts it for
 * all other codes. The static IsZeroDate is also used by DateTimeColumnReader to recognise zero
 * values according to a provider type code.
 */
using System.Text;

namespace Archiving
{
	internal sealed class StringColumnReader : Wqx
	{
		private readonly Encoding encoding;

		private readonly ColumnDefinition column;

		private readonly DataValue converter;

		private string value;

		private bool isNull;

		public StringColumnReader(Encoding c, ColumnDefinition f, DataValue g)
		{
			this.encoding = c;
			this.column = f;
			this.converter = g;
		}

		public object ReadValue(int c)
		{
			object r;
			bool flag = !this.isNull;
			if (!flag)
			{
				r = null;
			}
			else
			{
				bool flag1 = c != 13;
				if (!flag1)
				{
					r = this.value;
				}
				else
				{
					bool flag2 = c != -99;
					if (!flag2)
					{
						r = this.value;
					}
					else
					{
						r = this.converter.iW(this.value, c, this.column.Rank());
					}
				}
			}
			return r;
		}

		/// <summary>
		/// Needed between rows because SetBuffer sets isNull but never clears it.
		/// </summary>
		public void Reset()
		{
			this.value = null;
			this.isNull = false;
		}

		public void SetBuffer(byte[] c, int f, int g)
		{
			bool flag = g < 0;
			if (!flag)
			{
				this.value = this.encoding.GetString(c, f, g);
			}
			else
			{
				this.isNull = true;
			}
		}

		/// <summary>
		/// Codes 7, 12, 17 and 18 compare c with the full zero date-time through da. Code 10 checks
		/// "0000-00-00", codes 11 and 19 check "00:00:00", and code 13 checks "0000", all through
		/// StringHelper.w. A null c gives true outside the first group, and any other code with a
		/// non-null c gives false.
		/// </summary>
		public static bool IsZeroDate(string c, int f)
		{
			string str = null;
			int num = f;
			if (num == 7 || num == 12 || num == 17 || num == 18)
			{
				bool flag1 = !StringUtil.da(c, "0000-00-00 00:00:00", false);
				if (!flag1)
				{
					return true;
				}
				return false;
			}
			bool flag2;
            
            switch (num)
            {
                case 10:
                    str = "0000-00-00";
                    break;
                case 11: 
                case 19:
                    str = "00:00:00";
                    break;
                case 13: 
                    str = "0000";
                    break;
            }

		 	flag2 = (c) != null && (str == null || !StringHelper.w(c, str));
			if (!flag2)
			{
				return true;
			}
			return false;
		}
	}
}

/*
 * Converts raw SAP field strings into normalized text. It filters names down to ASCII identifier
 * characters, tests for digit-only values, moves a trailing minus sign to the front, and turns
 * yyyyMMdd and HHmmss strings into yyyy-MM-dd and HH:mm:ss. Date and time output is built by hand
 * in fixed char buffers through WriteTwoDigits and WriteFourDigits. The nested FieldDescriptor
 * holds one field's metadata and lazily maps its AbapType letter to a type name, precision and
 * display length.
 */
using System;
using System.Text;

namespace SapConnector
{
	/// <summary>
	/// SAPコネクター: Utilities
	/// </summary>
	internal class SapValueFormatter
	{
		/// <summary>
		/// 英数字とアンダースコア以外の文字を取り除く
		/// </summary>
		public static string StripInvalidChars(string value)
		{
			// Null passes through as null. Otherwise only ASCII letters, digits and '_' survive,
			// so "MAT-NR 1" becomes "MATNR1" and an all-symbol input gives an empty string.
			if (value == null)
			{
				return null;
			}

			StringBuilder sb = new StringBuilder();
			foreach (char c in value)
			{
				if ((c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') || (c >= '0' && c <= '9') || c == '_')
				{
					sb.Append(c);
				}
			}
			return sb.ToString();
		}

		/// <summary>
		/// 数字だけで構成されているか確認
		/// </summary>
		protected internal static bool IsDigitsOnly(string value)
		{
			if (value == null)
			{
				return false;
			}

			// The starting result comes from HttpUtil.AK, and the loop can only turn it false:
			// "12a" fails at 'a'. Only ASCII '0' to '9' count, so signs, spaces and digits from
			// other scripts fail.
			bool result = !HttpUtil.AK(value);
			foreach (char c in value)
			{
				if (c < '0' || c > '9')
				{
					result = false;
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// 末尾のマイナス記号を先頭に移動
		/// </summary>
		public string NormalizeTrailingSign(string value)
		{
			// Only a value ending in '-' is changed. Its spaces are removed first, and then "-" is
			// put in front of what StringUtil.A returns for the part before the last character.
			if (!HttpUtil.AK(value) && value[value.Length - 1] == '-')
			{
				value = value.Replace(" ", "");
				value = StringUtil.A(value, 0, value.Length - 1);
				value = "-" + value;
			}
			return value;
		}

		/// <summary>
		/// SAP日付 (yyyyMMdd) を yyyy-MM-dd 形式に変換
		/// </summary>
		public string ParseSapDate(string value, int offset, int length)
		{
			// StringUtil.A is called with the fixed bounds 0-4, 4-6 and 6-8 on value. int.Parse
			// throws FormatException on a non-numeric result.
			int year = int.Parse(StringUtil.A(value, 0, 4));
			int month = int.Parse(StringUtil.A(value, 4, 6));
			int day = int.Parse(StringUtil.A(value, 6, 8));

			// A zero year, month or day returns null instead of reaching the DateTime constructor.
			// The day is only checked against the range 1 to 31.
			if (year > 0 && month > 0 && month < 13 && day > 0 && day < 32)
			{
				return FormatDate(new DateTime(year, month, day));
			}
			return null;
		}

		/// <summary>
		/// SAP時刻 (HHmmss) を HH:mm:ss 形式に変換
		/// </summary>
		public string ParseSapTime(string value)
		{
			int hour = int.Parse(StringUtil.A(value, 0, 2));
			int minute = int.Parse(StringUtil.A(value, 2, 4));
			int second = int.Parse(StringUtil.A(value, 4, 6));

			// Hours 0 to 23 and minutes and seconds 0 to 59 are accepted. An hour of 24 returns
			// null rather than wrapping around.
			if (hour >= 0 && hour <= 23 && minute >= 0 && minute < 60 && second >= 0 && second < 60)
			{
				return this.FormatTime(hour, minute, second);
			}
			return null;
		}

		/// <summary>
		/// 日付を yyyy-MM-dd 形式の文字列にする
		/// </summary>
		public string FormatDate(DateTime date)
		{
			// The buffer holds ten characters: four year digits, '-', two month digits, '-' and
			// two day digits, so month 3 is written as "03".
			char[] buffer = new char[10];
			WriteFourDigits(buffer, 0, date.Year);
			buffer[4] = '-';
			WriteTwoDigits(buffer, 5, date.Month);
			buffer[7] = '-';
			WriteTwoDigits(buffer, 8, date.Day);
			return new string(buffer);
		}

		/// <summary>
		/// 時刻を HH:mm:ss 形式の文字列にする
		/// </summary>
		public string FormatTime(int hour, int minute, int second)
		{
			char[] buffer = new char[8];
			WriteTwoDigits(buffer, 0, hour);
			buffer[2] = ':';
			WriteTwoDigits(buffer, 3, minute);
			buffer[5] = ':';
			WriteTwoDigits(buffer, 6, second);
			return new string(buffer);
		}

		private static void WriteTwoDigits(char[] buffer, int offset, int value)
		{
			// Valid for values 0 to 99; for example, 7 writes '0' and then '7'.
			buffer[offset] = ToDigitChar(value / 10);
			buffer[offset + 1] = ToDigitChar(value % 10);
		}

		private static void WriteFourDigits(char[] buffer, int offset, int value)
		{
			// Writes the value zero-padded to four places, so 987 becomes "0987".
			buffer[offset] = ToDigitChar(value / 1000);
			buffer[offset + 1] = ToDigitChar(value / 100 % 10);
			buffer[offset + 2] = ToDigitChar(value / 10 % 10);
			buffer[offset + 3] = ToDigitChar(value % 10);
		}

		private static char ToDigitChar(int value)
		{
			// Maps 0 to 9 onto '0' to '9' by offsetting from '0', so callers keep value within
			// that range.
			return (char)('0' + value);
		}

		/// <summary>
		/// Holds 41 single-character keys, the same count as IsoLanguageCodes.
		/// </summary>
		public static char[] SapLanguageKeys = new char[]
									{
										'a', 'A', 'W', 'c', '1', 'M', '6', 'C', 'K', 'N', 'E', '9',
										'U', 'F', 'D', 'G', 'B', 'H', 'b', 'i', 'I', 'J', '3', 'Y', 
										'X', '7', 'O', 'L', 'P', 'Z', '4', 'R', '0', 'd', 'Q', '5', 
										'S', 'V', '2', 'T', '8' 
									};

		public static string[] IsoLanguageCodes = new string[]
									{
										"AF", "AR", "BG", "CA", "ZH", "ZF", "HR", "CS", "DA", "NL", "EN",
										"ET", "FI", "FR", "DE", "EL", "HE", "HU", "IS", "ID", "IT", "JA",
										"KO", "LV", "LT", "MS", "NO", "PL", "PT", "Z1", "RO", "RU", "SR",
										"SH", "SK", "SL", "ES", "SV", "TH", "TR", "UK"
									};

		/// <summary>
		/// Metadata for one field. ClrType stays "" until GetClrType or GetPrecision calls
		/// ResolveType.
		/// </summary>
		public sealed class FieldDescriptor
		{
			/// <summary>名称</summary>
			public String Name;

			/// <summary>
			/// 説明文
			/// </summary>
			public String Title;

			public String Comment;

			public String Domain;

			/// <summary>
			/// 型
			/// </summary>
			public String AbapType;

			/// <summary>
			/// 属性
			/// </summary>
			public String DataElement;

			public String Reference;

			/// <summary>
			/// 長さ文字列
			/// </summary>
			public String Length;

			/// <summary>
			/// 長さ１
			/// </summary>
			public int InternalLength;

			/// <summary>
			/// 長さ２
			/// </summary>
			public int MaxLength;

			/// <summary>
			/// Lng
			/// </summary>
			public int DisplayLength;

			public bool IsKey;

			/// <summary>
			/// An empty string marks the type as unresolved. A type letter that ResolveType does
			/// not handle leaves it empty, so each later getter call resolves again.
			/// </summary>
			public String ClrType="";

			/// <summary>
			/// プレシジョン
			/// </summary>
			public int Precision;

			/// <summary>
			/// 初期化
			/// </summary>
			public FieldDescriptor()
			{
				return;
			}

			/// <summary>
			/// コピーメソッド
			/// </summary>
			public void CopyTo(FieldDescriptor target)
			{
				// Copies every field except IsKey and MaxLength.
				target.Name = this.Name;
				target.Title = Title;
				target.Comment = Comment;
				target.Domain = this.Domain;
				target.AbapType = this.AbapType;
				target.DataElement = this.DataElement;
				target.Reference = this.Reference;
				target.Length = Length;
				target.InternalLength = InternalLength;
				target.DisplayLength = DisplayLength;
				target.ClrType = this.ClrType;
				target.Precision = Precision;
			}

			/// <summary>
			/// 取得
			/// </summary>
			/// <returns></returns>
			public String GetClrType()
			{
				String ret;
				if ("".Equals(ClrType)) 
				{
					ResolveType();
				}
				ret = this.ClrType;
				return ret;
			}

			/// <summary>
			/// プレシジョン取得
			/// </summary>
			public int GetPrecision()
			{
				int ret;
				if ("".Equals(ClrType)) 
				{
					ResolveType();
				}
				ret = this.Precision;
				return ret;
			}

			/// <summary>
			/// 型情報の決定
			/// </summary>
			private void ResolveType()
			{
				// The result of HttpUtil.Av(Length) is used only in the "P" branch, where it
				// becomes Precision.
				int a = HttpUtil.Av(Length);
				if ("C".Equals(AbapType)) 
				{
					ClrType = "string";
				}
				else if ("N".Equals(AbapType)) 
				{
					ClrType = "string";
				}
				else if ("D".Equals(AbapType)) 
				{
					ClrType = "date";
				}
				else if ("T".Equals(AbapType)) 
				{
					ClrType = "time";
				}
				else if ("X".Equals(AbapType)) 
				{
					ClrType = "string";
				}
				else if ("I".Equals(AbapType)) 
				{
					// Integer fields get a fixed display width of 10 and no precision.
					ClrType = "int";
					Precision = 0;
					DisplayLength = 10;
				}
				else if ("P".Equals(AbapType)) 
				{
					ClrType = "double";
					Precision = a;
					// The display width is widened to DisplayLength*2-1 and is then raised to
					// MaxLength if it does not exceed Precision while MaxLength does. For example,
					// DisplayLength 2 becomes 3, and with Precision 3 and MaxLength 5 it becomes
					// 5.
					DisplayLength = DisplayLength * 2 - 1;
					// A DataElement of "QUAN" or "DEC" switches the type from double to decimal,
					// and any other value keeps double.
					if(DataElement.Equals("QUAN") || DataElement.Equals("DEC")) 
					{
						ClrType = "decimal";
					}
					if( DisplayLength <= Precision && MaxLength > Precision ) DisplayLength = MaxLength;
				}
				else if ("F".Equals(AbapType)) 
				{
					ClrType = "double";
					Precision = 16;
					DisplayLength = 16;
				}
				else if ("b".Equals(AbapType)) 
				{
					ClrType = "int";
					DisplayLength = 3;
				}
				else if ("s".Equals(AbapType)) 
				{
					ClrType = "int";
					DisplayLength = 6;
				}
				else if ("g".Equals(AbapType)) 
				{
					ClrType = "string";
				}
				else if ("y".Equals(AbapType)) 
				{
					ClrType = "string";
				}
				else if ("u".Equals(AbapType)) 
				{
					ClrType = "string";
				}
				else if ("v".Equals(AbapType)) 
				{
					ClrType = "string";
				}
				else if ("h".Equals(AbapType)) 
				{
					ClrType = "string";
				}
				else if ("l".Equals(AbapType)) 
				{
					ClrType = "string";
				}
			}
		}
	}
}

/*
 * Translates CFV values and type-name strings into integer codes and SQL type names. For each name
 * j lists, L and j give the same code. Types not listed explicitly, including complex and interval
 * kinds, fall back to code 16, just as e falls back to "VARCHAR".
 */
using System;

namespace fi240Q {
	class CCF
	{
		/// <summary>
		/// VARCHAR and CHAR share 16 with STRING. The explicit complex-type cases return the same
		/// value as default, so a CFV member without a case also gives 16.
		/// </summary>
		public static int L(CFV hiveType)
		{
			switch(hiveType) {
				case(CFV.STRING):
				case(CFV.VARCHAR):
				case(CFV.CHAR):
					return 16;
				case(CFV.BOOLEAN):
					return 3;
				case(CFV.TINYINT):
					return 14;
				case(CFV.SMALLINT):
					return 10;
				case(CFV.INT):
					return 11;
				case(CFV.BIGINT):
					return 12;
				case(CFV.FLOAT):
					return 15;
				case(CFV.DOUBLE):
					return 8;
				case(CFV.TIMESTAMP):
					return 6;
				case(CFV.BINARY):
					return 1;
				case(CFV.DECIMAL):
					return 7;
				case(CFV.DATE):
					return 5;
				case(CFV.UNIONTYPE):
				case(CFV.ARRAY):
				case(CFV.MAP):
				case(CFV.STRUCT):
				case(CFV.NULL):
				case(CFV.COLUMN):
				case(CFV.INTERVALDAYTIME):
				case(CFV.INTERVALYEARMONTH):
					return 16;
				default:
					return 16;
				}
		}

		/// <summary>
		/// Compares the lower-cased name exactly, so "BigInt" gives 12 while "varchar",
		/// "decimal(10,2)" or "array&lt;int&gt;" fall through to 16. A null name throws at ToLower.
		/// </summary>
		public static int j(String hiveTypeName)
		{
			string hiveTypeNameLowercase = hiveTypeName.ToLower();
			if(hiveTypeNameLowercase.CompareTo("boolean")==0)
					return 3;
				else if(hiveTypeNameLowercase.CompareTo("tinyint")==0)
					return 14;
				else if(hiveTypeNameLowercase.CompareTo("smallint")==0)
					return 10;
				else if(hiveTypeNameLowercase.CompareTo("int")==0)
					return 11;
				else if(hiveTypeNameLowercase.CompareTo("bigint")==0)
					return 12;
				else if(hiveTypeNameLowercase.CompareTo("float")==0)
					return 15;
				else if(hiveTypeNameLowercase.CompareTo("double")==0)
					return 8;
				else if(hiveTypeNameLowercase.CompareTo("string")==0)
					return 16;
				else if(hiveTypeNameLowercase.CompareTo("timestamp")==0)
					return 6;
				else if(hiveTypeNameLowercase.CompareTo("binary")==0)
					return 1;
				else if(hiveTypeNameLowercase.CompareTo("decimal")==0)
					return 7;
				else if(hiveTypeNameLowercase.CompareTo("date")==0)
					return 5;
				else if(hiveTypeNameLowercase.CompareTo("char")==0)
					return 16;
				return 16;
		}

		/// <summary>
		/// Each scalar CFV comes back under its own upper-case name, and the complex, null, column
		/// and interval kinds are reported as VARCHAR.
		/// </summary>
		public static String e(CFV hiveType)
		{
			switch(hiveType) {
				case(CFV.STRING):
					return "STRING";
				case(CFV.VARCHAR):
					return "VARCHAR";
				case(CFV.CHAR):
					return "CHAR";
				case(CFV.BOOLEAN):
					return "BOOLEAN";
				case(CFV.TINYINT):
					return "TINYINT";
				case(CFV.SMALLINT):
					return "SMALLINT";
				case(CFV.INT):
					return "INT";
				case(CFV.BIGINT):
					return "BIGINT";
				case(CFV.FLOAT):
					return "FLOAT";
				case(CFV.DOUBLE):
					return "DOUBLE";
				case(CFV.TIMESTAMP):
					return "TIMESTAMP";
				case(CFV.BINARY):
					return "BINARY";
				case(CFV.DECIMAL):
					return "DECIMAL";
				case(CFV.DATE):
					return "DATE";
				case(CFV.UNIONTYPE):
				case(CFV.ARRAY):
				case(CFV.MAP):
				case(CFV.STRUCT):
				case(CFV.NULL):
				case(CFV.COLUMN):
				case(CFV.INTERVALDAYTIME):
				case(CFV.INTERVALYEARMONTH):
					return "VARCHAR";
				default:
					return "VARCHAR";
			}
		}
	}
}
